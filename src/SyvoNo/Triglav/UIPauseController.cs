/*
 * Pause menu that freezes game time while open. Opening shows its CanvasGroup and sets
 * Time.timeScale to 0; closing restores 1 before hiding it. Its buttons open the option panel, the
 * record panel when one exists, or the exit dialog.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SyvoNo.Triglav
{
	public class UIPauseController : MonoBehaviour
	{
		public bool isOpen;

		private static UIPauseController _instance;
		public static UIPauseController instance{
			get{
				return _instance;
			}
		}

		private void Awake() {
			_instance = this;
		}

		public void open()
		{
			doOpen ();
		}

		public void close()
		{
			doClose ();
		}

		private void doOpen()
		{
			isOpen = true;
			var cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, true);
			Time.timeScale = 0f;
		}

		private void doClose()
		{
			Time.timeScale = 1f;
			var cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, false);
			isOpen = false;
		}

		public void doOpenOptionPanel()
		{
			UIOptionPanelController.instance.open ();
		}

		/// <summary>
		/// Closes first so timeScale is back at 1 before the exit dialog opens.
		/// </summary>
		public void doQuit()
		{
			doClose ();
			UIExitDialogController.instance.doOpenDialog ();
		}

		public void doOpenRecordPanel()
		{
			if(UIRecordPanelController.instance != null)
			{
				UIRecordPanelController.instance.doOpen ();
			}
		}
	}
}
