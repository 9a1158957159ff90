/*
 * Shows or hides a panel through the CanvasGroup on its own GameObject, and exposes the most
 * recently awakened instance so other panels can open it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
	public class UIManualStats : MonoBehaviour
	{
		private static UIManualStats _instance;
		public static UIManualStats instance { get { return _instance; } }

		private void Awake() {
			_instance = this;
		}

		public void doOpen()
		{
			var cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, true);
		}

		public void doClose()
		{
			var cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, false);
		}
	}
}
