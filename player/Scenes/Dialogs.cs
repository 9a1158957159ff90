/*
 * Builds the panels that several scenes share: each public method makes a panel or object under
 * the given parent with Kit, adds its controller, fills the controller's fields with the labels
 * and buttons it creates, and returns the controller so the calling scene can keep or wire it.
 * Buttons are mostly bound here to controller methods. characterPanel also builds the reset boost
 * panel as its sibling and is its only opener. Labels carry English text and, where given, a
 * Japanese one.
 */
using SyvoNo.Triglav;
using UnityEngine;
using UnityEngine.UI;

namespace Triglav.Player
{
    /// <summary>
    /// The panels both the character select scene and the System scene hold: the character
    /// (delete / revive) panel with its reset boost panel, the purchase dialogs, the wait cover,
    /// the exit dialog, the debug code field, the store and the UI sounds.
    /// </summary>
    public static class Dialogs
    {
        /// <summary>The UI sound names the scenes' fields name.</summary>
        public static readonly string[] uiSounds =
        {
            "button", "remove", "equip", "potion", "puppet", "lock", "unlock", "move", "toInventory", "sell", "eventCard"
        };

        /// <summary>
        /// Creates the purchase manager as a root object with no parent, unlike the panels below.
        /// </summary>
        public static void store()
        {
            new GameObject("IAP_Manager").AddComponent<IAP_Manager>();
        }

        public static UIAudioLibrary audioLibrary(Transform parent)
        {
            GameObject go = Kit.Obj(parent, "UIAudio");
            UIAudioLibrary lib = go.AddComponent<UIAudioLibrary>();
            // The clip array matches uiSounds in length and order, so clip i carries name
            // uiSounds[i]: "button" sits at index 0 and "eventCard" at index 10, eleven clips in
            // all.
            lib.audioClips = new AudioClip[uiSounds.Length];
            for (int i = 0; i < uiSounds.Length; i++) lib.audioClips[i] = new AudioClip(uiSounds[i], 0.3f);
            return lib;
        }

        /// <summary>
        /// The exit dialog; its OK and Cancel listeners are added by the controller itself, so
        /// they are not wired here. Its cover fades in before the next scene loads.
        /// </summary>
        public static UIExitDialogController exitDialog(Transform parent)
        {
            // The cover is its own group beside the dialog under the same parent, not inside it,
            // so it can be shown while the dialog itself is hidden.
            CanvasGroup cover = Kit.Group(parent, "ExitCover", false);
            CanvasGroup cg = Kit.Panel(parent, "ExitDialog", "Exit", false, "終了");
            UIExitDialogController c = cg.gameObject.AddComponent<UIExitDialogController>();
            c.cover = cover;
            c.messageQuit = Kit.Label(cg.transform, "MessageQuit", "Quit the game?", "ゲームを終了しますか？").gameObject;
            c.messageLoad = Kit.Label(cg.transform, "MessageLoad", "Save and go back to the character select?", "セーブしてキャラクター選択に戻りますか？").gameObject;
            c.messageTitle = Kit.Label(cg.transform, "MessageTitle", "Back to the title?", "タイトルに戻りますか？").gameObject;
            // All three messages start inactive, so none of them shows until one is turned on.
            c.messageQuit.SetActive(false);
            c.messageLoad.SetActive(false);
            c.messageTitle.SetActive(false);
            // OK gets no handler and Cancel is given null, leaving both without listeners here.
            c.okButton = Kit.Button(cg.transform, "OK", "OK");
            c.cancelButton = Kit.Button(cg.transform, "Cancel", "Cancel", null, "キャンセル");
            return c;
        }

        public static UIWaitCoverController waitCover(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "WaitCover", "Please wait", false, "お待ちください");
            return cg.gameObject.AddComponent<UIWaitCoverController>();
        }

        /// <summary>
        /// The panel of a chosen character: its picture and numbers, Start, Resurrect (a
        /// purchase), Delete, Reset boosts, and Close / Quit. The reset boost panel beside it.
        /// </summary>
        public static UICharacterDeleteResurrectController characterPanel(Transform parent, bool inGame)
        {
            // inGame picks the title here and, further down, whether the last button is Quit or
            // Close.
            CanvasGroup cg = Kit.Panel(parent, "CharacterPanel", inGame ? "You died" : "Character", false, inGame ? "死亡しました" : "キャラクター");
            Transform t = cg.transform;
            UICharacterDeleteResurrectController c = cg.gameObject.AddComponent<UICharacterDeleteResurrectController>();
            // One preview set per class, so the frame can show a character of any of the three
            // classes.
            c.swordCharacterPrefabs = Prefabs.preview(Universe.PlayerClass.Sword);
            c.axeCharacterPrefabs = Prefabs.preview(Universe.PlayerClass.Axe);
            c.daggerCharacterPrefabs = Prefabs.preview(Universe.PlayerClass.Dagger);
            c.characterFrame = Kit.Node(t, "CharacterFrame").transform;
            c.characterNameText = Kit.Label(t, "Name", "");
            c.lastFloorText = Kit.Label(t, "LastFloor", "");
            c.expText = Kit.Label(t, "Exp", "");
            c.goldText = Kit.Label(t, "Gold", "");
            c.killText = Kit.Label(t, "Kill", "");
            c.startButton = Kit.Button(t, "Start", "Start", c.doPlayStart, "スタート");
            c.resurrectByMoneyButton = Kit.Button(t, "Resurrect", "Resurrect", c.onResurrectByMoneyButton, "復活");
            // The price label is a child of the Resurrect button, so it moves and hides along with
            // that button.
            c.resurrectPriceText = Kit.Label(c.resurrectByMoneyButton.transform, "Price", "");
            c.deleteButton = Kit.Button(t, "Delete", "Delete", c.onDeleteCharacterButton, "削除");
            // Created with no handler; its only listener is added below, once the reset panel
            // exists.
            c.resetBoostButton = Kit.Button(t, "ResetBoost", "Reset boosts", null, "ブーストリセット");
            // Only one of Quit (onQuit) and Close (doClose) is made; neither button is stored on
            // the controller.
            if (inGame)
            {
                Kit.Button(t, "Quit", "Quit", c.onQuit, "終了");
            }
            else
            {
                Kit.Button(t, "Close", "Close", c.doClose, "閉じる");
            }
            Kit.ResponseDialog(c, null);

            // The reset panel is built under the same parent as this panel, not inside it, so it
            // can be open while this panel is closed.
            UIResetBoostController reset = resetBoostPanel(parent);
            // This persistent listener is the only link from the character panel to the reset
            // panel.
            c.resetBoostButton.onClick.AddPersistentListener(reset.doOpen);
            return c;
        }

        static UIResetBoostController resetBoostPanel(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "ResetBoostPanel", "Reset boosts", false, "ブーストリセット");
            Transform t = cg.transform;
            UIResetBoostController r = cg.gameObject.AddComponent<UIResetBoostController>();
            Kit.Label(t, "Message", "Lasting boosts can be bought again after a reset.", "リセットすると継続ブーストを再び購入できます。");
            r.resetBoostByMoneyButton = Kit.Button(t, "Buy", "Reset", r.onResetBoostButton, "リセット");
            r.resetBoostPriceText = Kit.Label(t, "Price", "");
            Kit.Button(t, "Cancel", "Cancel", r.doCancel, "キャンセル");
            // The boosts of the lasting-buff items (items.json: flags 8000 to 8002) enable the reset.
            r.exceptLastingBuffItemIDs = new string[0];
            // The check covers flags 8000, 8001 and 8002, given without a value; no patch flags
            // are set.
            r.checkFlags = Kit.Flags(Kit.Flag(8000), Kit.Flag(8001), Kit.Flag(8002));
            r.patchFlags = Kit.None();
            Kit.ResponseDialog(r, null);
            return r;
        }

        public static UICharacterSlotAddController slotAddPanel(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "SlotAddPanel", "Add a character slot", false, "キャラクタースロット追加");
            Transform t = cg.transform;
            UICharacterSlotAddController s = cg.gameObject.AddComponent<UICharacterSlotAddController>();
            s.okButton = Kit.Button(t, "Buy", "Buy", s.onStartPurchaseButton, "購入");
            s.priceText = Kit.Label(t, "Price", "");
            Kit.Button(t, "Cancel", "Cancel", s.doClose, "キャンセル");
            // Unlike the other panels, this one passes its own doClose as the second argument to
            // ResponseDialog.
            Kit.ResponseDialog(s, s.doClose);
            return s;
        }

        public static UIStorageExpansionPanelController storageExpansionPanel(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "StorageExpansionPanel", "Storage slots", false, "倉庫拡張");
            Transform t = cg.transform;
            UIStorageExpansionPanelController s = cg.gameObject.AddComponent<UIStorageExpansionPanelController>();
            // Six tiers, +5 to +100; each price label is parented to its own button, and each
            // button calls the buy method of matching size.
            s.buttonAdd5 = Kit.Button(t, "Add5", "+5", s.onBuySlotAdd5);
            s.price5 = Kit.Label(s.buttonAdd5.transform, "Price", "");
            s.buttonAdd10 = Kit.Button(t, "Add10", "+10", s.onBuySlotAdd10);
            s.price10 = Kit.Label(s.buttonAdd10.transform, "Price", "");
            s.buttonAdd20 = Kit.Button(t, "Add20", "+20", s.onBuySlotAdd20);
            s.price20 = Kit.Label(s.buttonAdd20.transform, "Price", "");
            s.buttonAdd30 = Kit.Button(t, "Add30", "+30", s.onBuySlotAdd30);
            s.price30 = Kit.Label(s.buttonAdd30.transform, "Price", "");
            s.buttonAdd50 = Kit.Button(t, "Add50", "+50", s.onBuySlotAdd50);
            s.price50 = Kit.Label(s.buttonAdd50.transform, "Price", "");
            s.buttonAdd100 = Kit.Button(t, "Add100", "+100", s.onBuySlotAdd100);
            s.price100 = Kit.Label(s.buttonAdd100.transform, "Price", "");
            Kit.Button(t, "Close", "Close", s.doClose, "閉じる");
            // The offline cover lies inside this panel and starts with false, holding only its
            // Offline label.
            s.offlineCover = Kit.Group(t, "OfflineCover", false);
            Kit.Label(s.offlineCover.transform, "Message", "Offline", "オフライン");
            Kit.ResponseDialog(s, null);
            return s;
        }

        public static UIIAPPendindDialogController pendingDialog(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "PendingDialog", "Purchase completed", false, "購入が完了しました");
            Transform t = cg.transform;
            UIIAPPendindDialogController d = cg.gameObject.AddComponent<UIIAPPendindDialogController>();
            // Two message sets, storage slots and character slot; both start inactive so the
            // controller can turn on the one that fits.
            d.storageSlotAddMessageSet = Kit.Node(t, "StorageSlots");
            Kit.Label(d.storageSlotAddMessageSet.transform, "Message", "Storage slots were added.", "倉庫スロットが追加されました。");
            // The count label starts empty and is left to be filled in later.
            d.storageAddSlotParam = Kit.Label(d.storageSlotAddMessageSet.transform, "Count", "");
            d.storageSlotAddMessageSet.SetActive(false);
            d.characterSlotAddMessageSet = Kit.Node(t, "CharacterSlot");
            Kit.Label(d.characterSlotAddMessageSet.transform, "Message", "A character slot was added.", "キャラクタースロットが追加されました。");
            d.characterSlotAddMessageSet.SetActive(false);
            Kit.Button(t, "OK", "OK", d.doClose);
            return d;
        }

        /// <summary>
        /// The debug code field (closed); the button that shows it sets its group as a scene's
        /// button would set the CanvasGroup's properties.
        /// </summary>
        public static DebugUIController debugPanel(Transform parent, Transform openerParent)
        {
            // The title has no Japanese text, unlike the other panels.
            CanvasGroup cg = Kit.Panel(parent, "DebugPanel", "Debug code", false);
            DebugUIController d = cg.gameObject.AddComponent<DebugUIController>();
            d.codeInput = Kit.Input(cg.transform, "Code");
            // Ending an edit in the code field calls onEndEnterCode.
            d.codeInput.onEndEdit.AddPersistentListener(d.onEndEnterCode);
            Kit.Button(cg.transform, "Close", "Close", d.doClose);
            // The opener goes under openerParent, outside this panel. Its lambda captures cg and
            // opens the group directly through Kit.SetGroup, without going through the controller.
            Kit.Button(openerParent, "Debug", "Debug", () => Kit.SetGroup(cg, true));
            return d;
        }
    }
}
