/*
 * Stops this object's particle system while Universe.isUserControllEnabled is false and clears and
 * restarts it once that turns true, checking every physics step; isEmitting records the last
 * action so each change acts once.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class ItemParticleSystemController : MonoBehaviour {
        private bool isEmitting = true;

        private void Start() {
            isEmitting = true;
        }

        private void FixedUpdate() {
            if(isEmitting) {
                if(!Universe.isUserControllEnabled) {
                    ParticleSystem ps = GetComponent<ParticleSystem>();
                    ps.Stop();
                    isEmitting = false;
                }
            }else {
                if(Universe.isUserControllEnabled) {
                    ParticleSystem ps = GetComponent<ParticleSystem>();
                    ps.Clear();
                    ps.Play();
                    isEmitting = true;
                }
            }
        }
    }
}
