/*
 * Runs the storage panel opened from a storage object. doOpen records the owner, plays its open
 * sound and sprite, loads the saved list, builds one UI button per item into a rack chosen by item
 * type, and shows the panel; doClose reverses this. _itemList holds the data and _uiItemList holds
 * the matching UI objects at the same index. Moves to or from the inventory edit the list, hand it
 * to Gatekeeper.saveStorageItems, and refresh the count text, toggles and tutorial. FixedUpdate
 * animates the count colour when few slots remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace SyvoNo.Triglav
{
	
	//--------------------------------------------------------------------------------------------------------------
	public class UIStoragePanelController : MonoBehaviour
	{
		private bool _isOpen = false;
		public bool isOpen { get { return _isOpen; } }

		public Sprite open = null;
		public Sprite close = null;
		public AudioClip openSE = null;
		public AudioClip closeSE = null;

		public Text countText;

		public GameObject itemTemplate;

		public Toggle toggleOther;

	    public Toggle toggleRing;
		public Toggle toggleArmor;
		public Toggle toggleHelm;
		public Toggle toggleGloves;
		public Toggle toggleBoots;
	    public Toggle toggleSword;
	    public Toggle toggleShield;
		public Toggle toggleAxe;
	    public Toggle toggleMantle;
		public Toggle toggleDagger;

		public Transform rackOther;

		public Transform rackRing;
		public Transform rackArmor;
		public Transform rackHelm;
		public Transform rackGloves;
		public Transform rackBoots;
	    public Transform rackSword;
	    public Transform rackShield;
		public Transform rackAxe;
	    public Transform rackMantle;
		public Transform rackDagger;

		public Gradient slotCountColorEffect;
		public int slotCountEffectStartUnderEmptySlotCount = 1;
		public float slotCountColorEffectSpeed = 1f;

		public Button addSlotButton;

		public GameObject tutorial;

		private static UIStoragePanelController _instance;
		public static UIStoragePanelController instance { get{ return _instance; } }

		private StorageController owner;

		/// <summary>
		/// A cached copy of the slot total, refreshed by updateSlotCount; isFull reads the live
		/// value instead.
		/// </summary>
		private int slotCount = UserCommonStatus.InitStorageSlotCount;

		private List<StorageDataSet> _itemList = new List<StorageDataSet>();

		/// <summary>
		/// Kept index-aligned with _itemList. An item that is not shown still gets a null entry, so
		/// removeItem can use the same index in both lists.
		/// </summary>
		private List<GameObject> _uiItemList = new List<GameObject>();

		private Color countTextDefaultColor;

		/// <summary>
		/// Position along slotCountColorEffect, kept between 0 and 1 by wrapping.
		/// </summary>
		private float countColorEffect1AnimateTime = 0f;

		void Awake()
		{
			// The last instance to wake becomes the shared one.
			_instance = this;
			init();
		}

		void FixedUpdate()
		{
			updateCountEffect();
		}

		private void init()
		{
			_itemList = new List<StorageDataSet>();
			// The template is hidden so that only its copies appear as items.
			itemTemplate.SetActive(false);
			// Saved so that updateCountEffect can restore the colour once the warning stops.
			countTextDefaultColor = countText.color;
		}

		public void doOpen(StorageController owner)
		{
			// The owner must be set first, because the sound and sprite steps skip their work
			// while it is null.
			this.owner = owner;
			doAVEffect(true);
			// Data is loaded and sorted before the UI objects are built from it.
			loadItems();
			createStorageItems();
			visiblePanel(true);
		}

		public void doClose()
		{
			if(UIStorageExpansionPanelController.instance.isOpen)
			{
				UIStorageExpansionPanelController.instance.isOpen = false;
			}

			PlayerController.instance.unselectTarget();
			allRemoveUIItems();
			_itemList.Clear();
			// This must run before owner is cleared, or the close sound and sprite would be
			// skipped.
			doAVEffect(false);
			owner = null;
			visiblePanel(false);
		}

		private void allRemoveUIItems()
		{
			CommonHelper.AllDestroyChilds(rackOther);

			CommonHelper.AllDestroyChilds(rackRing);
			CommonHelper.AllDestroyChilds(rackArmor);
			CommonHelper.AllDestroyChilds(rackHelm);
			CommonHelper.AllDestroyChilds(rackGloves);
			CommonHelper.AllDestroyChilds(rackBoots);
			CommonHelper.AllDestroyChilds(rackSword);
			CommonHelper.AllDestroyChilds(rackShield);
			CommonHelper.AllDestroyChilds(rackAxe);
			CommonHelper.AllDestroyChilds(rackMantle);
			CommonHelper.AllDestroyChilds(rackDagger);

			_uiItemList.Clear();
		}

		private void doAVEffect(bool isOpen)
		{
			playSE(isOpen);
			setImage(isOpen);
		}

		private void setImage(bool isOpen)
		{
			if(owner != null)
			{
				SpriteRenderer spr = owner.GetComponent<SpriteRenderer>();
				spr.sprite = isOpen != true ? close : open;
			}
		}

		private void playSE(bool isOpen)
		{
			if(owner != null)
			{
				AudioClip ac = isOpen != true ? closeSE : openSE;
				if(ac != null)
				{
					// Plays at the owner's transform through a coroutine, and only when a clip is
					// assigned.
					StartCoroutine(CommonHelper.audioSEPlayOneShot(ac, owner.transform));
				}
			}
		}

		public bool isFull
		{
			get
			{
				// Compares against the current slot total from Universe rather than the cached
				// slotCount, so a change in the total counts even before updateSlotCount runs.
				return _itemList.Count >= Universe.getStorageSlotCount();
			}
		}

		public void visiblePanel(bool isVisible)
		{
			CanvasGroup cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, isVisible);
			_isOpen = isVisible;
		}

		public void enableInteractablePanel(bool isInteractable)
		{
			// Turning interaction off only clears interactable and leaves the panel visible.
			// Turning it on goes through visiblePanel, which also sets _isOpen.
			if(isInteractable == false)
			{
				CanvasGroup cg = GetComponent<CanvasGroup>();
				cg.interactable = isInteractable;
			}
			else
			{
				visiblePanel(isInteractable);
			}
		}

		private void updateSlotCount()
		{
			slotCount = Universe.getStorageSlotCount();
			// Shows stored items over slots; for example, 7 items in 20 slots gives 7/20.
			countText.text = _itemList.Count + "/" + slotCount.ToString();
			// The add button stays visible only while at least slotSellMin more slots can still be
			// added. For example, with a maximum of 100, 95 slots and a minimum of 10, only 5
			// remain and the button hides.
			if(UserCommonStatus.StorageSlotMax - slotCount >= UIStorageExpansionPanelController.slotSellMin)
			{
				addSlotButton.gameObject.SetActive(true);
			}
			else
			{
				addSlotButton.gameObject.SetActive(false);
			}

			setupTutorial();
		}

		private void onUpdateStorage()
		{
			Gatekeeper.saveStorageItems(_itemList);
			setupTutorial();
		}

		private void setupTutorial()
		{
			// The tutorial shows only while the storage is empty and still has its initial slot
			// count.
			bool isEnable = _itemList.Count == 0 && slotCount == UserCommonStatus.InitStorageSlotCount;
			setTutorialEnable(isEnable);
		}

		private void setTutorialEnable(bool isEnable)
		{
			if(tutorial != null)
			{
				tutorial.SetActive(isEnable);
			}
		}

		private void loadItems()
		{
			Gatekeeper.loadStorageItems(_itemList);
			// The order comes from StorageDataSet's own comparison.
			_itemList.Sort();
			setupTutorial();
        }

		private void createStorageItems()
		{
			Universe.PlayerClass pcClass = PlayerController.instance.playerClass;
			// Appends one entry per data item, null for hidden ones, so both lists grow together.
			foreach(StorageDataSet itemSet in _itemList)
			{
				GameObject uiItem = createStorageItem(itemSet, pcClass);
				_uiItemList.Add(uiItem);
			}

			// Toggles are shown only for racks that received items, and then each rack follows its
			// toggle's isOn.
			updateToggleActive();
			updateItemTrayVisible();
			updateSlotCount();
		}

		private GameObject createStorageItem(StorageDataSet itemSet, Universe.PlayerClass pcClass)
		{
			GameObject item = null;
			string itemID = itemSet.itemID;

			// An item with no stats for this class is kept in the storage but not shown.
			if(ItemLiblary.instance.items.ContainsKey(itemID) && ItemLiblary.instance.items[itemID].getItemStats(pcClass) != null)
			{
				// Created under the template's parent, then moved to its type's rack by setRack.
				item = Instantiate(itemTemplate, itemTemplate.transform.parent);

				var c = ItemLiblary.instance.items[itemID];
				var stats = c.getItemStats(pcClass);

				setRack(item, stats.itemType);
				setItemDispDatas(item, stats);
				addButtonListener(itemID, item);
				item.SetActive(true);
			}

			return item;
		}

		private void recreateStorageItems()
		{
			allRemoveUIItems();
			// Rebuilds every UI object from the sorted list, so a newly added item lands in its
			// sorted place and index alignment holds.
			_itemList.Sort();
			createStorageItems();
		}

		private IEnumerator updateToggleActiveNextFrame()
		{
			// Waiting a frame lets Destroy finish. Unity removes destroyed objects at the end of
			// the frame, so childCount would still count them now.
			yield return null;
			updateToggleActive();
		}

		private void updateToggleActive()
		{
			toggleOther.gameObject.SetActive(rackOther.childCount > 0);

			toggleRing.gameObject.SetActive(rackRing.childCount > 0);
			toggleArmor.gameObject.SetActive(rackArmor.childCount > 0);
			toggleHelm.gameObject.SetActive(rackHelm.childCount > 0);
			toggleGloves.gameObject.SetActive(rackGloves.childCount > 0);
			toggleBoots.gameObject.SetActive(rackBoots.childCount > 0);
			toggleSword.gameObject.SetActive(rackSword.childCount > 0);
			toggleShield.gameObject.SetActive(rackShield.childCount > 0);
			toggleAxe.gameObject.SetActive(rackAxe.childCount > 0);
			toggleMantle.gameObject.SetActive(rackMantle.childCount > 0);
			toggleDagger.gameObject.SetActive(rackDagger.childCount > 0);
		}

		public void updateItemTrayVisible()
		{
			rackOther.gameObject.SetActive(toggleOther.isOn);

			rackRing.gameObject.SetActive(toggleRing.isOn);
			rackArmor.gameObject.SetActive(toggleArmor.isOn);
			rackHelm.gameObject.SetActive(toggleHelm.isOn);
			rackGloves.gameObject.SetActive(toggleGloves.isOn);
			rackBoots.gameObject.SetActive(toggleBoots.isOn);
			rackSword.gameObject.SetActive(toggleSword.isOn);
			rackShield.gameObject.SetActive(toggleShield.isOn);
			rackAxe.gameObject.SetActive(toggleAxe.isOn);
			rackMantle.gameObject.SetActive(toggleMantle.isOn);
			rackDagger.gameObject.SetActive(toggleDagger.isOn);
		}

		private void setRack(GameObject inst, ItemType itemType)
		{
			switch(itemType)
			{
			// Types without a case here, such as Puppet, Potion or Freshy, fall through to the
			// Other rack.
			case ItemType.Ring: inst.transform.SetParent(rackRing); break;
			case ItemType.Armor: inst.transform.SetParent(rackArmor); break;
			case ItemType.Helm: inst.transform.SetParent(rackHelm); break;
			case ItemType.Gloves: inst.transform.SetParent(rackGloves); break;
			case ItemType.Boots: inst.transform.SetParent(rackBoots); break;
			case ItemType.Sword: inst.transform.SetParent(rackSword); break;
			case ItemType.Shield: inst.transform.SetParent(rackShield); break;
			case ItemType.Axe: inst.transform.SetParent(rackAxe); break;
			case ItemType.Mantle: inst.transform.SetParent(rackMantle); break;
			case ItemType.Dagger: inst.transform.SetParent(rackDagger); break;
			default: inst.transform.SetParent(rackOther); break;
			}
		}

		private void addButtonListener(string itemID, GameObject inst)
		{
			Button button = inst.GetComponent<Button>();
			// The lambda captures this item's id, so each button opens its own item.
			button.onClick.AddListener(() => {onTouchItem(itemID);});
		}

		private void setItemDispDatas(GameObject item, ItemStatsDataSet itemStats)
		{
			setItemIcon(item, itemStats.iconName);
			setItemValue(item, itemStats);
		}

		private void setItemValue(GameObject item, ItemStatsDataSet itemStats)
		{
			Text[] texts = item.GetComponentsInChildren<Text>();
			foreach(Text t in texts)
			{
				// Only a child Text named name, in any letter case, is filled; other texts keep
				// the template's content.
				switch(t.name.ToLower())
				{
				case "name":
				{
					ItemLiblary.setItemDispName(t, itemStats);
					t.color = UIItemInfoPanelController.getItemQualityColor(itemStats.id, itemStats.colorOverride);
					break;
				}
				default: break;
				}
			}
		}

		private void setItemIcon(GameObject item, string iconName)
		{
			Image[] images = item.GetComponentsInChildren<Image>();
			foreach(Image i in images)
			{
				// Only the first Image named icon, in any letter case, gets the icon, which loads
				// in a coroutine.
				if(i.name.ToLower() == "icon")
				{
					StartCoroutine(UIRoot.loadItemIcon(iconName, i));
					break;
				}
			}
		}

		private void removeItem(string itemID)
		{
			// Stops at the first match, so with duplicate ids only one copy is removed.
			for(int i = 0; i < _itemList.Count; i++)
			{
				if(_itemList[i].itemID == itemID)
				{
					GameObject item = _uiItemList[i];
					if(item != null)
					{
						_uiItemList.RemoveAt(i);
	                }
					Destroy(item);
					_itemList.RemoveAt(i);
	                break;
				}
			}
		}

		private void onTouchItem(string itemID)
		{
			// True when getEmptySlotIndex returns zero or more; the value is passed on to the info
			// panel.
			bool isEmptyInventory = UIInventoryController.getEmptySlotIndex() >= 0;
			UIItemInfoPanelController.instance.open(itemID, ItemInfoRequestOwer.Storage, isEmptyInventory);
		}

		public void doMoveToInventryItem(string itemID)
		{
			// Unlike moving an item in, this removes just one UI object and keeps the rest, then
			// saves. The toggles are checked a frame later, after the destroy completes.
			removeItem(itemID);
			updateSlotCount();
			onUpdateStorage();
			StartCoroutine(updateToggleActiveNextFrame());
		}

		public bool doMoveFromInventoryItem(string itemID)
		{
			bool provision = false;
			// When the storage is full, nothing changes and false is returned.
			if(isFull != true)
			{
				var itemSet = new StorageDataSet(itemID);
				_itemList.Add(itemSet);

				// Rebuilds all UI objects so the new item is placed by sort order.
				recreateStorageItems();

			    provision = true;

				onUpdateStorage();
			}

			return provision;
		}

		private void updateCountEffect()
		{
			if(isOpen != true)
			{
				return;
			}

			// For example, with 20 slots, 20 items and a start threshold of 1, emptyslots is 0,
			// which is below 1, so the count text cycles through the gradient. Once slotCount
			// reaches StorageSlotMax, the text stays at its default colour.
			int emptyslots = slotCount - _itemList.Count;

			if(slotCount < UserCommonStatus.StorageSlotMax &&
				emptyslots < slotCountEffectStartUnderEmptySlotCount)
			{
				countText.color = slotCountColorEffect.Evaluate(countColorEffect1AnimateTime);
				countColorEffect1AnimateTime += Time.fixedDeltaTime * slotCountColorEffectSpeed;
				if(countColorEffect1AnimateTime > 1f)
				{
					// Wraps instead of clamping, so 1.02 becomes 0.02 and the colour loops.
					countColorEffect1AnimateTime--;
				}
			}
            else if (countText.color != countTextDefaultColor)
            {
                countText.color = countTextDefaultColor;
            }
        }

		public void doOpenSlotExpansionPanel()
		{
			UIStorageExpansionPanelController.instance.doOpen();
			// The storage panel stays visible but cannot be touched until onSlotExpansionPanelEnd
			// runs.
			enableInteractablePanel(false);
		}

		public void onSlotExpansionPanelEnd()
		{
			// Re-reads the slot total first, so the count text and add button match any change
			// made in the expansion panel.
			updateSlotCount();

			enableInteractablePanel(true);
        }
    }
}
