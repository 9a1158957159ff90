using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

namespace SyvoNo.Triglav
{
	/// <summary>
	/// The item library: every item's stats (common or by class), the shops' lists and the
	/// lasting-buff items, read from the "items" text asset (Resources/items.json) on first use.
	/// </summary>
	public class ItemLiblary
	{
		#region data file
		/// <summary>
		/// The layout of items.json.
		/// </summary>
		private class ItemLiblaryDataSet
		{
			public Dictionary<string, ItemStatsDataSetClassSet> items = new Dictionary<string, ItemStatsDataSetClassSet>();
			/// <summary>
			/// Each shop's rows by shop name; a row names the item (plus marketing, necessary and
			/// rank), the prices come from the item's stats.
			/// </summary>
			public Dictionary<string, ShopPriceDataSet[]> shops = new Dictionary<string, ShopPriceDataSet[]>();
			public LastingBuffBase.BuffItemFlagIndexisDataSet[] lastingBuffItems = new LastingBuffBase.BuffItemFlagIndexisDataSet[0];
		}
		#endregion

		#region variable
		private const string dataResourcesPath = "items";

		private static ItemLiblary _instance;

		public static ItemLiblary instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ItemLiblary();
				}
				return _instance;
			}
		}

		public Dictionary<string, ItemStatsDataSetClassSet> items;

		public LastingBuffBase lastingBuffItems;

		private Dictionary<string, ShopPriceDataSet[]> shops;

		private static Dictionary<string, Sprite> _pictures;

		/// <summary>
		/// A blank placeholder sprite for every icon and picture name the items use.
		/// </summary>
		public static Dictionary<string, Sprite> pictures
		{
			get
			{
				return (instance != null) ? _pictures : null;
			}
		}
		#endregion

		#region method
		private ItemLiblary()
		{
			ItemLiblaryDataSet data = null;
			TextAsset asset = Resources.Load<TextAsset>(dataResourcesPath);
			if (asset != null)
			{
				data = JsonConvert.DeserializeObject<ItemLiblaryDataSet>(asset.text);
			}
			if (data == null)
			{
				Debug.LogError("ItemLiblary : item data not found : " + dataResourcesPath);
				data = new ItemLiblaryDataSet();
			}

			items = data.items ?? new Dictionary<string, ItemStatsDataSetClassSet>();
			shops = data.shops ?? new Dictionary<string, ShopPriceDataSet[]>();
			lastingBuffItems = new LastingBuffBase(data.lastingBuffItems);

			_pictures = new Dictionary<string, Sprite>();
			foreach (ItemStatsDataSetClassSet itemSet in items.Values)
			{
				addPictures(itemSet.common);
				addPictures(itemSet.sword);
				addPictures(itemSet.axe);
				addPictures(itemSet.dagger);
			}
		}

		private static void addPictures(ItemStatsDataSet itemStats)
		{
			if (itemStats != null)
			{
				addPicture(itemStats.iconName);
				addPicture(itemStats.picture);
			}
		}

		private static void addPicture(string pictureName)
		{
			if (!string.IsNullOrEmpty(pictureName) && !_pictures.ContainsKey(pictureName))
			{
				_pictures.Add(pictureName, new Sprite(pictureName));
			}
		}

		/// <summary>
		/// The shop's rows priced for the player's class, the sale rate included when the request
		/// asks for sale prices, sorted by type and then price. An ID missing from the library is
		/// passed on as it is (the shop panel warns about it); an item with no stats for the class
		/// and a lasting-buff item whose flags are all used up are left out.
		/// </summary>
		public List<ShopPriceDataSet> getShopItems(ShopRequestDataSet shopRequest)
		{
			List<ShopPriceDataSet> result = new List<ShopPriceDataSet>();
			ShopPriceDataSet[] rows;
			if (shopRequest == null || string.IsNullOrEmpty(shopRequest.shopName) || !shops.TryGetValue(shopRequest.shopName, out rows))
			{
				return result;
			}

			Universe.PlayerClass playerClass = PlayerController.instance.playerClass;
			foreach (ShopPriceDataSet row in rows)
			{
				if (!items.ContainsKey(row.itemID))
				{
					result.Add(new ShopPriceDataSet(row.marketing, row.necessary, row.itemID, string.Empty, ItemType.Other, 0, 0, row.rank));
					continue;
				}

				ItemStatsDataSet itemStats = items[row.itemID].getItemStats(playerClass);
				int buffIndex = lastingBuffItems.checkLastingBuffItem(row.itemID);
				if (itemStats == null || (buffIndex >= 0 && FlagController.CheckFlag(buffIndex)))
				{
					continue;
				}

				float saleRate = shopRequest.isSalePrice ? itemStats.salePriceMultiplier : 1.0f;
				result.Add(new ShopPriceDataSet(row.marketing, row.necessary, row.itemID, itemStats.dispName, itemStats.itemType, itemStats.sellPrice, itemStats.priceMultiplier, row.rank, saleRate));
			}
			result.Sort();
			return result;
		}

		/// <summary>
		/// Types sort in their bit order (Other, Potion, Puppet, Ring, Armor ... Dagger, Nosave,
		/// Freshy); the NoStorage modifier does not count.
		/// </summary>
		public static int getItemSortPriority(ItemType itemType)
		{
			int bits = (int)(itemType & ~ItemType.NoStorage);
			int priority = 0;
			while (bits > 1)
			{
				bits >>= 1;
				priority++;
			}
			return priority;
		}

		/// <summary>
		/// True when the item may not go to the shared storage; an item unknown to the library may
		/// not either (one with no stats for the class is refused by cantStorageUpload).
		/// </summary>
		public static bool checkCantStorageUpload(string itemID, Universe.PlayerClass playerClass)
		{
			ItemStatsDataSetClassSet itemSet;
			if (string.IsNullOrEmpty(itemID) || !instance.items.TryGetValue(itemID, out itemSet))
			{
				return true;
			}
			return itemSet.cantStorageUpload(playerClass);
		}

		/// <summary>
		/// The Japanese name in Japanese when the item has one, the English name otherwise.
		/// </summary>
		public static void setItemDispName(Text text, ItemStatsDataSet itemStats)
		{
			if (text == null || itemStats == null)
			{
				return;
			}
			if (Universe.Language == SystemLanguage.Japanese && !string.IsNullOrEmpty(itemStats.dispName_jp))
			{
				text.text = itemStats.dispName_jp;
			}
			else
			{
				text.text = itemStats.dispName;
			}
		}
		#endregion
	}
}
