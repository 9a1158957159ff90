namespace SyvoNo.Triglav
{
    /// <summary>
    /// A long kept masked in memory (the value XOR a key that changes on every write), so the plain
    /// number cannot be found by scanning memory. A class on purpose: CommonStats links one counter
    /// into several FloatParameterSets, and they must all see its changes.
    /// </summary>
    public class EncedLong
    {
        #region variable

        private static readonly System.Random keyMaker = new System.Random();

        private long key;
        private long enced;

        #endregion

        #region method

        public EncedLong(long value)
        {
            write(value);
        }

        public long read()
        {
            return enced ^ key;
        }

        public void add(long value)
        {
            write(read() + value);
        }

        public void sub(long value)
        {
            write(read() - value);
        }

        private void write(long value)
        {
            key = keyMaker.NextInt64();
            enced = value ^ key;
        }

        #endregion
    }
}
