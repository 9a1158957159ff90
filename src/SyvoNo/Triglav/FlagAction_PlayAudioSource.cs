/*
 * Plays every AudioSource on each configured target Transform, optionally after a delay and with
 * randomised pitch and volume. Flag events call doPlayAudioSourceAction, which ignores its action
 * type and runs actionProc. Null targets and targets without sources are skipped.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_PlayAudioSource : MonoBehaviour {    // 対象となるオブジェクトのAudioSourceを再生する。

        public FlagAction_PlayAudioSource.DataSet[] target;


        /// <summary>
        /// A range of 1 to 1 means the source's own pitch or volume is left unchanged.
        /// </summary>
        [System.Serializable]
        public class DataSet {

            public Transform target;

            public float delay;

            [Range(0, 1)]
            public float volumeScaleMin = 1;
            [Range(0, 1)]
            public float volumeScaleMax = 1;
            [Range(-3, 3)]
            public float pitchMin = 1;
            [Range(-3, 3)]
            public float pitchMax = 1;

            public DataSet() {
                volumeScaleMin = 1;
                volumeScaleMax = 1;
                pitchMin = 1;
                pitchMax = 1;
            }
        }

        protected void actionProc() {
            if (target != null && target.Length > 0) {
                foreach (FlagAction_PlayAudioSource.DataSet dataSet in target) {
                    if (dataSet.target != null) {
                        AudioSource[] audioSourceAry = dataSet.target.GetComponents<AudioSource>();
                        if (audioSourceAry != null && audioSourceAry.Length > 0) {
                            foreach (AudioSource audioSource in audioSourceAry) {
                                // Pitch is overwritten only when either bound differs from 1. For
                                // example, 0.9 to 1.1 picks a new value in that range on each
                                // play.
                                if (dataSet.pitchMin != 1f || dataSet.pitchMax != 1f) {
                                    audioSource.pitch = UnityEngine.Random.Range(dataSet.pitchMin, dataSet.pitchMax);
                                }
                                // The random value replaces the volume outright rather than
                                // scaling it. For example, 0.5 to 0.8 sets a volume in that range
                                // whatever the source had before.
                                if (dataSet.volumeScaleMin != 1 || dataSet.volumeScaleMax != 1) {
                                    audioSource.volume = UnityEngine.Random.Range(dataSet.volumeScaleMin, dataSet.volumeScaleMax);
                                }
                                // A delay above zero is passed to PlayDelayed in seconds; zero or
                                // less plays at once.
                                if (dataSet.delay > 0) {
                                    audioSource.PlayDelayed(dataSet.delay); 
                                } else {
                                    audioSource.Play();
                                }
                            }
                        }
                    }
                }
            }
        }

        public void doPlayAudioSourceAction(FlagControllerActionType actionsType) {
            actionProc();
        }

    }
}
