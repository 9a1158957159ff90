/*
 * Drives the panel for one saved character. It shows the character's model and stats, offers start
 * and delete for a living character, and offers a paid resurrection for a dead (isRIP) one. The
 * panel is a singleton registered in Awake. doOpen stores the chosen summary in
 * targetCharacterSummary, the button handlers read it, and doClose clears it. A paid resurrection
 * raises the wait cover and hands off to IAP_Manager. The outcome comes back through
 * purchasedResurrectByMoney or purchaseFaildResurrectByMoney, and both paths end in the shared
 * response dialog. Behaviour differs by whether LoadSceneController or SystemRoot exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
	public class UICharacterDeleteResurrectController : MonoBehaviour
	{
		private bool _isOpen = false;

		public GameObject swordCharacterPrefabs;
		public GameObject axeCharacterPrefabs;
		public GameObject daggerCharacterPrefabs;

		public Transform characterFrame;

		public Text characterNameText;
		public Text lastFloorText;
		public Text expText;
		public Text goldText;
		public Text killText;

		public Button startButton;
		public Button resurrectByMoneyButton;
		public Button deleteButton;
		public Button resetBoostButton;

		public string offlineText_jp = "OFFLINE";
		public string offlineText_en = "OFFLINE";

		public Text resurrectPriceText;

		private const string buttonSEName = "button";
		private const string removeSEName = "remove";

		public CanvasGroup responseDialog;
		public Text responceText_complete;
		public Text responceText_cancel;
		public Text responceText_failed;

		private static UICharacterDeleteResurrectController _instance = null;

		private CharacterSummary targetCharacterSummary;
		private string resurrectionLocalizedPrice;

		public bool isOpen
		{
			get
			{
				return this._isOpen;
			}
		}

		public static UICharacterDeleteResurrectController instance
		{
			get
			{
				return UICharacterDeleteResurrectController._instance;
			}
		}

		void Awake()
		{
			UICharacterDeleteResurrectController._instance = this;
		}

		/// <summary>
		/// Polls once per frame until IAP_Manager exists, then until it reports initialized;
		/// nothing runs after the wait.
		/// </summary>
		private IEnumerator Start()
		{
			while(IAP_Manager.instance == null)
			{
				yield return null;
			}

			while(!IAP_Manager.instance.initialized)
			{
				yield return null;
			}
		}

		private static void doButtonTapSE(string seName)
		{
			if(!string.IsNullOrEmpty(seName) && UIAudioLibrary.instance != null)
			{
				UIAudioLibrary.instance.doPlay(seName);
			}
		}

		public void doPlayStart()
		{
			UICharacterDeleteResurrectController.doButtonTapSE(UICharacterDeleteResurrectController.buttonSEName);
			if(this.targetCharacterSummary != null)
			{
				LoadSceneController.instance.doLoadCharacter(this.targetCharacterSummary.id);
			}
		}

		/// <summary>
		/// Looks the summary up by character name; if none is found, the panel stays as it was.
		/// Only this overload hides the response dialog first.
		/// </summary>
		public void doOpen(string characterName)
		{
			// レスポンスダイアログは常になし
			CommonHelper.setEnableCanvasGroup(this.responseDialog, false);

			CharacterSummary targetChrSummary;
			targetChrSummary = Gatekeeper.loadCharacterSummary(characterName);
			if (targetChrSummary != null)
			{
				this.doOpen(targetChrSummary);
			}
		}

		public void doOpen(CharacterSummary characterSummary)
		{
			// When SystemRoot exists the panel is in restart mode, where a dead character gets no
			// delete button.
			bool isRestartMode = (SystemRoot.instance != null);

			if (!characterSummary.isRIP)
			{
				this.startButton.gameObject.SetActive(true);
				this.resurrectByMoneyButton.gameObject.SetActive(false);
				this.deleteButton.gameObject.SetActive(true);
			}
			else
			{
				this.startButton.gameObject.SetActive(false);

				#region 課金による蘇生
				// The buy button is shown for every dead character but is only usable while
				// purchasing is initialized and has not failed. setupResurrectionPrice later sets
				// interactable again by the same test.
				bool enableState = IAP_Manager.instance.initialized && !IAP_Manager.instance.initFaild;

				this.resurrectByMoneyButton.gameObject.SetActive(true);
				this.resurrectByMoneyButton.interactable = enableState;
				#endregion
				this.deleteButton.gameObject.SetActive(!isRestartMode);
			}

			openProc();

			// Old children are cleared first so that reopening for another character does not
			// stack models in the frame.
			CommonHelper.AllDestroyChilds(this.characterFrame);
			this.setCharacterPrefab(characterSummary.playerClass, this.characterFrame);

			this.lastFloorText.text = CommonHelper.makeFloorName(characterSummary.lastFloorName);
			this.characterNameText.text = characterSummary.name;
			// The "#,0" format adds group separators and no decimals, so 1234567 shows as
			// 1,234,567 under an English culture.
			this.expText.text = characterSummary.experience.ToString("#,0");
			this.goldText.text = characterSummary.gold.ToString("#,0");
			this.killText.text = characterSummary.kill.ToString("#,0");

			// Stored only after the UI is filled; the start, delete and resurrect handlers all act
			// on this summary.
			this.targetCharacterSummary = characterSummary;

			if (UIResetBoostController.instance != null)
			{
				UIResetBoostController.instance.initResetBoostButton(characterSummary, this.resetBoostButton);
			}
		}

		public void doClose()
		{
			// レスポンスダイアログは常になし
			CommonHelper.setEnableCanvasGroup(this.responseDialog, false);

			if (UIResetBoostController.instance != null)
			{
				UIResetBoostController.instance.doClose();
			}

			this.targetCharacterSummary = null;
			this.visiblePanel(false);
		}

		private GameObject setCharacterPrefab(Universe.PlayerClass playerClass, Transform parent)
		{
			return CommonHelper.setCharacterPrefab(playerClass, parent, false, swordCharacterPrefabs, axeCharacterPrefabs, daggerCharacterPrefabs, null);
		}

		private void openProc()
		{
			this.visiblePanel(true);
			this.setupResurrectionPrice();
		}

		/// <summary>
		/// The price string is fetched even when purchasing is unavailable, but it is shown only
		/// when purchasing is available. Otherwise the language-specific offline text is shown, the
		/// button is disabled, and IAP initialization is retried so that a later open can succeed.
		/// </summary>
		private void setupResurrectionPrice()
		{
			bool enableState = IAP_Manager.instance.initialized && !IAP_Manager.instance.initFaild;

			this.resurrectionLocalizedPrice = IAP_Manager.instance.getLocalizedPriceString("resurrection");
			this.resurrectPriceText.text = enableState ? this.resurrectionLocalizedPrice : this.selectOfflineText();

			this.resurrectByMoneyButton.interactable = enableState;

			if(!enableState)
			{
				IAP_Manager.instance.retryInitializePurchasing();
			}
		}

		private string selectOfflineText()
		{
			string result;

			// Japanese gets the jp text; every other language falls back to the en text.
			switch (Universe.instance.language)
			{
				case SystemLanguage.Japanese:
					result = this.offlineText_jp;
					break;
				default:
					result = this.offlineText_en;
					break;
			}

			return result;
		}

		private void visiblePanel(bool isVisible)
		{
			CanvasGroup myCanvas = this.GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(myCanvas, isVisible);
			this._isOpen = isVisible;
		}

		private static bool setUIWaitCover(bool isEnable)
		{
			if(UIWaitCoverController.instance != null)
			{
				UIWaitCoverController.instance.isOpen = isEnable;
				return true;
			}
			return false;
		}

		public void onResurrectByMoneyButton()
		{
			// In debug bypass mode the store is skipped and the character is resurrected at once,
			// without raising the wait cover.
			if (!IAP_Manager.debugBypassMode)
			{
				UICharacterDeleteResurrectController.setUIWaitCover(true);
				IAP_Manager.instance.doResurrectPurchase();
			}
			else
			{
				doResurrection();
			}
		}

		public bool purchasedResurrectByMoney()
		{
			return this.doResurrection();
		}

		public void purchaseFaildResurrectByMoney(PurchaseFailureReason purchaseFailureReason)
		{
			UICharacterDeleteResurrectController.setUIWaitCover(false);
			responseDisp(false, purchaseFailureReason);
		}

		/// <summary>
		/// Hides all three messages, then shows exactly one: complete on success, cancel only for
		/// UserCancelled, and failed for every other reason.
		/// </summary>
		private void responseDisp(bool isComplete, PurchaseFailureReason failureReason)
		{
			responceText_complete.gameObject.SetActive(false);
			responceText_cancel.gameObject.SetActive(false);
			responceText_failed.gameObject.SetActive(false);
			if (isComplete)
			{
				responceText_complete.gameObject.SetActive(true);
			}
			else
			{
				switch (failureReason)
				{
					case PurchaseFailureReason.ProductUnavailable:
					case PurchaseFailureReason.ExistingPurchasePending:
						responceText_failed.gameObject.SetActive(true);
						break;

					case PurchaseFailureReason.UserCancelled:
						responceText_cancel.gameObject.SetActive(true);
						break;

					default:
						responceText_failed.gameObject.SetActive(true);
						break;
				}
			}
			CommonHelper.setEnableCanvasGroup(this.responseDialog, true);
		}

		public bool doResurrection()
		{
			bool result = false;
			// The wait cover raised by onResurrectByMoneyButton is dropped before anything else,
			// on every path.
			UICharacterDeleteResurrectController.setUIWaitCover(false);
			if (targetCharacterSummary != null)
			{
				CharacterSaveData chrSaveData = null;
				// On the load screen the save is read from storage by id; with SystemRoot present
				// the data comes from PlayerController.getUpdatedSaveData instead. With neither
				// present, or with no data returned, result stays false.
				if(LoadSceneController.instance != null)
				{
					chrSaveData = Gatekeeper.loadCharacterData(targetCharacterSummary.id);
				}
				else
				if(SystemRoot.instance != null)
				{
					chrSaveData = PlayerController.instance.getUpdatedSaveData();
				}

				if (chrSaveData != null)
				{
					chrSaveData.isRIP = false;
					Gatekeeper.saveCharacterData(chrSaveData);
					result = true;

					// After saving, the load screen only refreshes its character buttons, while
					// with SystemRoot present play restarts with the revived data.
					if (LoadSceneController.instance != null)
					{
						LoadSceneController.instance.updateButtons();
					}
					else
					if(SystemRoot.instance != null)
					{
						this.doRestartPlay(chrSaveData);
					}
				}
			}
			// Runs on every outcome; Unknown only matters when result is false, where it selects
			// the failed message.
			responseDisp(result, PurchaseFailureReason.Unknown);
			return result;
		}

		public void onResurrectForDev()
		{
			doResurrection();
		}

		public void onResurrectByScarabButton()
		{
		}

		/// <summary>
		/// Removal is keyed by name, not id. When it fails, the panel stays open and the buttons
		/// are not refreshed.
		/// </summary>
		public void onDeleteCharacterButton()
		{
			UICharacterDeleteResurrectController.doButtonTapSE(UICharacterDeleteResurrectController.removeSEName);
			if(targetCharacterSummary != null)
			{
				if(Gatekeeper.removeCharacter(targetCharacterSummary.name))
				{
					LoadSceneController.instance.updateButtons();
					this.doClose();
				}
			}
		}

		public void onQuit()
		{
			SystemRoot.deadToQuit();
		}

		/// <summary>
		/// Publishes the save data through Universe.currentCharacterSaveData, covers the UI, and
		/// starts Universe.loadSystemScene as a coroutine on this component.
		/// </summary>
		private void doRestartPlay(CharacterSaveData csd)
		{
			Universe.currentCharacterSaveData = csd;

			UIRoot.setCover(true);

			this.StartCoroutine(Universe.loadSystemScene());
		}
	}
}
