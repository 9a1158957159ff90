using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Cover shown while a purchase waits for the store; it hides and blocks the screen through
    /// the CanvasGroup on the same object. It starts closed.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class UIWaitCoverController : MonoBehaviour
    {
        #region variable

        private bool _isOpen = false;

        private static UIWaitCoverController _instance;

        #endregion

        #region method

        public static UIWaitCoverController instance
        {
            get
            {
                return _instance;
            }
        }

        public bool isOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                _isOpen = value;
                CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), value);
            }
        }

        private void Awake()
        {
            _instance = this;
            isOpen = false;
        }

        /// <summary>
        /// False when there is no wait cover in the loaded scenes.
        /// </summary>
        public static bool checkIsOpen()
        {
            return _instance != null && _instance.isOpen;
        }

        #endregion
    }
}
