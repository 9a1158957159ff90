/*
 * Polls the inventory every physics step for the item named itemName and fires three event lists:
 * load when the item appears, action when its equip state equals isEquip, and unload when it
 * disappears. FixedUpdate runs checkItem only while isMatching is set. The four protected flags
 * carry state between frames, so each event fires once per transition rather than every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav {
	/// <summary>
	/// Class CheckPlayerItemUsingToAction.
	/// </summary>
	public class CheckPlayerItemUsingToAction : MonoBehaviour {
		/// <summary>
		/// アイテム名
		/// </summary>
		public string	itemName;
		/// <summary>
		/// フラグ アクションされたか
		/// </summary>
		protected bool	isActioned;
		/// <summary>
		/// フラグ ロードされているか
		/// </summary>
		protected bool	isLoaded;
		/// <summary>
		/// フラグ ロードでアクションされたか
		/// </summary>
		protected bool	isLoadActioned;
		/// <summary>
		/// フラグ アンロードでアクションされたか
		/// </summary>
		protected bool	isUnloadActioned;

        /// <summary>
        /// 装備中にチェックを入れるフラグ設定
        /// </summary>
        public bool isEquip = true;
		[SerializeField]
		protected FlagActionEvent	m_Actions = new FlagActionEvent();
		[SerializeField]
		protected FlagActionEvent	m_LoadActions = new FlagActionEvent();
		[SerializeField]
		protected FlagActionEvent	m_UnloadActions = new FlagActionEvent();

		/// <summary>
		/// マッチしているか
		/// </summary>
		public bool	isMatching = true;

		public void	flagMatching()
		{
			isMatching = true;
		}

		public void	flagUnmatching()
		{
			isMatching = false;
		}

		protected void Start () {
		}
		
		void	FixedUpdate()
		{
			if(!isMatching)return;

			checkItem();
		}

		private void	checkItem()
		{
			if(string.IsNullOrEmpty(itemName) == false)
			{
				int	slot_index = UIInventoryController.getItemByName(itemName);
				
				if(slot_index >= 0)
				{
					// Load fires once per appearance because isLoadActioned stays true until the
					// item leaves. Clearing isUnloadActioned here lets the next removal fire
					// unload again.
					if(isLoadActioned == false)
					{
						isUnloadActioned = false;
						isLoaded = true;
						loadActionProc();
					}

					ItemController	slot = UIInventoryController.getSlot(slot_index);

					// The action fires at most once per stay in the inventory. isActioned is
					// cleared only when the item disappears, so toggling the equip state
					// afterwards does not fire it again.
					if(slot != null && slot.isEquip == isEquip && isActioned == false)
						actionProc();

					return;
				}
				
				// スロット上になければ
				if(isActioned)
					isActioned = false;

				// Requiring isLoaded keeps unload from firing when the item was never seen, for
				// example on the first frames when the item is absent.
				if(isUnloadActioned == false && isLoaded)
				{
					isLoadActioned = false;
					isLoaded = false;
					unloadActionProc();
				}
			}
		}

		protected void actionProc()
		{
			if(isMatching == false)
				return;

			isActioned = true;

			m_Actions.Invoke(FlagControllerActionType.match);
		}

		protected void loadActionProc()
		{
			if(isMatching == false)
				return;

			isLoadActioned = true;

			m_LoadActions.Invoke(FlagControllerActionType.match);
		}

		protected void unloadActionProc()
		{
			if(isMatching == false)
				return;

			isUnloadActioned = true;

			m_UnloadActions.Invoke(FlagControllerActionType.match);
		}

	}
}
