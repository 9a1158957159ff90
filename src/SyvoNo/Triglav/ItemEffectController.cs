/*
 * Cleans up an item effect once its owner is destroyed or unset: every child particle system is
 * told to stop, the coroutine waits each physics step until none is alive so running particles
 * fade out, then the whole effect object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav {
    public class ItemEffectController : MonoBehaviour {
        [HideInInspector] public Component owner;

        private void FixedUpdate() {
            if(owner == null) {
                StartCoroutine(stopParticleEffects());
            }
        }
        
        private System.Collections.IEnumerator stopParticleEffects() {
            ParticleSystem[] effects = GetComponentsInChildren<ParticleSystem>();
            // With no particle systems the object is destroyed at once.
            if(effects.Length > 0) {
                foreach(ParticleSystem e in effects) {
                    e.Stop();
                }

                while(true) {
                    yield return new WaitForFixedUpdate();
                    bool isAlive = false;
                    foreach(ParticleSystem f in effects) {
                        if(f.IsAlive()) {
                            isAlive = true;
                            break;
                        }
                    }
                    if(!isAlive) { break; }
                }
            }
            Destroy(this.gameObject);
        }
    }
}
