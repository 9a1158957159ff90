using System;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Everything saved for one character, written as JSON by Gatekeeper. The summary fields come
    /// from CharacterSummaryBase; CharacterSummary.update copies the list values from here.
    /// </summary>
    [Serializable]
    public class CharacterSaveData : CharacterSummaryBase
    {
        #region variable

        public string lastFloorName = string.Empty;
        public int enterIndex = 0;
        public long experience = 0;
        public long gold = 0;
        public long kill = 0;
        public float playTime = 0f;
        public bool isRIP = false;

        /// <summary>
        /// Inventory slots: item id (empty for a free slot), equipped and locked state by index.
        /// </summary>
        public string[] items;
        public bool[] equiped;
        public bool[] locked;

        /// <summary>
        /// The character's flags as FlagController.convertBitArrayToStr writes them.
        /// </summary>
        public string[] flagData = new string[8];
        public CharacterRecordData records = new CharacterRecordData();

        /// <summary>
        /// Day of the last event card shown (0 = never) and whether it was completed.
        /// </summary>
        public int lastEventDay = 0;
        public bool lastEventComplete = false;

        #endregion

        #region method

        /// <summary>
        /// For the JSON reader.
        /// </summary>
        public CharacterSaveData() { }

        /// <summary>
        /// A new character: it starts at the base floor with its class's initial inventory and
        /// counters.
        /// </summary>
        public CharacterSaveData(string version, string id, string name, Universe.PlayerClass playerClass)
        {
            createDataVersion = version;
            this.id = id;
            this.name = name;
            this.playerClass = playerClass;
            creatDateTime = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss");
            lastFloorName = "floor00";

            switch (playerClass)
            {
                case Universe.PlayerClass.Axe:
                    items = (string[])AxeMasterInitial.items.Clone();
                    equiped = (bool[])AxeMasterInitial.equiped.Clone();
                    experience = AxeMasterInitial.experience;
                    gold = AxeMasterInitial.gold;
                    kill = AxeMasterInitial.kill;
                    break;

                case Universe.PlayerClass.Dagger:
                    items = (string[])DaggerMasterInitial.items.Clone();
                    equiped = (bool[])DaggerMasterInitial.equiped.Clone();
                    experience = DaggerMasterInitial.experience;
                    gold = DaggerMasterInitial.gold;
                    kill = DaggerMasterInitial.kill;
                    break;

                default:
                    items = (string[])SwordMasterInitial.items.Clone();
                    equiped = (bool[])SwordMasterInitial.equiped.Clone();
                    experience = SwordMasterInitial.experience;
                    gold = SwordMasterInitial.gold;
                    kill = SwordMasterInitial.kill;
                    break;
            }

            locked = new bool[items.Length];
        }

        #endregion
    }
}
