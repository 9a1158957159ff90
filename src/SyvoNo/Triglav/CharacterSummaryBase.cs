/*
 * Identity fields shared by character summaries and serialized with them: the two version strings,
 * id, name, class and creation time string.
 */
namespace SyvoNo.Triglav
{
    //--------------------------------------------------------------------------------------------------------------
    [System.Serializable]
    public class CharacterSummaryBase
    {
        public string createDataVersion = string.Empty;
        public string lastUpdateDataVersion = string.Empty;
        public string id;
        public string name;
        public Universe.PlayerClass playerClass;
        public string creatDateTime;
    }
}
