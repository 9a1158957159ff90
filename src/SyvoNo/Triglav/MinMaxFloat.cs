/*
 * Holds a float range as a serializable pair; the constructor stores both bounds as given.
 */
using System;

namespace SyvoNo.Triglav
{
    [Serializable]
    public struct MinMaxFloat
    {
        public float min;
        public float max;

        public MinMaxFloat(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
