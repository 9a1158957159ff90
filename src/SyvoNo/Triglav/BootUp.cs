using UnityEngine;
using UnityEngine.SceneManagement;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Start-up of the Boot scene: records the first installed version, takes the game clock from
    /// the server, applies pending flag patches to every saved character, then waits for the
    /// install check and goes on to the character select scene, or to the licence error scene when
    /// the check failed.
    /// </summary>
    [DisallowMultipleComponent]
    public class BootUp : MonoBehaviour
    {
        #region variable

        /// <summary>
        /// Build index of the character select scene (the scene UIExitDialogController returns
        /// to).
        /// </summary>
        private const int characterSelectSceneIndex = 2;
        private const string lvlErrorSceneName = "LVLError";

        private bool isSceneRequested = false;

        private static BootUp _instance;

        #endregion

        #region method

        public static BootUp instance
        {
            get
            {
                return _instance;
            }
        }

        private void Awake()
        {
            _instance = this;

            Gatekeeper.checkFirstInstallVersion();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Runs after every Awake of the scene, so the Patcher holds its list by now.
        /// </summary>
        private void Start()
        {
            // The game clock is taken from the server once, before anything reads it.
            Universe.GlobalStartCoroutine(Gatekeeper.createTriglavTime());
            if (Patcher.instance != null)
            {
                Patcher.doPatch();
            }
        }

        /// <summary>
        /// Reported by GooglePlayInstallCheck whether or not the check passed; only the first
        /// report moves on.
        /// </summary>
        public void onLVLCheckComplete()
        {
            if (isSceneRequested)
            {
                return;
            }
            isSceneRequested = true;

            if (GooglePlayInstallCheck.isCheckPassed)
            {
                SceneManager.LoadSceneAsync(characterSelectSceneIndex);
            }
            else
            {
                SceneManager.LoadScene(lvlErrorSceneName);
            }
        }

        #endregion
    }
}
