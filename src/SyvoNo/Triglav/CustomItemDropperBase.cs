/*
 * Abstract base for Unity components that spawn an item at their own transform, optionally rolling
 * the stage-wide common drop table when no item ID is given.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace SyvoNo.Triglav
{
	public abstract class CustomItemDropperBase : MonoBehaviour
	{
		/// <summary>コモン枠にドロップゲームオブジェクトを生成するか？</summary>
		[PropertyOrder(10)]
		public bool isUseCommonDrop;

		/// <summary>ドロップを生成した後に呼ばれる。</summary>
		public abstract void doCustonDrop();

		[PropertyOrder(10), SerializeField]
		public ItemDropController itemDropper = new ItemDropController();

		void Start()
		{
		}

		protected void doDrop(string itemID)
		{
			// With the common drop enabled, a null or empty ID is replaced by a stage roll; if the
			// roll is also empty, nothing spawns.
			if (isUseCommonDrop && string.IsNullOrEmpty(itemID))
			{
				itemID = StageRoot.instance.itemDropper.dropRoll();
			}

			if (!string.IsNullOrEmpty(itemID))
			{
				TreasuryBoxController.doInstantiate(itemID, transform);
			}
		}

	}

}
