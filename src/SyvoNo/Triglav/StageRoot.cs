/*
 * Scene root for a stage: it registers itself as the static instance and sets up item drops and a
 * marker container. If the system scene hasn't been loaded yet, it records the current scene name
 * and loads "System" instead. It also converts screen points to stage positions and looks up
 * player entry points.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

#pragma warning disable 0618

namespace SyvoNo.Triglav
{
    [DisallowMultipleComponent]
    public class StageRoot : MonoBehaviour
    {
        public bool canStartFloor;
        public PlayerEntry[] entrys;
        public int forceReviveEntryPointIndex = -1;
        public GameObject fixedBackgroundPrefab;

        /// <summary>　ドロップ（アイテム落とし、ゴールド落とし).  </summary>
        public ItemDropController itemDropper = new ItemDropController();

        static StageRoot _instance;
        public static StageRoot instance { get { return _instance; } }

        void Awake()
        {
            // The instance is set before init, so it is assigned even when init leaves early to
            // load the System scene.
            _instance = this;
            init();
        }

        void init()
        {
            if (SystemRoot.instance == null)
            {
                // Remembers which floor was opened directly, then switches to the System scene,
                // skipping the drop and marker setup.
                FloorController.currentFloorName = SceneManager.GetActiveScene().name;
                SceneManager.LoadScene("System");
                return;
            }

            itemDropper.init();

            makeMarkerTray();
        }

        private static RectTransform _markerTray;

        public static RectTransform MarkerTray
        {
            get { return _markerTray; }
        }

        void makeMarkerTray()
        {
            // Creates a RectTransform child of the stage with the same size, anchored and pivoted
            // at the top-left. DontSave keeps it out of saved scenes.
            GameObject go = new GameObject("Markers", typeof(RectTransform));
            go.hideFlags = HideFlags.DontSave;
            _markerTray = go.transform as RectTransform;

            RectTransform stageRectT = GetComponent<RectTransform>();
            _markerTray.SetParent(stageRectT);
            _markerTray.sizeDelta = stageRectT.sizeDelta;
            _markerTray.anchorMin = new Vector2(0f, 1f);
            _markerTray.anchorMax = new Vector2(0f, 1f);
            _markerTray.pivot = new Vector2(0f, 1f);
            _markerTray.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Uses Camera.main to map a screen point onto the stage's RectTransform plane.
        /// </summary>
        public static Vector3 screenPointToStagePosition(Vector2 point)
        {
            RectTransform rT = _instance.transform as RectTransform;
            Vector3 retPos;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rT, point, Camera.main, out retPos);
            return retPos;
        }

        /// <summary>
        /// A negative index returns the first entry, and an empty array returns null. Any other
        /// index is used directly.
        /// </summary>
        public static PlayerEntry getPlayerEntry(int index)
        {
            PlayerEntry ret = null;
            if (_instance.entrys.Length > 0)
            {
                ret = _instance.entrys[0];
                if (index >= 0)
                {
                    ret = _instance.entrys[index];
                }
            }
            return ret;
        }
    }
}
