using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Sits on the main camera and holds its resting local position; the camera is put back there
    /// after every frame, so whoever moves the base (UIFrameFitter) moves the camera.
    /// </summary>
    [DisallowMultipleComponent]
    public class CameraVibrationController : MonoBehaviour
    {
        #region variable

        private Vector3 _defaultLocalPosition;
        private bool isDefaultSet = false;

        #endregion

        #region method

        public Vector3 defaultLocalPosition
        {
            get
            {
                // Read before Awake (a camera built in the same frame), the current position is
                // the base.
                if (!isDefaultSet)
                {
                    return transform.localPosition;
                }
                return _defaultLocalPosition;
            }
            set
            {
                _defaultLocalPosition = value;
                isDefaultSet = true;
            }
        }

        private void Awake()
        {
            if (!isDefaultSet)
            {
                defaultLocalPosition = transform.localPosition;
            }
        }

        private void LateUpdate()
        {
            transform.localPosition = defaultLocalPosition;
        }

        #endregion
    }
}
