/*
 * Shows a saved toast, one at a time, through a static entry point backed by the most recently
 * awakened instance. The toast rises and fades in, then fades out and returns to its start
 * position.
 */
using UnityEngine;
using DG.Tweening;

namespace SyvoNo.Triglav {
    public class UISavedToastController : MonoBehaviour {
        private static bool isToasting = false;
        private static Vector2 startPosition;
        private static UISavedToastController _instance;
        public static UISavedToastController instance { get { return _instance; } }

        public UISavedToastController () { }

        private void Awake () {
            _instance = this;
            // A toast cut off by a scene change never completes, so a new instance unlocks.
            isToasting = false;

            startPosition = this.transform.localPosition;
        }

        /// <summary>
        /// Calls made while a toast is running are dropped. _instance must already exist, because
        /// its Awake supplies both the object and the start position.
        /// </summary>
        public static void doToast () {
            if (isToasting) {
                return;
            } else {
                isToasting = true;
            }

            var canvasGroup = _instance.GetComponent<CanvasGroup> ();

            _instance.transform.DOKill (false);
            canvasGroup.DOKill (false);
            _instance.transform.localPosition = startPosition;
            // Moves up 5 units from the current world Y over 2 seconds while alpha rises to 1. It
            // then fades out over 0.5 seconds before resetting the position and releasing the
            // lock.
            _instance.transform.DOMoveY (5f, 2f).SetRelative ().SetLoops (0).SetEase (Ease.OutQuad);
            canvasGroup.DOFade (1f, 2f).SetLoops (0).SetEase (Ease.OutQuad).OnComplete (() => {
                canvasGroup.DOFade (0f, 0.5f).SetLoops (0).SetEase (Ease.OutQuad).OnComplete (() => {
                    _instance.transform.localPosition = startPosition;
                    isToasting = false;
                });
            });
        }
    }
}
