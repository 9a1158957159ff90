/*
 * Runs the paid reset boost for a living character, as a singleton registered in Awake. The
 * character panel passes in its button through initResetBoostButton, which stores the summary and
 * enables the button only if the character's saved flags pass checkFlags. A purchase goes through
 * IAP_Manager or, in debug bypass mode, is applied at once. doResetBoost then sets patchFlags,
 * clears the flags of lasting buff items not listed in exceptLastingBuffItemIDs, zeroes four
 * item-use records, and saves. currentCharacterSummary is the shared state every step reads, and
 * doClose clears it.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
	public class UIResetBoostController : MonoBehaviour
	{
		public CanvasGroup responseDialog;
		public Text responceText_complete;
		public Text responceText_cancel;
		public Text responceText_failed;

		public Button resetBoostByMoneyButton;

		public string offlineText_jp = "OFFLINE";
		public string offlineText_en = "OFFLINE";

		public Text resetBoostPriceText;

		private const string buttonSEName = "button";

		/// <summary>
		/// Item IDs whose lasting buff flags doResetLastingBuffs leaves set.
		/// </summary>
		public string[] exceptLastingBuffItemIDs;

		/// <summary>
		/// checkFlags decide whether the boost is offered; patchFlags are the flags doResetBoost
		/// sets.
		/// </summary>
		public FlagController_FlagDataSet[] checkFlags;
		public FlagController_FlagDataSet[] patchFlags;

		private Button _resetBoostButton;

		private CharacterSummary currentCharacterSummary;

		private static UIResetBoostController _instance = null;

		private string resetBoostLocalizedPrice;

		public static UIResetBoostController instance
		{
			get
			{
				return UIResetBoostController._instance;
			}
		}

		void Awake()
		{
			UIResetBoostController._instance = this;
		}

		private static void doButtonTapSE(string seName)
		{
			if(!string.IsNullOrEmpty(seName) && UIAudioLibrary.instance != null)
			{
				UIAudioLibrary.instance.doPlay(seName);
			}
		}

		public void initResetBoostButton(CharacterSummary characterSummary, Button resetBoostButton)
		{
			this._resetBoostButton = resetBoostButton;

			// doClose runs after the new button is stored, so it hides that button and clears the
			// old summary. The summary must be assigned afterwards, or it would be wiped.
			this.doClose();

			this.currentCharacterSummary = characterSummary;
			this._resetBoostButton.gameObject.SetActive(!characterSummary.isRIP);

			// Dead characters get a hidden, disabled button, and checkCharacter is never called
			// for them because && stops at !isRIP.
			this._resetBoostButton.interactable = !characterSummary.isRIP && this.checkCharacter();
		}

		private bool checkCharacter()
		{
			// Decodes the character's saved flag strings into a BitArray sized to
			// FlagController.flags, then tests it with CheckFlags_OR against checkFlags.
			System.Collections.BitArray flags = new System.Collections.BitArray(FlagController.flags.Length);
			CharacterSaveData chrData = Gatekeeper.loadCharacterData(this.currentCharacterSummary.id);
			FlagController.convertStrToBitArray(chrData.flagData, flags);

			return FlagController.CheckFlags_OR(flags, this.checkFlags);
		}

		public void doOpen()
		{
			UIResetBoostController.doButtonTapSE(UIResetBoostController.buttonSEName);
			this.setupResetBoostPrice();
			CanvasGroup myCanvas = this.GetComponent<CanvasGroup>();
			if (myCanvas != null)
			{
				CommonHelper.setEnableCanvasGroup(myCanvas, true);
			}

			// レスポンスダイアログは常になし
			CommonHelper.setEnableCanvasGroup(this.responseDialog, false);
		}

		/// <summary>
		/// Fetches the localized price but shows it only while purchasing is initialized and has
		/// not failed. Otherwise it shows the offline text, disables the button and retries
		/// initialization.
		/// </summary>
		private void setupResetBoostPrice()
		{
			bool enableState = IAP_Manager.instance.initialized && !IAP_Manager.instance.initFaild;

			this.resetBoostLocalizedPrice = IAP_Manager.instance.getLocalizedPriceString("reset_boost");
			this.resetBoostPriceText.text = enableState ? this.resetBoostLocalizedPrice : this.selectOfflineText();

			this.resetBoostByMoneyButton.interactable = enableState;

			if(!enableState)
			{
				IAP_Manager.instance.retryInitializePurchasing();
			}
		}

		private string selectOfflineText()
		{
			string result;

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

		public void doClose()
		{
			CanvasGroup myCanvas = this.GetComponent<CanvasGroup>();
			if (myCanvas != null)
			{
				CommonHelper.setEnableCanvasGroup(myCanvas, false);
			}

			if (this._resetBoostButton != null)
			{
				this._resetBoostButton.gameObject.SetActive(false);
			}

			this.currentCharacterSummary = null;

			// レスポンスダイアログも閉じる
			CommonHelper.setEnableCanvasGroup(this.responseDialog, false);
		}

		/// <summary>
		/// Unlike doClose, this leaves the stored button and summary alone, so the dialog can be
		/// opened again for the same character.
		/// </summary>
		public void doCancel()
		{
			CanvasGroup myCanvas = this.GetComponent<CanvasGroup>();
			if (myCanvas != null)
			{
				CommonHelper.setEnableCanvasGroup(myCanvas, false);
			}

			// レスポンスダイアログも閉じる
			CommonHelper.setEnableCanvasGroup(this.responseDialog, false);
		}

		private static bool setUIWaitCover(bool isEnable)
		{
			if (UIWaitCoverController.instance != null)
			{
				UIWaitCoverController.instance.isOpen = isEnable;
				return true;
			}
			return false;
		}

		/// <summary>
		/// With no summary, this falls through to the cancelled message. In bypass mode the boost
		/// is applied and success is shown, without the store or the wait cover.
		/// </summary>
		public void onResetBoostButton()
		{
			if (this.currentCharacterSummary != null)
			{
				if (!IAP_Manager.debugBypassMode)
				{
					UIResetBoostController.setUIWaitCover(true);
					IAP_Manager.instance.doResetBoostPurchase();
				}
				else
				{
					this.doResetBoost();
					this.responseDisp(true, PurchaseFailureReason.Unknown);
				}
			}
			else
			{
				this.purchaseFaildResetBoostByMoney(PurchaseFailureReason.UserCancelled);
			}
		}

		/// <summary>
		/// Always reports success, even though doResetBoost does nothing when no summary is stored.
		/// </summary>
		public bool purchasedResetBoostByMoney()
		{
			this.doResetBoost();
			this.responseDisp(true, PurchaseFailureReason.Unknown);
			return true;
		}

		public void purchaseFaildResetBoostByMoney(PurchaseFailureReason purchaseFailureReason)
		{
			UIResetBoostController.setUIWaitCover(false);
			this.responseDisp(false, purchaseFailureReason);
		}

		public void doResetBoost()
		{
			UIResetBoostController.setUIWaitCover(false);
			if(this.currentCharacterSummary != null)
			{
				#region キャラクターデータ取得
				// Flags are decoded once, changed by patchFlags and doResetLastingBuffs, and
				// encoded back into a new eight-string array before the single save.
				System.Collections.BitArray flags = new System.Collections.BitArray(FlagController.flags.Length);
				string[] flagsText = new string[8];
				CharacterSaveData chrData = Gatekeeper.loadCharacterData(this.currentCharacterSummary.id);
				FlagController.convertStrToBitArray(chrData.flagData, flags);
				#endregion

				#region 重複ブーストの解除
				FlagController.SetFlags(flags, this.patchFlags);
				#endregion

				#region 継続型復刻アイテムの再購入可能化
				this.doResetLastingBuffs(flags);
				#endregion

				#region 使用回数のリセット
				resetRecords(chrData);
				#endregion

				#region キャラデータへの書き戻し
				FlagController.convertBitArrayToStr(flags, ref flagsText);
				chrData.flagData = flagsText;
				Gatekeeper.saveCharacterData(chrData, true);
				#endregion
			}
		}

		private void resetRecords(CharacterSaveData chrData)
		{
			// Zeroes the use counters for four named items on the loaded save data, which the
			// caller writes back.
			chrData.records.useElixir = 0L;
			chrData.records.useGiogan = 0L;
			chrData.records.useNectar = 0L;
			chrData.records.useHydrabrew = 0L;
		}

		private void doResetLastingBuffs(System.Collections.BitArray flags)
		{
			LastingBuffBase.BuffItemFlagIndexisDataSet[] buffItemFlags = ItemLiblary.instance.lastingBuffItems.buffItemsFlags;

			foreach(LastingBuffBase.BuffItemFlagIndexisDataSet currentBuffData in buffItemFlags)
			{
				// An item is skipped if its ID matches any entry in exceptLastingBuffItemIDs.
				// Otherwise every index in its flagIndexis is cleared, so indices 3 and 4 set
				// flags[3] and flags[4] to false.
				bool checkExcept = false;
				foreach(string exceptItemId in this.exceptLastingBuffItemIDs)
				{
					if(currentBuffData.itemID == exceptItemId)
					{
						#region 除外対象
						checkExcept = true;
						break;
						#endregion
					}
				}
				if(!checkExcept)
				{
					#region 通常対象
					foreach(int index in currentBuffData.flagIndexis)
					{
						flags[index] = false;
					}
					#endregion
				}
			}
		}

		/// <summary>
		/// Hides all three messages, then shows one and opens the response dialog: complete on
		/// success, cancel for UserCancelled, and failed for any other reason.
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
	}
}
