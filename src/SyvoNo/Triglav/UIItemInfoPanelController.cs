/*
 * Shows one item's details in a singleton Unity UI panel and runs the buttons that move, sell,
 * store, lock or discard it. A caller uses an open overload to store the item ID, the requesting
 * owner, the slot index and any treasury box. doDraw then resolves the item's stats variant and
 * fills each parameter row through the static setupParam/setupBasedOnParam helpers, and
 * setButtonMode enables the button group for that owner. Button handlers act on that stored state
 * and finish with close, which clears the item ID and treasury box and hides the panel. Other
 * panels and static helpers reach the panel through the static instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SyvoNo.Triglav {
	public class UIItemInfoPanelController : MonoBehaviour {

		/// <summary>
		/// True between an open call and the next close. Other code can read it to tell whether the
		/// panel is showing.
		/// </summary>
		public bool isOpen;

		/// <summary>
		/// True only while setButtonMode runs. onLockButtonChange checks it so that setting the
		/// lock toggle during setup plays no lock or unlock sound.
		/// </summary>
		private bool isOpening;

		/// <summary>
		/// Chooses which button group setButtonMode enables, whether setPrice shows a price, and
		/// which branch onToInventory takes.
		/// </summary>
		public ItemInfoRequestOwer requestOwner;

		const int inspectorSpace = 10;

		public Color normalQualityColor;
		public Color rareQualityColor;
		public Color artifactQualityColor;

		[Space(inspectorSpace)]
		public Color normalGlowColor;
		public Color rareGlowColor;
		public Color artifactGlowColor;

		[Space(inspectorSpace)]
		public Color normalParamColor;
		public Color lesserParamColor;
		public Color greaterParamColor;
		/// <summary>
		/// Maps Normal, Lesser and Greater to the three inspector colours. Built in init, so any
		/// drawing before Awake would find it null.
		/// </summary>
		private Dictionary<ItemParameterQuality, Color> paramColors;

		[Space(inspectorSpace)]
		public Sprite otherMarkIcon;
		public Sprite reservedMarkIcon;
		public Sprite potionMarkIcon;
		public Sprite puppetMarkIcon;
		public Sprite ringMarkIcon;
		public Sprite armorMarkIcon;
		public Sprite helmMarkIcon;
		public Sprite glovesMarkIcon;
		public Sprite bootsMarkIcon;
		public Sprite swordMarkIcon;
		public Sprite shieldMarkIcon;
		public Sprite axeMarkIcon;
		public Sprite mantleMarkIcon;
		public Sprite daggerMarkIcon;
		public Sprite nosaveMarkIcon;
		public Sprite freshyMarkIcon;

		[Space(inspectorSpace)]
		public Image iconImage;
		public Image glowImage;
		public Image markImage;
		public Text nameText;

		[Space(inspectorSpace)]
		public Toggle lockButton;
		public string lockAudioClipName;
		public string unlockAudioClipName;

		[Space(inspectorSpace)]
		public string moveAudioClipName;
		public string toInventoryAudioClipName;
		public string sellItemAudioClipName;
		public string removeAudioClipName;

		[Space(inspectorSpace)]
		public GameObject nosave_paramRoot;

		public GameObject duration_ParamRoot;

		public GameObject damage_paramRoot;

		public GameObject attackSpeed_paramRoot;
		public GameObject attackSpeed_killOn_paramRoot;
		public GameObject attackSpeed_ExpOn_paramRoot;

		public GameObject attackRange_paramRoot;
		public GameObject attackRange_killOn_paramRoot;
		public GameObject attackRange_ExpOn_paramRoot;

		public GameObject strength_paramRoot;
		public GameObject strength_killOn_paramRoot;
		public GameObject strength_ExpOn_paramRoot;
		public GameObject strength_LastingBuff_paramRoot;

		public GameObject defense_paramRoot;
		public GameObject defense_killOn_paramRoot;
		public GameObject defense_ExpOn_paramRoot;
		public GameObject defense_LastingBuff_paramRoot;

		public GameObject dexterity_paramRoot;
		public GameObject dexterity_killOn_paramRoot;
		public GameObject dexterity_ExpOn_paramRoot;
		public GameObject dexterity_LastingBuff_paramRoot;

		public GameObject vitality_paramRoot;
		public GameObject vitality_killOn_paramRoot;
		public GameObject vitality_ExpOn_paramRoot;
		public GameObject vitality_LastingBuff_paramRoot;

		public GameObject speed_paramRoot;
		public GameObject speed_killOn_paramRoot;
		public GameObject speed_ExpOn_paramRoot;

		public GameObject special_paramRoot;
		public GameObject special_killOn_paramRoot;
		public GameObject special_ExpOn_paramRoot;

		public GameObject reflect_paramRoot;

		public GameObject leech_paramRoot;

		[Space(inspectorSpace)]
		public GameObject picture_paramRoot;

		[Space(inspectorSpace)]
		public GameObject experience_incomeAmp_paramRoot;

		[Space(inspectorSpace)]
		public GameObject vitality_Charge_paramRoot;

		public GameObject experience_paramRoot;
		public GameObject gold_paramRoot;

		[Space(inspectorSpace)]
		public GameObject nonParamText_paramRoot;

		public GameObject description_paramRoot;

		[Space(inspectorSpace)]
		public GameObject price_paramRoot;

		[Space(inspectorSpace)]
		public CanvasGroup inventoryButtonSet;

		public CanvasGroup tradeFromInventryButtonSet;
		public CanvasGroup storageFromInventryButtonSet;

		public CanvasGroup exceptInventoryOwnerButtonSet;

		[Space(inspectorSpace)]
		public TreasuryBoxController treasuryBox;

		/// <summary>
		/// Used by setupParam: when a value passed in is at or below this, and that call supplies
		/// replacement text, the text is shown instead of the number. Only the special row passes
		/// replacement text.
		/// </summary>
		const float specialNoDelayLimit = -3600f;
		const string specialNoDelayText = "No Delay";

		/// <summary>
		/// Set by Awake on each instance, so the instance that woke last is the one returned.
		/// getItemQualityColor reads its colours, so it needs Awake to have run.
		/// </summary>
		private static UIItemInfoPanelController _instance;

		public static UIItemInfoPanelController instance {
			get {
				return _instance;
			}
		}

		/// <summary>
		/// The stats variant resolved by the last doDraw. doRecordItemCount reads its
		/// colorOverride, and removeItem sets it to null.
		/// </summary>
		private ItemStatsDataSet itemData;

		/// <summary>
		/// Inventory slot of the shown item, or -1 for the open overloads that take no slot. The
		/// slot handlers do nothing while it is negative, and onSlotMove updates it when the item
		/// changes slot.
		/// </summary>
		public int ownerSlotIndex = -1;

		/// <summary>
		/// Empty while the panel is closed. doDraw draws nothing for an empty ID, and onToInventory
		/// ignores clicks while it is empty.
		/// </summary>
		public string itemID = string.Empty;

		/// <summary>
		/// Child object names, matched after lower-casing, that locate the text parts inside each
		/// parameter row.
		/// </summary>
		const string paramTextName = "param";
		const string unitTextName = "unit";

		const string paramLowTextName = "paramlow";
		const string hyphenTextName = "hyphen";
		const string paramHighTextName = "paramhigh";

		const string basedOnTextName = "basedon";

		/// <summary>
		/// Keyed by item type and filled in init. doDraw looks up the masked item type here, so
		/// that type must be one of the sixteen keys added or the Dictionary indexer throws.
		/// </summary>
		private Dictionary<ItemType, Sprite> markIconList = new Dictionary<ItemType, Sprite>();

		private Button _sellButton;

		/// <summary>
		/// Publishes the singleton and builds the lookup tables before any other script's Start can
		/// call open.
		/// </summary>
		void Awake () {
			_instance = this;
			init();
		}

		// Use this for initialization
		void Start () {
			
		}

		/// <summary>
		/// Starts hidden. close runs before the dictionaries are built, and it touches only the
		/// inventory selection and the canvas group. The tables are new dictionaries each time, so
		/// running init again cannot hit duplicate-key errors from Add.
		/// </summary>
		private void init () {
			close();

			paramColors = new Dictionary<ItemParameterQuality, Color>();
			paramColors.Add(ItemParameterQuality.Normal, this.normalParamColor);
			paramColors.Add(ItemParameterQuality.Lesser, this.lesserParamColor);
			paramColors.Add(ItemParameterQuality.Greater, this.greaterParamColor);

			markIconList = new Dictionary<ItemType, Sprite>();
			markIconList.Add(ItemType.Other, this.otherMarkIcon);
			markIconList.Add(ItemType.Reserved, this.reservedMarkIcon);
			markIconList.Add(ItemType.Potion, this.potionMarkIcon);
			markIconList.Add(ItemType.Puppet, this.puppetMarkIcon);
			markIconList.Add(ItemType.Ring, this.ringMarkIcon);
			markIconList.Add(ItemType.Armor, this.armorMarkIcon);
			markIconList.Add(ItemType.Helm, this.helmMarkIcon);
			markIconList.Add(ItemType.Gloves, this.glovesMarkIcon);
			markIconList.Add(ItemType.Boots, this.bootsMarkIcon);
			markIconList.Add(ItemType.Sword, this.swordMarkIcon);
			markIconList.Add(ItemType.Shield, this.shieldMarkIcon);
			markIconList.Add(ItemType.Axe, this.axeMarkIcon);
			markIconList.Add(ItemType.Mantle, this.mantleMarkIcon);
			markIconList.Add(ItemType.Dagger, this.daggerMarkIcon);
			markIconList.Add(ItemType.Nosave, this.nosaveMarkIcon);
			markIconList.Add(ItemType.Freshy, this.freshyMarkIcon);
		}

		/// <summary>
		/// Treasury-box entry point: no inventory slot (-1) and the lock state is off.
		/// </summary>
		public void open (string itemID, ItemInfoRequestOwer owner, TreasuryBoxController treasuryBox, bool isCanMove) {

			open(itemID, owner, -1, treasuryBox, isCanMove, false);
		}

		/// <summary>
		/// Inventory-slot entry point. It highlights the slot after drawing, and close later
		/// removes that highlight.
		/// </summary>
		public void open (string itemID, ItemInfoRequestOwer owner, int slotIndex, bool isCanMove, bool isLock) {

			open(itemID, owner, slotIndex, null, isCanMove, isLock);

			UIInventoryController.selectInventorySlot(slotIndex, true);
		}

		/// <summary>
		/// Used when there is neither a slot nor a treasury box, for example for shop or storage
		/// owners.
		/// </summary>
		public void open (string itemID, ItemInfoRequestOwer owner, bool isCanMove) {
			open(itemID, owner, -1, null, isCanMove, false);
		}

		/// <summary>
		/// Stores all state before doDraw, because doDraw and setPrice read itemID and
		/// requestOwner, and setButtonMode reads ownerSlotIndex, treasuryBox and itemID.
		/// </summary>
		public void open (string itemID, ItemInfoRequestOwer owner, int slotIndex, TreasuryBoxController treasuryBox, bool isCanMove, bool isLock) {

			this.ownerSlotIndex = slotIndex;

			this.treasuryBox = treasuryBox;

			isOpen = true;

			this.itemID = itemID;
			this.requestOwner = owner;
			this.doDraw();

			this.setButtonMode(requestOwner, isCanMove, isLock);

			isOpening = false;
		}

		/// <summary>
		/// Leaves requestOwner and ownerSlotIndex as they were. Only itemID and treasuryBox are
		/// reset, and the canvas group is disabled to hide the panel.
		/// </summary>
		public void close () {

			UIInventoryController.unselectInventorySlot();

			this.itemID = string.Empty;

			this.treasuryBox = null;

			var panelGroup = this.GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(panelGroup, false);

			isOpen = false;
		}

		/// <summary>
		/// Chooses a stats variant, then fills every row. Rows whose values are zero hide
		/// themselves. If no variant matches, the widgets keep their previous contents but the
		/// panel is still enabled at the end.
		/// </summary>
		private void doDraw () {

			if (!string.IsNullOrEmpty(itemID)) {
				// The common variant wins. Otherwise the player's class picks the dagger or axe
				// variant, and any other class gets the sword variant. If there is no player, or
				// the chosen variant is null, itemData stays null.
				var itemSet = ItemLiblary.instance.items[itemID];
				itemData = null;

				// generic info
				if (itemSet.common != null) {
					itemData = itemSet.common;
				} else if (PlayerController.instance != null) {
					switch (PlayerController.instance.playerClass) {
					case Universe.PlayerClass.Dagger:
						if (itemSet.dagger != null) {
							itemData = itemSet.dagger;
						}
						break;
					case Universe.PlayerClass.Axe:
						if (itemSet.axe != null) {
							itemData = itemSet.axe;
						}
						break;
					default:
						if (itemSet.sword != null) {
							itemData = itemSet.sword;
						}
						break;
					}
				}
				
				if (itemData != null) {
					StartCoroutine(UIRoot.loadItemIcon(itemData.iconName, this.iconImage));

					setColor(itemID, this.markImage, this.nameText, this.glowImage, itemData.colorOverride);

					// Only the base item's common variant is used for comparison. When there is
					// none, baseItem stays null and each row gets the "no base" sentinel, so it is
					// drawn in the normal colour.
					ItemStatsDataSet baseItem = null;
					if (!string.IsNullOrEmpty(itemData.baseItemID)) {
						var baseItemData = ItemLiblary.instance.items[itemData.baseItemID];
						if (baseItemData.common != null) {
							baseItem = baseItemData.common;
						}

					}

					this.setupNosave(itemData.itemType);

					markImage.sprite = this.markIconList[CommonHelper.itemTypeMask(itemData.itemType, ItemType.NoStorage)];

					nameText.text = getItemName(itemData);

					// Float rows pass float.NegativeInfinity as the base value when there is no
					// base item. setupParam treats that as "nothing to compare".
					setupParam(itemData.duration, (baseItem != null) ? baseItem.duration : float.NegativeInfinity, "F0", this.duration_ParamRoot, this.paramColors);

					// Running kill and experience counters. setupBasedOnParam reads them to fill
					// the progress gauges.
					var killParam = PlayerController.instance.stats.kill;
					var expParam = PlayerController.instance.stats.experience;

					// Damage is an int range, so int.MinValue is its "no base" sentinel. The int
					// overload checks only the high bound for that sentinel.
					setupParam(itemData.damageLow, itemData.damageHigh, (baseItem != null) ? baseItem.damageLow : int.MinValue, (baseItem != null) ? baseItem.damageHigh : int.MinValue, "D", this.damage_paramRoot, this.paramColors);

					// Colour is inverted here, so a larger attack time than the base reads as
					// Lesser. Example: with format "#0.#", 1.5 shows "1.5" and 2 shows "2".
					setupParam(itemData.attackTime, (baseItem != null) ? baseItem.attackTime : float.NegativeInfinity, 1.0f, "#0.#", this.attackSpeed_paramRoot, this.paramColors, true);
					setupBasedOnParam(killParam, itemData.attackTime_killOn, itemData.attackTime_killOn_killMax, this.attackSpeed_killOn_paramRoot, this.paramColors, true);
					setupBasedOnParam(expParam, itemData.attackTime_expOn, itemData.attackTime_expOn_expMax, this.attackSpeed_ExpOn_paramRoot, this.paramColors, true);

					setupParam(itemData.range, (baseItem != null) ? baseItem.range : float.NegativeInfinity, "#0.#", this.attackRange_paramRoot, paramColors);
					setupBasedOnParam(killParam, itemData.range_killOn, itemData.range_killOn_killMax, this.attackRange_killOn_paramRoot, this.paramColors);
					setupBasedOnParam(expParam, itemData.range_expOn, itemData.range_expOn_expMax, this.attackRange_ExpOn_paramRoot, this.paramColors);


					setupParam(itemData.strength, (baseItem != null) ? baseItem.strength : float.NegativeInfinity, "F0", this.strength_paramRoot, this.paramColors);
					setupBasedOnParam(killParam, itemData.strength_killOn, itemData.strength_killOn_killMax, this.strength_killOn_paramRoot, this.paramColors);
					setupBasedOnParam(expParam, itemData.strength_expOn, itemData.strength_expOn_expMax, this.strength_ExpOn_paramRoot, this.paramColors);

					setupParam(itemData.defense, (baseItem != null) ? baseItem.defense : float.NegativeInfinity, "F0", this.defense_paramRoot, this.paramColors);
					setupBasedOnParam(killParam, itemData.defense_killOn, itemData.defense_killOn_killMax, this.defense_killOn_paramRoot, this.paramColors);
					setupBasedOnParam(expParam, itemData.defense_expOn, itemData.defense_expOn_expMax, this.defense_ExpOn_paramRoot, this.paramColors);

					setupParam(itemData.dexterity, (baseItem != null) ? baseItem.dexterity : float.NegativeInfinity, "F0", this.dexterity_paramRoot, this.paramColors);
					setupBasedOnParam(killParam, itemData.dexterity_killOn, itemData.dexterity_killOn_killMax, this.dexterity_killOn_paramRoot, this.paramColors);
					setupBasedOnParam(expParam, itemData.dexterity_expOn, itemData.dexterity_expOn_expMax, this.dexterity_ExpOn_paramRoot, this.paramColors);

					setupParam(itemData.vitality, (baseItem != null) ? baseItem.vitality : float.NegativeInfinity, "F0", this.vitality_paramRoot, this.paramColors);
					setupBasedOnParam(killParam, itemData.vitality_killOn, itemData.vitality_killOn_killMax, this.vitality_killOn_paramRoot, this.paramColors);
					setupBasedOnParam(expParam, itemData.vitality_expOn, itemData.vitality_expOn_expMax, this.vitality_ExpOn_paramRoot, this.paramColors);

					// Speed is shown ×10 with no decimals. Example: 0.5 becomes 5 and shows "5".
					setupParam(itemData.speed, (baseItem != null) ? baseItem.speed : float.NegativeInfinity, 10.0f, "F0", this.speed_paramRoot, this.paramColors, false);
					setupBasedOnParam(killParam, itemData.speed_killOn, itemData.speed_killOn_killMax, this.speed_killOn_paramRoot, this.paramColors);
					setupBasedOnParam(expParam, itemData.speed_expOn, itemData.speed_expOn_expMax, this.speed_ExpOn_paramRoot, this.paramColors);

					// Special is scaled by 0.0416 and rounded before display and comparison.
					// Example: 120 × 0.0416 = 4.992, which rounds to 5. A raw value of -90000
					// becomes -3744, which is ≤ -3600, so "No Delay" is shown and the unit is
					// hidden.
					setupParam((Mathf.Round(itemData.special*0.0416f)), (baseItem != null) ? Mathf.Round((baseItem.special*0.0416f)) : float.NegativeInfinity, 1.0f, "F0", this.special_paramRoot, this.paramColors, true, specialNoDelayText);
					// The gain value is scaled like special, but the cap is divided by the factor.
					// Example: gain 120 becomes 5, and cap 10 becomes RoundToInt(240.38) = 240.
					// The gauge maximum is then 5 × 240 = 1200.
					setupBasedOnParam(killParam, Mathf.Round(itemData.special_killOn*0.0416f), Mathf.RoundToInt(itemData.special_killOn_killMax/0.0416f), this.special_killOn_paramRoot, this.paramColors, true);
					setupBasedOnParam(expParam, Mathf.Round(itemData.special_expOn*0.0416f), Mathf.RoundToInt(itemData.special_expOn_expMax/0.0416f), this.special_ExpOn_paramRoot, this.paramColors, true);

					// Reflect, leech and income-amp values are shown ×100 with no decimals.
					// Example: 0.15 shows "15".
					setupParam(itemData.reflect, (baseItem != null) ? baseItem.reflect : float.NegativeInfinity, 100.0f, "F0", this.reflect_paramRoot, this.paramColors, false);

					setupParam(itemData.leech, (baseItem != null) ? baseItem.leech : float.NegativeInfinity, 100.0f, "F0", this.leech_paramRoot, this.paramColors, false);

					setupParam(itemData.experience_incomeAmp, (baseItem != null) ? baseItem.experience_incomeAmp : float.NegativeInfinity, 100.0f, "F0", this.experience_incomeAmp_paramRoot, this.paramColors, false);

					// The format "+#;-#;" has positive, negative and zero sections. Example: 5
					// shows "+5", -3 shows "-3", and zero would be blank, although zero already
					// hides the row.
					setupParam(itemData.sa_vitality_charge, (baseItem != null) ? baseItem.sa_vitality_charge : float.NegativeInfinity, "+#;-#;", this.vitality_Charge_paramRoot, this.paramColors);
					setupParam(itemData.sa_experience, (baseItem != null) ? baseItem.sa_experience : float.NegativeInfinity, "+#;-#;", this.experience_paramRoot, this.paramColors);
					setupParam(itemData.sa_gold, (baseItem != null) ? baseItem.sa_gold : float.NegativeInfinity, "+#;-#;", this.gold_paramRoot, this.paramColors);
					setupParam(itemData.sa_strength, (baseItem != null) ? baseItem.sa_strength : float.NegativeInfinity, "+#;-#;", this.strength_LastingBuff_paramRoot, this.paramColors);
					setupParam(itemData.sa_defense, (baseItem != null) ? baseItem.sa_defense : float.NegativeInfinity, "+#;-#;", this.defense_LastingBuff_paramRoot, this.paramColors);
					setupParam(itemData.sa_dexterity, (baseItem != null) ? baseItem.sa_dexterity : float.NegativeInfinity, "+#;-#;", this.dexterity_LastingBuff_paramRoot, this.paramColors);
					setupParam(itemData.sa_vitality, (baseItem != null) ? baseItem.sa_vitality : float.NegativeInfinity, "+#;-#;", this.vitality_LastingBuff_paramRoot, this.paramColors);

					setupPicture(itemData);

					setupNonParamText(itemData);

					setupDescription(itemData);
					setPrice(itemData);
				}

				// Runs for every non-empty itemID, even when no variant was found.
				var panelGroup = this.GetComponent<CanvasGroup>();
				CommonHelper.setEnableCanvasGroup(panelGroup, true);
			}
		}

		/// <summary>
		/// Shows the picture row only when the item names a picture, ItemLiblary.pictures contains
		/// that name, and the row has a child Image named "image" (any case). In every other case
		/// the row is hidden. A null root is skipped entirely.
		/// </summary>
		private void setupPicture (ItemStatsDataSet itemData) {
			if (this.picture_paramRoot != null) {
				
				bool isActive = false;

				if (!string.IsNullOrEmpty(itemData.picture)) {
					if (ItemLiblary.pictures.ContainsKey(itemData.picture)) {

						var images = this.picture_paramRoot.GetComponentsInChildren<Image>();
						foreach (var image in images) {
							if (image.name.ToLower() == "image") {
								image.sprite = ItemLiblary.pictures[itemData.picture];
								isActive = true;

								break;
							}
						}
					}
				}

				this.picture_paramRoot.SetActive(isActive);
			}
		}

		/// <summary>
		/// Reads Universe.Language, not Universe.instance.language as the text rows do. Only
		/// Japanese has its own name field, and an empty Japanese name falls back to dispName.
		/// </summary>
		private string getItemName (ItemStatsDataSet itemData) {
			string rst;

			var lang = Universe.Language;

			switch (lang) {
			case SystemLanguage.Japanese:
				rst = (!string.IsNullOrEmpty(itemData.dispName_jp)) ? itemData.dispName_jp : itemData.dispName;
				break;

			default:
				rst = itemData.dispName;
				break;
			}

			return rst;
		}

		/// <summary>
		/// Shows the no-save marker when CommonHelper reports that the type carries either the
		/// Nosave or the Freshy flag.
		/// </summary>
		private void setupNosave (ItemType itemType) {
			this.nosave_paramRoot.SetActive(CommonHelper.checkItemType(itemType, ItemType.Nosave | ItemType.Freshy));
		}

		/// <summary>
		/// Each localised case falls back through goto default to the English text when its own
		/// field is empty. The row is hidden if the English text is empty too.
		/// </summary>
		private void setupNonParamText (ItemStatsDataSet itemData) {

			var lang = Universe.instance.language;
			string text = string.Empty;
			switch (lang) {
			case SystemLanguage.ChineseSimplified:
				if (!string.IsNullOrEmpty(itemData.nonParamText_cn_sm)) {
					text = itemData.nonParamText_cn_sm;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.ChineseTraditional:
				if (!string.IsNullOrEmpty(itemData.nonParamText_cn_td)) {
					text = itemData.nonParamText_cn_td;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.French:
				if (!string.IsNullOrEmpty(itemData.nonParamText_fr)) {
					text = itemData.nonParamText_fr;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.Japanese:
				if (!string.IsNullOrEmpty(itemData.nonParamText_jp)) {
					text = itemData.nonParamText_jp;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.Spanish:
				if (!string.IsNullOrEmpty(itemData.nonParamText_sp)) {
					text = itemData.nonParamText_sp;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.Russian:
				if (!string.IsNullOrEmpty(itemData.nonParamText_ru)) {
					text = itemData.nonParamText_ru;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.German:
				if (!string.IsNullOrEmpty(itemData.nonParamText_de)) {
					text = itemData.nonParamText_de;
					break;
				} else {
					goto default;
				}

			default:
				if (!string.IsNullOrEmpty(itemData.nonParamText_en)) {
					text = itemData.nonParamText_en;
					break;
				}
				break;
			}

			if (!string.IsNullOrEmpty(text)) {
				// Writes into the row's child Text named exactly "param". getParamText returns
				// null when there is none.
				var textComp = getParamText(this.nonParamText_paramRoot);

				textComp.text = text;

				this.nonParamText_paramRoot.SetActive(true);

			} else {
				this.nonParamText_paramRoot.SetActive(false);
			}
		}

		/// <summary>
		/// Same language fallback as setupNonParamText. The text is wrapped in double quotes, so
		/// abc is shown as "abc".
		/// </summary>
		private void setupDescription (ItemStatsDataSet itemData) {
			var lang = Universe.instance.language;
			string text = string.Empty;

			switch (lang) {
			case SystemLanguage.ChineseSimplified:
				if (!string.IsNullOrEmpty(itemData.description_cn_sm)) {
					text = itemData.description_cn_sm;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.ChineseTraditional:
				if (!string.IsNullOrEmpty(itemData.description_cn_td)) {
					text = itemData.description_cn_td;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.French:
				if (!string.IsNullOrEmpty(itemData.description_fr)) {
					text = itemData.description_fr;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.Japanese:
				if (!string.IsNullOrEmpty(itemData.description_jp)) {
					text = itemData.description_jp;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.Spanish:
				if (!string.IsNullOrEmpty(itemData.description_sp)) {
					text = itemData.description_sp;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.Russian:
				if (!string.IsNullOrEmpty(itemData.description_ru)) {
					text = itemData.description_ru;
					break;
				} else {
					goto default;
				}

			case SystemLanguage.German:
				if (!string.IsNullOrEmpty(itemData.description_de)) {
					text = itemData.description_de;
					break;
				} else {
					goto default;
				}

			default:
				if (!string.IsNullOrEmpty(itemData.description_en)) {
					text = itemData.description_en;
					break;
				}
				break;
			}

			if (!string.IsNullOrEmpty(text)) {
				var textComp = getParamText(this.description_paramRoot);

				textComp.text = '\"' + text + '\"';

				this.description_paramRoot.SetActive(true);

			} else {
				this.description_paramRoot.SetActive(false);
			}
		}

		/// <summary>
		/// A price appears only for Shop or Trade owners, and never while the storage panel is
		/// open. Trade shows the raw sell price in the Greater colour.
		/// </summary>
		private void setPrice (ItemStatsDataSet itemData) {
			if ((requestOwner != ItemInfoRequestOwer.Shop && requestOwner != ItemInfoRequestOwer.Trade) || UIStoragePanelController.instance.isOpen) {
				this.price_paramRoot.SetActive(false);
				return;
			}

			int price = itemData.sellPrice;

			this.price_paramRoot.SetActive(true);
			var text = this.getParamText(this.price_paramRoot);

			var color = this.paramColors[ItemParameterQuality.Greater];
			if (requestOwner == ItemInfoRequestOwer.Shop) {
				// Shop price is sellPrice × priceMultiplier × (the sale multiplier in a sale shop,
				// else 1), rounded. Example: 200 × 1.5 × 0.8 = 240. A price above the player's
				// gold turns the text Lesser.
				price = Mathf.RoundToInt(price * itemData.priceMultiplier * ((UIShopPanelController.instance.isSaleShop) ? itemData.salePriceMultiplier : 1f));
				if (price > PlayerController.instance.stats.gold.read()) {
					color = this.paramColors[ItemParameterQuality.Lesser];
				}
			}

			text.color = color;
			// "#,0" shows no decimals and groups thousands. Example: 1234 shows as "1,234" with
			// the culture's separator.
			text.text = price.ToString("#,0");
		}

		/// <summary>
		/// Returns the first child Text whose lower-cased name equals "param", or null. Only active
		/// children are searched, because GetComponentsInChildren is called without
		/// includeInactive.
		/// </summary>
		private Text getParamText (GameObject paramRoot) {
			Text stat = null;

			var stats = paramRoot.GetComponentsInChildren<Text>();
			foreach (var statP in stats) {
				if (statP.name.ToLower() == paramTextName) {
					stat = statP;
					break;
				}
			}

			return stat;
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so an override of Rare or Artifact decides alone,
		/// whatever the ID prefix. Example: "x01_122" with override Normal gives Rare. "x01_122"
		/// with override Artifact fails the first test and gives Artifact. "z…" with override
		/// Normal gives Artifact.
		/// </summary>
		private static ItemQuality getItemQuality (string itemID, ItemQuality colorOverride) {
			ItemQuality quality;

			var id = itemID.ToLower();

			if (CommonHelper.stringStartsWith(id, "x") && colorOverride == ItemQuality.Normal || colorOverride == ItemQuality.Rare) {
				quality = ItemQuality.Rare;
			} else if (CommonHelper.stringStartsWith(id, "z") && colorOverride == ItemQuality.Normal || colorOverride == ItemQuality.Artifact) {
				quality = ItemQuality.Artifact;
			} else {
				quality = ItemQuality.Normal;
			}

			return quality;
		}

		/// <summary>
		/// Static so other code can colour item names without a panel reference, but it reads the
		/// colours from the singleton.
		/// </summary>
		public static Color getItemQualityColor (string itemID, ItemQuality colorOverride) {
			Color color;
			switch (getItemQuality(itemID, colorOverride)) {
			case ItemQuality.Rare:
				color = UIItemInfoPanelController.instance.rareQualityColor;
				break;

			case ItemQuality.Artifact:
				color = UIItemInfoPanelController.instance.artifactQualityColor;
				break;

			default:
				color = UIItemInfoPanelController.instance.normalQualityColor;
				break;
			}
			return color;
		}

		/// <summary>
		/// The name text and mark icon get the quality colour, and the glow image gets the matching
		/// glow colour.
		/// </summary>
		private void setColor (string itemID, Image markImage, Text nameText, Image glowImage, ItemQuality colorOverride) {
			Color color;
			Color glow;
			switch (getItemQuality(itemID, colorOverride)) {
			case ItemQuality.Rare:
				color = this.rareQualityColor;
				glow = this.rareGlowColor;
				break;

			case ItemQuality.Artifact:
				color = this.artifactQualityColor;
				glow = this.artifactGlowColor;
				break;

			default:
				color = this.normalQualityColor;
				glow = this.normalGlowColor;
				break;
			}

			nameText.color = color;
			markImage.color = color;
			glowImage.color = glow;
		}

		private static void setupBasedOnParam (EncedLong counter, float value, float valueMax, GameObject paramRoot, Dictionary<ItemParameterQuality, Color> paramColors) {
			setupBasedOnParam(counter, value, valueMax, paramRoot, paramColors, false);
		}

		/// <summary>
		/// Hides the row when the gain is zero. The gauge fill is the counter divided by value ×
		/// valueMax, clamped to 0..1. Example: value 0.5 and valueMax 200 give a maximum of 100,
		/// and 40 kills fill 0.4. A negative maximum with a positive count clamps to 0.
		/// </summary>
		private static void setupBasedOnParam (EncedLong counter, float value, float valueMax, GameObject paramRoot, Dictionary<ItemParameterQuality, Color> paramColors, bool isColorInvert) {

			if (value != 0.0f) {
				paramRoot.SetActive(true);

				var basedOnText = getBasedOnText(paramRoot);

				var gauge = paramRoot.GetComponentInChildren<UIBarGaugeController>();

				var now = counter.read();
				var max = value * valueMax;

				gauge.quantity = Mathf.Clamp01(now/max);

				Color color;
				// Positive gains read as Greater and negative as Lesser. isColorInvert swaps the
				// two.
				if (value > 0) {
					color = paramColors[(isColorInvert) ? ItemParameterQuality.Lesser : ItemParameterQuality.Greater];
				} else {
					color = paramColors[(isColorInvert) ? ItemParameterQuality.Greater : ItemParameterQuality.Lesser];
				}

				basedOnText.color = color;
				gauge.bar.color = color;
			} else {
				paramRoot.SetActive(false);
			}
		}

		private static void setupParam (float value, float baseValue, string format, GameObject paramRoot, Dictionary<ItemParameterQuality, Color> paramColors) {
			setupParam(value, baseValue, 1.0f, format, paramRoot, paramColors, false);
		}

		private static void setupParam (float value, float baseValue, float dispAmp, string format, GameObject paramRoot, Dictionary<ItemParameterQuality, Color> paramColors, bool isColorInvert) {
			setupParam(value, baseValue, dispAmp, format, paramRoot, paramColors, isColorInvert, string.Empty);
		}

		/// <summary>
		/// Hides the row when the value is zero. Otherwise it formats value × dispAmp and colours
		/// the number and unit by comparing the raw value with the base value.
		/// </summary>
		private static void setupParam (float value, float baseValue, float dispAmp, string format, GameObject paramRoot, Dictionary<ItemParameterQuality, Color> paramColors, bool isColorInvert, string paramZeroText) {
			if (value != 0.0f) {
				paramRoot.SetActive(true);

				Text paramText, unitText;
				getParamText(paramRoot, out paramText, out unitText);

				string prm;

				float dispValue = value * dispAmp;

				prm = dispValue.ToString(format);

				// The "No Delay" check uses the value passed in, which for special is already
				// scaled. Setting unitText to null afterwards keeps the later block from
				// re-enabling the hidden unit.
				if (value <= specialNoDelayLimit && !string.IsNullOrEmpty(paramZeroText)) {
					prm = paramZeroText;

					if (unitText != null) {
						unitText.gameObject.SetActive(false);
					}

					unitText = null;
				}

				paramText.text = prm;
				
				Color color;
				// No base item, or an equal base, gives Normal. A base below the value gives
				// Greater, or Lesser when inverted.
				if (float.IsNegativeInfinity(baseValue) || baseValue == value) {
					color = paramColors[ItemParameterQuality.Normal];
				} else if (baseValue < value) {
					color = paramColors[(isColorInvert) ? ItemParameterQuality.Lesser : ItemParameterQuality.Greater];
				} else {
					color = paramColors[(isColorInvert) ? ItemParameterQuality.Greater : ItemParameterQuality.Lesser];
				}

				paramText.color = color;

				if (unitText != null) {
					unitText.gameObject.SetActive(true);
					unitText.color = color;
				}
			} else {
				paramRoot.SetActive(false);
			}
		}

		/// <summary>
		/// Hides the row only when both bounds are zero. Example: base 3–5 and item 2–6 read as
		/// Greater, because either bound rising above the base is enough.
		/// </summary>
		private static void setupParam (int valueLow, int valueHigh, int baseValueLow, int baseValueHigh, string format, GameObject paramRoot, Dictionary<ItemParameterQuality, Color> paramColors) {

			if (valueLow != 0 || valueHigh != 0) {
				paramRoot.SetActive(true);

				Text paramText, hyphenText, paramHighText;
				// The first out parameter of this overload receives the child named "paramlow",
				// not "param". So the low value is written to "paramlow", and the high value to
				// "paramhigh".
				getParamText(paramRoot, out paramText, out hyphenText, out paramHighText);

				paramText.text = valueLow.ToString(format);
				paramHighText.text = valueHigh.ToString(format);

				Color color;
				if (baseValueHigh == int.MinValue || (baseValueLow == valueLow && baseValueHigh == valueHigh)) {
					color = paramColors[ItemParameterQuality.Normal];
				} else if (baseValueLow < valueLow || baseValueHigh < valueHigh) {
					color = paramColors[ItemParameterQuality.Greater];
				} else {
					color = paramColors[ItemParameterQuality.Lesser];
				}

				hyphenText.color = color;
				paramText.color = color;
				paramHighText.color = color;
			} else {
				paramRoot.SetActive(false);
			}
		}

		private static void getParamText (GameObject parent, out Text paramText, out Text unitText) {

			Text paramHighText, hyphenText, paramLowText;
			getParamText(parent, out paramText, out paramLowText, out hyphenText, out paramHighText, out unitText);
		}

		private static void getParamText (GameObject parent, out Text paramLowText, out Text hyphenText, out Text paramHighText) {

			Text paramText, unitText;
			getParamText(parent, out paramText, out paramLowText, out hyphenText, out paramHighText, out unitText);
		}

		/// <summary>
		/// Names are lower-cased. Those starting with "param" must match "param", "paramlow" or
		/// "paramhigh" exactly, and others must match "unit" or "hyphen". There is no break, so a
		/// later child with the same name replaces an earlier match. A part that is not found stays
		/// null.
		/// </summary>
		private static void getParamText (GameObject parent, out Text paramText, out Text paramLowText, out Text hyphenText, out Text paramHighText, out Text unitText) {
			paramText = null;
			paramLowText = null;
			hyphenText = null;
			paramHighText = null;
			unitText = null;
			
			var texts = parent.GetComponentsInChildren<Text>();
			foreach (var text in texts) {
				var textName = text.name.ToLower();
				if (CommonHelper.stringStartsWith(textName, paramTextName)) {
					if (textName == paramTextName) {
						paramText = text;
					} else if (textName == paramLowTextName) {
						paramLowText = text;
					} else if (textName == paramHighTextName) {
						paramHighText = text;
					}
				} else if (textName == unitTextName) {
					unitText = text;
				} else if (textName == hyphenTextName) {
					hyphenText = text;
				}
			}
		}

		/// <summary>
		/// Returns the first active child Text named "basedon" (any case), or null.
		/// </summary>
		private static Text getBasedOnText (GameObject parent) {
			Text stat = null;

			var stats = parent.GetComponentsInChildren<Text>();
			foreach (var statP in stats) {
				if (statP.name.ToLower() == basedOnTextName) {
					stat = statP;
					break;
				}
			}

			return stat;
		}

		/// <summary>
		/// Each listed owner enables exactly one of the four button groups and hides the lock
		/// toggle, except Inventory, which shows it with the stored lock state. An owner not listed
		/// leaves the groups as they were.
		/// </summary>
		private void setButtonMode (ItemInfoRequestOwer owner, bool isCanMove, bool isLock) {

			isOpening = true;

			switch (owner) {
			case ItemInfoRequestOwer.Inventory:
				CommonHelper.setEnableCanvasGroup(inventoryButtonSet, true);
				CommonHelper.setEnableCanvasGroup(tradeFromInventryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(this.storageFromInventryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(exceptInventoryOwnerButtonSet, false);

				lockButton.isOn = isLock;
				lockButton.gameObject.SetActive(true);

				// Uses the stored slot index, so Inventory and Trade owners need an open overload
				// that passed a real slot.
				var slot =  UIInventoryController.getSlot(ownerSlotIndex);
				setRemoveButtonInteractable(!slot.isUse);
				break;

			case ItemInfoRequestOwer.Trade:
				CommonHelper.setEnableCanvasGroup(inventoryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(tradeFromInventryButtonSet, true);
				CommonHelper.setEnableCanvasGroup(this.storageFromInventryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(exceptInventoryOwnerButtonSet, false);
				
				lockButton.gameObject.SetActive(false);

				var _slot =  UIInventoryController.getSlot(ownerSlotIndex);
				setSellButtonInteractable(!_slot.isUse);
				break;

			case ItemInfoRequestOwer.TreasuryBox:
				CommonHelper.setEnableCanvasGroup(inventoryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(tradeFromInventryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(this.storageFromInventryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(exceptInventoryOwnerButtonSet, true);
				lockButton.gameObject.SetActive(false);
				break;

			case ItemInfoRequestOwer.Shop:
				CommonHelper.setEnableCanvasGroup(inventoryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(tradeFromInventryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(this.storageFromInventryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(exceptInventoryOwnerButtonSet, true);
				lockButton.gameObject.SetActive(false);
				break;

			case ItemInfoRequestOwer.Storage:
				CommonHelper.setEnableCanvasGroup(inventoryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(tradeFromInventryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(this.storageFromInventryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(exceptInventoryOwnerButtonSet, true);
				lockButton.gameObject.SetActive(false);
				break;

			case ItemInfoRequestOwer.ToStorage:
				CommonHelper.setEnableCanvasGroup(inventoryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(tradeFromInventryButtonSet, false);
				CommonHelper.setEnableCanvasGroup(this.storageFromInventryButtonSet, true);
				CommonHelper.setEnableCanvasGroup(exceptInventoryOwnerButtonSet, false);
				lockButton.gameObject.SetActive(false);
				break;
			}

			// control downback button
			var buttons = this.exceptInventoryOwnerButtonSet.GetComponentsInChildren<Button>(true);
			foreach (var button in buttons) {
				if (button.name.ToLower() == "download") {
					button.interactable = isCanMove;
				} else if (button.name.ToLower() == "remove") {
					// Removal is allowed only when a treasury box is set and its
					// isForceDisableDispose is false. The button is visible only while the
					// treasury view is open and chest deletion is enabled.
					bool isCanRemove = (this.treasuryBox == null || (this.treasuryBox != null && treasuryBox.isForceDisableDispose)) ? false : true;
					button.gameObject.SetActive(UITreasuryBoxViewController.instance.isOpen && PlayerController.isEnableDeleteChest);
					button.interactable = isCanRemove;
				}
			}

			// control upbutton
			if (UIStoragePanelController.instance.isOpen) {
				// Upload is allowed only when the storage panel is not full and ItemLiblary does
				// not bar this item for the player's class.
				Button upload = this.getButtonSetButton(this.storageFromInventryButtonSet, "upload");

				if (upload != null) {
					upload.interactable = (!UIStoragePanelController.instance.isFull && !ItemLiblary.checkCantStorageUpload(itemID, PlayerController.instance.playerClass));
				}
			}

			isOpening = false;
		}

		public void onToInventory () {

			if (!string.IsNullOrEmpty(this.itemID)) {
				if (requestOwner == ItemInfoRequestOwer.Shop) {

					// Short-circuit: addItem runs only after checkCanBuy passes, so a refused
					// purchase adds nothing to the inventory.
					if (UIShopPanelController.instance.checkCanBuy(itemID) && UIInventoryController.addItem(this.itemID)) {

						playUISE(toInventoryAudioClipName);

						UIShopPanelController.instance.doBuyShopItem(this.itemID);
						this.close();

						UIShopPanelController.instance.updateGoldAndPrice();
					}
				} else if (requestOwner == ItemInfoRequestOwer.Storage) {

					if (UIInventoryController.addItem(this.itemID)) {
						playUISE(toInventoryAudioClipName);

						UIStoragePanelController.instance.doMoveToInventryItem(this.itemID);
						this.close();

						characterSaveOnUpdateStorage();
					}

				} else {
					if (UIInventoryController.addItem(this.itemID)) {

						playUISE(toInventoryAudioClipName);

						if (treasuryBox != null) {

							// pickedup treasure.
							this.doRecordItemCount();

							treasuryBox.emptyEnd();
						}

						if (UITreasuryBoxViewController.instance != null && UITreasuryBoxViewController.instance.isOpen) {
							UITreasuryBoxViewController.instance.close();
						}

						this.close();
					}
				}
			}
		}

		private void playUISE (string clipName) {
			var uiAL = UIAudioLibrary.instance;
			if (uiAL != null && !string.IsNullOrEmpty(clipName)) {
				uiAL.doPlay(clipName);
			}
		}

		/// <summary>
		/// Needs treasuryBox to be set. The "remove" button that leads here is interactable only
		/// when it is.
		/// </summary>
		public void onDisposeTreasuryBox () {

			playUISE(removeAudioClipName);

			treasuryBox.disposeEnd();

			if (UITreasuryBoxViewController.instance != null && UITreasuryBoxViewController.instance.isOpen) {
				UITreasuryBoxViewController.instance.close();
			}

			this.close();
		}

		/// <summary>
		/// Removes the item from the inventory by the stored slot index, then hides the panel.
		/// </summary>
		private void removeItem () {
			itemData = null;

			UIInventoryController.removeItem(this.ownerSlotIndex);

			this.close();
		}

		public void onSlotMove (bool isForward) {
			if (ownerSlotIndex >= 0) {
				// moveSlotItem returns the item's new index. Keeping it here lets later handlers
				// act on the same item.
				ownerSlotIndex = UIInventoryController.moveSlotItem(ownerSlotIndex, isForward);

				playUISE(moveAudioClipName);
			}
		}

		public void onSlotRemoveItem () {

			if (ownerSlotIndex >= 0) {

				playUISE(removeAudioClipName);

				removeItem();
			}
		}

		public void onSlotSellItem () {

			if (ownerSlotIndex >= 0) {

				int gold = UIInventoryController.getSellPrice(ownerSlotIndex);

				// A negative price from getSellPrice means the sale is refused: nothing is
				// recorded, paid or removed.
				if (gold >= 0) {
					playUISE(sellItemAudioClipName);

					CharacterRecordData.doIncPlayerRecordSellItems();
					
					CharacterRecordData.doAddPlayerRecordSellGold(gold);

					PlayerController.instance.stats.gold.add(gold);

					removeItem();

					UIShopPanelController.instance.updateGoldAndPrice();

					CharacterRecordData.doAddPlayerRecordGold(gold);
				}
			}

		}

		public void onMoveToStorage () {

			// The storage panel must accept the item first. Only then is it removed from the
			// inventory and the character saved.
			if (ownerSlotIndex >= 0 && UIStoragePanelController.instance.doMoveFromInventoryItem(this.itemID)) {
				playUISE(moveAudioClipName);

				this.removeItem();

				characterSaveOnUpdateStorage();
			}

		}

		/// <summary>
		/// Plays a sound only when setButtonMode is not running, but in every case it writes the
		/// toggle state to the slot at ownerSlotIndex.
		/// </summary>
		public void onLockButtonChange () {
			if (!isOpening) {
				if (this.lockButton.isOn) {
					playUISE(lockAudioClipName);
				} else {
					playUISE(unlockAudioClipName);
				}
			}

			var slot = UIInventoryController.getSlot(this.ownerSlotIndex);
			slot.isLock = this.lockButton.isOn;
		}

		#region for savedata

		/// <summary>
		/// Builds fresh save data from the player, saves it through Gatekeeper, then shows the
		/// saved toast.
		/// </summary>
		void characterSaveOnUpdateStorage () {

			CharacterSaveData saveData = PlayerController.instance.getUpdatedSaveData();

			Gatekeeper.saveCharacterData(saveData);

			UISavedToastController.doToast();
		}

		#endregion

		#region for SE panel

		/// <summary>
		/// Sets the button directly without updating isRemoveButtonInteractable. A later
		/// setRemoveButtonInteractable call still compares against the old flag.
		/// </summary>
		public void setRemoveButtonActive (bool isInteractable) {
			var removeButton = getButtonSetButton(inventoryButtonSet, "remove");
			if (removeButton != null) {
				removeButton.interactable = isInteractable;
			}
		}

		/// <summary>
		/// Cached last state, so the button search is skipped when nothing changes. If the button
		/// is not found, the flag is left as it was and the next call tries again.
		/// </summary>
		private bool isRemoveButtonInteractable = true;

		private void setRemoveButtonInteractable (bool isInteractable) {
			if (this.isRemoveButtonInteractable != isInteractable) {
				var removeButton = getButtonSetButton(inventoryButtonSet, "remove");
				if (removeButton != null) {
					removeButton.interactable = isInteractable;
					this.isRemoveButtonInteractable = isInteractable;
				}
			}
		}

		/// <summary>
		/// Returns the first active button in the group whose lower-cased name matches, or null.
		/// </summary>
		private Button getButtonSetButton (CanvasGroup buttonSet, string buttonName) {
			Button reBtn = null;

			var buttons = buttonSet.GetComponentsInChildren<Button>();
			foreach (var button in buttons) {
				if (button.name.ToLower() == buttonName) {
					reBtn = button;
					break;
				}
			}

			return reBtn;
		}

		#endregion

		#region for StoragePanel

		private bool isSellButtonInteractable = true;

		public void setSellButtonInteractable (bool isInteractable) {
			if (this.isSellButtonInteractable != isInteractable) {
				var sellButton = getSellButton();
				if (sellButton != null) {
					sellButton.interactable = isInteractable;
					this.isSellButtonInteractable = isInteractable;
				}
			}
		}

		/// <summary>
		/// Caches the trade group's button named "upload". The search repeats only while nothing
		/// has been cached.
		/// </summary>
		private Button getSellButton () {

			if (this._sellButton == null) {
				var buttons = tradeFromInventryButtonSet.GetComponentsInChildren<Button>();
				foreach (var button in buttons) {
					if (button.name.ToLower() == "upload") {
						this._sellButton = button;
						break;
					}
				}
			}

			return _sellButton;
		}

		#endregion

		#region for Record

		/// <summary>
		/// Needs itemID and itemData from the current draw. It raises one quality counter, then any
		/// unique-item counter, and does nothing when PlayerController.getRecord returns null.
		/// </summary>
		private void doRecordItemCount () {
			var record = PlayerController.getRecord();
			if (record != null) {

				switch (getItemQuality(this.itemID, this.itemData.colorOverride)) {
				case ItemQuality.Rare:
					record.pickUpRareItems++;
					break;

				case ItemQuality.Artifact:
					record.pickUpArtifactItems++;
					break;

				default:
					record.pickUpItems++;
					break;

				}

				recordUniqueItems(record);
			}
		}

		/// <summary>
		/// Public IDs matched in recordUniqueItems, next to the private ID constants below.
		/// </summary>
		public const string BNNID = "x01_122";
		public const string RBNNID = "x01_123";
		public const string PISNID = "x01_145";

		/// <summary>
		/// Matches the exact item ID. An ID not listed leaves every unique counter unchanged.
		/// </summary>
		private void recordUniqueItems (CharacterRecordData record) {
			switch (itemID) {

			case BNNID:
				record.banana++;
				break;

			case RBNNID:
				record.rottenBanana++;
				break;

			case ITEM_ID_GrandMonkeys:
				record.item_GrandMonkeys++;
				break;

			case ITEM_ID_MartialMonkeys:
				record.item_MartialMonkeys++;
				break;

			case ITEM_ID_ProudMonkeys:
				record.item_ProudMonkeys++;
				break;

			case ITEM_ID_BraveMonkeys:
				record.item_BraveMonkeys++;
				break;

			case ITEM_ID_CunningMonkeys:
				record.item_CunningMonkeys++;
				break;

			case ITEM_ID_GraceMonkeys:
				record.item_GraceMonkeys++;
				break;

			case ITEM_ID_ButterKnife:
				record.item_ButterKnife++;
				break;

			case ITEM_ID_BusStop:
				record.item_BusStop++;
				break;

			case ITEM_ID_WokWithAnEgg:
				record.item_WokWithAnEgg++;
				break;

			case ITEM_ID_UsedHighSocks:
				record.item_UsedHighSocks++;
				break;

			case ITEM_ID_KitchenPotHolder:
				record.item_KitchenPotHolder++;
				break;

			case ITEM_ID_DivingGear:
				record.item_DivingGear++;
				break;

			case ITEM_ID_ChickenHead:
				record.item_ChickenHead++;
				break;

			case ITEM_ID_SilkDrawers:
				record.item_SilkDrawers++;
				break;

			case ITEM_ID_SplendidSword:
				record.item_SplendidSword++;
				break;

			case ITEM_ID_SplendidAxe:
				record.item_SplendidAxe++;
				break;

			case ITEM_ID_SplendidDagger:
				record.item_SplendidDagger++;
				break;

			case ITEM_ID_SplendidArmor:
				record.item_SplendidArmor++;
				break;

			case ITEM_ID_SplendidRing:
				record.item_SplendidRing++;
				break;

			case ITEM_ID_SplendidHelm:
				record.item_SplendidHelm++;
				break;

			case ITEM_ID_SplendidGloves:
				record.item_SplendidGloves++;
				break;

			case ITEM_ID_SplendidBoots:
				record.item_SplendidBoots++;
				break;

			case ITEM_ID_SplendidShield:
				record.item_SplendidShield++;
				break;

			case ITEM_ID_SplendidMantle:
				record.item_SplendidMantle++;
				break;
			}
		}

		const string ITEM_ID_GrandMonkeys       = "saru01_106";
		const string ITEM_ID_MartialMonkeys     = "saru01_101";
		const string ITEM_ID_ProudMonkeys       = "saru01_102";
		const string ITEM_ID_BraveMonkeys       = "saru01_103";
		const string ITEM_ID_CunningMonkeys     = "saru01_104";
		const string ITEM_ID_GraceMonkeys       = "saru01_105";

		const string ITEM_ID_ButterKnife        = "x01_111";
		const string ITEM_ID_BusStop            = "x01_112";
		const string ITEM_ID_WokWithAnEgg       = "x01_113";
		const string ITEM_ID_UsedHighSocks      = "x01_114";
		const string ITEM_ID_KitchenPotHolder   = "x01_115";
		const string ITEM_ID_DivingGear         = "x01_116";
		const string ITEM_ID_ChickenHead        = "x12_425";
		const string ITEM_ID_SilkDrawers        = "x02_404";

		const string ITEM_ID_SplendidSword      = "x01_131";
		const string ITEM_ID_SplendidAxe        = "x01_132";
		const string ITEM_ID_SplendidDagger     = "x01_133";
		const string ITEM_ID_SplendidArmor      = "x01_134";
		const string ITEM_ID_SplendidRing       = "x01_135";
		const string ITEM_ID_SplendidHelm       = "x01_136";
		const string ITEM_ID_SplendidGloves     = "x01_137";
		const string ITEM_ID_SplendidBoots      = "x01_138";
		const string ITEM_ID_SplendidShield     = "x01_139";
		const string ITEM_ID_SplendidMantle     = "x01_140";

		#region item id of consumable potions.

		/// <summary>
		/// Public item IDs. Nothing in this class compares against them.
		/// </summary>
		public const string ITEM_ID_Nostrum = "x01_150";
		public const string ITEM_ID_Elixir = "x01_153";
		public const string ITEM_ID_GioGan = "x01_155";
		public const string ITEM_ID_Nectar = "x01_156";
		public const string ITEM_ID_Hydrabrew = "x01_158";

		#endregion
		#endregion
	}

}
