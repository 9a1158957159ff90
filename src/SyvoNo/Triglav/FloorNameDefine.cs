using System.Collections.Generic;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Number and display names of each floor, keyed by the floor's scene name ("floor00" is the
    /// base, "floor01" to "floor50" the floors of the tower).
    /// </summary>
    public static class FloorNameDefine
    {
        #region variable

        private const int floorMax = 50;

        public static readonly Dictionary<string, FloorNameDataSet> names = new Dictionary<string, FloorNameDataSet>();

        #endregion

        #region method

        static FloorNameDefine()
        {
            names.Add("floor00", new FloorNameDataSet(0, "Base", "拠点"));
            for (int i = 1; i <= floorMax; i++)
            {
                names.Add("floor" + i.ToString("00"), new FloorNameDataSet(i, "Floor " + i, i + "階"));
            }
        }

        #endregion
    }
}
