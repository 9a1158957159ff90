/*
 * Fades an AudioSource's volume in or out over a set time with a coroutine on a component added to
 * the source's GameObject, then removes that component, or its whole GameObject. The create
 * overloads add the component and start the fade. The fuller overload first registers the fader in
 * a static map keyed by the source's instance ID, so a newer fade on the same source sets isAbort
 * on the older one and takes its place. checkFading reads that map, and fadeoutCheck inspects the
 * faders on one Transform and can abort all but self-destroying fade-outs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SyvoNo.Triglav {
	public class AudioFader : MonoBehaviour {

		public float time;

        public bool isFadeout;
        public AudioSource source;

        [HideInInspector]
        public bool isBGM;

        [HideInInspector]
        public bool isAbort;

        public bool isSourceDestroyAfterFade;
        public bool selfDestroyAfterFade;

        [HideInInspector]
        public int sourceInstanceID;
        /// <summary>
        /// Maps a source's instance ID to its newest registered fader. It is created lazily by
        /// addAudioFader. An entry is dropped when its fade completes, or when cleanup finds the
        /// fader or its source destroyed.
        /// </summary>
        private static Dictionary<int, AudioFader> fadingList;

		/// <summary>
		/// The fields are set before StartCoroutine because the coroutine's first step runs inside
		/// that call and reads them at once.
		/// </summary>
		public void doFade(AudioSource source, bool isBGM, float time, bool isFadeout) {
            this.source = source;
            this.isBGM = isBGM;
            this.time = time;
            this.isFadeout = isFadeout;
			StartCoroutine(fadeLoop());
		}

		IEnumerator fadeLoop(){
			if (!source) {
				yield break;
			}
			float startTime = Time.time;
			float endTime = Time.time + this.time;
			// The curve maps elapsed seconds to a multiplier of the starting volume. With time 2
			// and a fade-out, 0.5 s elapsed gives 0.75. ClampForever holds the end value past
			// time.
			AnimationCurve fader = AnimationCurve.Linear(0, isFadeout ? 1 : 0, time, isFadeout ? 0 : 1);
			fader.postWrapMode = WrapMode.ClampForever;
			// The fade scales whatever volume the source had when the loop began, so a fade-in
			// from volume 0.8 rises from 0 to 0.8, not to 1.
			float startVolume = source.volume;
            float bgmVol = 0;
            while (Time.time < endTime) {
                // Either a destroyed source or isAbort (set by a newer registered fade or by
                // fadeoutCheck) ends the loop early and skips the final step below.
                if (!source || isAbort) {
                    break;
                }
                bgmVol = 1;
				source.volume = startVolume * fader.Evaluate(Time.time - startTime) * bgmVol;
				yield return null;
			}
            // Only a fade that ran to its end snaps the volume to the exact end value, may destroy
            // the AudioSource component and unregisters itself. An aborted fader leaves the map
            // alone.
            if (!isAbort && source) {
                bgmVol = 1;
                source.volume = startVolume * (isFadeout ? 0 : 1) * bgmVol;
                if (isSourceDestroyAfterFade) {
                    Destroy(source);
                }
                if (fadingList != null && fadingList.ContainsKey(sourceInstanceID)) {
                    fadingList.Remove(sourceInstanceID);
                }
			}
            
            // Once the loop ends, whether aborted or finished, the fader removes itself. With
            // selfDestroyAfterFade the whole GameObject goes, source included; otherwise only this
            // component goes.
            if (selfDestroyAfterFade) {
                Destroy(this.gameObject);
            } else {
                Destroy(this);
            }
        }
        /// <summary>
        /// Fades the first AudioSource on target without registering in the map, so checkFading
        /// never sees it and a later registered fade does not abort it. Returns null when target
        /// has no AudioSource.
        /// </summary>
        public static AudioFader create(GameObject target, float time, bool isFadeout) {
            AudioFader fader = null;
            if (target.GetComponent<AudioSource>()) {
                fader = target.AddComponent<AudioFader>();
                fader.doFade(fader.GetComponent<AudioSource>(), false, time, isFadeout);
            }
            return fader;
        }

        /// <summary>
        /// Returns null for a null source. The destroy flags and the registration come before
        /// doFade because with time 0 the whole fade, including the destroy and unregister steps,
        /// runs inside doFade.
        /// </summary>
        public static AudioFader create(AudioSource source, bool isBGM, float time, bool isFadeout, bool isSourceDestroyAfterFade, bool selfDestroyAfterFade) {
            AudioFader fader = null;
            if (source != null) {
                GameObject sourceObject = source.gameObject;
                fader = sourceObject.AddComponent<AudioFader>();
                fader.isSourceDestroyAfterFade = isSourceDestroyAfterFade;
                fader.selfDestroyAfterFade = selfDestroyAfterFade;
                addAudioFader(source, fader);
                fader.doFade(source, isBGM, time, isFadeout);
            }
            return fader;
        }

        /// <summary>
        /// Prunes stale entries, stores the source's key on the fader, then registers it. If the
        /// source already has a fader, that one gets isAbort and is replaced, so each source keeps
        /// one entry.
        /// </summary>
        protected static void addAudioFader(AudioSource source, AudioFader audioFader) {
            if (fadingList == null) {
                fadingList = new Dictionary<int, AudioFader>();
            } else {
                fadingListNullCleanup();
            }

            audioFader.sourceInstanceID = source.GetInstanceID();
            if (!fadingList.ContainsKey(audioFader.sourceInstanceID)) {
                fadingList.Add(audioFader.sourceInstanceID, audioFader);
            } else {
                fadingList[audioFader.sourceInstanceID].isAbort = true;
                fadingList[audioFader.sourceInstanceID] = audioFader;
            }
        }

        /// <summary>
        /// True while a registered fade on this source is still in the map.
        /// </summary>
        public static bool checkFading(AudioSource source) {
            return (source != null && fadingList != null && fadingList.ContainsKey(source.GetInstanceID()));
        }

        /// <summary>
        /// Keys are collected first and removed afterwards because a Dictionary cannot change while
        /// its Keys are enumerated. An entry is stale when the fader or its source is a destroyed
        /// Unity object.
        /// </summary>
        private static void fadingListNullCleanup() {
            List<int> destList = CommonHelper.getIntsTemp();
            foreach (int key in fadingList.Keys) {
                if (fadingList[key] == null || (fadingList[key] != null && fadingList[key].source == null)) {
                    destList.Add(key);
                }
            }
            if (destList.Count > 0) {
                foreach (int key in destList) {
                    fadingList.Remove(key);
                }
            }
        }

        public static bool fadeoutCheck(Transform target) {
            return fadeoutCheck(target, false);
        }

        /// <summary>
        /// Returns true when target holds a fader that fades out and destroys its GameObject.
        /// Without isFadeinAbort the scan stops at the first such fader. With it, the scan
        /// continues and sets isAbort on every other fader, so only self-destroying fade-outs keep
        /// running.
        /// </summary>
        public static bool fadeoutCheck(Transform target, bool isFadeinAbort) {
            AudioFader[] faderList = target.GetComponents<AudioFader>();
            bool res = false;
            foreach (AudioFader fader in faderList) {
                if (fader.isFadeout && fader.selfDestroyAfterFade) {
                    res = true;
                    if (!isFadeinAbort) {
                        break;
                    }
                } else if (isFadeinAbort) {
                    fader.isAbort = true;
                }
            }
            return res;
        }
    }
}
