/*
 * Keeps a name-to-clip table built from audioClips in Awake and plays a clip by name as a UI
 * one-shot; the last instance to wake becomes the static instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav {
    public class UIAudioLibrary : MonoBehaviour { 
        public AudioClip[] audioClips;

        private Dictionary<string, AudioClip> _clips;

        private static UIAudioLibrary _instance;
        public static UIAudioLibrary instance {
            get {
                return _instance;
            }
        }

        private void Awake() {
            _instance = this;

            _clips = new Dictionary<string, AudioClip>();
            foreach(AudioClip clip in audioClips) {
                // Keyed by clip name; with duplicate names the first clip in the array wins.
                if(_clips.ContainsKey(clip.name) == false) {
                    _clips.Add(clip.name, clip);
                }
            }
        }

        public void doPlay(string clipName) {
            // Unknown names and null clips do nothing.
            if(_clips.ContainsKey(clipName) && _clips[clipName] != null) {
                StartCoroutine(CommonHelper.audioUIPlayOneShot(_clips[clipName], transform));
            }
        }
    }
}
