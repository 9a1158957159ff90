/*
 * Fills a treasury box's item on wake from its own drop roll. When the roll and the box's current
 * itemID are both empty the box object is destroyed; otherwise the rolled ID, even an empty one,
 * is passed to setItemID.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    [RequireComponent(typeof (TreasuryBoxController))]
    public class TreasuryBoxSelfDropper : MonoBehaviour {
        [SerializeField]public ItemDropController itemDropper = new ItemDropController();

        private void Awake() {
            TreasuryBoxController tbox = GetComponent<TreasuryBoxController>();
            if(tbox != null) {
                string roolResultItem = itemDropper.doItemRoll();

                if(string.IsNullOrEmpty(roolResultItem) && string.IsNullOrEmpty(tbox.itemID)) {
                    Destroy(this.gameObject);
                }else {
                    tbox.setItemID(roolResultItem);
                }
            }
        }

        void Start () {
		}
    }
}
