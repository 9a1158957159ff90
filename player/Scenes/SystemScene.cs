using SyvoNo.Triglav;
using UnityEngine;
using UnityEngine.UI;

namespace Triglav.Player
{
    /// <summary>
    /// The System scene (build index 4), loaded by name: the root object "SystemRoot" (SystemRoot,
    /// FloorController) holding the camera, the BGM player, the UI sounds and the whole UI canvas;
    /// beside it the Universe and the store. The floors are loaded into it additively.
    /// </summary>
    public static class SystemScene
    {
        public const string Name = "System";
        public const int BuildIndex = 4;

        public static void register()
        {
            Engine.RegisterScene(Name, BuildIndex, build);
        }

        static void build()
        {
            BootScenes.universe();
            Dialogs.store();

            GameObject root = new GameObject("SystemRoot");
            SystemRoot systemRoot = root.AddComponent<SystemRoot>();
            systemRoot.adminDebuggerPlayerClass = Universe.PlayerClass.Sword;
            root.AddComponent<FloorController>();

            camera(root.transform);
            bgm(root.transform);
            Dialogs.audioLibrary(root.transform);
            canvas(root.transform);
        }

        /// <summary>The main camera: orthographic (its size set by UIFrameFitter), with the vibration base.</summary>
        static void camera(Transform parent)
        {
            GameObject go = Kit.Obj(parent, "Main Camera");
            go.transform.localPosition = new Vector3(0f, 0f, -10f);
            go.tag = "MainCamera";
            Camera cam = go.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 320f;
            go.AddComponent<CameraVibrationController>();
            go.AddComponent<AudioListener>();
        }

        static void bgm(Transform parent)
        {
            GameObject go = Kit.Obj(parent, "BGM");
            BGMController bgm = go.AddComponent<BGMController>();
            bgm.BGMAudioMixerGroup = Prefabs.bgmGroup;
            bgm.BGMRoot = Kit.Obj(go.transform, "Tracks").transform;
        }

        static void canvas(Transform parent)
        {
            GameObject canvas = Kit.Canvas(parent, "Canvas");
            Transform t = canvas.transform;
            UIRoot ui = canvas.AddComponent<UIRoot>();
            ui.emptySprite = Kit.Sprite("Empty");

            // The layout UIFrameFitter sizes: the stage frame over the inventory strip.
            UIFrameFitter fitter = canvas.AddComponent<UIFrameFitter>();
            fitter.frame = (RectTransform)Kit.Node(t, "Frame").transform;
            fitter.bottom = (RectTransform)Kit.Node(t, "Bottom").transform;
            fitter.stageTouchArea = (RectTransform)Kit.Node(t, "StageTouchArea").transform;
            // The touch area keeps the frame's width.
            UILinkFitter link = fitter.stageTouchArea.gameObject.AddComponent<UILinkFitter>();
            link.parent = fitter.frame;
            link.isFitScaleWidth = true;

            Panels.hud(t);
            Panels.inventory(t);
            GameObject focus = Kit.Node(t, "ItemFocus");
            ItemFocusBlinkController blink = focus.AddComponent<ItemFocusBlinkController>();
            blink.focusPrefab = Prefabs.focusFinger();
            blink.blockPrefab = Prefabs.focusFinger();

            Panels.stats(t);
            Panels.manualStats(t);
            Panels.eventCard(t);
            Panels.itemInfo(t);
            Panels.shop(t);
            Panels.storage(t);
            Panels.treasuryBoxView(t);
            Panels.records(t);
            Panels.options(t);
            Panels.pause(t);
            Panels.quickGuide(t);

            Dialogs.characterPanel(t, true);
            Dialogs.storageExpansionPanel(t);
            Dialogs.pendingDialog(t);
            Dialogs.exitDialog(t);
            Panels.savedToast(t);
            Dialogs.waitCover(t);

            // The cover shown while a floor loads, the input blocker of purchases, the hold pointer.
            ui.cover = Kit.Panel(t, "Cover", "Loading", false, "ロード中");
            ui.interactionBlocker = Kit.Group(t, "Blocker", false);
            ui.holdPointer = Kit.Image(t, "HoldPointer", Kit.Sprite("HoldPointer"));
        }
    }
}
