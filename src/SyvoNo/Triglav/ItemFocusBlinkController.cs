/*
 * Points a finger marker at inventory slots holding named items. doFocus adds an entry for a slot
 * item and doUnfocus removes one and destroys its marker; updateFocus runs after each and on every
 * physics step. It creates missing markers, rebuilds a marker when the item's slot index changes,
 * and drops entries whose item is gone or has an empty itemID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav {
    public class ItemFocusBlinkController : MonoBehaviour {
        /// <summary>
        /// Set by Start once UIInventoryController.instance exists; this class does not read it.
        /// </summary>
        public bool initialized = false;
        public GameObject focusPrefab;
        public GameObject blockPrefab;

        public float fingerOffset = 140;
        
        /// <summary>
        /// One entry per slot item; doFocus refuses duplicates by comparing item references.
        /// </summary>
        private List<ItemFocusDataSet> focusItems = new List<ItemFocusBlinkController.ItemFocusDataSet>();
        
        public class ItemFocusDataSet {
            public ItemController item;
            /// <summary>
            /// Slot index seen when the marker was made, compared each update to catch the item
            /// moving.
            /// </summary>
            public int slotIndex;
            public GameObject focus;
        }

        private void Awake() {
            
        }
        
        private IEnumerator Start() {
            while(UIInventoryController.instance == null) {
                yield return new WaitForFixedUpdate();
            }
            initialized = true;
        }

        private void FixedUpdate() {
            updateFocus();
        }

        /// <summary>
        /// Does nothing when no slot holds the name or an entry for that slot item already exists,
        /// so repeated calls add only one marker.
        /// </summary>
        public void doFocus(string itemName) {
            ItemController slotItem = getSlotItem(itemName);
            if(slotItem == null) {
                return;
            }
            foreach(ItemFocusDataSet i in focusItems) {
                if(i.item == slotItem) {
                    return;
                }
            }

            {
                ItemFocusDataSet d = new ItemFocusDataSet();
                d.item = slotItem;
                d.slotIndex = slotItem.slotIndex;
                focusItems.Add(d);
                updateFocus();
            }
        }
        
        public void doUnfocus(string itemName) {
            ItemController slotItem = getSlotItem(itemName);
            // Removes at most one entry, the first found from the end, then refreshes the rest.
            for(int i = focusItems.Count - 1; i >= 0; i--) {
                if(focusItems[i].item == slotItem) {
                    if(focusItems[i].focus != null) {
                        Destroy(focusItems[i].focus);
                    }
                    focusItems.RemoveAt(i);
                    break;
                }
            }
            updateFocus();
        }

        private static ItemController getSlotItem(string itemName) {
            ItemController res = null;
            // A negative index means no slot holds the name, giving null.
            int index = UIInventoryController.getItemByName(itemName);
            if(index >= 0) {
                res = UIInventoryController.getSlot(index);
            }
            return res;
        }

        private void updateFocus() {
            // Runs backwards so RemoveAt does not skip entries. An entry is dropped, with its
            // finger, when its item is gone or its itemID is empty.
            for(int i = focusItems.Count - 1; i >= 0; i--) {
                if(focusItems[i].item != null && !string.IsNullOrEmpty(focusItems[i].item.itemID)) {
                    if(focusItems[i].focus == null) {
                        focusItems[i].focus = creatoFinger(focusItems[i].item.transform);
                    }else {
                        if(focusItems[i].item.slotIndex != focusItems[i].slotIndex) {
                            focusItems[i].slotIndex = focusItems[i].item.slotIndex;
                            Destroy(focusItems[i].focus);
                            focusItems[i].focus = creatoFinger(focusItems[i].item.transform);
                        }
                    }
                }else {
                    if(focusItems[i].focus != null) {
                        Destroy(focusItems[i].focus);
                    }
                    focusItems.RemoveAt(i);
                }
            }
        }
        

        private GameObject creatoFinger(Transform itemTransform) {
            // Instantiating under the item with worldPositionStays false puts the marker at the
            // item plus the prefab's local offset; fingerOffset then lifts it, so a prefab y of 0
            // becomes 140. SetParent with true keeps that world position under this object, so the
            // marker does not follow the item.
            GameObject instance = Instantiate(focusPrefab, itemTransform, false);
            instance.transform.localPosition = new Vector3(instance.transform.localPosition.x, instance.transform.localPosition.y + fingerOffset, instance.transform.localPosition.z);
            instance.transform.SetParent(this.transform, true);
            return instance;
        }
    }
}
