using SyvoNo.Triglav;
using UnityEngine;
using UnityEngine.UI;

namespace Triglav.Player
{
    /// <summary>
    /// The character select scene, build index 2 (where BootUp goes and the game's "quit" returns):
    /// six slot buttons and the class dropdown (LoadSceneController), the character panel, the
    /// purchase panels, the debug code field, the store and the UI sounds.
    /// </summary>
    public static class SelectScene
    {
        public const string Name = "CharacterSelect";
        public const int BuildIndex = 2;

        public static void register()
        {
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
            for (int i = 0; i < load.characterButtons.Length; i++)
            {
                load.characterButtons[i] = Kit.Button(slots, "Slot" + (i + 1), "");
            }
            // Its options (the classes) are filled by LoadSceneController.
            load.classDropdown = Kit.Node(t, "ClassDropdown").AddComponent<Dropdown>();
            load.classDropdown.captionText = Kit.Label(load.classDropdown.transform, "Caption", "");

            UICharacterSlotAddController slotAdd = Dialogs.slotAddPanel(t);
            Kit.Button(t, "AddSlot", "Add a slot", slotAdd.doOpen, "スロット追加");

            Dialogs.characterPanel(t, false);
            Dialogs.storageExpansionPanel(t);
            Dialogs.pendingDialog(t);
            Dialogs.debugPanel(t, t);
            Dialogs.waitCover(t);
        }
    }
}
