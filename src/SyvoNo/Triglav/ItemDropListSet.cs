/*
 * Holds a drop list read from a text asset, one item ID per CRLF-separated line, and rolls a
 * random entry from it. The parsed array is kept only through a weak reference, so it can be
 * collected and is rebuilt from the text when next needed.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace SyvoNo.Triglav {
    [System.Serializable]
    public class ItemDropListSet {
        [PropertyOrder(10)] public TextAsset listText;
        [PropertyOrder(10)] public float notEmptyWeight = 0;
        [PropertyOrder(10)] public int weight = 0;
        
        private System.WeakReference listWR;

        public void init() {
            getList();
        }

        private string[] getList() {
            // The list is held in a local until it is returned, so a collection in between
            // cannot take it.
            string[] list = (listWR != null) ? listWR.Target as string[] : null;
            if(listWR == null) {
                list = textToList();
                listWR = new System.WeakReference(list);
            }else if(list == null) {
                list = textToList();
                listWR.Target = list;
            }
            return list;
        }

        private string[] textToList() {
            return listText.text.Trim().Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
        }

        public string itemRoll() {
            string rollResult = string.Empty;
            // notEmptyWeight is a percent chance: with 25, a Random.value times 100 from 0 to 25
            // gives a list entry and anything higher gives an empty string.
            if(Random.value * 100 <= notEmptyWeight) {
                string[] list = getList();
                int i = Random.Range(0, list.Length);
                
                rollResult = list[i];
            }
            return rollResult;
        }
    }
}
