/*
 * Manages one inventory slot driven by a UI Toggle: loading an item, equipping or using it, and
 * undoing it all on unload. load() resolves the item's stats for the player's class, starts
 * loading the icon and subscribes to the UIToggleButtonEvent callbacks; unload() reverses that and
 * raises m_onUnload. A press goes through onPointerDown and the checkHoldDownLoop coroutine, and a
 * long enough hold opens the item info panel instead of toggling. Toggle changes reach the isEquip
 * setter, which checks equip counts through UIInventoryController and then has doEquip push stat
 * modifiers into the player's stats. It keeps each returned value so unequip() can remove the same
 * modifiers. Consumables are marked in use and unload themselves when their duration ends, and a
 * static map lets each effect ID be instantiated only once across all slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;
using DG.Tweening;
using Sirenix.OdinInspector;



namespace SyvoNo.Triglav
{
	/// <summary>
	/// Needs a Toggle and a UIToggleButtonEvent on the same GameObject, because addEvents,
	/// removeEvents, setToggle and load fetch them with GetComponent.
	/// </summary>
	public class ItemController : MonoBehaviour
	{
		/// <summary>
		/// doPlayEquipSound picks the puppet clip for puppet items, the potion clip for potions,
		/// and this one for every other item type.
		/// </summary>
		public string	equipAudioClipName			= null;
		public string	equipAudioClipNameForPuppet	= null;
		public string	equipAudioClipNameForPotion	= null;

		/// <summary>
		/// Set by init(int). Until then doPlayEquipSound stays silent.
		/// </summary>
		public bool		initialized	= false;

		/// <summary>
		/// Empty when the slot holds nothing. getItemType then returns Other, and a running
		/// doWillConsumedEnd stops without unloading.
		/// </summary>
		public	string	itemID		= string.Empty;
		/// <summary>
		/// Passed to the item info panel when a hold completes. Stays -1 until init(int) runs.
		/// </summary>
		public	int		slotIndex	= -1;

		public	Image	iconImage			= null;
		public	Image	equipImage			= null;
		public	GameObject		selectedImage		= null;
		public	Image	useImage			= null;
		public	Image	lockedImage			= null;

		/// <summary>
		/// Raised as the last step of unload, which also covers a consumable that unloads itself
		/// when its duration ends.
		/// </summary>
		[HideInInspector]
		public event System.Action m_onUnload;

		/// <summary>
		/// Resolved per player class in load() and set to null by unload(). The equip, sound and
		/// toggle paths read its fields directly, so they assume an item has been loaded.
		/// </summary>
		ItemStatsDataSet	itemStats					= null;

		/// <summary>
		/// Press-to-hold timing. With a press at t=10.0, hold mode starts after 10.45 and the info
		/// panel opens after 10.75; at t=10.6 the pointer progress is 1 - (10.75 - 10.6) / 0.3 =
		/// 0.5.
		/// </summary>
		private	const float	singleTouchTime			= 0.45f;
		private	const float holdDownThresholdTime	= 0.3f;
		/// <summary>
		/// PositiveInfinity means no pending deadline, because Time.time &gt; infinity is never
		/// true.
		/// </summary>
		private float       holdDoenStartTime		= float.PositiveInfinity;
		private float       holdDoneTime			= float.PositiveInfinity;

		/// <summary>
		/// Each h* field holds the value returned by the matching add call in doEquip. unequip
		/// passes it back to the matching remove call, so any stat added to doEquip needs a field
		/// here and a remove call there.
		/// </summary>
		private int hDamagAddLow		= 0;
		private int hDamagAddRandom		= 0;
		private int hDamagReduceLow		= 0;
		private int hDamagReduceRandom	= 0;

		private int hStrengthAdd				= 0;
		private int hStrengthReduce				= 0;
		private int hStrengthBasedOnExpAdd		= 0;
		private int hStrengthBasedOnKillAdd		= 0;

		private int hDefenseAdd					= 0;
		private int hDefenseReduce				= 0;
		private int hDefenseAddLow				= 0;
		private int hDefenseAddRandom			= 0;
		private int hDefenseBasedOnExpAdd		= 0;
		private int hDefenseBasedOnKillAdd		= 0;

		private int hDexterityAdd				= 0;
		private int hDexterityReduce			= 0;
		private int hDexterityBasedOnExpAdd		= 0;
		private int hDexterityBasedOnKillAdd	= 0;

		private int hVitalityAdd				= 0;
		private int hVitalityReduce				= 0;
		private int hVitalityBasedOnExpAdd		= 0;
		private int hVitalityBasedOnKillAdd		= 0;

		private int hAttackTimeAdd				= 0;
		private int hAttackTimeReduce			= 0;
		private int hAttackTimeBasedOnExpAdd	= 0;
		private int hAttackTimeBasedOnKillAdd	= 0;

		private int	hRangeAdd					= 0;
		private int	hRangeReduce				= 0;
		private int	hRangeBasedOnExpAdd			= 0;
		private int	hRangeBasedOnKillAdd		= 0;

		private int	hSpeedAdd					= 0;
		private int	hSpeedReduce				= 0;
		private int	hSpeedBasedOnExpAdd			= 0;
		private int	hSpeedBasedOnKillAdd		= 0;

		private int	hSpecialAdd					= 0;
		private int	hSpecialReduce				= 0;
		private int	hSpecialBasedOnExpAdd		= 0;
		private int	hSpecialBasedOnKillAdd		= 0;

		private int hLeechAdd					= 0;
		private int hLeechReduce				= 0;

		private int hReflectAdd					= 0;
		private int hReflectReduce				= 0;

		private int hLuckAdd					= 0;
		private int hLuckReduce					= 0;

		private int hExperienceIncomeAmp		= 0;

		/// <summary>
		/// True only while load(string, bool, bool) runs, so setting the toggle from saved state
		/// does not play the equip sound.
		/// </summary>
		private	bool	isLoading		= false;
		/// <summary>
		/// Set when the second hold deadline passes. It is read and cleared by the same coroutine
		/// run.
		/// </summary>
		public	bool	isOpenInfo		= false;
		private bool	isHoldmode		= false;
		private bool	isToutching		= false;
		/// <summary>
		/// toutchPos starts at the press position and is shifted by each move event. The hold
		/// pointer is drawn at this position.
		/// </summary>
		private	Vector2	toutchPos, toutchMoveVector;

		/// <summary>
		/// Writing the field directly skips the locked image. The isLock property keeps the two in
		/// step.
		/// </summary>
		public	bool	_isLock			= false;
		private bool	_isUse			= false;
		private bool	_isEquip		= false;
		/// <summary>
		/// The effect instance this slot spawned under the player, if any.
		/// </summary>
		private GameObject _effect		= null;

		/// <summary>
		/// Maps a slot's instance ID to the effect ID it spawned. Because registration checks
		/// values, each effect ID is registered by at most one slot at a time, which keeps a shared
		/// effect from being created twice. It is static, so it is shared by every slot and is
		/// reset only by init().
		/// </summary>
		private static Dictionary<int, string>	effectIDs = new Dictionary<int, string>();
		/// <summary>
		/// Prefix for Resources.LoadAsync. The prefab name from itemStats is appended to it.
		/// </summary>
		private const	string	effectResourcesPath	= "Items/Effects/";

		/// <summary>
		/// Item名を取得する
		/// </summary>
		/// <value>item名</value>
		public string	itemName
		{
			get
			{
				// Returns an empty string when no item stats are loaded.
				return (itemStats == null) ? string.Empty : itemStats.name;
			}
		}

		public int	itemSellPrice
		{
			get
			{
				// Returns -1 when no item stats are loaded.
				return (itemStats == null) ? -1 : itemStats.sellPrice;
			}
		}

		/// <summary>
		/// Awake関数
		/// </summary>
		void	Awake()
		{
		}

        void OnEnable()
		{
		}

		/// <summary>
		/// OnDisable関数
		/// </summary>
		void OnDisable()
		{
			// Unsubscribes when the slot is disabled. Removing a handler that was never added does
			// nothing to a C# event, so this is harmless for an empty slot.
			removeEvents();
		}


		/// <summary>
		/// Start this instance.
		/// </summary>
		void	Start()
		{
		}

		
		/// <summary>
		/// Adds the events.
		/// </summary>
		private	void	addEvents()
		{
			// load() calls this each time it runs, and unload() and OnDisable undo it, so each
			// subscription should be matched by one removal.
			UIToggleButtonEvent uiToggle = base.GetComponent<UIToggleButtonEvent>();
			uiToggle.onToggleChangeEvent	+= onToggleChange;
			uiToggle.onToggleDownEvent		+= onPointerDown;
			uiToggle.onToggleUpEvent	    += onPointerUp;
			uiToggle.onToggleMoveEvent		+= onPointerMove;
		}

		/// <summary>
		/// Removes the events.
		/// </summary>
		private	void	removeEvents()
		{
			UIToggleButtonEvent uiToggle = base.GetComponent<UIToggleButtonEvent>();
			uiToggle.onToggleChangeEvent	-= onToggleChange;
			uiToggle.onToggleDownEvent		-= onPointerDown;
			uiToggle.onToggleUpEvent	    -= onPointerUp;
			uiToggle.onToggleMoveEvent		-= onPointerMove;
		}

		public static void init()
		{
			// Clears the shared effect registry for every slot at once. The effect objects are not
			// destroyed and instance fields are not touched.
			effectIDs = new Dictionary<int, string>();
		}

		/// <summary>
		/// Inits the item.
		/// </summary>
		public void  init(int slotIndex)
		{
			// Resets only the visuals and the slot index. itemID, itemStats and the flags are left
			// as they are.
			this.slotIndex	= slotIndex;

			iconImage.sprite	= UIRoot.instance.emptySprite;
			setActiveEquipImage(false);
			setActiveUseImage(false);

			initialized	= true;
		}

		/// <summary>
		/// Load the specified itemId, isEquip and isLock.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="isEquip">装備フラグを</param>
		/// <param name="isLock">ロックフラグ</param>
		public void	load(string itemID, bool isEquip, bool isLock)
		{
			// isLoading stays true while the toggle is set, so if that reaches the equip path,
			// doPlayEquipSound returns early. An empty ID is stored and nothing else happens.
			isLoading	= true;
			this.itemID	= itemID;
			if (!string.IsNullOrEmpty(itemID))
			{
				load();

				Toggle	toggle	= base.GetComponent<Toggle>();
				// load() has already subscribed the handlers, so turning the toggle on here goes
				// through onToggleChange and can equip the item.
				toggle.isOn		= isEquip;

                // The lock is applied after the toggle. onToggleChange ignores changes while
                // _isLock is set, so setting it earlier would keep a saved equipped item from
                // being equipped.
                this.isLock = isLock;
			}
			isLoading	= false;
		}

		/// <summary>
		/// Load this instance.
		/// </summary>
		public 	void load()
		{
			// Stats are looked up per player class, so the same ID can give different values for
			// different classes.
			if (ItemLiblary.instance.items.ContainsKey(itemID))
			{
				itemStats	= ItemLiblary.instance.items[itemID].getItemStats(PlayerController.instance.playerClass);
			}
			StartCoroutine(UIRoot.loadItemIcon(itemStats.iconName, iconImage));

			addEvents();
		}

		/// <summary>
		/// Unload this instance.
		/// </summary>
		public void	unload()
		{
			setSlotSelected(false);
			removeEvents();
			// Going through the setter runs unequip, which removes the stat modifiers and
			// decrements the equip count while itemStats is still set. That is why itemStats is
			// cleared only below.
			if (isEquip)
			{
				isEquip = false;
			}
			isLock	= false;
			itemID	= string.Empty;
			isUse	= false;
			itemStats			= null;
			iconImage.sprite	= UIRoot.instance.emptySprite;

			if (m_onUnload != null)
			{
				m_onUnload();
			}
		}

		/// <summary>
		/// Runs in two phases: it waits for the hold to start, then for the hold to finish. The
		/// guard keeps a second press from starting a parallel loop while one is running.
		/// </summary>
		private	IEnumerator	checkHoldDownLoop()
		{
			if (isToutching)
			{
				yield break;
			}
			isToutching	= true;

			while (isToutching)
			{
				// If the pointer is released before this deadline, the loop ends with isHoldmode
				// false and the press acts as a plain tap.
				if (Time.time > holdDoenStartTime)
				{
					holdDoenStartTime	= float.PositiveInfinity;
					isHoldmode			= true;
					break;
				}
				yield return null;
			}

			while (isToutching && isHoldmode)
			{
				// The progress fraction rises from 0 at hold start to 1 at holdDoneTime.
				UIRoot.updateHoldPointer(base.transform as RectTransform, toutchPos, true, 1.0f - (holdDoneTime - Time.time) / holdDownThresholdTime);
				if (Time.time > holdDoneTime)
				{ 
					holdDoneTime	= float.PositiveInfinity;
					isOpenInfo		= true;
					break;
				}
				yield return null;
			}

			if (isOpenInfo && itemStats != null)
			{
				UIRoot.updateHoldPointer(base.transform as RectTransform, toutchPos, true, 1.0f);

				// An open shop takes precedence over open storage. When neither is open the
				// request comes from the inventory.
				ItemInfoRequestOwer	requestOwner	= ItemInfoRequestOwer.Inventory;
				if (UIShopPanelController.instance.isOpen)
				{
					requestOwner	= ItemInfoRequestOwer.Trade;
				}
				else if (UIStoragePanelController.instance.isOpen)
				{
					requestOwner = ItemInfoRequestOwer.ToStorage;
				}
				UIItemInfoPanelController.instance.open(itemStats.id, requestOwner, slotIndex, false, _isLock);

				isOpenInfo	= false;
			}

			// Every outcome ends by hiding the hold pointer one frame later.
			yield return null;
			UIRoot.updateHoldPointer(base.transform as RectTransform, toutchPos, false, 1.0f);
		}

		/// <summary>
		/// OnPointerDown関数
		/// </summary>
		public	void	onPointerDown(Toggle toggle, PointerEventData eventData)
		{
			isHoldmode			= false;
			// The deadlines are recomputed on each press, so a new press discards any leftover
			// timing.
			holdDoenStartTime	= Time.time + singleTouchTime;
			holdDoneTime		= holdDoenStartTime + holdDownThresholdTime;
			toutchPos			= eventData.position;
			StartCoroutine(checkHoldDownLoop());
		}

		/// <summary>
		/// OnPointerUp関数
		/// </summary>
		public	void	onPointerUp(Toggle toggle, PointerEventData eventData)
		{
			// Ends whichever phase of checkHoldDownLoop is running, so a release before the
			// deadlines cancels the hold.
			isToutching			= false;
			return ;
		}

		/// <summary>
		/// OnPointerMove関数
		/// </summary>
		public	void	onPointerMove(Toggle toggle, AxisEventData eventData)
		{
			toutchMoveVector	= eventData.moveVector;
			// Accumulates moves so that the hold pointer follows a drag.
			toutchPos			+=	toutchMoveVector;
		}

		/// <summary>
		/// OnToggleChange関数
		/// </summary>
		public	void	onToggleChange(Toggle toggle, bool isOn)
		{
			// After a hold, the toggle flip caused by the release is reverted and the press is
			// treated as an info request only.
			if (isHoldmode)
			{
				isHoldmode	= false;
				toggle.isOn	= (!isOn);
				return ;
			}

			if (_isLock)
			{
				return ;
			}

			// While the shop is open, consumables can't be used. The toggle is forced off unless
			// the item is already in use.
			if (UIShopPanelController.instance.isOpen && itemStats.isConsumable)
			{
				if (!isUse)	// isOn == false : isToggleChange
				{
					toggle.isOn	= false;
				}
				return ;
			}

			// Same rule as the shop case, applied while storage is open.
			if (UIStoragePanelController.instance.isOpen && itemStats.isConsumable)
			{
				if (!isUse)	// isOn == false : isToggleChange
				{
					toggle.isOn	= false;
				}
				return ;
			}

			// Only a change that differs from the current equip state reaches the setter. An item
			// already in use is held on.
			if ((!isUse) && (isEquip != isOn))
			{
				isEquip	= isOn;
                if (isEquip != isOn)
                {
                    isOn = isEquip;
                }
			}
			else if (isUse)
			{
				toggle.isOn = true;
			}
		}

		/// <summary>
		/// Setting isOn here fires the toggle's change handling like a user click would.
		/// </summary>
		public void setToggle(bool isOn)
		{
			Toggle toggle = base.GetComponent<Toggle>();
			toggle.isOn = isOn;
		}

		public void setToggleInteractable(bool interactable)
		{
			Toggle toggle			= base.GetComponent<Toggle>();
			toggle.interactable		= interactable;
		}

		public bool isLock
		{
			get
			{
				return _isLock;
			}
			set
			{
				_isLock	= value;
				setActiveLockedImage(_isLock);
			}
		}

		public bool isUse
		{
			get
			{
				return _isUse;
			}
			set
			{
				_isUse	= value;
				setActiveUseImage(_isUse);
			}
		}

		/// <summary>
		/// Does nothing when no stats are loaded or the value equals the current state. Turning it
		/// on may be refused, which leaves _isEquip false and the toggle off.
		/// </summary>
		public bool isEquip
		{
			get
			{
				return _isEquip;
			}
			set
			{
				if (itemStats != null && value != _isEquip)
				{
					bool isOn		= value;
					if (isOn)
					{
						if (!_isEquip)
						{
							// At the limit, the item in the conflicting slot is unequipped
							// first. If that fails, the toggle goes back off and nothing is
							// equipped.
							if (UIInventoryController.instance.checkEquipCountLimit(itemStats.itemType, PlayerController.instance.playerClass))	// 装備数制限OK
							{
								if (UIInventoryController.instance.tryConflictUnequip(itemStats.itemType))
								{
									if (equip())
									{
										UIInventoryController.instance.incEquipCount(itemStats.itemType);
										setActiveEquipImage(isOn);
										setToggle(true);
									}
									else
									{
										setToggle(false);
										isOn = false;
									}
								}
								else
								{
									// The toggle is changed only when it actually shows on.
									if (GetComponent<Toggle>().isOn)
									{
										setToggle(false);
									}
									isOn = false;
								}
							}
							else	// 装備数制限NG
							{
								// Under the limit, the item is equipped without a
								// conflict check. If equip() fails, the toggle goes back off and nothing
								// is marked equipped.
								if (equip())
								{
									UIInventoryController.instance.incEquipCount(itemStats.itemType);
									setActiveEquipImage(isOn);
								}
								else
								{
									setToggle(false);
									isOn = false;
								}
							}
						}
						// Holds the final outcome: true only if equip() succeeded.
						_isEquip		= isOn;
					}
					else if (_isEquip)
					{
						// Cleared before unequip, so when unequip's setToggle(false) re-enters
						// this setter, value equals _isEquip and the setter returns at once.
						_isEquip		= isOn;
						unequip();
					}
				}
			}
		}

		/// <summary>
		/// Returns Other for an empty slot or missing stats.
		/// </summary>
		public ItemType getItemType()
		{
			if ((!string.IsNullOrEmpty(itemID)) && (itemStats != null))
			{
				return itemStats.itemType;
			}
			return ItemType.Other;
		}

		/// <summary>
		/// Sets the active equip image.
		/// </summary>
		/// <param name="isActive">If set to <c>true</c> is active.</param>
		private void	setActiveEquipImage(bool isActive)
		{
			// Each image is optional. A null reference is skipped.
			if (equipImage != null)
			{
				equipImage.gameObject.SetActive(isActive);
			}
		}

		/// <summary>
		/// Sets the active use image.
		/// </summary>
		/// <param name="isActive">If set to <c>true</c> is active.</param>
		private void	setActiveUseImage(bool isActive)
		{
			if (useImage != null)
			{
				useImage.gameObject.SetActive(isActive);
			}
		}

		/// <summary>
		/// Sets the active locked image.
		/// </summary>
		/// <param name="isActive">If set to <c>true</c> is active.</param>
		private void	setActiveLockedImage(bool isActive)
		{
			if (lockedImage != null)
			{
				lockedImage.gameObject.SetActive(isActive);
			}
		}

		/// <summary>
		/// Sets the slot selected.
		/// </summary>
		/// <param name="isSelect">If set to <c>true</c> is select.</param>
		public 	void	setSlotSelected(bool isSelect)
		{
			if (selectedImage != null)
			{
				selectedImage.SetActive(isSelect);
			}
		}

		/// <summary>
		/// Equip this instance.
		/// </summary>
		private	bool	equip()
		{
			if (itemStats.isReturnToBase)
			{
				if (FloorController.instance != null)
				{
					if (!FloorController.instance.canReturnToBase())
					{
						return false;
					}
				}
			}
			doPlayEquipSound();
			doEquip(PlayerController.instance);

			if (itemStats.isConsumable)	// Consumable Item
			{
				checkRecord();

				isUse	= true;
				// A zero duration makes the deadline the current time. For example, a 5-second
				// item used at t=20 unloads at the first fixed update after t=25, and a
				// zero-duration item unloads on the first pass after the one-frame wait.
				StartCoroutine(doWillConsumedEnd((itemStats.duration != 0.0f) ? (Time.time + itemStats.duration) : Time.time));
			}
			return true;
		}

		/// <summary>
		/// Checks the record.
		/// </summary>
		private void checkRecord()
		{
			// The specific IDs are checked before the generic potion test, so these items are
			// never counted as potion uses.
			if (("x01_122" == itemID) || ("x01_123" == itemID)) 	// 「回復ポーション、上級回復ポーションのときは疲労度回復したか記録する
			{
				CharacterRecordData.doRecordEatBanana();
			}
			else if ("x01_145" == itemID) // Poison
			{
				CharacterRecordData.doIncUsePoison();
			}
			else if (CommonHelper.checkItemType(getItemType(), ItemType.Potion))  // Potion
			{
				// Every potion counts as a potion use. The named IDs below are counted again under
				// their own records.
				CharacterRecordData.doIncUsePotion();
				if ("x01_150" == itemID)	// Nostrum  不老の秘薬
				{
					CharacterRecordData.doIncUseNostrum();
				}
				else if ("x01_153" == itemID)	// Elixir  エリクサー
				{
					CharacterRecordData.doIncUseElixir();
				}
				else if ("x01_155" == itemID)	// Gioban
				{
					CharacterRecordData.doIncUseGiogan();
				}
				else if ("x01_156" == itemID)	// Nectar
				{
					CharacterRecordData.doIncUseNectar();
				}
				else if ("x01_158" == itemID)	// Hydrabrew
				{
					CharacterRecordData.doIncUseHydrabrew();
				}
			}
			else if (CommonHelper.checkItemType(getItemType(), ItemType.Puppet))  // Puppet
			{
				CharacterRecordData.doIncUsePuppet();
			}
		}

		/// <summary>
		/// Dos the will consumed end.
		/// </summary>
		/// <returns>The will consumed end.</returns>
		private IEnumerator doWillConsumedEnd(float willConsumedTime)
		{
			// Waits one frame before asking the player for the puppet effect.
			yield return null;

			if (PlayerController.instance != null)
			{
				PlayerController.instance.puppetEffectRequest(this);
			}

			while (willConsumedTime > Time.time)
			{
				yield return new WaitForFixedUpdate();
				// Stops without unloading if the slot was emptied while waiting.
				if (string.IsNullOrEmpty(itemID))
				{
					yield break;
				}
			}

			doConsumed();
		}

		/// <summary>
		/// Dos the consumed.
		/// </summary>
		private	void	doConsumed()
		{
			unload();
		}

		private	void doPlayEquipSound()
		{
			// Silent before init(int) or while loading restores the saved equip state.
			if (!initialized || isLoading)
			{
				return ;
			}
			UIAudioLibrary uia = UIAudioLibrary.instance;
			if (uia != null)
			{
				if (CommonHelper.checkItemType(itemStats.itemType, ItemType.Puppet))
				{
					uia.doPlay(equipAudioClipNameForPuppet);
				}
				else if (CommonHelper.checkItemType(itemStats.itemType, ItemType.Potion))
				{
					uia.doPlay(equipAudioClipNameForPotion);
				}
				else
				{
					uia.doPlay(equipAudioClipName);
				}
			}
		}

		/// <summary>
		/// Dos the equip.
		/// </summary>
		private void doEquip(PlayerController pc)
		{
			// A non-negative index marks a lasting-buff item. Its buff is applied once per flag
			// index and it skips every per-slot modifier, the one-shot effects and the visual
			// effect below.
			int idx = ItemLiblary.instance.lastingBuffItems.checkLastingBuffItem(itemID);
			if (idx >= 0)
			{
				if (!FlagController.CheckFlag(idx))
				{
					ItemLiblary.instance.lastingBuffItems.addBuff(pc, itemID);
					FlagController.setByIndex(idx, true);
				}
			}
			else
			{
				// A damage range adds the low value as a fixed bonus and the spread as a random
				// bonus. For low 3 and high 7 that is a fixed 3 and a random 4; for low -3 and
				// high -7 it reduces by 3 and by a random 4.
				if (0 < itemStats.damageHigh)
				{
					hDamagAddLow		= pc.stats.damage.addBaseAdd(itemStats.damageLow);
					hDamagAddRandom		= pc.stats.damage.addBaseAddRandom(itemStats.damageHigh - itemStats.damageLow);
				}

				if (itemStats.damageHigh < 0)
				{
					hDamagReduceLow		= pc.stats.damage.addBaseReduce(-itemStats.damageLow);
					hDamagReduceRandom	= pc.stats.damage.addBaseReduceRandom(-itemStats.damageHigh - (-itemStats.damageLow));
				}


				// For each stat, a positive value adds, a negative value reduces by its magnitude,
				// and zero changes nothing.
				if (0 < itemStats.strength)
				{
					hStrengthAdd		= pc.stats.strength.addBaseAdd(itemStats.strength);
				}

				if (itemStats.strength < 0)
				{
					hStrengthReduce		= pc.stats.strength.addBaseReduce(-itemStats.strength);
				}

				// Exp- and kill-scaled bonuses are applied with their caps as given, whenever they
				// are non-zero.
				if (itemStats.strength_expOn != 0)
				{
					hStrengthBasedOnExpAdd	= pc.stats.strength.addBasedOnExpAdd(itemStats.strength_expOn, itemStats.strength_expOn_expMax);
				}

				if (itemStats.strength_killOn != 0)
				{
					hStrengthBasedOnKillAdd	= pc.stats.strength.addBasedOnKillAdd(itemStats.strength_killOn, itemStats.strength_killOn_killMax);
				}


				if (0 < itemStats.defense)
				{
					hDefenseAdd		= pc.stats.defense.addBaseAdd(itemStats.defense);
				}

				if (itemStats.defense < 0)
				{
					hDefenseReduce		= pc.stats.defense.addBaseReduce(-itemStats.defense);
				}

				// The defense range is separate from flat defense, so one item can apply both.
				if (0 < itemStats.defenseHigh)
				{
					hDefenseAddLow		= pc.stats.defense.addBaseAdd(itemStats.defenseLow);
					hDefenseAddRandom	= pc.stats.defense.addBaseAddRandom(itemStats.defenseHigh - itemStats.defenseLow);
				}

				if (itemStats.defense_expOn != 0)
				{
					hDefenseBasedOnExpAdd	= pc.stats.defense.addBasedOnExpAdd(itemStats.defense_expOn, itemStats.defense_expOn_expMax);
				}

				if (itemStats.defense_killOn != 0)
				{
					hDefenseBasedOnKillAdd	= pc.stats.defense.addBasedOnKillAdd(itemStats.defense_killOn, itemStats.defense_killOn_killMax);
				}


				if (0 < itemStats.dexterity)
				{
					hDexterityAdd		= pc.stats.dexterity.addBaseAdd(itemStats.dexterity);
				}

				if (itemStats.dexterity < 0)
				{
					hDexterityReduce		= pc.stats.dexterity.addBaseReduce(-itemStats.dexterity);
				}

				if (itemStats.dexterity_expOn != 0)
				{
					hDexterityBasedOnExpAdd	= pc.stats.dexterity.addBasedOnExpAdd(itemStats.dexterity_expOn, itemStats.dexterity_expOn_expMax);
				}

				if (itemStats.dexterity_killOn != 0)
				{
					hDexterityBasedOnKillAdd= pc.stats.dexterity.addBasedOnKillAdd(itemStats.dexterity_killOn, itemStats.dexterity_killOn_killMax);
				}


				if (0 < itemStats.vitality)
				{
					hVitalityAdd		= pc.stats.vitality.addBaseAdd(itemStats.vitality);
				}

				if (itemStats.vitality < 0)
				{
					hVitalityReduce		= pc.stats.vitality.addBaseReduce(-itemStats.vitality);
				}

				if (itemStats.vitality_expOn != 0)
				{
					hVitalityBasedOnExpAdd	= pc.stats.vitality.addBasedOnExpAdd(itemStats.vitality_expOn, itemStats.vitality_expOn_expMax);
				}

				if (itemStats.vitality_killOn != 0)
				{
					hVitalityBasedOnKillAdd	= pc.stats.vitality.addBasedOnKillAdd(itemStats.vitality_killOn, itemStats.vitality_killOn_killMax);
				}


				if (0.0f < itemStats.attackTime)
				{
					hAttackTimeAdd		= pc.stats.attackTime.addBaseAdd(itemStats.attackTime);
				}

				if (itemStats.attackTime < 0.0f)
				{
					hAttackTimeReduce		= pc.stats.attackTime.addBaseReduce(-itemStats.attackTime);
				}

				if (itemStats.attackTime_expOn != 0.0f)
				{
					hAttackTimeBasedOnExpAdd= pc.stats.attackTime.addBasedOnExpAdd(itemStats.attackTime_expOn, itemStats.attackTime_expOn_expMax);
				}

				if (itemStats.attackTime_killOn != 0.0f)
				{
					hAttackTimeBasedOnKillAdd= pc.stats.attackTime.addBasedOnKillAdd(itemStats.attackTime_killOn, itemStats.attackTime_killOn_killMax);
				}


				if (0.0f < itemStats.range)
				{
					hRangeAdd			= pc.stats.attackDistance.addBaseAdd(itemStats.range);
				}

				if (itemStats.range < 0.0f)
				{
					hRangeReduce		= pc.stats.attackDistance.addBaseReduce(-itemStats.range);
				}

				if (itemStats.range_expOn != 0.0f)
				{
					hRangeBasedOnExpAdd	= pc.stats.attackDistance.addBasedOnExpAdd(itemStats.range_expOn, itemStats.range_expOn_expMax);
				}

				if (itemStats.range_killOn != 0.0f)
				{
					hRangeBasedOnKillAdd= pc.stats.attackDistance.addBasedOnKillAdd(itemStats.range_killOn, itemStats.range_killOn_killMax);
				}


				if (0.0f < itemStats.speed)
				{
					// Speed values are multiplied by CommonStats.dTriglavSpeed, and the caps are
					// divided by it and rounded to an int.
					hSpeedAdd			= pc.stats.speed.addBaseAdd(itemStats.speed * CommonStats.dTriglavSpeed);
				}

				if (itemStats.speed < 0.0f)
				{
					hSpeedReduce		= pc.stats.speed.addBaseReduce(-itemStats.speed * CommonStats.dTriglavSpeed);
				}

				if (itemStats.speed_expOn != 0.0f)
				{
					hSpeedBasedOnExpAdd= pc.stats.speed.addBasedOnExpAdd(itemStats.speed_expOn * CommonStats.dTriglavSpeed, Mathf.RoundToInt((itemStats.speed_expOn_expMax / CommonStats.dTriglavSpeed)));
				}

				if (itemStats.speed_killOn != 0.0f)
				{
					hSpeedBasedOnKillAdd= pc.stats.speed.addBasedOnKillAdd(itemStats.speed_killOn * CommonStats.dTriglavSpeed, Mathf.RoundToInt((itemStats.speed_killOn_killMax / CommonStats.dTriglavSpeed)));
				}


				if (0.0f < itemStats.special)
				{
					// Special is multiplied by 0.0416 and rounded. For example, 48 gives 1.9968,
					// which rounds to 2, while 12 gives 0.4992, which rounds to 0, so small values
					// add nothing.
					hSpecialAdd			= pc.stats.special.addBaseAdd(Mathf.Round(itemStats.special * 0.0416f));
				}

				if (itemStats.special < 0.0f)
				{
					// For a negative value the rounded product is negated, so -48 reduces by 2.
					hSpecialReduce		= pc.stats.special.addBaseReduce(-Mathf.Round(itemStats.special * 0.0416f));
				}

				if (itemStats.special_expOn != 0.0f)
				{
					// The caps are divided by the same factor, so a cap of 1 becomes 24.04, which
					// rounds to 24.
					hSpecialBasedOnExpAdd= pc.stats.special.addBasedOnExpAdd(Mathf.Round(itemStats.special_expOn * 0.0416f), Mathf.RoundToInt((itemStats.special_expOn_expMax / 0.0416f)));
				}

				if (itemStats.special_killOn != 0.0f)
				{
					hSpecialBasedOnKillAdd= pc.stats.special.addBasedOnKillAdd(Mathf.Round(itemStats.special_killOn * 0.0416f), Mathf.RoundToInt((itemStats.special_killOn_killMax / 0.0416f)));
				}


				if (0.0f < itemStats.leech)
				{
					hLeechAdd			= pc.stats.leech.addBaseAdd(itemStats.leech);
				}

				if (itemStats.leech < 0.0f)
				{
					hLeechReduce		= pc.stats.leech.addBaseReduce(-itemStats.leech);
				}


				if (0.0f < itemStats.reflect)
				{
					hReflectAdd		= pc.stats.reflect.addBaseAdd(itemStats.reflect);
				}

				if (itemStats.reflect < 0.0f)
				{
					hReflectReduce		= pc.stats.reflect.addBaseReduce(-itemStats.reflect);
				}


				if (0.0f < itemStats.luck)
				{
					hLuckAdd		= pc.stats.luck.addBaseAdd(itemStats.luck);
				}

				if (itemStats.luck < 0.0f)
				{
					hLuckReduce		= pc.stats.luck.addBaseReduce(-itemStats.luck);
				}


				// Experience income can only be raised. A negative value is ignored.
				if (0.0f < itemStats.experience_incomeAmp)
				{
					hExperienceIncomeAmp	= pc.stats.experienceIncomeAmp.addBaseAdd(itemStats.experience_incomeAmp);
				}


				// These one-shot effects have no stored h* value, so unequip does not reverse
				// them.
				if (itemStats.sa_vitality_charge != 0.0f)
				{
					pc.stats.vitality.diffCharged(itemStats.sa_vitality_charge);
				}

				if (0 < itemStats.sa_experience)
				{
					pc.stats.experience.add(itemStats.sa_experience);
				}

				if (0 < itemStats.sa_gold)
				{
					pc.stats.gold.add(itemStats.sa_gold);
					CharacterRecordData.doAddPlayerRecordGold(itemStats.sa_gold);
				}

				if (itemStats.isReturnToBase)
				{
					if (FloorController.instance != null)
					{
						if (FloorController.instance.canReturnToBase())
						{
							// equip() has already checked canReturnToBase. It is checked again
							// just before the return.
							FloorController.instance.doReturnToBase();
						}
					}
				}
				createItemEffect(pc);
			}

			 // Runs for both the lasting-buff path and the regular path.
			 setActiveEquipImage(true);
		}

		/// <summary>
		/// Adds only positive sa_ values. The returned values are discarded, so nothing in this
		/// class removes these buffs.
		/// </summary>
		public static void addLastingBuff(CommonStats stats, ItemStatsDataSet itemStats)
		{
			if (0 < itemStats.sa_strength)
			{
				stats.strength.addBaseAdd(itemStats.sa_strength);
			}

			if (0 < itemStats.sa_defense)
			{
				stats.defense.addBaseAdd(itemStats.sa_defense);
			}

			if (0 < itemStats.sa_dexterity)
			{
				stats.dexterity.addBaseAdd(itemStats.sa_dexterity);
			}

			if (0 < itemStats.sa_vitality)
			{
				stats.vitality.addBaseAdd(itemStats.sa_vitality);
			}
		}

		/// <summary>
		/// Unequip this instance.
		/// </summary>
		private void unequip()
		{
				// Mirrors doEquip, passing each stored value back to the matching remove call on
				// the current player's stats.
				PlayerController.instance.stats.damage.removeBaseAdd(hDamagAddLow);
				PlayerController.instance.stats.damage.removeBaseAddRandom(hDamagAddRandom);
				PlayerController.instance.stats.damage.removeBaseReduce(hDamagReduceLow);
				PlayerController.instance.stats.damage.removeBaseReduceRandom(hDamagReduceRandom);

				PlayerController.instance.stats.strength.removeBaseAdd(hStrengthAdd);
				PlayerController.instance.stats.strength.removeBaseReduce(hStrengthReduce);
				PlayerController.instance.stats.strength.removeBasedOnExpAdd(hStrengthBasedOnExpAdd);
				PlayerController.instance.stats.strength.removeBasedOnKillAdd(hStrengthBasedOnKillAdd);

				PlayerController.instance.stats.defense.removeBaseAdd(hDefenseAdd);
				PlayerController.instance.stats.defense.removeBaseReduce(hDefenseReduce);
				PlayerController.instance.stats.defense.removeBaseAdd(hDefenseAddLow);
				PlayerController.instance.stats.defense.removeBaseAddRandom(hDefenseAddRandom);
				PlayerController.instance.stats.defense.removeBasedOnExpAdd(hDefenseBasedOnExpAdd);
				PlayerController.instance.stats.defense.removeBasedOnKillAdd(hDefenseBasedOnKillAdd);

				PlayerController.instance.stats.dexterity.removeBaseAdd(hDexterityAdd);
				PlayerController.instance.stats.dexterity.removeBaseReduce(hDexterityReduce);
				PlayerController.instance.stats.dexterity.removeBasedOnExpAdd(hDexterityBasedOnExpAdd);
				PlayerController.instance.stats.dexterity.removeBasedOnKillAdd(hDexterityBasedOnKillAdd);

				PlayerController.instance.stats.vitality.removeBaseAdd(hVitalityAdd);
				PlayerController.instance.stats.vitality.removeBaseReduce(hVitalityReduce);
				PlayerController.instance.stats.vitality.removeBasedOnExpAdd(hVitalityBasedOnExpAdd);
				PlayerController.instance.stats.vitality.removeBasedOnKillAdd(hVitalityBasedOnKillAdd);

				PlayerController.instance.stats.attackTime.removeBaseAdd(hAttackTimeAdd);
				PlayerController.instance.stats.attackTime.removeBaseReduce(hAttackTimeReduce);
				PlayerController.instance.stats.attackTime.removeBasedOnExpAdd(hAttackTimeBasedOnExpAdd);
				PlayerController.instance.stats.attackTime.removeBasedOnKillAdd(hAttackTimeBasedOnKillAdd);

				PlayerController.instance.stats.attackDistance.removeBaseAdd(hRangeAdd);
				PlayerController.instance.stats.attackDistance.removeBaseReduce(hRangeReduce);
				PlayerController.instance.stats.attackDistance.removeBasedOnExpAdd(hRangeBasedOnExpAdd);
				PlayerController.instance.stats.attackDistance.removeBasedOnKillAdd(hRangeBasedOnKillAdd);

				PlayerController.instance.stats.speed.removeBaseAdd(hSpeedAdd);
				PlayerController.instance.stats.speed.removeBaseReduce(hSpeedReduce);
				PlayerController.instance.stats.speed.removeBasedOnExpAdd(hSpeedBasedOnExpAdd);
				PlayerController.instance.stats.speed.removeBasedOnKillAdd(hSpeedBasedOnKillAdd);

				PlayerController.instance.stats.special.removeBaseAdd(hSpecialAdd);
				PlayerController.instance.stats.special.removeBaseReduce(hSpecialReduce);
				PlayerController.instance.stats.special.removeBasedOnExpAdd(hSpecialBasedOnExpAdd);
				PlayerController.instance.stats.special.removeBasedOnKillAdd(hSpecialBasedOnKillAdd);

				PlayerController.instance.stats.leech.removeBaseAdd(hLeechAdd);
				PlayerController.instance.stats.leech.removeBaseReduce(hLeechReduce);

				PlayerController.instance.stats.reflect.removeBaseAdd(hReflectAdd);
				PlayerController.instance.stats.reflect.removeBaseReduce(hReflectReduce);

				PlayerController.instance.stats.luck.removeBaseAdd(hLuckAdd);
				PlayerController.instance.stats.luck.removeBaseReduce(hLuckReduce);

				PlayerController.instance.stats.experienceIncomeAmp.removeBaseAdd(hExperienceIncomeAmp);

				removeEffect();

			// Finally the toggle is turned off, the marker hidden and the equip count decremented,
			// which pairs with incEquipCount in the isEquip setter.
			setToggle(false);
			setActiveEquipImage(false);
			UIInventoryController.instance.decEquipCount(itemStats.itemType);
		}


		#region for_item_effect
		private void createItemEffect(PlayerController pc)
		{
			// Skips loading when another slot has already registered the same effect ID. Items
			// without an effect ID always load their prefab.
			if (!string.IsNullOrEmpty(itemStats.effectPrefabName))
			{
				if (!string.IsNullOrEmpty(itemStats.effectID))
				{
					if (effectIDs.ContainsValue(itemStats.effectID))
					{
						return ;
					}
				}

				StartCoroutine(loadItemEffectProc(pc));
			}
		}

		private	IEnumerator	loadItemEffectProc(PlayerController pc)
		{
			// The slot's old effect is dropped before the new one loads.
			removeEffect();	// 一度消す

			ResourceRequest hRes = Resources.LoadAsync<GameObject>(effectResourcesPath + itemStats.effectPrefabName);
			while (!hRes.isDone)
			{
				yield return null;
			}

			// The load takes frames, so the effect is spawned only if the item is still equipped
			// or in use.
			if (_isEquip || isUse)
			{
				if (!string.IsNullOrEmpty(itemStats.effectID))
				{
					if (!effectIDs.ContainsValue(itemStats.effectID))		// Dictionary の Value値は Key値の一回しか登録しない
					{
						effectIDs.Add(GetInstanceID(), itemStats.effectID);		// 登録  EquipCount で登録
					}
					else
					{
						// Another slot registered the same effect ID during the load, so this slot
						// spawns nothing.
						yield break ;
					}
				}

				// PlayerController.instance の子供にする
				_effect		= GameObject.Instantiate(hRes.asset as GameObject, pc.transform);
				ItemEffectController iec = _effect.GetComponent<ItemEffectController>();
				if (iec != null)
				{
					// Links the effect to this slot so that removeEffect can end it through owner.
					iec.owner	= this;
				}
			}
		}

		/// <summary>
		/// Removes the effect.
		/// </summary>
		private void	removeEffect()
		{
			if (_effect != null)	// 持ち替えの時点で既にEffect持っているので、いったん消す
			{
				// Unregisters this slot first, so the value check below sees only other slots.
				effectIDs.Remove(GetInstanceID());		// Dictionary から 消す  EquipToggle は 関係無い
				if (!string.IsNullOrEmpty(itemStats.effectID))
				{
					if (effectIDs.ContainsValue(itemStats.effectID))		// Dictionary の Value値は Key値の一回しか登録しないので、画一的に Effect消しが出来ない
					{
						return ;				// 新たな装備が、継続装備している物と重複ならここで消去を中断
					}
				}

				// The prefab must carry an ItemEffectController for this removal to work.
				ItemEffectController iec = _effect.GetComponent<ItemEffectController>();
				iec.owner		= null;	// 親コンポーネントのonDestroyEffect() が発動して、エフェクトを消してくれる
			}
		}
		#endregion
	}
}
