/*
 * Instantiates each listed prefab at its dataset's position Transform under a parent. This happens
 * on Awake when isAutoStart is set, or whenever doInstantiate is called.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class PrefabSetter : MonoBehaviour
    {
        public Transform parent;
        public PrefabSetterDataSet[] prefabs;

        /// <summary>
        /// When false, nothing is created until doInstantiate is called.
        /// </summary>
        public bool isAutoStart = true; // trueならAwake()

        private void Awake()
        {
            if (isAutoStart)
            {
                doInstantiate();
            }
        }

        public void doInstantiate()
        {
            // With no parent assigned, instances go under this object's own parent.
            if (parent == null)
            {
                parent = transform.parent;
            }

            foreach (PrefabSetterDataSet prefabSet in prefabs)
            {
                if (prefabSet.prefab != null)
                {
                    instantiatePrefab(prefabSet, parent);
                }
            }
        }


        private void instantiatePrefab(PrefabSetterDataSet prefabSet, Transform parent)
        {
            // Only the position of the dataset's Transform is used, which must be assigned;
            // rotation is always identity.
            var instance = Instantiate(prefabSet.prefab, prefabSet.position.position, Quaternion.identity, parent);
            // Uses instanceName when it is set, otherwise the prefab's name.
            instance.name = (!string.IsNullOrEmpty(prefabSet.instanceName)) ? prefabSet.instanceName : prefabSet.prefab.name;
        }            
    }

}
