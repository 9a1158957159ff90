/*
 * Holds the pricing data for one shop entry and orders entries for sorting. Entries of different
 * item types sort by ItemLiblary's type priority, and entries of the same type sort by effective
 * price, cheapest first.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
	public class ShopPriceDataSet : IComparable<ShopPriceDataSet>
	{
		public bool marketing;
		public bool necessary;
		public string itemID;
		public string dispName;
		public ItemType itemType;
		public int sellPrice;
		public int priceMultiplier;
		public int rank;
		/// <summary>
		/// Defaults to 1.0, so an entry built with the parameterless or eight-argument constructor
		/// sells at full price.
		/// </summary>
		public float salePriceMultiplier = 1.0f;

		public ShopPriceDataSet()
		{
		}

		public ShopPriceDataSet(bool marketing, bool necessary, string itemID, string dispName, ItemType itemType, int sellPrice, int priceMultiplier, int rank)
		{
			this.marketing = marketing;
			this.necessary = necessary;
			this.itemID = itemID;
			this.dispName = dispName;
			this.itemType = itemType;
			this.sellPrice = sellPrice;
			this.priceMultiplier = priceMultiplier;
			this.rank = rank;
			this.salePriceMultiplier = 1.0f;
		}

		public ShopPriceDataSet(bool marketing, bool necessary, string itemID, string dispName, ItemType itemType, int sellPrice, int priceMultiplier, int rank, float salePriceMultiplier)
		{
			this.marketing = marketing;
			this.necessary = necessary;
			this.itemID = itemID;
			this.dispName = dispName;
			this.itemType = itemType;
			this.sellPrice = sellPrice;
			this.priceMultiplier = priceMultiplier;
			this.rank = rank;
			this.salePriceMultiplier = salePriceMultiplier;
		}

		/// <summary>
		/// For the same type this compares sellPrice × priceMultiplier × salePriceMultiplier,
		/// rounded. For example, 100×2×1.0 = 200 against 50×3×0.5 = 75 gives 125, so this entry
		/// sorts after the other. A null other returns 1, which places nulls first.
		/// </summary>
		public int CompareTo(ShopPriceDataSet other)
		{
			if (other == null)
			{
				return 1;
			}
			if (this.itemType == other.itemType)
			{
				return Mathf.RoundToInt(this.sellPrice * this.priceMultiplier * this.salePriceMultiplier - other.sellPrice * other.priceMultiplier * other.salePriceMultiplier);
			}
			return ItemLiblary.getItemSortPriority(this.itemType) - ItemLiblary.getItemSortPriority(other.itemType);
		}
	}
}
