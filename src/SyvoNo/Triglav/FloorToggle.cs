/*
 * Shows one of two views, open or closed, and animates between them with DOTween scale tweens.
 * setOpen stores the state and calls updateView, which grows the view for the new state from zero
 * to its saved scale and shrinks the other to zero before hiding it. Colliders on the views stay
 * off while a tween runs and come back only when an opening tween ends. When an exclusive toggle
 * opens, it closes every other open exclusive toggle under the same root.
 */
using UnityEngine;
using DG.Tweening;

namespace SyvoNo.Triglav {
    public class FloorToggle : MonoBehaviour {
        public bool isExclude = true;
        public bool isOpen;

        public GameObject closeView;
        public GameObject openView;
        
        public AudioClip openSE;
        public AudioClip closeSE;
        
        private const float _openDuration = 0.3f;
        private const float _closeDuration = 0.2f;

        private Ease _openEase = Ease.OutBack;
        private Ease _closeEase = Ease.OutExpo;

        private Vector3 defaultScale_closeView;
        private Vector3 defaultScale_openView;
        
        /// <summary>
        /// Saved before any tween changes the scale, because a view can be shrunk to zero and needs
        /// its real size to grow back to.
        /// </summary>
        private void Awake() {
            defaultScale_closeView = closeView.transform.localScale;
            defaultScale_openView = openView.transform.localScale;
        }

        private void OnEnable() {
            init();            
        }

        /// <summary>
        /// Sets the views without animation, so a re-enabled toggle shows its current state at
        /// once.
        /// </summary>
        private void init() {
            closeView.SetActive(!isOpen);
            openView.SetActive(isOpen);
        }

        public void updateView() {
            if(closeView != null) {
                doOpen(closeView, defaultScale_closeView, !isOpen);
            }
            if(openView != null) {
                doOpen(openView, defaultScale_openView, isOpen);
            }

            if(isOpen) {
                doExcluding();
                if(openSE != null) {
                    Universe.GlobalStartCoroutine(CommonHelper.audioUIPlayOneShot(openSE, transform));
                }
            }else {
                if(closeSE != null) {
                    Universe.GlobalStartCoroutine(CommonHelper.audioUIPlayOneShot(closeSE, transform));
                }
            }
        }

        private void doOpen(GameObject target, Vector3 to, bool isOpen) {
            // Kills any running tween on this view first so its OnComplete never fires; otherwise
            // a closing tween stopped early could still deactivate a view that is now opening.
            target.transform.DOKill();

            // The view must be active to be seen during either tween; a closing view is hidden
            // only in onCloseComplete.
            target.SetActive(true);

            if(isOpen) {
                setColliderEnable(target, false);
                target.transform.localScale = Vector3.zero;
                target.transform.DOScale(to, _openDuration)
                    .SetEase(_openEase)
                    .OnComplete(() => {
                        onOpenComplete(target);
                    })
                ;
            }else {
                setColliderEnable(target, false);
                target.transform.DOScale(Vector3.zero, _openDuration)
                    .SetEase(_closeEase)
                    .OnComplete(() => {
                        onCloseComplete(target);
                    })
                ;
            }
        }

        private void onOpenComplete(GameObject target) {
            setColliderEnable(target, true);
        }

        private void onCloseComplete(GameObject target) {
            target.SetActive(false);
        }

        private void setColliderEnable(GameObject target, bool isEnable) {
            Collider2D c = target.GetComponent<Collider2D>();
            if(c != null) {
                c.enabled = isEnable;
            }
        }

        public void setOpen(bool isOpen) {
            this.isOpen = isOpen;
            updateView();
        }
        
        private void doExcluding() {
            if(isExclude) {
                // Searches from transform.root, so toggles anywhere in the same hierarchy take
                // part; the other toggle's setOpen(false) does not exclude further, since
                // doExcluding runs only on opening.
                FloorToggle[] tgs = transform.root.GetComponentsInChildren<FloorToggle>();
                foreach(FloorToggle tg in tgs) {
                    if(tg != this) {
                        if(tg.isOpen && tg.isExclude) {
                            tg.setOpen(false);
                        }
                    }
                }
            }
        }
    }
}
