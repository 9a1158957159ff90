/*
 * Plays background music on new child AudioSources under a root Transform, fading older tracks out
 * when a new one starts. A static singleton set in Awake supplies the root and mixer group to the
 * static methods, so Awake must run before Play, Stop, AllFadeout or ForceAllStop. Each started
 * track's data set is kept in a static map keyed by its child Transform's instance ID. AllFadeout
 * walks the root's children and hands live tracks to AudioFader for a fade-out that destroys the
 * child. Universe.currentBGM records the last played set.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

namespace SyvoNo.Triglav {
    public class BGMController : MonoBehaviour {

        public AudioMixerGroup BGMAudioMixerGroup;
        public Transform BGMRoot;


        /// <summary>
        /// Per-track settings. source is filled in by Play and is what Fade and the cleanup check.
        /// </summary>
        [System.Serializable]
        public class BGMController_DataSet {
            public AudioClip audioClip;
            public float delay;
            public bool loop;
            public float volume = 1;
            public float fadeinTime;
            public float fadeoutTime;
            [HideInInspector]
            public AudioSource source;
        }

        /// <summary>
        /// The key is the Transform instance ID of the child holding the track's AudioSource, which
        /// is exactly what AllFadeout reads from each child.
        /// </summary>
        protected static Dictionary<int, BGMController_DataSet> BGMList = new Dictionary<int, BGMController_DataSet>();
        /// <summary>
        /// Scratch list, filled and emptied within each AllFadeout call.
        /// </summary>
        protected static List<GameObject> allFaderDestroyList = new List<GameObject>();


        private static BGMController instance;
        private static Transform _audioListener;

        public static BGMController getInstance {
            get {
                return instance;
            }
        }

        /// <summary>
        /// The last Awake wins the singleton. BGMRoot falls back to this object's own Transform.
        /// </summary>
        private void Awake() {
            instance = this;
            if( BGMRoot == null ) {
                BGMRoot = this.transform;
            }
        }

        /// <summary>
        /// Caches the Transform of the first AudioListener found. A destroyed cached Transform
        /// counts as missing and triggers a new search, so an AudioListener must exist in the scene
        /// whenever the cache is empty.
        /// </summary>
        public static Transform getAudioListener() {
            if (!_audioListener) {
                AudioListener ali = GameObject.FindObjectOfType<AudioListener>();
                _audioListener = ali.transform;
            }
            return _audioListener;
        }

        /// <summary>
        /// Runs AllFadeout first, then builds a fresh child AudioSource for the clip. A set without
        /// a clip plays nothing and returns null, but still becomes currentBGM.
        /// </summary>
        public static AudioSource Play(BGMController_DataSet bgmSet, bool isPush) {
            AllFadeout();
            Transform root = instance.BGMRoot;
            AudioSource source = null;
            if (bgmSet.audioClip) {
                // Appending the frame count gives a distinct name when the same clip is started
                // again in a later frame.
                source = CommonHelper.AddChildObjectWithComponent<AudioSource>(root, bgmSet.audioClip.name + "_" + Time.frameCount);
                source.outputAudioMixerGroup = instance.BGMAudioMixerGroup;
                source.playOnAwake = false;
                source.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
                source.bypassListenerEffects = true;
                source.bypassReverbZones = true;
                source.clip = bgmSet.audioClip;
                // The volume is set before Fade because AudioFader scales the volume the source
                // has when the fade starts. With volume 0.6 and fadeinTime 2, the volume is 0.3
                // after 1 s.
                source.volume = bgmSet.volume * 1;
                source.loop = bgmSet.loop;
                source.priority = Universe.BGMPriority;
                if (bgmSet.delay > 0f) {
                    source.PlayDelayed(bgmSet.delay);
                } else {
                    source.Play();
                }

                bgmSet.source = source;
                // With fadeinTime 0 the track starts at its set volume and no fader is added.
                if( bgmSet.fadeinTime > 0f ) {
                    Fade(bgmSet, false, false);
                }

                addBGM(source.transform.GetInstanceID(), bgmSet);
            }
            Universe.currentBGM = bgmSet;
            return source;
        }

        /// <summary>
        /// Fades the current track out with auto-destroy before starting the new one. The following
        /// AllFadeout then finds that self-destroying fade-out through fadeoutCheck and does not
        /// start a second one.
        /// </summary>
        public static AudioSource Play(BGMController_DataSet bgmSet) {
            if (Universe.currentBGM != null) {
                Fade(Universe.currentBGM, true, true);
            }
            return Play(bgmSet, true);
        }

        /// <summary>
        /// Clears currentBGM even when the set has no live source to fade.
        /// </summary>
        public static void Stop(BGMController_DataSet bgmSet, bool isAutoDestroy) {
            Fade(bgmSet, true, isAutoDestroy);
            Universe.currentBGM = null;
        }

        /// <summary>
        /// Does nothing when the set has no live source. A fade-in takes fadeinTime, a fade-out
        /// fadeoutTime.
        /// </summary>
        protected static void Fade(BGMController_DataSet bgmSet, bool isFadeout, bool isAutoDestroy) {
            // isAutoDestroy sets both destroy flags, so a completed fade removes the whole child
            // object.
            if (bgmSet.source) {
                AudioFader.create(bgmSet.source, true, isFadeout ? bgmSet.fadeoutTime : bgmSet.fadeinTime, isFadeout, isAutoDestroy, isAutoDestroy);
            }
        }

		/// <summary>
		/// Destroys every child of the root at once, with no fades. BGMList and currentBGM are left
		/// as they are.
		/// </summary>
		public static void ForceAllStop () {
            Transform root = instance.BGMRoot;
            for( int i=0; i<root.childCount; i++ ) {
                Transform ch = root.GetChild(i);
                Destroy(ch.gameObject);
            }
        }

        /// <summary>
        /// For each child, a registered live track gets a self-destroying fade-out unless one
        /// already runs, and the other faders on it are aborted. A registered entry whose source is
        /// gone has its child destroyed, and every registered child leaves BGMList. An unregistered
        /// child is destroyed at once only when a self-destroying fade-out already runs on it.
        /// </summary>
        public static void AllFadeout () {
            Transform root = instance.BGMRoot;
            // Destroy takes effect at the end of the frame, so childCount and the child indices
            // stay stable during this loop.
            for( int i=0; i<root.childCount; i++ ) {
                Transform ch = root.GetChild(i);
                int key = ch.GetInstanceID();
                if (BGMList.ContainsKey(key)) {
                    if (BGMList[key] != null && BGMList[key].source) {
                        if (!AudioFader.fadeoutCheck(ch, true)) {
                            AudioFader.create(BGMList[key].source, true, BGMList[key].fadeoutTime, true, true, true);
                        }
                    } else {
                        allFaderDestroyList.Add(ch.gameObject);
                        Destroy(ch.gameObject);
                    }

                    BGMList.Remove(key);
                } else {
                    if (AudioFader.fadeoutCheck(ch)) {
                        allFaderDestroyList.Add(ch.gameObject);
                    }
                }
            }
            foreach( GameObject target in allFaderDestroyList ) {
                Destroy(target);
            }
            allFaderDestroyList.Clear();
        }

        /// <summary>
        /// Prunes dead tracks before adding. Dictionary.Add throws if the ID is already present.
        /// </summary>
        protected static void addBGM(int id, BGMController_DataSet bgmSet) {
            BGMListCleanup(BGMList);
            BGMList.Add(id, bgmSet);
        }

        /// <summary>
        /// Removes entries whose AudioSource was destroyed, for example by a completed auto-destroy
        /// fade. Keys are gathered first because the dictionary cannot change during enumeration.
        /// </summary>
        protected static void BGMListCleanup(Dictionary<int, BGMController_DataSet> BGMList) {
            List<int> keys = CommonHelper.getIntsTemp();
            foreach( int key in BGMList.Keys ) {
                if( BGMList[key].source == null ) {
                    keys.Add(key);
                }
            }
            foreach( int key in keys ) {
                BGMList.Remove(key);
            }
        }
    }
}
