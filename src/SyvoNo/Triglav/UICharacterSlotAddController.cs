/*
 * Dialog for buying an extra character slot through IAP_Manager. doOpen refreshes the price and
 * the OK button's state, hides the result dialog and shows the panel. onStartPurchaseButton shows
 * the wait cover and starts the purchase. The three result handlers hide the cover again and show
 * the success, cancel or failure message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class UICharacterSlotAddController : MonoBehaviour
    {
		#region  variable

		public Text priceText = null;                                               //価格表示テキストフィールド
		public Button okButton = null;                                              //ダイアログOKボタン
        public CanvasGroup responseDialog = null;				//購入処理完了ダイアログ
		public Text responceText_complete = null;  //終了時表示テキスト
        public Text responceText_cancel = null;       //キャンセル時のオプション 表示テキスト
        public Text responceText_failed = null;         //購入処理失敗

		#endregion

		#region constants

		public string offlineText_jp = "未接続";

        public string offlineText_en = "Offline";

		#endregion

		#region  variable

		/// <summary>
		/// The last instance to wake is the one returned by instance.
		/// </summary>
		static UICharacterSlotAddController _instance;
		private string characterSlotLocalizedPrice;

        #endregion
		#region unity method

		/// <summary>
		/// singleton
		/// </summary>
		public static UICharacterSlotAddController instance
        {
            get
            {
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// Only waits until the IAP manager exists and has initialized; it does nothing afterwards.
        /// </summary>
        IEnumerator Start()
        {
            while (IAP_Manager.instance == null)
            {
                yield return null;
            }

            while (!IAP_Manager.instance.initialized)
            {
                yield return null;
            }
        }

        #endregion
        #region pubulc method

        public void doOpen()
        {
            init();

            CommonHelper.setEnableCanvasGroup(responseDialog, false);    //購入処理完了ダイアログを隠す

            CanvasGroup cg = GetComponent<CanvasGroup>();
            CommonHelper.setEnableCanvasGroup(cg, true);
        }

        public void doClose()
        {
            CommonHelper.setEnableCanvasGroup(responseDialog, false);

            CanvasGroup cg = GetComponent<CanvasGroup>();
            CommonHelper.setEnableCanvasGroup(cg, false);
        }

        #endregion
        #region private method

        private void init()
        {
            setupAddCharacterSlotPrice();
        }
        #endregion

        #region game method

        /// <summary>
        /// キャラクタースロット追加価格セットアップ
        /// </summary>
        private void setupAddCharacterSlotPrice()
        {
            // A purchase is allowed only when the IAP manager is initialized and its
            // initialization did not fail.
            bool isCanPurchase = (IAP_Manager.instance.initialized && !IAP_Manager.instance.initFaild);

            // The localized price is fetched even when offline but is shown only when purchasing
            // is possible; otherwise the offline label appears and OK is disabled.
            characterSlotLocalizedPrice = IAP_Manager.instance.getLocalizedPriceString("character_slot");
            priceText.text = (isCanPurchase) ? characterSlotLocalizedPrice : selectOfflineText();
            okButton.interactable = isCanPurchase;

            // While purchasing is unavailable, each opening asks the manager to retry
            // initialization.
            if (!isCanPurchase)
            {
                //購入処理初期化
                IAP_Manager.instance.retryInitializePurchasing();
            }

        }

        private string selectOfflineText()
        {
            string ret;
            // Japanese gets the Japanese label; every other language gets the English one.
            switch (Universe.instance.language)
            {
                case SystemLanguage.Japanese:
                    ret = offlineText_jp;
                    break;
                default:
                    ret = offlineText_en;
                    break;
            }

            return ret;
        }

        public bool checkCanAddCharacterSlot()
        {
            int cnt = Universe.getCharacterSlotCount();
            // The limit is 6 slots, so a count of 5 allows another and 6 does not.
            return (cnt < 6);
        }

        public void cancelPurchaseByError()
        {
            setUIWaitCover(false);
            // Passing Unknown selects the generic failure message.
            responseDisp(false, PurchaseFailureReason.Unknown);
        }
        public void onStartPurchaseButton()
        {
            setUIWaitCover(true);
            IAP_Manager.instance.doAddCharacterSlotPurchase();
        }

        public bool onCharacterSlotAddPurchased()
        {
            bool ret = false;

            // If adding the slot fails, the buttons are not updated and the failure message is
            // shown.
            if (Universe.doAddCharacterSlot())
            {
                LoadSceneController.instance.updateButtons();
                ret = true;
            }

            setUIWaitCover(false);
            responseDisp(ret, PurchaseFailureReason.Unknown);

            return ret;
        }
        public void onCharacterSlotAddPurchaseFaild(PurchaseFailureReason purchaseFailureReason)
        {
            setUIWaitCover(false);
            responseDisp(false, purchaseFailureReason);

        }

        /// <summary>
        /// キャラクタースロット追加購入完了時の処理状況を表示
        /// </summary>
        private void responseDisp(bool isComplete, PurchaseFailureReason failureReason)
        {
            // All three messages are hidden first so that exactly one is visible afterwards.
            responceText_complete.gameObject.SetActive(false);  //完了表示
            responceText_cancel.gameObject.SetActive(false);  //キャンセル表示
            responceText_failed.gameObject.SetActive(false);  //購入処理失敗表示

            if (isComplete)
            {
                responceText_complete.gameObject.SetActive(true);   //完了表示
            }
            else
            {
                // Only a user cancellation gets the cancel text; every other reason shows the
                // failure text.
                if (failureReason == PurchaseFailureReason.UserCancelled)
                {
                    responceText_cancel.gameObject.SetActive(true);  //キャンセル表示
                }
                else
                {
                    responceText_failed.gameObject.SetActive(true); //購入処理失敗表示

                }
            }

            CommonHelper.setEnableCanvasGroup(responseDialog, true);
        }

        /// <summary>
        /// Returns whether a wait cover existed; the callers here ignore the result.
        /// </summary>
        static private bool setUIWaitCover(bool isEnable)
        {
            if (UIWaitCoverController.instance != null)
            {
                UIWaitCoverController.instance.isOpen = isEnable;
                return true;
            }
            return false;
        }


        #endregion

    }
}
