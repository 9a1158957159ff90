/*
 * Paged quick guide that pauses the game while it is open. doOpen stops scaled time, enables the
 * canvas group and shows the first page; doNext steps through the pages and closes after the last
 * one; doClose hides the panel and sets the time scale back to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav {
	public class UIQuickGuidePanelController : MonoBehaviour {

		public bool isOpen = false;
		public Button nextButton;
		public Button closeButton;
		public GameObject[] pages;
		
		private int currentPageNumber = 0;

		private static UIQuickGuidePanelController _instance;
		public static UIQuickGuidePanelController instance { get { return _instance; } }

		public UIQuickGuidePanelController () { }

		private void Awake () {
			_instance = this;
			this.init ();
		}
		
		private bool isInGame {
			get {
				return UIRoot.instance != null;
			}
		}

		/// <summary>
		/// Activates both the next and close buttons whether or not a UIRoot instance exists.
		/// </summary>
		private void init () {
			if (this.isInGame) {
				this.setEnableButton (this.nextButton, true);
				this.setEnableButton (this.closeButton, true);
			} else {
				this.setEnableButton (this.nextButton, true);
				this.setEnableButton (this.closeButton, true);
			}
		}

		public void doOpen () {
			this.isOpen = true;
			// Freezes scaled time; doClose restores it to exactly 1, not to any earlier value.
			Time.timeScale = 0f;
			CanvasGroup canvasGroup = this.GetComponent<CanvasGroup> ();
			CommonHelper.setEnableCanvasGroup (canvasGroup, true);

			this.currentPageNumber = 0;
			this.setPage ();
		}

		public void doClose () {
			CanvasGroup canvasGroup = this.GetComponent<CanvasGroup> ();
			CommonHelper.setEnableCanvasGroup (canvasGroup, false);
			Time.timeScale = 1f;
			this.isOpen = false;
		}

		/// <summary>
		/// Example with three pages: from page 2 the counter becomes 3, which is past the end, so
		/// the panel closes instead.
		/// </summary>
		public void doNext () {
			this.currentPageNumber++;
			if (this.currentPageNumber < this.pages.Length) {
				this.setPage ();
			} else {
				this.doClose ();
			}
		}

		private void setEnableButton (Button btn, bool isEnable) {
			btn.gameObject.SetActive (isEnable);
		}

		private void setPage () {
			for (int i = 0; i < this.pages.Length; i++) {
				// Only the current page stays active; with no pages, nothing changes.
				this.pages[i].SetActive (i == this.currentPageNumber);
			}
		}
	}
}
