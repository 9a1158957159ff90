/*
 * Runs a singleton shop panel. doOpen rebuilds the item rows from a hidden template only when the
 * shopper differs from the last one; otherwise it reuses the existing rows. _itemList and
 * _uiItemList are parallel lists kept index-aligned, and an ID missing from the library keeps a
 * null UI slot. Tapping a row opens the item info panel with a can-buy flag. doBuyShopItem charges
 * the rounded price, records the purchase and, unless the owner supplies infinitely, removes the
 * row. doClose passes the purchase count to the owner, then resets the count and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SyvoNo.Triglav
{
	public class UIShopPanelController : MonoBehaviour
	{
		/// <summary>
		/// Written only by visiblePanel.
		/// </summary>
		bool _isOpen;
		public bool isOpen {
			get { return _isOpen; }
		}
		public GameObject itemTemplate;

        public Text nameText;
		public Text goldText;
		public Color priceColor;
		public Color highPriceColor;
        public AudioClip openSE;
        public AudioClip closeSE;
		
		/// <summary>
		/// Null while the panel is closed. playSE and doBuyShopItem depend on it being set.
		/// </summary>
		ShopperController owner;
		/// <summary>
		/// Kept after close, so reopening the same shopper keeps its rows, including rows already
		/// removed by purchases.
		/// </summary>
		ShopperController lastOwner;
		List<GameObject> _uiItemList = new List<GameObject> ();
	
		/// <summary>
		/// Purchases in the current visit; it is reset to zero in doClose.
		/// </summary>
		int playerBuyCount;
		/// <summary>
		/// Result of the library shop query. Entry i always pairs with _uiItemList[i].
		/// </summary>
		List<ShopPriceDataSet> _itemList;

		/// <summary>
		/// Copied from the shop parameters in createShopItems. The sale multiplier is applied to
		/// both the shown price and the charged price only when this is true.
		/// </summary>
		bool isSalePrice;
		public bool isSaleShop{
			get { return isSalePrice; }
		}

		static UIShopPanelController _instance;
		public static UIShopPanelController instance {
			get { return _instance; }
		}

		void Awake ()
		{
			// Hides the template; it stays as an inactive sibling of its clones and is the source
			// for every row.
			_instance = this;
			itemTemplate.SetActive(false);
		}
	
		void Start ()
		{
		}
		
		public void updateGoldAndPrice() {
			updateGold();
			updatePrice();
		}

		void updateGold ()
		{
			long gld = PlayerController.instance.stats.gold.read();
			// Formats with group separators; for example, 1234567 becomes 1,234,567 under an
			// English culture.
			goldText.text = gld.ToString("#,0");
		}

		/// <summary>
		/// Recomputes names and price colours for the current player class. Rows whose ID is not in
		/// the library are skipped, so null slots are never touched. It needs _itemList, which is
		/// set only by createShopItems.
		/// </summary>
		void updatePrice ()
		{
			Universe.PlayerClass pc = PlayerController.instance.playerClass;
			for (int i = 0; i < _itemList.Count; i++) {
				string itName = _itemList[i].itemID;
				if (ItemLiblary.instance.items.ContainsKey(itName)) {
					var cls = ItemLiblary.instance.items[itName];
					var st = cls.getItemStats(pc);
					setItemValue(_uiItemList[i], st);
				}
			}
		}

		/// <summary>
		/// Rows are rebuilt only when the owner changes. For the same owner, only the gold text is
		/// refreshed here, not the prices.
		/// </summary>
		public void doOpen (ShopRequestDataSet shopParams, ShopperController owner)
		{
			if (lastOwner != owner) {
				allRemoveItems();
				this.owner = owner;
				lastOwner = owner;
				createShopItems(shopParams);
			} else {
				this.owner = lastOwner;
			}
			// The owner is already set at this point, which matters because playSE plays nothing
			// when owner is null.
			playSE(true);
			updateGold();
			visiblePanel(true);
		}

		/// <summary>
		/// Order matters here. The owner receives playerBuyCount before it is zeroed, and playSE
		/// runs before owner is cleared so the close sound still plays. Calling this while no owner
		/// is set would fail at owner.onClose.
		/// </summary>
		public void doClose ()
		{
			PlayerController.instance.unselectTarget();
			owner.onClose(playerBuyCount);
			playSE(false);
			owner = null;
			playerBuyCount = 0;
			visiblePanel(false);
		}

		void allRemoveItems ()
		{
			// Destroys every child of the shared parent except the template, so future clones can
			// still be made from it.
			foreach (Transform t in itemTemplate.transform.parent) {
				if (t != itemTemplate.transform) {
					Destroy(t.gameObject);
				}
			}
		}

		void playSE (bool isOpen)
		{
			if (owner != null) {
	            // The sound plays at the shopper's transform, not the panel's.
	            AudioClip se = !isOpen ? closeSE : openSE;
	            if (se != null)
	                StartCoroutine(CommonHelper.audioSEPlayOneShot(se, owner.transform));
            }
		}

		void createShopItems (ShopRequestDataSet shopParams)
		{
			isSalePrice = shopParams.isSalePrice;
            nameText.text = shopParams.shopName;
            Universe.PlayerClass pc = PlayerController.instance.playerClass;

            _itemList = ItemLiblary.instance.getShopItems(shopParams);
			// _uiItemList is cleared here, and rebuilt in the same order as _itemList.
			_uiItemList.Clear();
			for (int i = 0; i < _itemList.Count; i++) {
				GameObject item = null;
				string itName = _itemList[i].itemID;
				if (ItemLiblary.instance.items.ContainsKey(itName)) {
					var cls = ItemLiblary.instance.items[itName];
					var st = cls.getItemStats(pc);
					item = createShopItem(itName, st);
				} else {
					Debug.LogWarning("UIShopPanelController : Shop ItemID not found : " + itName);
				}
				// A null entry is added even when the lookup fails, so indices stay aligned with
				// _itemList.
				_uiItemList.Add(item);
			}
		}
	
		GameObject createShopItem (string itemID, ItemStatsDataSet itemStats)
		{
			// Passing false for worldPositionStays makes the clone take local layout under the
			// template's parent.
			GameObject inst = Instantiate(itemTemplate, itemTemplate.transform.parent, false);
			setItemDispDatas(inst, itemStats);
			addButtonListener(itemID, inst);
			inst.SetActive(true);
			return inst;
		}
	
		void addButtonListener (string itemID, GameObject inst)
		{
			var btn = inst.GetComponent<Button>();
			// The lambda captures itemID, so each button reports its own item.
			btn.onClick.AddListener(() => {
				onTouchItem(itemID);
			});
		}
	
		void setItemDispDatas (GameObject item, ItemStatsDataSet itemStats)
		{
			setItemIcon(item, itemStats.iconName);
			setItemValue(item, itemStats);
			setSale(item, itemStats);
		}

		/// <summary>
		/// Finds child Text components by lowercased name: "name" gets the display name and "price"
		/// gets the computed price.
		/// </summary>
		void setItemValue (GameObject item, ItemStatsDataSet itemStats)
		{
			long playerG = PlayerController.instance.stats.gold.read();
			Text[] texts = item.GetComponentsInChildren<Text>();
			foreach (Text t in texts) {
				switch (t.name.ToLower()) {
				case "name":
					ItemLiblary.setItemDispName(t, itemStats);
					break;
				case "price":
					// Example: sellPrice 100 and priceMultiplier 1.5 give 150; with a sale
					// multiplier of 0.8 the shown price is 120.
					float itemMul = itemStats.sellPrice * itemStats.priceMultiplier;
					float saleMul = (isSalePrice) ? itemStats.salePriceMultiplier : 1.0f;
					// Mathf.RoundToInt rounds a .5 value to the even integer, so 2.5 becomes 2.
					int itemG = Mathf.RoundToInt(itemMul * saleMul);
					t.text = itemG.ToString();
					// The normal price colour means the player can afford the item, including when
					// price equals gold exactly; otherwise the high-price colour is used.
					t.color = (itemG <= playerG) ? priceColor : highPriceColor;
					break;
				}
			}
		}

		void setItemIcon (GameObject item, string iconName)
		{
			// Only the first Image named "icon" is loaded, asynchronously through a coroutine.
			Image[] images = item.GetComponentsInChildren<Image>();
			foreach (Image img in images) {
				if (img.name.ToLower() == "icon") {
					StartCoroutine(UIRoot.loadItemIcon(iconName, img));
					break;
				}
			}
		}

		/// <summary>
		/// Shows or hides the discount badge, which is the parent of the "tag" Text. Example: a
		/// multiplier of 0.75 gives "25%\nOFF". A rate of 1 or more, or a non-sale shop, hides the
		/// badge.
		/// </summary>
		void setSale (GameObject item, ItemStatsDataSet itemStats)
		{
			float saleRate = (isSalePrice) ? itemStats.salePriceMultiplier : 1.0f;
			Text tag = null;
			Text[] texts = item.GetComponentsInChildren<Text>(true);	// disable objectも含む
			foreach (Text t in texts) {
				if (t.name.ToLower() == "tag") {
					tag = t;
					break;
				}
			}
			if (tag != null) {
				if (saleRate < 1.0f) {
					tag.text = Mathf.RoundToInt((1.0f - saleRate) * 100).ToString() + "%\nOFF";
					tag.transform.parent.gameObject.SetActive(true);
				} else {
					tag.transform.parent.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Toggles visibility through the CanvasGroup helper rather than deactivating the
		/// GameObject, then records the state.
		/// </summary>
		public void visiblePanel (bool isVisible)
		{
			var cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, isVisible);
			_isOpen = isVisible;
		}

		void removeItem (string itemID)
		{
			// Removes the first match at the same index from both lists, which keeps them aligned.
			for (int i = 0; i < _itemList.Count; i++) {
				if (_itemList[i].itemID == itemID) {
					var item = _uiItemList[i];
					_uiItemList.RemoveAt(i);
					Destroy(item);
					_itemList.RemoveAt(i);
					break;
				}
			}
		}
	
		/// <summary>
		/// Returns the first matching index, or -1 when there is no match.
		/// </summary>
		int getItemIndex (string itemID)
		{
			int ret = -1;
			for (int i = 0; i < _itemList.Count; i++) {
				if (_itemList[i].itemID == itemID) {
					ret = i;
					break;
				}
			}
			return ret;
		}
	
		int getItemPrice (string itemID)
		{
			// The price shown by setItemValue; -1 when the item is not in the list.
			int i = getItemIndex(itemID);
			return (i < 0) ? -1 : Mathf.RoundToInt(_itemList[i].sellPrice * _itemList[i].priceMultiplier * ((isSalePrice) ? _itemList[i].salePriceMultiplier : 1.0f));
		}
	
		bool checkPrice (string itemID, long gold)
		{
			int p = getItemPrice(itemID);
			// An unknown item (price -1) is never affordable. Otherwise gold 120 against price 120
			// counts as affordable.
			return (p < 0) ? false : (gold < p) ? false : true;
		}
	
		bool checkPlayerGold (string itemID)
		{
			return checkPrice(itemID, PlayerController.instance.stats.gold.read());
		}
	
		/// <summary>
		/// Public affordability test against the player's current gold.
		/// </summary>
		public bool checkCanBuy (string itemID)
		{
			return checkPlayerGold(itemID);
		}
	
		/// <summary>
		/// Affordability is not checked here; it must be checked by the caller, for example through
		/// checkCanBuy. It needs an owner, so it must be called while the panel is open.
		/// </summary>
		public void doBuyShopItem (string itemID)
		{
			int price = getItemPrice(itemID);
			CharacterRecordData.doIncPlayerRecordBuyItems();
			CharacterRecordData.doAddPlayerRecordBuyGold(price);
			PlayerController.instance.stats.gold.sub(price);
			// Infinite-supply shops keep the row, so the same item can be bought again.
			if (!owner.isInfinitySupply) {
				removeItem(itemID);
			}
			updateGold();
			playerBuyCount++;
		}
		
		void onTouchItem (string itemID)
		{
			// The flag is true when an empty inventory slot exists (index 0 or more). Buying is
			// offered only when there is a free slot and enough gold.
			bool isInventryEmpty = UIInventoryController.getEmptySlotIndex() >= 0;
			bool isCanBuy = checkPlayerGold(itemID);
			UIItemInfoPanelController.instance.open(itemID, ItemInfoRequestOwer.Shop, (!isInventryEmpty) ? false : isCanBuy);
		}
	}
}
