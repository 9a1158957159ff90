using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav {
	/// <summary>
	/// Class FlagAction_SetInventoryItemLock.
	/// </summary>
	public class FlagAction_SetInventoryItemLock : MonoBehaviour, FlagController.IFlagAction {
		/// <summary>
		/// 指定アイテム名
		/// </summary>
		public string	itemName;
		/// <summary>
		/// フラグ ロックされているか
		/// </summary>
		public bool		isLock = true;

		/// <summary>
		/// 具体的な実行を記述
		/// </summary>
		private void	actionProc()
        {
			// A negative index means the item is not in the inventory, and then the call does
			// nothing.
			int	slot_index = UIInventoryController.getItemByName(itemName);
			
			if(slot_index >= 0)
			{
				ItemController	slot = UIInventoryController.getSlot(slot_index);

				slot.isLock = isLock;
			}
        }

		/// <summary>
		/// FlagController経由で呼び出すアクションを実行するメソッド
		/// </summary>
		/// <param name="actionsType"></param>
        public void doAction(FlagControllerActionType actionsType)
        {
			actionProc();
        }
    }
}
