/*
 * Pairs a floor number with English and Japanese names and formats the number for display.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    public struct FloorNameDataSet
    {
        public int number;
        public string en;
        public string jp;

        public FloorNameDataSet(int number, string en, string jp)
        {
            this.number = number;
            this.en = en;
            this.jp = jp;
        }

        public string getFloorNumberString()
        {
            // Non-negative numbers get two digits and negative ones become basement labels: 3
            // gives "03", 0 gives "00", -2 gives "B2".
            return (number >= 0) ? number.ToString("D2") : ("B" + Mathf.Abs(number).ToString());
        }
    }
}
