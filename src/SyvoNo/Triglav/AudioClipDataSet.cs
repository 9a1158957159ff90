using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// A clip with the ranges its volume and pitch are picked from on each play.
    /// </summary>
    [Serializable]
    public class AudioClipDataSet
    {
        public AudioClip clip;
        public MinMaxFloat randomVolume = new MinMaxFloat(1f, 1f);
        public MinMaxFloat randomPitch = new MinMaxFloat(1f, 1f);
    }
}
