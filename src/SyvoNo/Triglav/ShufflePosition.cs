/*
 * Rearranges the targets by swapping their world positions with one another, on Awake when
 * isShuffleOnAwake is set, or on demand.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class ShufflePosition : MonoBehaviour
    {
        public bool isShuffleOnAwake = true;
        public Transform[] targets;

        private void Awake()
        {
            if (isShuffleOnAwake)
            {
                doShufflePosition();
            }
        }

        public void doShufflePosition()
        {
            for (int i = 0; i < targets.Length; i++)
            {
                if (targets[i] != null)
                {
                    // Each non-null target swaps positions with one randomly chosen target.
                    // Nothing happens when the pick is the same target or a null entry.
                    int partnerIndex = Random.Range(0, targets.Length);
                    if (targets[partnerIndex] != null)
                    {
                        if (partnerIndex != i)
                        {

                            // 既存位置を使い回して、入れ替える
                            var tmp = targets[partnerIndex].position;
                            targets[partnerIndex].position = targets[i].position;
                            targets[i].position = tmp;
                        }
                    }
                }
            }
        }
    }
}
