using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav
{
	/// <summary>
	/// The player's inventory: the slot objects under it (ItemController, in hierarchy order), how
	/// many items of each type are equipped against the class's limits, and the item lookups the
	/// floor actions and panels use.
	/// </summary>
	public class UIInventoryController : MonoBehaviour
	{
		#region variable
		public ItemController[] slotItems = new ItemController[0];

		/// <summary>
		/// Equipped items by plain type (the NoStorage modifier left out).
		/// </summary>
		private Dictionary<ItemType, int> equipCounts = new Dictionary<ItemType, int>();

		private static UIInventoryController _instance;

		public static UIInventoryController instance
		{
			get
			{
				return _instance;
			}
		}
		#endregion

		#region unity
		void Awake()
		{
			_instance = this;
			slotItems = GetComponentsInChildren<ItemController>(true);
			initSlots();
		}
		#endregion

		#region save data
		/// <summary>
		/// Rebuilds the slots from the save data: slot i gets entry i with its equip and lock state.
		/// An ID missing from the library, or with no stats for the class, leaves its slot empty.
		/// </summary>
		public void loadItems(CharacterSaveData data)
		{
			foreach (ItemController slot in slotItems)
			{
				if (!string.IsNullOrEmpty(slot.itemID))
				{
					slot.unload();
				}
			}
			initSlots();

			if (data == null || data.items == null)
			{
				return;
			}
			for (int i = 0; i < slotItems.Length && i < data.items.Length; i++)
			{
				if (checkItemForClass(data.items[i]))
				{
					bool isEquip = data.equiped != null && i < data.equiped.Length && data.equiped[i];
					bool isLock = data.locked != null && i < data.locked.Length && data.locked[i];
					slotItems[i].load(data.items[i], isEquip, isLock);
				}
			}
		}

		/// <summary>
		/// Writes the slots into the save data. Nosave and Freshy items, and a consumable still in
		/// use, are not kept.
		/// </summary>
		public void saveItems(CharacterSaveData data)
		{
			data.items = new string[slotItems.Length];
			data.equiped = new bool[slotItems.Length];
			data.locked = new bool[slotItems.Length];
			for (int i = 0; i < slotItems.Length; i++)
			{
				ItemController slot = slotItems[i];
				bool isKept = checkItemForClass(slot.itemID) && !slot.isUse
					&& !ItemLiblary.instance.items[slot.itemID].isNosave(PlayerController.instance.playerClass);
				data.items[i] = isKept ? slot.itemID : string.Empty;
				data.equiped[i] = isKept && slot.isEquip;
				data.locked[i] = isKept && slot.isLock;
			}
		}

		private void initSlots()
		{
			ItemController.init();
			equipCounts.Clear();
			for (int i = 0; i < slotItems.Length; i++)
			{
				slotItems[i].init(i);
			}
		}

		private static bool checkItemForClass(string itemID)
		{
			ItemStatsDataSetClassSet itemSet;
			return !string.IsNullOrEmpty(itemID)
				&& ItemLiblary.instance.items.TryGetValue(itemID, out itemSet)
				&& itemSet.getItemStats(PlayerController.instance.playerClass) != null;
		}
		#endregion

		#region equip count
		private static ItemType getCountType(ItemType itemType)
		{
			return itemType & ~ItemType.NoStorage;
		}

		private int getEquipCount(ItemType itemType)
		{
			int count;
			return equipCounts.TryGetValue(getCountType(itemType), out count) ? count : 0;
		}

		/// <summary>
		/// True when the class's limit for the type is reached (a type the class may not equip has
		/// a limit of 0), so one equipped item of the type must make room first.
		/// </summary>
		public bool checkEquipCountLimit(ItemType itemType, Universe.PlayerClass playerClass)
		{
			Dictionary<ItemType, int> limits = PlayerDefine.getEquipLimit(playerClass);
			int limit;
			if (limits == null || !limits.TryGetValue(getCountType(itemType), out limit))
			{
				limit = 0;
			}
			return getEquipCount(itemType) >= limit;
		}

		/// <summary>
		/// Makes room by unequipping the first equipped item of the type, in slot order, that is
		/// neither locked nor in use. False when there is none.
		/// </summary>
		public bool tryConflictUnequip(ItemType itemType)
		{
			ItemType countType = getCountType(itemType);
			foreach (ItemController slot in slotItems)
			{
				if (slot.isEquip && !slot.isUse && !slot.isLock && getCountType(slot.getItemType()) == countType)
				{
					slot.isEquip = false;
					return true;
				}
			}
			return false;
		}

		public void incEquipCount(ItemType itemType)
		{
			equipCounts[getCountType(itemType)] = getEquipCount(itemType) + 1;
		}

		public void decEquipCount(ItemType itemType)
		{
			equipCounts[getCountType(itemType)] = getEquipCount(itemType) - 1;
		}
		#endregion

		#region slots
		/// <summary>
		/// The first slot holding an item of that name, or -1.
		/// </summary>
		public static int getItemByName(string itemName)
		{
			if (_instance != null && !string.IsNullOrEmpty(itemName))
			{
				for (int i = 0; i < _instance.slotItems.Length; i++)
				{
					if (_instance.slotItems[i].itemName == itemName)
					{
						return i;
					}
				}
			}
			return -1;
		}

		public static ItemController getSlot(int slotIndex)
		{
			if (_instance != null && slotIndex >= 0 && slotIndex < _instance.slotItems.Length)
			{
				return _instance.slotItems[slotIndex];
			}
			return null;
		}

		/// <summary>
		/// The first empty slot, or -1 when the inventory is full.
		/// </summary>
		public static int getEmptySlotIndex()
		{
			if (_instance != null)
			{
				for (int i = 0; i < _instance.slotItems.Length; i++)
				{
					if (string.IsNullOrEmpty(_instance.slotItems[i].itemID))
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Puts the item, unequipped and unlocked, into the first empty slot. False when the
		/// inventory is full or the item is unknown or has no stats for the class.
		/// </summary>
		public static bool addItem(string itemID)
		{
			int index = getEmptySlotIndex();
			if (index < 0 || !checkItemForClass(itemID))
			{
				return false;
			}
			_instance.slotItems[index].load(itemID, false, false);
			return true;
		}

		/// <summary>
		/// Empties the slot; an equipped item is unequipped first.
		/// </summary>
		public static void removeItem(int slotIndex)
		{
			ItemController slot = getSlot(slotIndex);
			if (slot != null && !string.IsNullOrEmpty(slot.itemID))
			{
				slot.unload();
			}
		}

		/// <summary>
		/// Empties the first slot holding an item of that name, or every such slot with isMultiple.
		/// </summary>
		public static void removeItem(string itemName, bool isMultiple)
		{
			for (int index = getItemByName(itemName); index >= 0; index = getItemByName(itemName))
			{
				removeItem(index);
				if (!isMultiple)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Removes the listed items (see removeItem(string, bool)) only when all are present, so a
		/// failed call removes nothing.
		/// </summary>
		public static bool removeItems(ItemRemoveDataSet[] itemNameAry)
		{
			if (!andCheckItems(itemNameAry))
			{
				return false;
			}
			if (itemNameAry != null)
			{
				foreach (ItemRemoveDataSet item in itemNameAry)
				{
					removeItem(item.itemName, item.isMultiple);
				}
			}
			return true;
		}

		/// <summary>
		/// True when every listed item is in the inventory (an empty list passes).
		/// </summary>
		public static bool andCheckItems(ItemRemoveDataSet[] itemNameAry)
		{
			if (itemNameAry != null)
			{
				foreach (ItemRemoveDataSet item in itemNameAry)
				{
					if (getItemByName(item.itemName) < 0)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// An entry passes when the item's presence equals its isPossession. At least one or-list
		/// entry (when the or-list has any) and every and-list entry must pass.
		/// </summary>
		public static bool checkItems(ItemCheckDataSet[] orItemNameAry, ItemCheckDataSet[] andItemNameAry)
		{
			bool isOrMatch = (orItemNameAry == null || orItemNameAry.Length == 0);
			if (!isOrMatch)
			{
				foreach (ItemCheckDataSet item in orItemNameAry)
				{
					if ((getItemByName(item.itemName) >= 0) == item.isPossession)
					{
						isOrMatch = true;
						break;
					}
				}
			}
			if (!isOrMatch)
			{
				return false;
			}
			if (andItemNameAry != null)
			{
				foreach (ItemCheckDataSet item in andItemNameAry)
				{
					if ((getItemByName(item.itemName) >= 0) != item.isPossession)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The name of the first item, in slot order, whose name starts with the prefix; empty when
		/// there is none.
		/// </summary>
		public static string checkItemByNameStartsWith(string prefix)
		{
			if (_instance != null)
			{
				foreach (ItemController slot in _instance.slotItems)
				{
					string itemName = slot.itemName;
					if (!string.IsNullOrEmpty(itemName) && CommonHelper.stringStartsWith(itemName, prefix))
					{
						return itemName;
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Swaps the slot with its next (isForward) or previous neighbour: the two slot objects
		/// trade places and indexes, each keeping its item and equip state. Returns the slot's new
		/// index, the same one at either end.
		/// </summary>
		public static int moveSlotItem(int slotIndex, bool isForward)
		{
			int targetIndex = slotIndex + (isForward ? 1 : -1);
			ItemController slot = getSlot(slotIndex);
			ItemController target = getSlot(targetIndex);
			if (slot == null || target == null)
			{
				return slotIndex;
			}

			Transform slotParent = slot.transform.parent;
			Vector3 slotPosition = slot.transform.localPosition;
			if (slotParent != target.transform.parent)
			{
				slot.transform.SetParent(target.transform.parent, false);
				target.transform.SetParent(slotParent, false);
			}
			slot.transform.localPosition = target.transform.localPosition;
			target.transform.localPosition = slotPosition;

			_instance.slotItems[targetIndex] = slot;
			_instance.slotItems[slotIndex] = target;
			slot.slotIndex = targetIndex;
			target.slotIndex = slotIndex;
			return targetIndex;
		}

		/// <summary>
		/// What selling the slot's item gives: its sell price; -1 (no sale) for an empty slot or a
		/// consumable in use.
		/// </summary>
		public static int getSellPrice(int slotIndex)
		{
			ItemController slot = getSlot(slotIndex);
			if (slot == null || string.IsNullOrEmpty(slot.itemID) || slot.isUse)
			{
				return -1;
			}
			return slot.itemSellPrice;
		}

		/// <summary>
		/// Marks the slot as selected (isSelect) and every other slot as not.
		/// </summary>
		public static void selectInventorySlot(int slotIndex, bool isSelect)
		{
			if (_instance != null)
			{
				for (int i = 0; i < _instance.slotItems.Length; i++)
				{
					_instance.slotItems[i].setSlotSelected(isSelect && i == slotIndex);
				}
			}
		}

		public static void unselectInventorySlot()
		{
			selectInventorySlot(-1, false);
		}
		#endregion
	}
}
