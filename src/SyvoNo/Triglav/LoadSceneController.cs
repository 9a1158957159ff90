using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// The character select scene: one button per character slot. A slot with a saved character
    /// opens that character's panel (start, delete, revive); a free slot makes a new character of
    /// the class chosen in the class dropdown (Sword without one).
    /// </summary>
    [DisallowMultipleComponent]
    public class LoadSceneController : MonoBehaviour
    {
        #region variable

        /// <summary>
        /// One button per slot, up to the 6 slots there can be; each has a Text child for its
        /// label. Buttons beyond the slot count are hidden.
        /// </summary>
        public Button[] characterButtons;
        /// <summary>
        /// Optional; its value is the Universe.PlayerClass of a new character.
        /// </summary>
        public Dropdown classDropdown;
        /// <summary>
        /// Name of a new character; {0} is the slot number (1..6).
        /// </summary>
        public string defaultNameFormat = "Player {0}";
        public string emptySlotText = "NEW";
        public string ripText = "R.I.P.";

        /// <summary>
        /// The saved character shown on each button, null for a free slot.
        /// </summary>
        private CharacterSummary[] slotSummaries = new CharacterSummary[0];

        private static LoadSceneController _instance;

        #endregion

        #region method

        public static LoadSceneController instance
        {
            get
            {
                return _instance;
            }
        }

        private void Awake()
        {
            _instance = this;
        }

        private void Start()
        {
            if (classDropdown != null && classDropdown.options.Count == 0)
            {
                classDropdown.AddOptions(new List<string>(Enum.GetNames(typeof(Universe.PlayerClass))));
            }

            if (characterButtons != null)
            {
                for (int i = 0; i < characterButtons.Length; i++)
                {
                    int slotIndex = i;
                    characterButtons[i].onClick.AddListener(() => onCharacterButton(slotIndex));
                }
            }

            updateButtons();
        }

        /// <summary>
        /// Saved characters fill the slots from the first, oldest first; the rest up to the slot
        /// count are free. A saved character is always shown, even past the slot count.
        /// </summary>
        public void updateButtons()
        {
            if (characterButtons == null)
            {
                return;
            }

            List<CharacterSummary> summaries = new List<CharacterSummary>(Gatekeeper.loadCharactersSummury().characters.Values);
            summaries.Sort((a, b) =>
            {
                int c = string.CompareOrdinal(a.creatDateTime, b.creatDateTime);
                return (c != 0) ? c : string.CompareOrdinal(a.name, b.name);
            });

            int slotCount = Universe.getCharacterSlotCount();
            slotSummaries = new CharacterSummary[characterButtons.Length];
            for (int i = 0; i < characterButtons.Length; i++)
            {
                Button button = characterButtons[i];
                CharacterSummary summary = (i < summaries.Count) ? summaries[i] : null;
                slotSummaries[i] = summary;

                button.gameObject.SetActive(summary != null || i < slotCount);

                Text label = button.GetComponentInChildren<Text>(true);
                if (label != null)
                {
                    label.text = (summary != null) ? makeLabel(summary) : emptySlotText;
                }
            }
        }

        private string makeLabel(CharacterSummary summary)
        {
            string label = summary.name + "  " + summary.playerClass.ToString();
            string floor = CommonHelper.makeFloorName(summary.lastFloorName);
            if (!string.IsNullOrEmpty(floor))
            {
                label += "  " + floor;
            }
            if (summary.isRIP)
            {
                label += "  " + ripText;
            }
            return label;
        }

        private void onCharacterButton(int slotIndex)
        {
            if (slotIndex < slotSummaries.Length && slotSummaries[slotIndex] != null)
            {
                if (UICharacterDeleteResurrectController.instance != null)
                {
                    UICharacterDeleteResurrectController.instance.doOpen(slotSummaries[slotIndex]);
                }
            }
            else
            {
                createCharacter(slotIndex);
            }
        }

        /// <summary>
        /// Saves a new character (summary first, so the save also updates it) and lists it.
        /// </summary>
        private void createCharacter(int slotIndex)
        {
            Universe.PlayerClass playerClass = Universe.PlayerClass.Sword;
            if (classDropdown != null && Enum.IsDefined(typeof(Universe.PlayerClass), classDropdown.value))
            {
                playerClass = (Universe.PlayerClass)classDropdown.value;
            }

            CharacterSaveData data = new CharacterSaveData(Application.version, Guid.NewGuid().ToString("N"), makeFreeName(slotIndex), playerClass);

            CharacterSummary summary = new CharacterSummary();
            summary.copyFrom(data);
            Gatekeeper.saveCharacterSummary(summary);
            Gatekeeper.saveCharacterData(data);

            updateButtons();
        }

        /// <summary>
        /// The slot's default name, or the next number up when a character already has it
        /// (characters are kept by name).
        /// </summary>
        private string makeFreeName(int slotIndex)
        {
            SaveDataSet sd = Gatekeeper.loadCharactersSummury();
            int number = slotIndex + 1;
            string name = string.Format(defaultNameFormat, number);
            while (sd.characters.ContainsKey(name))
            {
                number++;
                name = string.Format(defaultNameFormat, number);
            }
            return name;
        }

        /// <summary>
        /// Makes the saved character the current one and starts the System scene; an unknown id
        /// does nothing.
        /// </summary>
        public void doLoadCharacter(string characterId)
        {
            CharacterSaveData data = Gatekeeper.loadCharacterData(characterId);
            if (data == null)
            {
                return;
            }

            Universe.currentCharacterSaveData = data;
            // Run through Universe, since loading the System scene unloads this one.
            Universe.GlobalStartCoroutine(Universe.loadSystemScene());
        }

        #endregion
    }
}
