using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Root of the System scene's UI. Its presence means "in game"; it holds the shared empty
    /// icon, the full-screen cover shown around floor loads, the input blocker and the hold
    /// pointer drawn while an inventory slot is held down.
    /// </summary>
    [DisallowMultipleComponent]
    public class UIRoot : MonoBehaviour
    {
        #region variable

        public Sprite emptySprite;
        /// <summary>
        /// Full-screen cover; shown while a floor loads.
        /// </summary>
        public CanvasGroup cover;
        /// <summary>
        /// Invisible full-screen group that only swallows input while a purchase runs.
        /// </summary>
        public CanvasGroup interactionBlocker;
        /// <summary>
        /// Filled image that shows how long an inventory slot has been held.
        /// </summary>
        public Image holdPointer;

        private static UIRoot _instance;

        #endregion

        #region method

        public static UIRoot instance
        {
            get
            {
                return _instance;
            }
        }

        private void Awake()
        {
            _instance = this;

            if (interactionBlocker != null)
            {
                setInteractionBlocker(false);
            }
            if (holdPointer != null)
            {
                CommonHelper.updateHoldPointer(holdPointer, false, Vector2.zero, 0f);
            }
        }

        public static void setCover(bool isEnable)
        {
            if (_instance != null && _instance.cover != null)
            {
                CommonHelper.setEnableCanvasGroup(_instance.cover, isEnable);
            }
        }

        public static void setInteractionBlocker(bool isEnable)
        {
            if (_instance != null && _instance.interactionBlocker != null)
            {
                // Stays invisible; only raycasts and interaction are switched.
                CommonHelper.setEnableInteractableCanvasGroup(_instance.interactionBlocker, isEnable);
            }
        }

        /// <summary>
        /// Sets the item's icon from the item library's pictures, or the empty sprite when the
        /// name is not there. A hidden (fully transparent) image is made visible.
        /// </summary>
        public static IEnumerator loadItemIcon(string iconName, Image image)
        {
            Sprite sprite = null;
            if (!string.IsNullOrEmpty(iconName) && ItemLiblary.pictures != null && ItemLiblary.pictures.ContainsKey(iconName))
            {
                sprite = ItemLiblary.pictures[iconName];
            }
            else if (_instance != null)
            {
                sprite = _instance.emptySprite;
            }

            if (image != null)
            {
                image.sprite = sprite;
                if (image.color.a <= 0f)
                {
                    image.color = Color.white;
                }
            }
            yield break;
        }

        /// <summary>
        /// progress runs 0..1; pos is a screen point inside rectTransform.
        /// </summary>
        public static void updateHoldPointer(RectTransform rectTransform, Vector2 pos, bool visible, float progress)
        {
            if (_instance != null && _instance.holdPointer != null)
            {
                CommonHelper.updateHoldPointer(_instance.holdPointer, rectTransform, pos, visible, progress);
            }
        }

        /// <summary>
        /// Closes every open panel at once, so the exit dialog is the only one on screen.
        /// </summary>
        public static void resetForceClosePanels()
        {
            if (UIItemInfoPanelController.instance != null && UIItemInfoPanelController.instance.isOpen)
            {
                UIItemInfoPanelController.instance.close();
            }
            if (UITreasuryBoxViewController.instance != null && UITreasuryBoxViewController.instance.isOpen)
            {
                UITreasuryBoxViewController.instance.close();
            }
            if (UIShopPanelController.instance != null && UIShopPanelController.instance.isOpen)
            {
                UIShopPanelController.instance.doClose();
            }
            if (UIStoragePanelController.instance != null && UIStoragePanelController.instance.isOpen)
            {
                UIStoragePanelController.instance.doClose();
            }
            if (UIStorageExpansionPanelController.instance != null && UIStorageExpansionPanelController.instance.isOpen)
            {
                UIStorageExpansionPanelController.instance.doClose();
            }
            if (UIRecordPanelController.instance != null && UIRecordPanelController.instance.isOpen)
            {
                UIRecordPanelController.instance.doClose();
            }
            if (UIOptionPanelController.instance != null && UIOptionPanelController.instance.isOpen)
            {
                UIOptionPanelController.instance.close();
            }
            if (UIQuickGuidePanelController.instance != null && UIQuickGuidePanelController.instance.isOpen)
            {
                UIQuickGuidePanelController.instance.doClose();
            }
            if (UIEventCardController.instance != null && UIEventCardController.instance.isOpen)
            {
                UIEventCardController.instance.doClose();
            }
            if (UIPauseController.instance != null && UIPauseController.instance.isOpen)
            {
                UIPauseController.instance.close();
            }
            if (UIStatsPanelController.instance != null && UIStatsPanelController.instance.isOpen)
            {
                UIStatsPanelController.instance.forceClose();
            }
        }

        #endregion
    }
}
