/*
 * Builds the panels of the game's UI canvas out of Kit helpers. Each public method creates a node
 * tree under the given parent, adds one controller component and fills the controller's fields
 * with the Texts, Images, sprites, groups and data it creates. It also wires buttons, toggles,
 * sliders and the dropdown to that controller's handlers. The private helpers row, param, basedOn
 * and itemRow build the row shapes that repeat across panels. The stats, eventCard and pause
 * methods also put a button or a row on the HUD, which they find by name with hudNode. So hud must
 * already have run under the same parent before any of them is called.
 */
using System;
using SyvoNo.Triglav;
using UnityEngine;
using UnityEngine.UI;

namespace Triglav.Player
{
    /// <summary>
    /// The panels of the System scene's canvas, each with the fields its controller reads filled
    /// and its buttons wired to the controller's handlers.
    /// </summary>
    public static class Panels
    {
        /// <summary>A row: a node with a Text "Value" (`show` prints it as "Name: value").</summary>
        static Text row(Transform parent, string name, string value = "")
        {
            // The node is named after the row, and the Text under it is always named "Value". The
            // Text is what the caller gets back; the node itself is not returned.
            return Kit.Label(Kit.Node(parent, name).transform, "Value", value);
        }

        static Color rgb(float r, float g, float b)
        {
            // Alpha is fixed at 1, so every colour made here is fully opaque.
            return new Color(r, g, b, 1f);
        }

        #region HUD and inventory

        /// <summary>
        /// What is always on screen: the pause, event card and stats buttons, the floor number
        /// and the life bar. The event card and stats buttons are wired in eventCard and stats.
        /// </summary>
        public static void hud(Transform parent)
        {
            GameObject hud = Kit.Node(parent, "HUD");
            Kit.Mark(hud, "HUD");
            GameObject life = Kit.Node(hud.transform, "LifeBar");
            // The gauge and the life bar controller sit on the same LifeBar node. The bar Image is
            // the gauge's child and uses the "LifeBar" sprite.
            UIBarGaugeController gauge = life.AddComponent<UIBarGaugeController>();
            gauge.bar = Kit.Image(life.transform, "Bar", Kit.Sprite("LifeBar"));
            // The life bar controller is handed the gauge built just above; it is not a second
            // gauge.
            life.AddComponent<UIPlayerLifeBarController>().gauge = gauge;
        }

        static Transform hudNode(Transform canvas)
        {
            // Only the canvas's direct children are searched, and the first one named "HUD" wins.
            // If hud has not run under this parent yet, nothing matches and null is returned.
            foreach (Transform c in canvas) if (c.name == "HUD") return c;
            return null;
        }

        /// <summary>
        /// The inventory strip: 12 slots, each a Toggle with its ItemController and the toggle
        /// event relay, and the icon, equip, selected, use and lock marks the slot switches.
        /// </summary>
        public static void inventory(Transform parent)
        {
            GameObject inv = Kit.Node(parent, "Inventory");
            Kit.Mark(inv, "Inventory");
            // Slot names are zero-padded by the "00" format, so the twelve nodes run from Slot00
            // to Slot11.
            for (int i = 0; i < 12; i++)
            {
                GameObject slot = Kit.Node(inv.transform, "Slot" + i.ToString("00"));
                slot.AddComponent<Image>().sprite = Kit.Sprite("SlotFrame");
                slot.AddComponent<Toggle>();
                slot.AddComponent<UIToggleButtonEvent>();
                // Each slot carries its own Image frame, Toggle, toggle event relay and
                // ItemController, all on the slot node.
                ItemController item = slot.AddComponent<ItemController>();
                item.iconImage = Kit.Image(slot.transform, "Icon");
                item.equipImage = Kit.Image(slot.transform, "Equip", Kit.Sprite("EquipMark"));
                // Unlike the other marks, selectedImage is kept as a GameObject rather than an
                // Image, so it is hidden directly below without going through .gameObject.
                item.selectedImage = Kit.Image(slot.transform, "Selected", Kit.Sprite("SelectedMark")).gameObject;
                item.useImage = Kit.Image(slot.transform, "Use", Kit.Sprite("UseMark"));
                item.lockedImage = Kit.Image(slot.transform, "Locked", Kit.Sprite("LockMark"));
                // All four marks start inactive. Only the icon stays visible when the slot is
                // built.
                item.equipImage.gameObject.SetActive(false);
                item.selectedImage.SetActive(false);
                item.useImage.gameObject.SetActive(false);
                item.lockedImage.gameObject.SetActive(false);
                // The controller is given three clip names: one for equipping in general, one for
                // potions and one for puppets.
                item.equipAudioClipName = "equip";
                item.equipAudioClipNameForPotion = "potion";
                item.equipAudioClipNameForPuppet = "puppet";
            }
            // The inventory controller is added to the strip only after all twelve slots exist as
            // its children.
            inv.AddComponent<UIInventoryController>();
        }

        public static void savedToast(Transform parent)
        {
            // The toast panel has a title and no other content. Its controller is added to the
            // panel's own object.
            CanvasGroup cg = Kit.Panel(parent, "SavedToast", "Saved", false, "セーブしました");
            cg.gameObject.AddComponent<UISavedToastController>();
        }

        #endregion

        #region stats

        /// <summary>
        /// The slide-out stats panel (opened by the HUD's Stats button), with the floor caption
        /// on the HUD, and the manual panel.
        /// </summary>
        public static void stats(Transform parent)
        {
            // The stats panel is a plain node, not a Kit.Panel, so it has no CanvasGroup from this
            // code.
            GameObject go = Kit.Node(parent, "Stats");
            Kit.Mark(go, "Stats");
            Transform t = go.transform;
            Kit.Label(t, "Title", "Status", "ステータス");
            UIStatsPanelController s = go.AddComponent<UIStatsPanelController>();
            // The three weapon-mastery icons are sprites loaded by name. The class icon, by
            // contrast, is an empty Image that the controller fills.
            s.SwordMasterIcon = Kit.Sprite("SwordMasterIcon");
            s.AxeMasterIcon = Kit.Sprite("AxeMasterIcon");
            s.daggerMasterIcon = Kit.Sprite("DaggerMasterIcon");
            s.classIcon = Kit.Image(t, "ClassIcon");
            s.characterName = row(t, "Name");
            // The floor number and floor name rows are nested under the FloorSet group rather than
            // directly under the panel.
            s.floorSet = Kit.Group(t, "FloorSet", false);
            s.floorNumberText = row(s.floorSet.transform, "FloorNumber");
            s.floorNameText = row(s.floorSet.transform, "FloorName");
            s.damageLowValue = row(t, "DamageLow");
            s.damageHighValue = row(t, "DamageHigh");
            s.attackSpeed = row(t, "AttackSpeed");
            s.attackRange = row(t, "AttackRange");
            s.strengthValue = row(t, "Strength");
            s.defenceValue = row(t, "Defence");
            s.dexterityValue = row(t, "Dexterity");
            s.vitalityNowValue = row(t, "VitalityNow");
            s.vitalityValue = row(t, "Vitality");
            s.speedValue = row(t, "Speed");
            GameObject special = Kit.Node(t, "Special");
            // The special stat is built by hand instead of with row because it needs a second
            // Text, "Unit", which starts as "s".
            s.specialValue = Kit.Label(special.transform, "Value", "");
            s.specialUnitText = Kit.Label(special.transform, "Unit", "s");
            // The field vitalityOnHitValue gets the row named "Leech".
            s.vitalityOnHitValue = row(t, "Leech");
            s.reflectionValue = row(t, "Reflection");
            s.experienceValue = row(t, "Experience");
            s.goldValue = row(t, "Gold");
            s.killValue = row(t, "Kill");
            Kit.Button(t, "Records", "Records", s.doOpenRecordPanel, "記録");
            Kit.Button(t, "Close", "Close", s.doCloseTween, "閉じる");

            // The floor caption and the Stats button go on the HUD rather than on this panel. They
            // depend on hudNode finding the HUD under the same parent.
            Transform hud = hudNode(parent);
            s.floorNumberBaseText = row(hud, "Floor");
            // The HUD button opens the panel through doOpenTween. The panel's own Close button
            // above calls doCloseTween.
            Kit.Button(hud, "Stats", "Status", s.doOpenTween, "ステータス");
        }

        public static void manualStats(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "ManualStats", "How the stats work", false, "ステータスの説明");
            // The manual controller sits on the panel object, and its doClose is the only handler
            // wired here.
            UIManualStats m = cg.gameObject.AddComponent<UIManualStats>();
            Kit.Label(cg.transform, "Text", "Strength adds to damage; Defence lowers the damage taken; Dexterity makes hits land; Vitality is your life.",
                "力はダメージを、防御は受けるダメージを、器用さは命中を、耐久は体力を上げます。");
            Kit.Button(cg.transform, "Close", "Close", m.doClose, "閉じる");
        }

        #endregion

        #region event card

        /// <summary>
        /// The sprites are looked up from the id. For example, "slime_hunt" loads
        /// "Event_slime_hunt" and "Target_slime_hunt".
        /// </summary>
        static UIEventCardController.EventCardDataSet card(string id, UIEventCardController.EventCardClearFloor clear, string floor, string en, string jp)
        {
            UIEventCardController.EventCardDataSet c = new UIEventCardController.EventCardDataSet();
            c.eventID = id;
            c.clear = clear;
            c.floorText = floor;
            c.eventTypeSprite = Kit.Sprite("Event_" + id);
            c.targetSprite = Kit.Sprite("Target_" + id);
            c.description_en = en;
            c.description_jp = jp;
            return c;
        }

        /// <summary>
        /// The event card: a card for every day of the month (three kinds in turn) and a winter
        /// season card with its own drop list; opened by the HUD's Event button.
        /// </summary>
        public static void eventCard(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "EventCard", "Today's event", false, "本日のイベント");
            Transform t = cg.transform;
            UIEventCardController e = cg.gameObject.AddComponent<UIEventCardController>();
            e.floorText = row(t, "Floor");
            e.eventTypeImage = Kit.Image(t, "EventType");
            e.targetIconImage = Kit.Image(t, "Target");
            // The description Text goes into the controller's description_cnText field through a
            // row named "Description".
            e.description_cnText = row(t, "Description");
            e.openSEName = "eventCard";
            // The curve runs straight from (0,0) to (1,1), so the eased value equals the elapsed
            // fraction. For example, 0.25 in gives 0.25 out.
            Kit.Set(e, "popupEase", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            // There are four cards. The first three are the ones the calendar cycles through, and
            // "winter_fest" is used only by the season below. Every card uses the "all"
            // clear-floor value.
            e.eventData = new[]
            {
                card("slime_hunt", UIEventCardController.EventCardClearFloor.all, "01F", "Hunt the slimes of floor 1.", "1階のスライムを退治しよう。"),
                card("treasure_day", UIEventCardController.EventCardClearFloor.all, "01F", "Treasure boxes hold more today.", "今日は宝箱の中身が豪華です。"),
                card("merchant_sale", UIEventCardController.EventCardClearFloor.all, "00", "The merchant is holding a sale.", "商人がセールをしています。"),
                card("winter_fest", UIEventCardController.EventCardClearFloor.all, "01F", "Winter festival: elixirs can drop.", "冬祭り：エリクサーが出ることがあります。")
            };
            // The calendar picks entries from this array, so its order fixes which event falls on
            // which day.
            string[] days = { "slime_hunt", "treasure_day", "merchant_sale" };
            // The array has 32 entries so that days 1 to 31 can be used as indices directly. Entry
            // 0 is never filled and stays null.
            e.eventsCalender = new string[32];
            // Each day takes days[d % 3]. So day 1 gets treasure_day, day 2 gets merchant_sale,
            // day 3 gets slime_hunt, and day 31 (31 % 3 = 1) gets treasure_day.
            for (int d = 1; d < 32; d++) e.eventsCalender[d] = days[d % days.Length];
            // The season's eventID matches the id of the fourth card, "winter_fest", which ties
            // the two together.
            UIEventCardController.SeasonalDataSet winter = new UIEventCardController.SeasonalDataSet();
            winter.eventID = "winter_fest";
            // The window starts and ends in the same month, with the start day before the end day.
            winter.startMonth = 12;
            winter.startDay = 20;
            winter.endMonth = 12;
            winter.endDay = 31;
            e.seasonals = new[] { winter };
            // The drop list is keyed by the same "winter_fest" id as the season and the card.
            SeasonalItemDropListSet winterDrops = new SeasonalItemDropListSet();
            winterDrops.eventID = "winter_fest";
            // The list text is built in place as a TextAsset holding two entries separated by
            // CRLF.
            winterDrops.listText = new TextAsset("x01_153\r\npotion01");
            winterDrops.notEmptyWeight = 50f;
            winterDrops.weight = 1;
            e.seasonalItemDrops = new[] { winterDrops };

            // Closing the card also books the coming week's event notices.
            Kit.Button(t, "Close", "Close", e.doClose, "閉じる").onClick.AddPersistentListener(e.setEventCradNotification);
            // The Event button on the HUD opens the card. The controller also keeps the button as
            // eventCardButton.
            e.eventCardButton = Kit.Button(hudNode(parent), "Event", "Event", e.doOpen, "イベント");
        }

        #endregion

        #region item info

        /// <summary>A parameter row: Texts "param" and "unit".</summary>
        static GameObject param(Transform parent, string name, string unit = "")
        {
            // The row's Texts are named "param" and "unit". The unit defaults to empty, and
            // callers pass "s", "%" or "G".
            GameObject go = Kit.Node(parent, name);
            Kit.Label(go.transform, "param", "");
            Kit.Label(go.transform, "unit", unit);
            // Every param row is created inactive.
            go.SetActive(false);
            return go;
        }

        /// <summary>A row whose value grows with kills or experience: Text "basedon" and a gauge.</summary>
        static GameObject basedOn(Transform parent, string name, string text)
        {
            GameObject go = Kit.Node(parent, name);
            // The caption Text, "by kills" or "by experience", is set here once and stays fixed.
            Kit.Label(go.transform, "basedon", text);
            GameObject g = Kit.Node(go.transform, "Gauge");
            // Each basedOn row holds its own gauge, with a Bar Image using the "Gauge" sprite.
            g.AddComponent<UIBarGaugeController>().bar = Kit.Image(g.transform, "Bar", Kit.Sprite("Gauge"));
            // Like param rows, these rows start inactive.
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// The item info panel (opened by holding an inventory slot, or by a shop, storage or
        /// treasure box item): every parameter row, the mark icons and colours, the lock toggle
        /// and the four button sets its modes switch between.
        /// </summary>
        public static void itemInfo(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "ItemInfo", "Item", false, "アイテム");
            Transform t = cg.transform;
            UIItemInfoPanelController p = cg.gameObject.AddComponent<UIItemInfoPanelController>();

            p.normalQualityColor = rgb(1f, 1f, 1f);
            // Each glow colour uses the same RGB as its quality colour but with lower alpha: 0.3
            // for normal and 0.5 for rare and artifact.
            p.rareQualityColor = rgb(0.35f, 0.6f, 1f);
            p.artifactQualityColor = rgb(1f, 0.6f, 0.1f);
            p.normalGlowColor = new Color(1f, 1f, 1f, 0.3f);
            p.rareGlowColor = new Color(0.35f, 0.6f, 1f, 0.5f);
            p.artifactGlowColor = new Color(1f, 0.6f, 0.1f, 0.5f);
            p.normalParamColor = rgb(1f, 1f, 1f);
            // Parameter colours come in three levels: white for normal, red for lesser and green
            // for greater.
            p.lesserParamColor = rgb(1f, 0.3f, 0.3f);
            p.greaterParamColor = rgb(0.3f, 1f, 0.3f);
            // There are sixteen marks. Each sets the field named mark + "MarkIcon" to the sprite
            // "Mark_" + mark; for example, "sword" sets swordMarkIcon to the "Mark_sword" sprite.
            // A new mark needs a matching field on the controller for this name to reach it.
            foreach (string mark in new[] { "other", "reserved", "potion", "puppet", "ring", "armor", "helm", "gloves", "boots", "sword", "shield", "axe", "mantle", "dagger", "nosave", "freshy" })
            {
                Kit.Set(p, mark + "MarkIcon", Kit.Sprite("Mark_" + mark));
            }

            p.iconImage = Kit.Image(t, "Icon");
            p.glowImage = Kit.Image(t, "Glow");
            p.markImage = Kit.Image(t, "Mark");
            p.nameText = row(t, "Name");

            // The lock toggle reports each change back to the controller's onLockButtonChange.
            p.lockButton = Kit.Toggle(t, "Lock", "Lock");
            p.lockButton.onValueChanged.AddPersistentListener(p.onLockButtonChange);
            // The controller is given six clip names, one for each of lock, unlock, move, sending
            // to the inventory, sell and remove.
            p.lockAudioClipName = "lock";
            p.unlockAudioClipName = "unlock";
            p.moveAudioClipName = "move";
            p.toInventoryAudioClipName = "toInventory";
            p.sellItemAudioClipName = "sell";
            p.removeAudioClipName = "remove";

            // The no-save note is a single hidden label kept as a GameObject root, not a param
            // row.
            p.nosave_paramRoot = Kit.Label(t, "NoSave", "Lost when you leave the game", "ゲームを終えると失われます").gameObject;
            p.nosave_paramRoot.SetActive(false);
            p.duration_ParamRoot = param(t, "Duration", "s");
            // The damage row holds two values, "paramlow" and "paramhigh", with a fixed "-"
            // between them, so it is built by hand and hidden like the param rows.
            GameObject damage = Kit.Node(t, "Damage");
            Kit.Label(damage.transform, "paramlow", "");
            Kit.Label(damage.transform, "hyphen", "-");
            Kit.Label(damage.transform, "paramhigh", "");
            damage.SetActive(false);
            p.damage_paramRoot = damage;
            p.attackSpeed_paramRoot = param(t, "AttackSpeed");
            // For each stat that has them, the plain row is followed by its by-kills and
            // by-experience variants. Strength, defense, dexterity and vitality also get a Boost
            // row.
            p.attackSpeed_killOn_paramRoot = basedOn(t, "AttackSpeedByKills", "by kills");
            p.attackSpeed_ExpOn_paramRoot = basedOn(t, "AttackSpeedByExp", "by experience");
            p.attackRange_paramRoot = param(t, "AttackRange");
            p.attackRange_killOn_paramRoot = basedOn(t, "AttackRangeByKills", "by kills");
            p.attackRange_ExpOn_paramRoot = basedOn(t, "AttackRangeByExp", "by experience");
            p.strength_paramRoot = param(t, "Strength");
            p.strength_killOn_paramRoot = basedOn(t, "StrengthByKills", "by kills");
            p.strength_ExpOn_paramRoot = basedOn(t, "StrengthByExp", "by experience");
            p.strength_LastingBuff_paramRoot = param(t, "StrengthBoost");
            p.defense_paramRoot = param(t, "Defense");
            p.defense_killOn_paramRoot = basedOn(t, "DefenseByKills", "by kills");
            p.defense_ExpOn_paramRoot = basedOn(t, "DefenseByExp", "by experience");
            p.defense_LastingBuff_paramRoot = param(t, "DefenseBoost");
            p.dexterity_paramRoot = param(t, "Dexterity");
            p.dexterity_killOn_paramRoot = basedOn(t, "DexterityByKills", "by kills");
            p.dexterity_ExpOn_paramRoot = basedOn(t, "DexterityByExp", "by experience");
            p.dexterity_LastingBuff_paramRoot = param(t, "DexterityBoost");
            p.vitality_paramRoot = param(t, "Vitality");
            p.vitality_killOn_paramRoot = basedOn(t, "VitalityByKills", "by kills");
            p.vitality_ExpOn_paramRoot = basedOn(t, "VitalityByExp", "by experience");
            p.vitality_LastingBuff_paramRoot = param(t, "VitalityBoost");
            p.speed_paramRoot = param(t, "Speed");
            p.speed_killOn_paramRoot = basedOn(t, "SpeedByKills", "by kills");
            p.speed_ExpOn_paramRoot = basedOn(t, "SpeedByExp", "by experience");
            // Special, reflect and leech carry units ("s" and "%"), which the stats panel's rows
            // do not.
            p.special_paramRoot = param(t, "Special", "s");
            p.special_killOn_paramRoot = basedOn(t, "SpecialByKills", "by kills");
            p.special_ExpOn_paramRoot = basedOn(t, "SpecialByExp", "by experience");
            p.reflect_paramRoot = param(t, "Reflect", "%");
            p.leech_paramRoot = param(t, "Leech", "%");
            // The picture row holds only an Image named "Image" and starts hidden.
            GameObject picture = Kit.Node(t, "Picture");
            Kit.Image(picture.transform, "Image");
            picture.SetActive(false);
            p.picture_paramRoot = picture;
            p.experience_incomeAmp_paramRoot = param(t, "ExperienceIncome", "%");
            p.vitality_Charge_paramRoot = param(t, "Heal");
            p.experience_paramRoot = param(t, "Experience");
            p.gold_paramRoot = param(t, "Gold");
            p.nonParamText_paramRoot = param(t, "Note");
            p.description_paramRoot = param(t, "Description");
            // Price is the last parameter row and uses "G" as its unit.
            p.price_paramRoot = param(t, "Price", "G");

            // Inventory mode: move, remove (the panel looks the "remove" button up by name).
            p.inventoryButtonSet = Kit.Group(t, "InventoryButtons", false);
            // The same handler moves the slot both ways: false is wired to Prev and true to Next.
            Kit.Button(p.inventoryButtonSet.transform, "Prev", "Move left", () => p.onSlotMove(false), "左へ");
            Kit.Button(p.inventoryButtonSet.transform, "Next", "Move right", () => p.onSlotMove(true), "右へ");
            Kit.Button(p.inventoryButtonSet.transform, "Remove", "Throw away", p.onSlotRemoveItem, "捨てる");
            // Trade mode (shop open): the sell button is "upload".
            p.tradeFromInventryButtonSet = Kit.Group(t, "TradeButtons", false);
            // Both this group and the storage group name their only button "Upload". Which action
            // it performs depends on the group that is shown.
            Kit.Button(p.tradeFromInventryButtonSet.transform, "Upload", "Sell", p.onSlotSellItem, "売る");
            // Storage open: "upload" moves the item to the storage.
            p.storageFromInventryButtonSet = Kit.Group(t, "StorageButtons", false);
            Kit.Button(p.storageFromInventryButtonSet.transform, "Upload", "To storage", p.onMoveToStorage, "倉庫へ");
            // Shop, storage and treasure box items: "download" takes it, "remove" disposes of a box.
            p.exceptInventoryOwnerButtonSet = Kit.Group(t, "TakeButtons", false);
            Kit.Button(p.exceptInventoryOwnerButtonSet.transform, "Download", "Take", p.onToInventory, "受け取る");
            // "Remove" also exists in the inventory group. Each group therefore needs its own
            // child of that name.
            Kit.Button(p.exceptInventoryOwnerButtonSet.transform, "Remove", "Dispose", p.onDisposeTreasuryBox, "破棄");

            // Close sits outside the four button groups, so it is there in every mode.
            Kit.Button(t, "Close", "Close", p.close, "閉じる");
        }

        #endregion

        #region shop, storage, treasure box

        /// <summary>A list row template: a button with "name", "price" and a sale "tag", and an "icon".</summary>
        static GameObject itemRow(Transform parent, string name, bool withPrice)
        {
            // Every row is a Button, and its Image child "icon" is always created.
            GameObject go = Kit.Node(parent, name);
            go.AddComponent<Button>();
            Kit.Image(go.transform, "icon");
            Kit.Label(go.transform, "name", "");
            // The shop passes true and storage passes false. So only shop rows get a "price" Text
            // and a "Sale" node holding the "tag" Text.
            if (withPrice)
            {
                Kit.Label(go.transform, "price", "");
                GameObject sale = Kit.Node(go.transform, "Sale");
                Kit.Label(sale.transform, "tag", "");
            }
            return go;
        }

        public static void shop(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "Shop", "Shop", false, "ショップ");
            Transform t = cg.transform;
            UIShopPanelController s = cg.gameObject.AddComponent<UIShopPanelController>();
            s.nameText = row(t, "ShopName");
            s.goldText = row(t, "Gold");
            s.priceColor = rgb(1f, 1f, 1f);
            // There are two price colours: white for normal prices and red for high ones.
            s.highPriceColor = rgb(1f, 0.3f, 0.3f);
            s.openSE = new AudioClip("shopOpen", 0.5f);
            s.closeSE = new AudioClip("shopClose", 0.5f);
            // The shop's row template is placed under an "Items" node inside the panel.
            s.itemTemplate = itemRow(Kit.Node(t, "Items").transform, "Item", true);
            Kit.Button(t, "Close", "Close", s.doClose, "閉じる");
        }

        static Toggle rackTab(Transform tabs, string type)
        {
            // The tab node and its label both use the type name.
            return Kit.Toggle(tabs, type, type, true);
        }

        /// <summary>
        /// The shared storage: a tab toggle and a rack per item type, the slot count, the slot
        /// expansion button and the first-use hint.
        /// </summary>
        public static void storage(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "Storage", "Storage", false, "倉庫");
            Transform t = cg.transform;
            UIStoragePanelController s = cg.gameObject.AddComponent<UIStoragePanelController>();
            // The two sprites for the storage's open and closed look are loaded by name.
            s.open = Kit.Sprite("StorageOpen");
            s.close = Kit.Sprite("StorageClosed");
            s.openSE = new AudioClip("storageOpen", 0.5f);
            s.closeSE = new AudioClip("storageClose", 0.5f);
            s.countText = row(t, "Count");
            // The slot-count gradient is created empty here.
            s.slotCountColorEffect = new Gradient();
            s.tutorial = Kit.Label(t, "Hint", "Items kept here are shared by all your characters.", "ここに預けたアイテムは全キャラクターで共有されます。").gameObject;
            // The button for more slots opens the expansion panel, which is built elsewhere on the
            // same canvas.
            s.addSlotButton = Kit.Button(t, "AddSlots", "More slots", s.doOpenSlotExpansionPanel, "枠を増やす");

            Transform tabs = Kit.Node(t, "Tabs").transform;
            Transform racks = Kit.Node(t, "Racks").transform;
            // There are eleven types. Each one adds a tab under Tabs and a rack node under Racks,
            // and sets the fields "toggle" + type and "rack" + type; for example, "Ring" gives
            // toggleRing and rackRing. A new type needs both fields on the controller.
            foreach (string type in new[] { "Other", "Ring", "Armor", "Helm", "Gloves", "Boots", "Sword", "Shield", "Axe", "Mantle", "Dagger" })
            {
                Toggle tab = rackTab(tabs, type);
                // Every tab reports to updateItemTrayVisible, whichever one changed.
                tab.onValueChanged.AddPersistentListener(s.updateItemTrayVisible);
                Kit.Set(s, "toggle" + type, tab);
                Kit.Set(s, "rack" + type, Kit.Node(racks, type).transform);
            }
            // The storage template sits under Racks beside the type racks and has no price.
            s.itemTemplate = itemRow(racks, "Item", false);
            Kit.Button(t, "Close", "Close", s.doClose, "閉じる");
        }

        /// <summary>The treasure box view: the item's icon in a frame; Open takes gold or shows the item.</summary>
        public static void treasuryBoxView(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "TreasuryBox", "Treasure box", false, "宝箱");
            Transform t = cg.transform;
            UITreasuryBoxViewController v = cg.gameObject.AddComponent<UITreasuryBoxViewController>();
            v.frame = Kit.Node(t, "Frame");
            // The icon and the Open button are both children of Frame, which the controller keeps
            // as frame.
            v.icon = Kit.Image(v.frame.transform, "Icon");
            Kit.Button(v.frame.transform, "Open", "Open", v.onTouch, "開ける");
            Kit.Button(t, "Close", "Close", v.close, "閉じる");
            // The gold popup is created under the canvas (parent), not inside the box panel. It
            // starts hidden and is stored as the template goldPopupTemp.
            GameObject popup = Kit.Node(parent, "GoldPopup");
            Kit.Label(popup.transform, "Gold", "");
            popup.SetActive(false);
            v.goldPopupTemp = popup;
        }

        #endregion

        #region records, options, pause, quick guide

        /// <summary>The record panel: a row per record the controller writes.</summary>
        public static void records(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "Records", "Records", false, "記録");
            UIRecordPanelController r = cg.gameObject.AddComponent<UIRecordPanelController>();
            Transform list = Kit.Node(cg.transform, "List").transform;
            // Rows come from reflection. Every field of UIRecordPanelController whose type is
            // exactly Text gets a row named after the field, and that row's Text is written into
            // it. Adding a Text field to the controller therefore adds a row here, in the order
            // reflection returns the fields.
            foreach (System.Reflection.FieldInfo f in typeof(UIRecordPanelController).GetFields())
            {
                if (f.FieldType == typeof(Text)) f.SetValue(r, row(list, f.Name));
            }
            Kit.Button(cg.transform, "Close", "Close", r.doClose, "閉じる");
        }

        /// <summary>
        /// A dropdown entry's index is its position in this array.
        /// </summary>
        static string[] languages = { "English", "日本語", "简体中文", "繁體中文", "Français", "Polski", "Português", "Русский", "Español", "Deutsch" };

        /// <summary>
        /// The options: language (the dropdown's order is the one UIOptionPanelController maps),
        /// notifications, auto heal, auto target, chest disposal, the three volumes (in dB, on
        /// the mixer), reset volumes, the quick guide and the manual; and the debug code field.
        /// </summary>
        public static void options(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "Options", "Options", false, "オプション");
            Transform t = cg.transform;
            UIOptionPanelController o = cg.gameObject.AddComponent<UIOptionPanelController>();
            // The controller takes the shared mixer from Prefabs.
            o.audioMixer = Prefabs.mixer;
            Dropdown language = Kit.Dropdown(t, "Language", languages);
            // Each listener passes the control itself to its handler, not the event's value.
            language.onValueChanged.AddPersistentListener(() => o.onChangeLanguageSelect(language));
            o.languageDropDown = language;
            Toggle notification = Kit.Toggle(t, "Notification", "Notifications");
            notification.onValueChanged.AddPersistentListener(() => o.onChangeNotification(notification));
            o.notificationToggle = notification;
            Toggle heal = Kit.Toggle(t, "AutoHeal", "Auto heal");
            heal.onValueChanged.AddPersistentListener(() => o.onChangeAutoHeal(heal));
            o.autoHealToggle = heal;
            Toggle target = Kit.Toggle(t, "AutoTarget", "Auto target");
            target.onValueChanged.AddPersistentListener(() => o.onChangeAutoTarget(target));
            o.autoAttackToggle = target;
            Toggle chest = Kit.Toggle(t, "DeleteChest", "Allow disposing of chests");
            chest.onValueChanged.AddPersistentListener(() => o.onChangeDeleteChest(chest));
            o.deleteChestToggle = chest;
            // All three sliders run from -80 to 0. Master and SE start at 0, and BGM starts at
            // -10.
            Slider master = Kit.Slider(t, "MasterVolume", -80f, 0f, 0f);
            master.onValueChanged.AddPersistentListener(() => o.onChangeMasterVolume(master));
            o.masterVolumeSlider = master;
            Slider bgm = Kit.Slider(t, "BGMVolume", -80f, 0f, -10f);
            bgm.onValueChanged.AddPersistentListener(() => o.onChangeBGMVolume(bgm));
            o.bgmVolumeSlider = bgm;
            Slider se = Kit.Slider(t, "SEVolume", -80f, 0f, 0f);
            se.onValueChanged.AddPersistentListener(() => o.onChangeSEVolume(se));
            o.seVolumeSlider = se;
            Kit.Button(t, "ResetVolumes", "Reset volumes", o.onResetVolumes, "音量リセット");
            Kit.Button(t, "QuickGuide", "Quick guide", o.doOpenQuickGuide, "クイックガイド");
            Kit.Button(t, "Manual", "Stats manual", o.doOpenManualStats, "ステータスの説明");
            Kit.Button(t, "Close", "Close", o.close, "閉じる");
            // The debug panel is built with both the canvas and the options panel's transform.
            Dialogs.debugPanel(parent, t);
        }

        public static void pause(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "Pause", "Pause", false, "ポーズ");
            Transform t = cg.transform;
            UIPauseController p = cg.gameObject.AddComponent<UIPauseController>();
            // Resume calls the same close handler that any close button would.
            Kit.Button(t, "Resume", "Resume", p.close, "再開");
            Kit.Button(t, "Options", "Options", p.doOpenOptionPanel, "オプション");
            Kit.Button(t, "Records", "Records", p.doOpenRecordPanel, "記録");
            Kit.Button(t, "Quit", "Quit", p.doQuit, "終了");
            // The Pause button is put on the HUD and opens this panel through p.open.
            Kit.Button(hudNode(parent), "Pause", "Pause", p.open, "ポーズ");
        }

        public static void quickGuide(Transform parent)
        {
            CanvasGroup cg = Kit.Panel(parent, "QuickGuide", "Quick guide", false, "クイックガイド");
            Transform t = cg.transform;
            UIQuickGuidePanelController q = cg.gameObject.AddComponent<UIQuickGuidePanelController>();
            // Each page is an English and Japanese pair. The first string goes to Kit.Label's
            // third argument and the second string to its fourth.
            string[][] pages =
            {
                new[] { "Touch the floor to walk; touch an enemy to fight it.", "床をタッチすると移動、敵をタッチすると攻撃します。" },
                new[] { "Touch an inventory slot to equip or use; hold it to see the item.", "スロットをタッチで装備・使用、長押しで詳細を表示します。" },
                new[] { "Stairs lead up the tower; the base saves your progress.", "階段で塔を登ります。拠点で進行がセーブされます。" }
            };
            q.pages = new GameObject[pages.Length];
            for (int i = 0; i < pages.Length; i++)
            {
                // Page names count from 1, so the three pages are Page1 to Page3.
                GameObject page = Kit.Node(t, "Page" + (i + 1));
                Kit.Label(page.transform, "Text", pages[i][0], pages[i][1]);
                // Every page starts hidden, and the controller receives all of them through
                // q.pages in this order.
                page.SetActive(false);
                q.pages[i] = page;
            }
            // The controller keeps both the Next and Close buttons as fields.
            q.nextButton = Kit.Button(t, "Next", "Next", q.doNext, "次へ");
            q.closeButton = Kit.Button(t, "Close", "Close", q.doClose, "閉じる");
        }

        #endregion
    }
}
