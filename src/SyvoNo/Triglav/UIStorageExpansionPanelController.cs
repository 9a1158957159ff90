/*
 * Sells extra storage slots in packs of 5, 10, 20, 30, 50 and 100 through in-app purchases,
 * capping the total at 200 slots. doOpen hides the response dialog, sets up each pack button from
 * the remaining room and the purchase state, then opens the panel. isOpen has no field of its own;
 * it reads or sets the panel's CanvasGroup. Each buy handler raises the wait cover and requests
 * the purchase from IAP_Manager. The outcome comes back through onStorageAddSlotPurchased,
 * onStorageAddSlotPurchaseFaild or cancelPurchaseByError, each of which drops the cover and shows
 * the response dialog.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
	public class UIStorageExpansionPanelController : MonoBehaviour
	{
		public const int slotSellMin = 5;

		public Button buttonAdd5;

		public Button buttonAdd10;

		public Button buttonAdd20;

		public Button buttonAdd30;

		public Button buttonAdd50;

		public Button buttonAdd100;

		public Text price5;
		public Text price10;
		public Text price20;
		public Text price30;
		public Text price50;
		public Text price100;

		public CanvasGroup responseDialog;
		public Text responceText_complete;
		public Text responceText_cancel;
		public Text responceText_failed;

		public CanvasGroup offlineCover;

		private static UIStorageExpansionPanelController _instance = null;
		/// <summary>
		/// Reports open as the CanvasGroup's interactable flag; setting it enables or disables the
		/// group through CommonHelper.
		/// </summary>
		public bool isOpen
		{
			get
			{
				CanvasGroup myCanvas = this.GetComponent<CanvasGroup>();
				return myCanvas.interactable;
			}
			set
			{
				CanvasGroup myCanvas = this.GetComponent<CanvasGroup>();
				CommonHelper.setEnableCanvasGroup(myCanvas, value);
			}
		}

		public static UIStorageExpansionPanelController instance
		{
			get
			{
				return UIStorageExpansionPanelController._instance;
			}
		}

		void Awake()
		{
			UIStorageExpansionPanelController._instance = this;
		}

		public void doOpen()
		{
			// レスポンスダイアログは常になし
			CommonHelper.setEnableCanvasGroup(this.responseDialog, false);

			// ボタン生成
			this.createButtons();

			// 開く
			this.isOpen = true;
		}

		/// <summary>
		/// Notifies the storage panel before hiding, and removes the offline cover that
		/// createButtons may have shown.
		/// </summary>
		public void doClose()
		{
			// レスポンスダイアログは常になし
			CommonHelper.setEnableCanvasGroup(this.responseDialog, false);

			// 閉じる前処理
			UIStoragePanelController.instance.onSlotExpansionPanelEnd();
			// オフラインカバー解除
			CommonHelper.setEnableCanvasGroup(this.offlineCover, false);

			// 閉じる
			this.isOpen = false;
		}

		private void createButtons()
		{
			bool enableState = IAP_Manager.instance.initialized && !IAP_Manager.instance.initFaild;
			int nowCount = Universe.getStorageSlotCount();
			// With 175 slots now, remainingSlot is 25. The 5, 10 and 20 packs follow the purchase
			// state and get prices, while the 30, 50 and 100 packs are disabled and keep whatever
			// price text they had.
			int remainingSlot = 200 - nowCount;

			// A pack whose price text is unassigned is skipped entirely, leaving its button as it
			// was.
			if(this.price5 != null)
			{
				if(remainingSlot >= 5)
				{
					this.buttonAdd5.interactable = enableState;
					this.price5.text = IAP_Manager.instance.getLocalizedPriceString("storage_slot05");
				}
				else
				{
					this.buttonAdd5.interactable = false;
				}
			}

			if(this.price10 != null)
			{
				if(remainingSlot >= 10)
				{
					this.buttonAdd10.interactable = enableState;
					this.price10.text = IAP_Manager.instance.getLocalizedPriceString("storage_slot10");
				}
				else
				{
					this.buttonAdd10.interactable = false;
				}
			}

			if(this.price20 != null)
			{
				if(remainingSlot >= 20)
				{
					this.buttonAdd20.interactable = enableState;
					this.price20.text = IAP_Manager.instance.getLocalizedPriceString("storage_slot20");
				}
				else
				{
					this.buttonAdd20.interactable = false;
				}
			}

			if(this.price30 != null)
			{
				if(remainingSlot >= 30)
				{
					this.buttonAdd30.interactable = enableState;
					this.price30.text = IAP_Manager.instance.getLocalizedPriceString("storage_slot30");
				}
				else
				{
					this.buttonAdd30.interactable = false;
				}
			}

			if(this.price50 != null)
			{
				if(remainingSlot >= 50)
				{
					this.buttonAdd50.interactable = enableState;
					this.price50.text = IAP_Manager.instance.getLocalizedPriceString("storage_slot50");
				}
				else
				{
					this.buttonAdd50.interactable = false;
				}
			}

			if(this.price100 != null)
			{
				if(remainingSlot >= 100)
				{
					this.buttonAdd100.interactable = enableState;
					this.price100.text = IAP_Manager.instance.getLocalizedPriceString("storage_slot100");
				}
				else
				{
					this.buttonAdd100.interactable = false;
				}
			}

			// When offline, the cover blocks the panel and initialization is retried; the cover
			// stays up until doClose.
			if(!enableState)
			{
				CommonHelper.setEnableCanvasGroup(this.offlineCover, true);
				IAP_Manager.instance.retryInitializePurchasing();
			}
		}

		/// <summary>
		/// A pack that reaches exactly 200 is allowed, so 190 + 10 gives true and 190 + 20 gives
		/// false.
		/// </summary>
		public bool checkCanAddStorageSlot(int addSlotCount)
		{
			int nowCount = Universe.getStorageSlotCount();
			int transedCount = nowCount + addSlotCount;
			return transedCount <= 200;
		}

		/// <summary>
		/// Ends a pending purchase as a generic failure: drops the cover and shows the failed
		/// message.
		/// </summary>
		public void cancelPurchaseByError()
		{
			this.setUIWaitCover(false);
			this.responseDisp(false, PurchaseFailureReason.Unknown);
		}

		public void onBuySlotAdd5()
		{
			this.setUIWaitCover(true);
			if (!IAP_Manager.debugBypassMode)
			{
				IAP_Manager.instance.doStorageAddSlotPurchase(5);
			}
		}

		public void onBuySlotAdd10()
		{
			this.setUIWaitCover(true);
			if (!IAP_Manager.debugBypassMode)
			{
				IAP_Manager.instance.doStorageAddSlotPurchase(10);
			}
		}

		public void onBuySlotAdd20()
		{
			this.setUIWaitCover(true);
			if (!IAP_Manager.debugBypassMode)
			{
				IAP_Manager.instance.doStorageAddSlotPurchase(20);
			}
		}

		public void onBuySlotAdd30()
		{
			this.setUIWaitCover(true);
			if (!IAP_Manager.debugBypassMode)
			{
				IAP_Manager.instance.doStorageAddSlotPurchase(30);
			}
		}

		public void onBuySlotAdd50()
		{
			this.setUIWaitCover(true);
			if (!IAP_Manager.debugBypassMode)
			{
				IAP_Manager.instance.doStorageAddSlotPurchase(50);
			}
		}

		public void onBuySlotAdd100()
		{
			this.setUIWaitCover(true);
			if (!IAP_Manager.debugBypassMode)
			{
				IAP_Manager.instance.doStorageAddSlotPurchase(100);
			}
		}

		/// <summary>
		/// Slots are added through Universe.doStorageAddSlot, whose result is returned and decides
		/// between the complete and failed messages.
		/// </summary>
		public bool onStorageAddSlotPurchased(int addSlotCount)
		{
			bool result;
			result = Universe.doStorageAddSlot(addSlotCount);
			this.setUIWaitCover(false);
			responseDisp(result, PurchaseFailureReason.Unknown);
			return result;
		}

		public void onStorageAddSlotPurchaseFaild(PurchaseFailureReason failureReason)
		{
			this.setUIWaitCover(false);
			responseDisp(false, failureReason);
		}

		/// <summary>
		/// Hides all three messages and shows one: complete on success, cancel for UserCancelled,
		/// and failed for any other reason.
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

		/// <summary>
		/// Unlike the other panels, this also toggles UIRoot's interaction blocker, even when no
		/// wait cover exists. The return value only says whether the cover was found.
		/// </summary>
		private bool setUIWaitCover(bool isEnable)
		{
			UIRoot.setInteractionBlocker(isEnable);
			if (UIWaitCoverController.instance != null)
			{
				UIWaitCoverController.instance.isOpen = isEnable;
				return true;
			}
			return false;
		}
	}
}
