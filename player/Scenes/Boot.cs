using SyvoNo.Triglav;
using UnityEngine;
using UnityEngine.UI;

namespace Triglav.Player
{
    /// <summary>
    /// The Boot scene (build index 0) and the licence error scene BootUp loads by name when the
    /// install check fails (index 1: Escape quits there, as UIExitDialogController does for 0 and 1).
    /// </summary>
    public static class BootScenes
    {
        public const string Boot = "Boot";
        public const string LVLError = "LVLError";

        public static void register()
        {
            Engine.RegisterScene(Boot, 0, buildBoot);
            Engine.RegisterScene(LVLError, 1, buildLVLError);
        }

        /// <summary>
        /// The game-wide Universe (with its InputController) first, then the flag patches, the
        /// install check and BootUp, which goes on to character select.
        /// </summary>
        static void buildBoot()
        {
            universe();

            Patcher patcher = new GameObject("Patcher").AddComponent<Patcher>();
            PatchDataSet patch = new PatchDataSet();
            patch.patchID = "patch-1.0.1-base-welcome";
            patch.version = "1.0.1";
            // Characters made before 1.0.1 count as welcomed on the base (the starter kit flag).
            patch.list = Kit.Flags(Kit.Flag(Floors.StarterKitFlag, true));
            patcher.patchList = new[] { patch };

            GameObject boot = new GameObject("Boot");
            boot.AddComponent<GooglePlayInstallCheck>().isUseInstallCheck = true;
            boot.AddComponent<BootUp>();
        }

        /// <summary>The Universe object every scene holds; the first one stays, later ones go.</summary>
        public static Universe universe()
        {
            GameObject go = new GameObject("Universe");
            return go.AddComponent<Universe>();
        }

        /// <summary>The licence error screen: its four messages (one shown) and a Quit button.</summary>
        static void buildLVLError()
        {
            universe();
            GameObject canvas = Kit.Canvas(null, "LVLError");
            Kit.Mark(canvas, "Licence error");
            LVLErrorController ctrl = canvas.AddComponent<LVLErrorController>();
            ctrl.notGooglePlayInstall = message(canvas.transform, "NotGooglePlayInstall", "This app was not installed from Google Play.", "Google Play からインストールされていません。");
            ctrl.notLicensed = message(canvas.transform, "NotLicensed", "This copy is not licensed.", "ライセンスが確認できません。");
            ctrl.connectionError = message(canvas.transform, "ConnectionError", "Could not connect to the licence server.", "ライセンスサーバーに接続できません。");
            ctrl.serverError = message(canvas.transform, "ServerError", "The licence server returned an error.", "ライセンスサーバーでエラーが発生しました。");
            Kit.Button(canvas.transform, "Quit", "Quit", ctrl.doQuit, "終了");
            Dialogs.exitDialog(canvas.transform);
        }

        static GameObject message(Transform parent, string name, string en, string jp)
        {
            GameObject go = Kit.Label(parent, name, en, jp).gameObject;
            go.SetActive(false);
            return go;
        }
    }
}
