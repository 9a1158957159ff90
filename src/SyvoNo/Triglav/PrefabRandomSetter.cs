/*
 * Places prefabs at randomly chosen positions once, on Awake. Every fixed prefab is placed first.
 * Then a random count, taken from instantiateCount, of prefabs is drawn from the prefabs array
 * into the remaining positions. Each prefab takes a distinct position.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class PrefabRandomSetter : MonoBehaviour
    {
        public MinMaxInt instantiateCount;
        public GameObject[] fixedPrefabs;
        public PrefabWithWeight[] prefabs;
        public Transform parent;
        public Transform[] positions;

        private void Awake()
        {
            // Clamps the range to the number of positions, so with 5 positions a max of 8 becomes
            // 5.
            instantiateCount.min = Mathf.Min(instantiateCount.min, positions.Length);
            instantiateCount.max = Mathf.Min(instantiateCount.max, positions.Length);

            if (parent == null)
            {
                // With no parent assigned, instances go under this object's own parent.
                parent = transform.parent;
            }

            doSet();
        }

        private void doSet()
        {
            // Inclusive on both ends, so a range of 1 to 3 can give 1, 2 or 3.
            int count = instantiateCount.randomValue;
            // A count of 0 still places the fixed prefabs.
            if (count > 0 || fixedPrefabs.Length > 0)
            {
                // Shuffling the position array is what makes the placement spots random, since
                // positions are then consumed in order.
                CommonHelper.Shuffle(positions);

                int posIndex = 0;

                // 指定数
                foreach (GameObject prefab in fixedPrefabs)
                {
                    // Fixed prefabs take the first shuffled positions; any beyond the number of
                    // positions are not placed.
                    if (posIndex < positions.Length)
                    {
                        instantiatePrefab(prefab, positions[posIndex].position, parent);
                        ++posIndex;
                    }
                }
                // 設置数
                if (prefabs.Length > 0)
                {
                    for (int i = 0; i < count; ++i)
                    {
                        // 設置可能な位置があれば
                        if (posIndex < positions.Length)
                        {
                            int prefId = CommonHelper.GetRandomIndex(prefabs);
                            // When a pick is skipped, posIndex does not advance and the loop still
                            // counts it, so fewer than count prefabs may be placed.
                            if (prefId >= 0 && prefabs[prefId] != null && prefabs[prefId].prefab != null)
                            {
                                instantiatePrefab(prefabs[prefId].prefab, positions[posIndex].position, parent);
                                ++posIndex;
                            }
                        }
                        else
                        {
                            // 無駄なループは回さないように
                            break;
                        }
                    }
                }
            }
        }

        private void instantiatePrefab(GameObject prefab, Vector3 position, Transform parent)
        {
            var instance = Instantiate(prefab, position, Quaternion.identity, parent);
            // Keeps the prefab's name instead of the "(Clone)" suffix Instantiate adds.
            instance.name = prefab.name;
        }
    }
}
