// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener, AudioVelocityUpdateMode, and
// UnityEngine.Audio's AudioMixer and AudioMixerGroup). Nothing is heard: a clip is a silent
// placeholder with a length, and a source "plays" in game time, so isPlaying is true until the
// clip's length (divided by the pitch) has passed since Play, or for ever when it loops. A mixer
// keeps the values set on it. Only the members the game calls, with Unity's names; each clip
// started is printed ("Sound: name") so the game's choice of sound can be seen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

    /// <summary>A silent placeholder with a length in seconds.</summary>
    public sealed class AudioClip : Object
    {
        readonly float m_Length;
        public AudioClip(string name, float length)
        {
            this.name = name;
            m_Length = Math.Max(0f, length);
        }
        public float length { get { return m_Length; } }
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioListener : AudioBehaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] int m_Priority = 128;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_BypassListenerEffects;
        [SerializeField] bool m_BypassReverbZones;
        [SerializeField] AudioVelocityUpdateMode m_VelocityUpdateMode = AudioVelocityUpdateMode.Auto;
        [SerializeField] Audio.AudioMixerGroup m_OutputAudioMixerGroup;

        // Game-time play state: the clip plays from m_StartAt until m_EndAt (infinite when it loops);
        // one-shots keep the source playing until the last of them ends.
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StartAt;
        [NonSerialized] float m_EndAt;
        [NonSerialized] float m_OneShotsEndAt = float.NegativeInfinity;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        /// <summary>Clamped to 0..1.</summary>
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        /// <summary>Clamped to -3..3; a negative pitch plays backwards, as long.</summary>
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        /// <summary>0 (highest) to 256 (lowest).</summary>
        public int priority { get { return m_Priority; } set { m_Priority = Mathf.Clamp(value, 0, 256); } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool bypassListenerEffects { get { return m_BypassListenerEffects; } set { m_BypassListenerEffects = value; } }
        public bool bypassReverbZones { get { return m_BypassReverbZones; } set { m_BypassReverbZones = value; } }
        public AudioVelocityUpdateMode velocityUpdateMode { get { return m_VelocityUpdateMode; } set { m_VelocityUpdateMode = value; } }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

        /// <summary>Game time of the frame (the same in FixedUpdate and Update).</summary>
        static float now { get { return Time.s_Time; } }

        static float duration(AudioClip c, float pitch)
        {
            float p = Math.Abs(pitch);
            return p < 1e-6f ? float.PositiveInfinity : c.length / p;
        }

        /// <summary>While the clip (or a one-shot) is playing, or waiting out a PlayDelayed delay.</summary>
        public bool isPlaying
        {
            get
            {
                float t = now;
                if (t < m_OneShotsEndAt) return true;
                return m_Playing && t < m_EndAt;
            }
        }

        public void Play() { PlayDelayed(0f); }

        /// <summary>Plays the clip from the start after the delay (seconds); counts as playing meanwhile.</summary>
        public void PlayDelayed(float delay)
        {
            if (!isActiveAndEnabled || m_Clip == null) return;
            m_Playing = true;
            m_StartAt = now + Math.Max(0f, delay);
            m_EndAt = m_Loop ? float.PositiveInfinity : m_StartAt + duration(m_Clip, m_Pitch);
            Debug.Log("Sound: " + m_Clip.name);
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!isActiveAndEnabled || clip == null) return;
            m_OneShotsEndAt = Math.Max(m_OneShotsEndAt, now + duration(clip, m_Pitch));
            Debug.Log("Sound: " + clip.name);
        }

        /// <summary>Stops the clip and any one-shots.</summary>
        public void Stop()
        {
            m_Playing = false;
            m_OneShotsEndAt = float.NegativeInfinity;
        }

        internal override void onEnableInternal() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        internal override void onDisableInternal() { Stop(); }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the values set on its exposed parameters.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        public AudioMixer() { }
        public AudioMixer(string name) { this.name = name; }

        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        /// <summary>False (and 0) for a parameter never set.</summary>
        public bool GetFloat(string name, out float value) { return m_Values.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        readonly AudioMixer m_AudioMixer;
        public AudioMixerGroup(AudioMixer audioMixer, string name) { m_AudioMixer = audioMixer; this.name = name; }
        public AudioMixer audioMixer { get { return m_AudioMixer; } }
    }
}
