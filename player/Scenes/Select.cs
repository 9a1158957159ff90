/*
 * Registers the character select scene under its name and build index, and gives the engine a
 * build step for it. That step first makes the shared universe, store and audio library objects,
 * then one canvas holding the title, six slot buttons and the class dropdown that
 * LoadSceneController works with. The panels follow: slot adding, the character panel, the pending
 * dialog, data transfer, the debug panel and the wait cover. The data transfer panel's fields,
 * buttons and messages are wired into its controller.
 */
using SyvoNo.Triglav;
using UnityEngine;
using UnityEngine.UI;

namespace Triglav.Player
{
    /// <summary>
    /// The character select scene, build index 2 (where BootUp goes and the game's "quit" returns):
    /// six slot buttons and the class dropdown (LoadSceneController), the character panel, the
    /// purchase panels, the data transfer panel, the debug code field, the store and the UI sounds.
    /// </summary>
    public static class SelectScene
    {
        public const string Name = "CharacterSelect";
        public const int BuildIndex = 2;

        public static void register()
        {
            // The scene's contents come from build, passed here as the callback.
            Engine.RegisterScene(Name, BuildIndex, build);
        }

        static void build()
        {
            BootScenes.universe();
            Dialogs.store();
            Dialogs.audioLibrary(null);

            GameObject canvas = Kit.Canvas(null, Name);
            Kit.Mark(canvas, "Character select");
            Transform t = canvas.transform;
            Kit.Label(t, "Title", "Choose a character", "キャラクターを選んでください");

            LoadSceneController load = canvas.AddComponent<LoadSceneController>();
            Transform slots = Kit.Node(t, "Slots").transform;
            load.characterButtons = new Button[6];
            // The bound is the array's length, so there are six buttons: i = 0 makes "Slot1" and i
            // = 5 makes "Slot6".
            for (int i = 0; i < load.characterButtons.Length; i++)
            {
                load.characterButtons[i] = Kit.Button(slots, "Slot" + (i + 1), "");
            }
            // Its options (the classes) are filled by LoadSceneController.
            load.classDropdown = Kit.Node(t, "ClassDropdown").AddComponent<Dropdown>();
            // The caption label is a child of the dropdown, and a Dropdown writes the text of the
            // selected option into its captionText.
            load.classDropdown.captionText = Kit.Label(load.classDropdown.transform, "Caption", "");

            UICharacterSlotAddController slotAdd = Dialogs.slotAddPanel(t);
            // The panel is built on the line above because the button needs that panel's doOpen.
            Kit.Button(t, "AddSlot", "Add a slot", slotAdd.doOpen, "スロット追加");

            Dialogs.characterPanel(t, false);
            Dialogs.pendingDialog(t);
            // Built before its button for the same reason: the button takes transfer.doOpen.
            UIDataTransferPanelController transfer = dataTransferPanel(t);
            Kit.Button(t, "DataTransfer", "Data transfer", transfer.doOpen, "データ引き継ぎ");
            Dialogs.debugPanel(t, t);
            Dialogs.waitCover(t);
        }

        /// <summary>The e-mail and password fields, Upload, Download, the four messages and Close.</summary>
        static UIDataTransferPanelController dataTransferPanel(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "DataTransferPanel", "Data transfer", false, "データ引き継ぎ");
            Transform t = cg.transform;
            UIDataTransferPanelController d = cg.gameObject.AddComponent<UIDataTransferPanelController>();
            d.emailInput = Kit.Input(t, "Email");
            d.passInput = Kit.Input(t, "Password");
            Kit.Button(t, "Upload", "Upload", d.onUploadButton, "アップロード");
            Kit.Button(t, "Download", "Download", d.onDownloadButton, "ダウンロード");
            d.messageInvalidEmail = Kit.Label(t, "InvalidEmail", "The e-mail address is not valid.", "メールアドレスが正しくありません。").gameObject;
            d.messageUploadNotYet = Kit.Label(t, "UploadNotYet", "Uploading is not possible yet: seven days must pass after an upload.", "前回のアップロードから7日間はアップロードできません。").gameObject;
            d.messageComplete = Kit.Label(t, "Complete", "Completed.", "完了しました。").gameObject;
            // The failure message is a node with a fixed label and a separate Code label. The
            // controller can write a result code into resultCodeText while the words before it
            // stay as they are.
            d.messageFailed = Kit.Node(t, "Failed");
            Kit.Label(d.messageFailed.transform, "Message", "The transfer failed, code", "引き継ぎに失敗しました。コード");
            d.resultCodeText = Kit.Label(d.messageFailed.transform, "Code", "");
            Kit.Button(t, "Close", "Close", d.doClose, "閉じる");
            return d;
        }
    }
}
