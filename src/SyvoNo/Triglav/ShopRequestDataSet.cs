using System;

namespace SyvoNo.Triglav
{
	/// <summary>
	/// What a merchant asks of the shop panel: which shop list to show, and whether its sale
	/// prices apply.
	/// </summary>
	[Serializable]
	public class ShopRequestDataSet
	{
		/// <summary>
		/// The shop's list in the item library; also shown as the shop's title.
		/// </summary>
		public string shopName = string.Empty;
		/// <summary>
		/// When set, each item's salePriceMultiplier applies to its price.
		/// </summary>
		public bool isSalePrice = false;
	}
}
