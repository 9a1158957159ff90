/*
 * Overwrites the inventory slots with a preset item list chosen by the player's class, then fires
 * its own event list. Both doAction overloads run actionProc, and the action type passed in is
 * ignored. forceAddItems walks every inventory slot by index, loading entry i into slot i and
 * unloading slots that have no matching entry, so the chosen list defines the whole inventory.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav {
    /// <summary>
    /// Class FlagAction_ForceItemToInventory.
    /// </summary>
    public class FlagAction_ForceItemToInventory : MonoBehaviour, FlagController.IFlagAction {
		/// <summary>
		/// Struct ItemDataSet
		/// </summary>
		[Serializable]
        public struct   ItemDataSet
        {
            /// <summary>
            /// 装着するアイテムID
            /// </summary>
            public  string  itemID;
            /// <summary>
            /// 装備品にする
            /// </summary>
            public  bool    isEquip;
            /// <summary>
            /// アイテムをロックする
            /// </summary>
            public bool		isLock;
        }
        /// <summary>
        /// 剣インベントリ用アイテムリスト
        /// </summary>
        public  FlagAction_ForceItemToInventory.ItemDataSet[]   swordInventoryItems;
        /// <summary>
        /// 斧インベントリ用アイテムリスト
        /// </summary>
        public FlagAction_ForceItemToInventory.ItemDataSet[] axeInventoryItems;
        /// <summary>
        /// 小剣インベントリ用アイテムリスト
        /// </summary>
        public  FlagAction_ForceItemToInventory.ItemDataSet[]    daggerInventoryItems;

        /// <summary>
        /// アクション
        /// </summary>
        [SerializeField]
        protected	FlagActionEvent	m_Actions = new FlagActionEvent();

		/// <summary>
		/// 具体的な実行を記述
		/// </summary>
		private void	actionProc()
        {
            // A class other than these three adds no items, but m_Actions below is still invoked.
            switch(PlayerController.instance.playerClass)
            {
                case Universe.PlayerClass.Sword:
                    forceAddItems(swordInventoryItems);
                    break;

                case Universe.PlayerClass.Axe:
                    forceAddItems(axeInventoryItems);
                    break;

                case Universe.PlayerClass.Dagger:
                    forceAddItems(daggerInventoryItems);
                    break;
            }

            m_Actions.Invoke(FlagControllerActionType.match);
        }

		/// <summary>
		/// ボタントリガーなどで呼び出すアクションを実行するメソッド
		/// </summary>
		public void     doAction()
        {
			actionProc();
        }

		/// <summary>
		/// FlagController経由で呼び出すアクションを実行するメソッド
		/// </summary>
		/// <param name="actionsType"></param>
        public void doAction(FlagControllerActionType actionsType)
        {
            actionProc();
        }

        private void    forceAddItems(ItemDataSet[] inventoryItems)
        {
            // With no inventory controller, or a null or empty list, the slots are left untouched
            // rather than cleared.
            if(UIInventoryController.instance != null && inventoryItems != null && inventoryItems.Length > 0)
            {
                for(int i = 0; i < UIInventoryController.instance.slotItems.Length; i++)
                {
                    bool    added = false;
                    // Example: with 5 slots and a 3-entry list whose entry 1 has an empty itemID,
                    // slots 0 and 2 are loaded and slots 1, 3 and 4 are unloaded. List entries
                    // beyond the slot count are ignored.
                    if(i < inventoryItems.Length && string.IsNullOrEmpty(inventoryItems[i].itemID) == false)
                    {
                        UIInventoryController.instance.slotItems[i].load(inventoryItems[i].itemID, inventoryItems[i].isEquip, inventoryItems[i].isLock);

                        added = true;
                    }

                    if(added == false)
                        UIInventoryController.instance.slotItems[i].unload();
                }
            }
        }
    }
}
