/*
 * Moves the player between floors, where each floor is a Unity scene loaded additively, one at a
 * time. The static fields hold which floor is loaded, its entry index and whether a load is
 * running, and other classes read them. loadFloor is the main path. It covers the screen, then
 * either unloads the current floor or, on the first call, loads the player prefab. It then parks
 * the player out of sight, loads the new scene, places the player at the requested entry and
 * rebuilds the camera-attached background. Finally it saves and shows a toast, except on that
 * first load. canReturnToBase and doReturnToBase send the player back to the floor recorded in the
 * save data.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace SyvoNo.Triglav
{
    public class FloorController : MonoBehaviour
    {

        /// <summary>
        /// Empty means no floor scene is loaded; loadFloor uses this to choose between unloading
        /// the old floor and loading the player for the first time.
        /// </summary>
        public static string currentFloorName = string.Empty;
        public static int currentEntryIndex = 0;
        /// <summary>
        /// Guards loadFloor. A call made while another load is running finishes at once without
        /// doing anything; it is not queued.
        /// </summary>
        public static bool isLoading = false;
        private static FloorController _instance;
        private GameObject fixedBGInst = null;
        /// <summary>
        /// Added to the instantiated background's local z under the camera, so a prefab at local z
        /// 0 ends up at 50.
        /// </summary>
        private static float fixedBGPosZ = 50.0f;

        #region method

        public static FloorController instance
        {
            get
            {
                return _instance;
            }
        }
        
        private void Awake()
        {
            // The last FloorController to wake becomes the one every static caller reaches.
            _instance = this;
        }
        
        /// <summary>
        /// Clears the floor name and loading flag but leaves currentEntryIndex as it was.
        /// </summary>
        public static void reset()
        {
            currentFloorName = string.Empty;
            isLoading = false;
        }

        /// <summary>
        /// フロアのロード
        /// </summary>
        /// <param name="floorName">移行フロア名</param>
        public IEnumerator loadFloor(Universe.PlayerClass playerClass, string floorName, int entryIndex)
        {
            if (!isLoading)
            {
                isLoading = true;
                bool isBoot = false;    // 初回プレイヤーロードの場合は、セーブしない

                UIRoot.setCover(true);

                Transform player;
                if (!string.IsNullOrEmpty(currentFloorName))
                {
                    // すでにシーンが読みこまれている、再度ロード
                    player = PlayerController.instance.transform;
                    // The player is parented into the floor scene by setEntryPosition, so it is
                    // moved under SystemRoot first; otherwise unloading that scene would destroy
                    // it.
                    player.SetParent(SystemRoot.instance.transform);
                    yield return StartCoroutine(unloadFloor(currentFloorName));
                    currentFloorName = string.Empty;
                }
                else
                {
                    // The enumerator is kept so that its last yielded value, the player Transform,
                    // can be read from Current after the coroutine finishes.
                    var coroutine = loadPlayer(playerClass);

                    yield return StartCoroutine(coroutine);

                    player = coroutine.Current as Transform;

                    Universe.currentPlayerClass = playerClass;

                    isBoot = true;
                }
                // Puts the player at y = -10000 while the new scene streams in, so it is not seen
                // at its old spot.
                setEscapePosition(player);

                var co = SceneManager.LoadSceneAsync(floorName, LoadSceneMode.Additive);

                // 追加でロードし、プレイヤー以外のプレファブを配置しつつステージ表示(Updateでループ内で行う変数のフラグを初期化する)
                FlagController.clearWorkFlags();

                while (!co.isDone)
                {
                    yield return null;
                }

                // Set only after the scene has fully loaded, so the unload on the next call
                // targets a scene that really exists.
                currentFloorName = floorName;

                currentEntryIndex = entryIndex;

                if (UIStatsPanelController.instance != null)
                {
                    UIStatsPanelController.instance.updateFloor(floorName);
                }

                // Needs the new scene's StageRoot to provide an entry for entryIndex.
                setEntryPosition(player, entryIndex);

                setFixedBG();

                // 初回プレイヤーロードは、キャラクターデータはセーブしない
                if (!isBoot)
                {
                    // On the boot load isBoot is true, so nothing is saved and no toast is shown.
                    savePlayerData(floorName, entryIndex);
                }

                if (UIEventCardController.instance != null)
                {
                    UIEventCardController.instance.updateCurrentEventButton();
                }

                UIRoot.setCover(false);

                // 開始できれば、キャラクターデータをセーブして、メッセージを表示（初回プレイヤーロードでは、キャラクターデータはセーブしない）
                if (!isBoot)
                {
                    UISavedToastController.doToast();
                }

                isLoading = false;
            }
        }

        /// <summary>
        /// プレイヤーデータをセーブ
        /// </summary>
        void savePlayerData(string floorName, int entryIndex)
        {
            // Does nothing when no PlayerController exists.
            if (PlayerController.instance != null)
            {
                var data = PlayerController.instance.getUpdatedSaveData();

                // 初回以降のスタートポイント可能、
                // もしくはstartFloor自身なら、現在地を保存する（一つ目のフロアスタートを防ぐ）
                if (StageRoot.instance.canStartFloor)
                {
                    // The position is only overwritten when the stage allows starting there;
                    // otherwise the data is saved with its previous lastFloorName and enterIndex.
                    data.lastFloorName = floorName;
                    data.enterIndex = entryIndex;
                }
                // なければなにもしない（なにかしら問題があるか、通常のフロア）
                Gatekeeper.saveCharacterData(data);
            }
        }

        /// <summary>
        /// プレイヤーをロードして返す
        /// </summary>
        private IEnumerator loadPlayer(Universe.PlayerClass playerClass)
        {
            // Loads the prefab for the class asynchronously and polls it each frame until it is
            // done.
            var rr = Resources.LoadAsync<GameObject>(Universe.playerPrefabName(playerClass));

            while (!rr.isDone)
                yield return null;

            var player = rr.asset as GameObject;

            var name = player.name;
            // Instantiate appends "(Clone)" to the name, so the prefab's name is copied back onto
            // the instance.
            player = Instantiate(player);
            player.name = name;

            yield return player.transform;
        }

        /// <summary>
        /// 指定した位置にセットする
        /// </summary>
        private void setEntryPosition(Transform player, int index)
        {
            // プレイヤーをセットする

            PlayerEntry plEnt = StageRoot.getPlayerEntry(index);
            // Parenting under the entry's parent moves the player into the floor scene; it also
            // takes the entry's world position and facing.
            player.SetParent(plEnt.transform.parent);
            player.position = plEnt.transform.position;
            CharacterAnimationController animCtrl = player.GetComponent<CharacterAnimationController>();
            animCtrl.directionState = plEnt.direction;
        }

        /// <summary>
        /// プレイヤーを隠す位置にセットする
        /// </summary>
        private void setEscapePosition(Transform player)
        {
            player.position = new Vector3(0, -10000, 0);
        }

        /// <summary>
        /// fixedbackgroundをセットする
        /// </summary>
        private void setFixedBG()
        {
            // Removes the previous floor's background before a new one may be created, so at most
            // one exists under the camera.
            GameObject.Destroy(fixedBGInst);
            if (StageRoot.instance.fixedBackgroundPrefab != null)
            {
                fixedBGInst = GameObject.Instantiate(StageRoot.instance.fixedBackgroundPrefab, Camera.main.transform);
                fixedBGInst.name = StageRoot.instance.fixedBackgroundPrefab.name;
                // Keeps the prefab's x and y but pushes it along the camera's local z by
                // fixedBGPosZ.
                fixedBGInst.transform.localPosition = new Vector3(fixedBGInst.transform.localPosition.x, fixedBGInst.transform.localPosition.y, fixedBGInst.transform.localPosition.z + fixedBGPosZ);
            }
        }

        /// <summary>
        /// フロアのアンロード
        /// </summary>
        /// <param name="floorName">移行フロア名</param>
        public IEnumerator unloadFloor(string floorName)
        {
            // Polls each frame until the unload completes.
            var co = SceneManager.UnloadSceneAsync(floorName);
            while (!co.isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// True only when a saved floor name exists and differs from the current floor. For
        /// example, a saved "floor02" while on "floor05" gives true; a saved "floor05" gives false.
        /// </summary>
        public bool canReturnToBase()
        {
            bool ret = false;

            if (PlayerController.instance != null)
            {
                CharacterSaveData data = PlayerController.instance.getSaveData();

                string floor = data.lastFloorName;
                if (!string.IsNullOrEmpty(floor) && floor != currentFloorName)
                {
                    ret = true;
                }
            }

            return ret;
        }
        public void doReturnToBase()
        {
            CharacterSaveData data = PlayerController.instance.getSaveData();

            // Always enters at index 0, not at the saved enterIndex.
            Universe.GlobalStartCoroutine(loadFloor(data.playerClass, data.lastFloorName, 0));
        }

        #endregion
    }
}
