/*
 * Shows a dialog reporting a pending in-app purchase of either extra storage slots or an extra
 * character slot, as a singleton registered in Awake.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
	public class UIIAPPendindDialogController : MonoBehaviour
	{
		public enum UIIAPPendingStatus
		{
			storageSlotAdd		= 0,
			characterSlotAdd	= 1
		}

		public GameObject storageSlotAddMessageSet;
		public Text storageAddSlotParam;

		public GameObject characterSlotAddMessageSet;

		private static UIIAPPendindDialogController _instance = null;

		public static UIIAPPendindDialogController instance
		{
			get
			{
				return UIIAPPendindDialogController._instance;
			}
		}

		void Awake()
		{
			UIIAPPendindDialogController._instance = this;
		}

		/// <summary>
		/// Activates only the message set for the given status and fills the storage count as "+"
		/// plus the number, so 20 gives "+20". An unlisted status returns before the canvas is
		/// enabled, so the dialog stays hidden.
		/// </summary>
		public void doOpen(UIIAPPendingStatus openStatus, int addCount)
		{
			switch (openStatus)
			{
				case UIIAPPendingStatus.storageSlotAdd:
					{
						this.characterSlotAddMessageSet.SetActive(false);
						this.storageAddSlotParam.text = "+" + addCount;
						this.storageSlotAddMessageSet.SetActive(true);
					}
					break;

				case UIIAPPendingStatus.characterSlotAdd:
					{
						this.storageSlotAddMessageSet.SetActive(false);
						this.characterSlotAddMessageSet.SetActive(true);
					}
					break;

				default:
					return;
			}

			CanvasGroup myCanvas = this.GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(myCanvas, true);
		}

		public void doClose()
		{
			CanvasGroup myCanvas = this.GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(myCanvas, false);
		}
	}
}
