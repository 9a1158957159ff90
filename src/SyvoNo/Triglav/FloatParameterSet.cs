using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// One live stat: a base value with flat and random additions and reductions and with bonuses
    /// that grow with the linked experience or kill counter. Every add… returns a handle (never 0,
    /// never reused) that the matching remove… takes back; an unknown or old handle, such as the 0
    /// an unset ItemController field holds, is ignored.
    /// The charge is a 0..1 fill of the total (1 = full vitality).
    /// </summary>
    public class FloatParameterSet
    {
        #region variable

        /// <summary>
        /// An exp or kill based bonus: it grows by 1 for every <c>max</c> counts until it reaches
        /// <c>value</c>, so it is full at a counter of value × max, the point where the item info
        /// gauge (counter / (value × max)) is full. A max of 0 or less gives the whole value at once.
        /// </summary>
        private struct BasedOnDataSet
        {
            public float value;
            public int max;

            public float math(long counter)
            {
                if (value == 0f) return 0f;
                if (max <= 0) return value;
                return value * Mathf.Clamp01((float)counter / (Mathf.Abs(value) * max));
            }
        }

        private float baseValue;
        private int lastHandle = 0;
        private float chargedZeroCharge = 0f;

        private readonly Dictionary<int, float> baseAdds = new Dictionary<int, float>();
        private readonly Dictionary<int, float> baseAddRandoms = new Dictionary<int, float>();
        private readonly Dictionary<int, float> baseReduces = new Dictionary<int, float>();
        private readonly Dictionary<int, float> baseReduceRandoms = new Dictionary<int, float>();
        private readonly Dictionary<int, BasedOnDataSet> basedOnExpAdds = new Dictionary<int, BasedOnDataSet>();
        private readonly Dictionary<int, BasedOnDataSet> basedOnKillAdds = new Dictionary<int, BasedOnDataSet>();

        public EncedFloat charge = new EncedFloat(1f);
        /// <summary>
        /// No total goes below this; no limit by default.
        /// </summary>
        public EncedFloat totalLowerLimit = new EncedFloat(float.NegativeInfinity);
        public EncedLong expInst;
        public EncedLong killInst;

        #endregion

        #region method

        public FloatParameterSet(float baseValue)
        {
            this.baseValue = baseValue;
        }

        #region add / remove

        public int addBaseAdd(float value)
        {
            return addTo(baseAdds, value);
        }

        public void removeBaseAdd(int handle)
        {
            baseAdds.Remove(handle);
        }

        /// <summary>
        /// A random extra of 0 up to value on each mathTotal.
        /// </summary>
        public int addBaseAddRandom(float value)
        {
            return addTo(baseAddRandoms, value);
        }

        public void removeBaseAddRandom(int handle)
        {
            baseAddRandoms.Remove(handle);
        }

        public int addBaseReduce(float value)
        {
            return addTo(baseReduces, value);
        }

        public void removeBaseReduce(int handle)
        {
            baseReduces.Remove(handle);
        }

        /// <summary>
        /// A random reduction of 0 up to value on each mathTotal.
        /// </summary>
        public int addBaseReduceRandom(float value)
        {
            return addTo(baseReduceRandoms, value);
        }

        public void removeBaseReduceRandom(int handle)
        {
            baseReduceRandoms.Remove(handle);
        }

        public int addBasedOnExpAdd(float value, int max)
        {
            return addTo(basedOnExpAdds, new BasedOnDataSet { value = value, max = max });
        }

        public void removeBasedOnExpAdd(int handle)
        {
            basedOnExpAdds.Remove(handle);
        }

        public int addBasedOnKillAdd(float value, int max)
        {
            return addTo(basedOnKillAdds, new BasedOnDataSet { value = value, max = max });
        }

        public void removeBasedOnKillAdd(int handle)
        {
            basedOnKillAdds.Remove(handle);
        }

        private int addTo<T>(Dictionary<int, T> list, T value)
        {
            lastHandle++;
            list.Add(lastHandle, value);
            return lastHandle;
        }

        #endregion

        #region total

        /// <summary>
        /// The total with one roll of the random parts, between mathTotalLow and mathTotalHigh.
        /// </summary>
        public float mathTotal()
        {
            float total = mathFixedTotal();
            float addRandom = sum(baseAddRandoms);
            float reduceRandom = sum(baseReduceRandoms);
            if (addRandom != 0f)
            {
                total += Random.Range(0f, addRandom);
            }
            if (reduceRandom != 0f)
            {
                total -= Random.Range(0f, reduceRandom);
            }
            return applyLowerLimit(total);
        }

        /// <summary>
        /// The total without the random parts.
        /// </summary>
        public float mathTotalLow()
        {
            return applyLowerLimit(mathFixedTotal());
        }

        /// <summary>
        /// The total with the random additions and reductions at their full amounts.
        /// </summary>
        public float mathTotalHigh()
        {
            return applyLowerLimit(mathFixedTotal() + sum(baseAddRandoms) - sum(baseReduceRandoms));
        }

        private float mathFixedTotal()
        {
            float total = baseValue + sum(baseAdds) - sum(baseReduces);
            total += mathBasedOn(basedOnExpAdds, expInst);
            total += mathBasedOn(basedOnKillAdds, killInst);
            return total;
        }

        private float applyLowerLimit(float total)
        {
            return Mathf.Max(total, totalLowerLimit.read());
        }

        private static float sum(Dictionary<int, float> list)
        {
            float total = 0f;
            foreach (float value in list.Values)
            {
                total += value;
            }
            return total;
        }

        private static float mathBasedOn(Dictionary<int, BasedOnDataSet> list, EncedLong counterInst)
        {
            long counter = counterInst != null ? counterInst.read() : 0L;
            float total = 0f;
            foreach (BasedOnDataSet basedOn in list.Values)
            {
                total += basedOn.math(counter);
            }
            return total;
        }

        #endregion

        #region charge

        public float getCharge()
        {
            return charge.read();
        }

        /// <summary>
        /// The charged amount: charge × the total without random parts (the current vitality).
        /// </summary>
        public float getCharged()
        {
            return getCharge() * mathTotalLow();
        }

        public void setCharge(float value)
        {
            charge.write(Mathf.Clamp01(value));
        }

        /// <summary>
        /// Adds diff to the charged amount (a negative diff takes it away), within 0 and the total.
        /// </summary>
        public void diffCharged(float diff)
        {
            float total = mathTotalLow();
            if (total > 0f)
            {
                setCharge((getCharged() + diff) / total);
            }
        }

        /// <summary>
        /// The charge that doChargedZero goes back to.
        /// </summary>
        public void setChargedZeroCharge(float value)
        {
            chargedZeroCharge = value;
        }

        /// <summary>
        /// The charged amount was spent (the special was used): the charge goes back to the value
        /// given to setChargedZeroCharge.
        /// </summary>
        public void doChargedZero()
        {
            charge.write(chargedZeroCharge);
        }

        #endregion

        #endregion
    }
}
