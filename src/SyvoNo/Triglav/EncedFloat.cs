using System;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// A float kept masked in memory like <see cref="EncedLong"/>: its bits XOR a key that changes
    /// on every write. Holds FloatParameterSet's charge and lower limit.
    /// </summary>
    public class EncedFloat
    {
        #region variable

        private static readonly Random keyMaker = new Random();

        private int key;
        private int enced;

        #endregion

        #region method

        public EncedFloat(float value)
        {
            write(value);
        }

        public float read()
        {
            return BitConverter.Int32BitsToSingle(enced ^ key);
        }

        public void write(float value)
        {
            key = keyMaker.Next(int.MinValue, int.MaxValue);
            enced = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        #endregion
    }
}
