/*
 * Handles backing out of a scene. Escape, while the wait cover is closed, or doBackProc calls
 * doOpenDialog, which for build indexes 0 to 3 goes straight to onClickOk with a target scene and
 * otherwise shows a confirmation with time paused. onClickOk ends play, restores time, and either
 * quits for target 0 or fades in the cover and loads the target scene. deadToQuit loads scene 2
 * through the static instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace SyvoNo.Triglav {
    public class UIExitDialogController : MonoBehaviour {
        private const int DeadToQuitSceneIndex = 2;

        public bool isOpen = false;

        public CanvasGroup cover;
        public GameObject messageQuit;
        public GameObject messageLoad;
        public GameObject messageTitle;
        public Button okButton;
        public Button cancelButton;

        /// <summary>
        /// 0 means quit the application; any other value is a build index to load.
        /// </summary>
        private int toScene = 0;
        
        private static UIExitDialogController _instance;
        public static UIExitDialogController instance {
            get {
                return _instance;
            }
        }
        
        private void Awake() {
            _instance = this;
        }
        
        private void LateUpdate() {
            if(Input.GetKeyDown(KeyCode.Escape) && !UIWaitCoverController.checkIsOpen()) {
                if(UIRoot.instance != null) {
                    UIRoot.resetForceClosePanels(); 
                }
                doOpenDialog();
            }
        }

        public void doBackProc() {
            doOpenDialog();
        }

        public void doOpenDialog() {
            isOpen = true;

            Scene activeScene = SceneManager.GetActiveScene();
            // Example: from scene 2 the target is 1, from 3 it is 2, and from 0 or 1 the app
            // quits; only scene 4 and above show the dialog.
            if (activeScene.buildIndex <= 1) {
                toScene = 0;
                onClickOk();
            } else if(activeScene.buildIndex == 2) {
                toScene = 1;
                onClickOk();
            } else if (activeScene.buildIndex == 3) {
                toScene = 2;
                onClickOk();
            }else {
                messageQuit.SetActive(false);
                messageLoad.SetActive(true);
                messageTitle.SetActive(false);
                toScene = 2;
                CanvasGroup cg = GetComponent<CanvasGroup>();
                CommonHelper.setEnableCanvasGroup(cg, true);
                // Time stays paused until onClickOk or onClickCancel sets it back to 1.
                Time.timeScale = 0;
            }
        }
        
        /// <summary>
        /// Listeners are added on enable and removed on disable, so a re-enabled dialog does not
        /// register them twice.
        /// </summary>
        private void OnEnable() {
            okButton.onClick.AddListener(onClickOk);
            cancelButton.onClick.AddListener(onClickCancel);
        }

        private void OnDisable() {
            okButton.onClick.RemoveListener(onClickOk);
            cancelButton.onClick.RemoveListener(onClickCancel);
        }

        private void onClickOk() {
            isOpen = false;
            if(PlayerController.instance) {
                PlayerController.instance.doQuitPlay();
            }
            // Set back to 1 before the fade starts, because the dialog path paused time.
            Time.timeScale = 1;

            if(toScene == 0) {
                Application.Quit();
            }else {
                CommonHelper.canvasGroupFader(cover, true, 0.8f, Ease.OutExpo)
                    .OnComplete(() => {
                        StartCoroutine(doLoadScene(toScene));
                    })
                ;
            }
        }
        
        private  static System.Collections.IEnumerator doLoadScene(int index)
        {
            // Kills every DOTween tween, including the finished cover fade, before the scene
            // changes.
            DOTween.KillAll();
            AsyncOperation ao = SceneManager.LoadSceneAsync(index);
            while (!ao.isDone)
            {
                yield return null;
            }
        }

        private void onClickCancel() {
            isOpen = false;
            Time.timeScale = 1;
            CanvasGroup cg = GetComponent<CanvasGroup>();
            CommonHelper.setEnableCanvasGroup(cg, false);
        }
        
        public static void deadToQuit() {
            // Uses the static instance, so one must have woken before this is called.
            _instance.StartCoroutine(doLoadScene(DeadToQuitSceneIndex));
        }
    }
}  
