using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// The game-wide object: kept across scene loads (DontDestroyOnLoad) with InputController on
    /// the same GameObject. It holds the state shared by all scenes: the language, the character
    /// being played, the current BGM, and the user's character and storage slot counts.
    /// Only the first Universe is kept; one that arrives with a later scene destroys itself.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(InputController))]
    public class Universe : MonoBehaviour
    {
        public enum PlayerClass
        {
            Sword,
            Axe,
            Dagger
        }

        #region variable

        private const string systemSceneName = "System";

        private static Universe _instance;
        public static Universe instance { get { return _instance; } }

        /// <summary>
        /// True once Awake has set up the instance and the language.
        /// </summary>
        public static bool initialized = false;
        public static bool isUserControllEnabled = true;

        public static CharacterSaveData currentCharacterSaveData;
        public static PlayerClass currentPlayerClass;
        public static BGMController.BGMController_DataSet currentBGM;
        /// <summary>
        /// AudioSource priority of the BGM: 0, the highest, so it is never the voice dropped.
        /// </summary>
        public static int BGMPriority = 0;

        private static SystemLanguage _language;
        private static bool isLanguageLoaded = false;

        /// <summary>
        /// Height of the inventory strip under the frame, in canvas units.
        /// </summary>
        public float inventryHeight = 400f;
        /// <summary>
        /// Orthographic camera size for a 9:16 screen; UIFrameFitter scales it for taller ones.
        /// </summary>
        public float cameraDefaultSize = 320f;
        /// <summary>
        /// Stage extent in world units; set25D divides y by stageSize.y for the depth.
        /// </summary>
        public Vector2 stageSize = new Vector2(1000f, 1000f);
        /// <summary>
        /// Editor only: a date text that replaces the game clock (empty = the real clock).
        /// </summary>
        public string debugTriglavTime = string.Empty;

        #endregion

        #region method

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);
            Language = Gatekeeper.loadLanguage();
            initialized = true;
        }

        #region language

        /// <summary>
        /// The language texts are shown in, read from the saved option on first use. Setting it
        /// does not save it; the option panel saves with Gatekeeper.saveLanguage.
        /// </summary>
        public static SystemLanguage Language
        {
            get
            {
                if (!isLanguageLoaded)
                {
                    Language = Gatekeeper.loadLanguage();
                }
                return _language;
            }
            set
            {
                _language = value;
                isLanguageLoaded = true;
            }
        }

        public SystemLanguage language
        {
            get { return Language; }
        }

        #endregion

        #region coroutine and scene

        /// <summary>
        /// Runs the routine on the Universe object, so it goes on when the caller's floor is
        /// unloaded.
        /// </summary>
        public static Coroutine GlobalStartCoroutine(IEnumerator routine)
        {
            return _instance.StartCoroutine(routine);
        }

        /// <summary>
        /// Loads the System scene in place of the loaded ones; set currentCharacterSaveData first,
        /// since SystemRoot starts that character (or a debug one when it is null).
        /// </summary>
        public static IEnumerator loadSystemScene()
        {
            AsyncOperation op = SceneManager.LoadSceneAsync(systemSceneName, LoadSceneMode.Single);
            while (!op.isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Called after the local save was wiped or replaced: the character in play is forgotten.
        /// </summary>
        public static void clearUserData()
        {
            currentCharacterSaveData = null;
            currentPlayerClass = default(PlayerClass);
        }

        /// <summary>
        /// Resources path of each class's player prefab: "Player/SwordMaster", "Player/AxeMaster",
        /// "Player/DaggerMaster".
        /// </summary>
        public static string playerPrefabName(PlayerClass playerClass)
        {
            switch (playerClass)
            {
                case PlayerClass.Axe: return "Player/AxeMaster";
                case PlayerClass.Dagger: return "Player/DaggerMaster";
                default: return "Player/SwordMaster";
            }
        }

        #endregion

        #region slots

        public static int getCharacterSlotCount()
        {
            return Gatekeeper.loadUserCommonStatus().characterSlotCount;
        }

        /// <summary>
        /// Adds one character slot; false, adding nothing, when the maximum is reached.
        /// </summary>
        public static bool doAddCharacterSlot()
        {
            UserCommonStatus ucs = Gatekeeper.loadUserCommonStatus();
            if (ucs.characterSlotCount >= UserCommonStatus.CharacterSlotMax)
            {
                return false;
            }

            ucs.characterSlotCount++;
            Gatekeeper.saveUserCommonStatus(ucs);
            return true;
        }

        public static int getStorageSlotCount()
        {
            return Gatekeeper.loadUserCommonStatus().storageSlotCount;
        }

        /// <summary>
        /// Adds addSlotCount storage slots; false, adding nothing, when the count is not positive
        /// or the total would pass the maximum.
        /// </summary>
        public static bool doStorageAddSlot(int addSlotCount)
        {
            UserCommonStatus ucs = Gatekeeper.loadUserCommonStatus();
            if (addSlotCount <= 0 || ucs.storageSlotCount + addSlotCount > UserCommonStatus.StorageSlotMax)
            {
                return false;
            }

            ucs.storageSlotCount += addSlotCount;
            Gatekeeper.saveUserCommonStatus(ucs);
            return true;
        }

        #endregion

        /// <summary>
        /// Canvas units per screen pixel on each axis: the scaler's reference resolution over the
        /// screen size (1 on a screen of the reference size).
        /// </summary>
        public static Vector2 UIScreenScale(CanvasScaler canvasScaler)
        {
            if (canvasScaler == null)
            {
                return Vector2.one;
            }

            Vector2 reference = canvasScaler.referenceResolution;
            return new Vector2(reference.x / Screen.width, reference.y / Screen.height);
        }

        #endregion
    }
}
