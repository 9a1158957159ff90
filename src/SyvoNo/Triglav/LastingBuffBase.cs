using System;

namespace SyvoNo.Triglav
{
	/// <summary>
	/// The lasting-buff items: each one owns a list of saved flag indexes, and every use sets the
	/// next free one and adds the item's sa_* stats for good. Once every index is set the item
	/// gives nothing more, until the reset boost clears its flags.
	/// </summary>
	[Serializable]
	public class LastingBuffBase
	{
		#region data
		[Serializable]
		public class BuffItemFlagIndexisDataSet
		{
			public string itemID = string.Empty;
			public int[] flagIndexis = new int[0];
		}

		public BuffItemFlagIndexisDataSet[] buffItemsFlags = new BuffItemFlagIndexisDataSet[0];
		#endregion

		#region method
		public LastingBuffBase()
		{
		}

		public LastingBuffBase(BuffItemFlagIndexisDataSet[] buffItemsFlags)
		{
			if (buffItemsFlags != null)
			{
				this.buffItemsFlags = buffItemsFlags;
			}
		}

		/// <summary>
		/// The item's first flag index not yet set; its last index when all are set (so the caller
		/// finds it set and adds nothing); negative when the item is no lasting-buff item.
		/// </summary>
		public int checkLastingBuffItem(string itemID)
		{
			BuffItemFlagIndexisDataSet data = getBuffItem(itemID);
			if (data == null)
			{
				return -1;
			}
			foreach (int index in data.flagIndexis)
			{
				if (!FlagController.CheckFlag(index))
				{
					return index;
				}
			}
			return data.flagIndexis[data.flagIndexis.Length - 1];
		}

		/// <summary>
		/// Adds the item's buff once, as the player's class sees the item.
		/// </summary>
		public void addBuff(PlayerController pc, string itemID)
		{
			ItemStatsDataSetClassSet itemSet;
			if (pc != null && ItemLiblary.instance.items.TryGetValue(itemID, out itemSet))
			{
				ItemStatsDataSet itemStats = itemSet.getItemStats(pc.playerClass);
				if (itemStats != null)
				{
					ItemController.addLastingBuff(pc.stats, itemStats);
				}
			}
		}

		/// <summary>
		/// Adds again one buff for every set flag. A loaded character's stats start from its
		/// class's values, so this runs after its flags are restored.
		/// </summary>
		public void restoreBuffs(PlayerController pc)
		{
			foreach (BuffItemFlagIndexisDataSet data in buffItemsFlags)
			{
				foreach (int index in data.flagIndexis)
				{
					if (FlagController.CheckFlag(index))
					{
						addBuff(pc, data.itemID);
					}
				}
			}
		}

		private BuffItemFlagIndexisDataSet getBuffItem(string itemID)
		{
			foreach (BuffItemFlagIndexisDataSet data in buffItemsFlags)
			{
				if (data.itemID == itemID && data.flagIndexis != null && data.flagIndexis.Length > 0)
				{
					return data;
				}
			}
			return null;
		}
		#endregion
	}
}
