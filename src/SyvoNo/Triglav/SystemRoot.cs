/*
 * Boots the game scene. Awake registers the singleton and resets the static load state. Start
 * picks the floor to enter: the saved floor and entry, or a debug floor when there is no save
 * data. doLoadFloor then loads that floor, waits for the event card UI and opens it once. doRevive
 * restores the player after death by reloading a floor. The static state field is 0 before
 * loading, 1 during it and 2 after the event card opens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace SyvoNo.Triglav
{
    [DisallowMultipleComponent]
    public class SystemRoot : MonoBehaviour
    {

        #region variable

        public string forceStartFloor = string.Empty;
        public Universe.PlayerClass adminDebuggerPlayerClass;

        public static int state = 0;    //0:Init, 1:loading, 2:loaded

        private static SystemRoot _instance;

        const int quickGuideOpenCheckFlagIndex = 1600;

        #endregion

        #region method

        public static SystemRoot instance
        {
            get
            {
                return _instance;
            }
        }

        private void Awake()
        {
            // Every SystemRoot Awake also resets state and FloorController's static floor data.
            _instance = this;

            init();
        }

        private void Start()
        {
            bool isDebug = false;
            // No save data means the scene was started directly, so a debug character is created
            // and the floor comes from forceStartFloor, or "floor00", at entry 0.
            if (Universe.currentCharacterSaveData == null)
            {
                Universe.currentCharacterSaveData = new CharacterSaveData(Application.version, "", "AdminDebugger", adminDebuggerPlayerClass);
                isDebug = true;
            }

            FlagController.initialized = true;

            string floorName;
            int enterIndex = 0;
            if (isDebug)
            {
                floorName = (!string.IsNullOrEmpty(forceStartFloor)) ? forceStartFloor : "floor00";
            }
            else
            {
                floorName = Universe.currentCharacterSaveData.lastFloorName;
                enterIndex = Universe.currentCharacterSaveData.enterIndex;
            }

            StartCoroutine(doLoadFloor(floorName, enterIndex, Universe.currentCharacterSaveData.playerClass, isDebug));
        }

        private IEnumerator doLoadFloor(string floorName, int enterIndex, Universe.PlayerClass pcClass, bool isDebug)
        {
            state = 1;

            if (isDebug)
            {
                // Only the debug path runs this Gatekeeper step before loading.
                yield return Gatekeeper.createTriglavTime();
            }

            FloorController floorCtrl = FloorController.instance;
            // Yielding the enumerator directly runs the whole floor load inside this coroutine
            // before it continues.
            yield return floorCtrl.loadFloor(pcClass, floorName, enterIndex);

            //1フレーム以上かけないとStartが実行されない
            while (UIEventCardController.instance == null || !UIEventCardController.instance.initialized)
            {
                yield return new WaitForFixedUpdate();
            }

            yield return new WaitForSeconds(1.0f); // カットシーンはさみたいから

            //初回のみ、EventCard自動展開
            UIEventCardController.instance.doOpen();
            // Reached only after the event card UI exists, has initialized and the one-second wait
            // has passed.
            state = 2;
        }

        private static void init()
        {
            state = 0;
            FloorController.reset();
        }

        public void doRevive()
        {

            // 最終行動が何かと関係なく、最終セーブ位置からスタートする（出現時までさかのぼって空中から石畳に落ちないように）
            // 一つ前のフロアでもロードしなきゃいけない（というか他にしようがないよね）
            // やっぱカットシーンまで戻すのは修正ね。カットシーンに行かずに、危なくないentryまで戻す。

            if (string.IsNullOrEmpty(FloorController.currentFloorName))
            {
                // With no floor loaded, the saved floor and entry are used.
                CharacterSaveData data = PlayerController.instance.getSaveData();
                StartCoroutine(FloorController.instance.loadFloor(PlayerController.instance.playerClass, data.lastFloorName, data.enterIndex));
            }
            else
            {
                // Otherwise the current floor is reloaded at the current entry, unless the stage
                // sets a non-negative forced revive entry that exists in its entrys array.
                int reviveIndex = FloorController.currentEntryIndex;

                if (StageRoot.instance != null)
                {
                    if (StageRoot.instance.forceReviveEntryPointIndex >= 0)
                    {
                        if (StageRoot.instance.entrys != null && StageRoot.instance.entrys.Length > StageRoot.instance.forceReviveEntryPointIndex)
                        {
                            reviveIndex = StageRoot.instance.forceReviveEntryPointIndex;
                        }
                    }
                }

                StartCoroutine(FloorController.instance.loadFloor(PlayerController.instance.playerClass, FloorController.currentFloorName, reviveIndex));
            }

            // These run right after the load coroutine is started, not after it finishes.
            PlayerController.instance.stats.vitality.setCharge(1.0f);
            UIPlayerLifeBarController.quantity = 1f;    //ゲーム進行のため、プレイヤー操作は別途Animationで行うが、見た目のLifeBarは、animParameterを受け取るたびに決められた割合で回復してしまう運用なので、弊害を抑える。
            PlayerController.instance.stats.isDead = false;
        }

        public static void deadToQuit()
        {
            // Hands the quit flow to the exit dialog.
            UIExitDialogController.deadToQuit();
        }

        #endregion
    }
}
