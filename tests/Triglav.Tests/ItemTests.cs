using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SyvoNo.Triglav.Tests
{
    /// <summary>
    /// The item rules, on the parts of the System scene they need, built here as the scene holds
    /// them: the UI root, the shop and storage panels, the inventory with its 12 slots, a player.
    /// </summary>
    public class ItemTests : TestBase
    {
        PlayerController player;
        UIShopPanelController shop;
        UIStoragePanelController storage;

        static GameObject child(GameObject parent, string name, params Type[] types)
        {
            GameObject go = new GameObject(name, types);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A panel with every unset object field filled, as its scene would.</summary>
        static T panel<T>(GameObject parent) where T : Component
        {
            GameObject go = child(parent, typeof(T).Name, typeof(CanvasGroup));
            T c = go.AddComponent<T>();
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(GameObject))
                {
                    GameObject row = child(go, f.Name, typeof(Button));
                    child(row, "name", typeof(Text)); child(row, "price", typeof(Text)); child(row, "icon", typeof(Image));
                    f.SetValue(c, row);
                }
                else if (f.FieldType == typeof(Transform)) f.SetValue(c, child(go, f.Name).transform);
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Namespace.StartsWith("UnityEngine")) f.SetValue(c, child(go, f.Name, f.FieldType).GetComponent(f.FieldType));
            }
            return c;
        }

        void build(Universe.PlayerClass playerClass)
        {
            Universe.currentCharacterSaveData = null;
            Universe.Language = SystemLanguage.English;
            FlagController.flags.SetAll(false);
            GameObject ui = new GameObject("UI");
            ui.SetActive(false);
            ui.AddComponent<UIRoot>().emptySprite = new Sprite("empty");
            shop = panel<UIShopPanelController>(ui);
            storage = panel<UIStoragePanelController>(ui);
            storage.slotCountColorEffect = new Gradient();
            panel<UIItemInfoPanelController>(ui);
            GameObject inventory = child(ui, "Inventory");
            for (int i = 0; i < 12; i++)
            {
                GameObject slot = child(inventory, "Slot" + i, typeof(UIToggleButtonEvent));
                slot.AddComponent<ItemController>().iconImage = child(slot, "icon", typeof(Image)).GetComponent<Image>();
            }
            inventory.AddComponent<UIInventoryController>();
            ui.SetActive(true);

            GameObject p = new GameObject("Player");
            p.SetActive(false);
            player = p.AddComponent<PlayerController>();
            player.playerClass = playerClass;
            p.SetActive(true);
        }

        /// <summary>Game code must not have thrown inside a message or coroutine either.</summary>
        public override void Dispose()
        {
            try { Assert.Empty(Engine.exceptions); }
            finally { base.Dispose(); }
        }

        static ItemController slot(int i) { return UIInventoryController.getSlot(i); }
        static void click(int i) { Engine.Click(slot(i).gameObject); }
        static void add(params string[] ids) { foreach (string id in ids) Assert.True(UIInventoryController.addItem(id)); }

        [Fact]
        public void EquipLimitSwapsAnItemOfTheSameTypeAndRefusesTypesTheClassCannotUse()
        {
            build(Universe.PlayerClass.Sword);
            add("sword01", "sword01", "axe01", "ring01", "ring01", "ring01");

            click(0);
            click(1);
            Assert.True(slot(1).isEquip);
            Assert.False(slot(0).isEquip);
            Assert.False(slot(0).GetComponent<Toggle>().isOn);

            click(2);
            Assert.False(slot(2).isEquip);
            Assert.False(slot(2).GetComponent<Toggle>().isOn);

            click(3); click(4); click(5);
            Assert.Equal(new[] { false, true, true }, new[] { slot(3).isEquip, slot(4).isEquip, slot(5).isEquip });

            // A locked item is never swapped out, so the other sword is refused.
            slot(1).isLock = true;
            click(0);
            Assert.False(slot(0).isEquip);
            Assert.True(slot(1).isEquip);
        }

        [Fact]
        public void StatsComeBackWhenAnItemIsUnequippedOrRemoved()
        {
            build(Universe.PlayerClass.Axe);
            float defense = player.stats.defense.mathTotal(), strength = player.stats.strength.mathTotal();
            add("armor01", "ring01");

            click(0); click(1);
            Assert.Equal(defense + 5, player.stats.defense.mathTotal());
            Assert.Equal(strength + 1, player.stats.strength.mathTotal());

            click(0);
            UIInventoryController.removeItem(1);
            Assert.Equal(defense, player.stats.defense.mathTotal());
            Assert.Equal(strength, player.stats.strength.mathTotal());
            Assert.Equal(1, UIInventoryController.getEmptySlotIndex());
        }

        [Fact]
        public void ConsumableIsUsedUpAfterItsDurationAndBlocksAnotherOfItsTypeMeanwhile()
        {
            build(Universe.PlayerClass.Dagger);
            float strength = player.stats.strength.mathTotal();
            add("tonic01", "potion01");

            click(0);
            Assert.True(slot(0).isUse);
            Assert.Equal(strength + 3, player.stats.strength.mathTotal());
            click(1);
            Assert.False(slot(1).isEquip);

            Engine.Run(31f);
            Assert.Equal(string.Empty, slot(0).itemID);
            Assert.Equal(strength, player.stats.strength.mathTotal());

            click(1);
            Engine.Run(0.1f);
            Assert.Equal(-1, UIInventoryController.getItemByName("Potion"));
        }

        [Fact]
        public void LastingBuffIsAddedOncePerFlagIndexAndComesBackFromTheFlags()
        {
            build(Universe.PlayerClass.Sword);
            float strength = player.stats.strength.mathTotal();
            ShopRequestDataSet merchant = new ShopRequestDataSet { shopName = "Merchant" };
            Assert.Contains(ItemLiblary.instance.getShopItems(merchant), r => r.itemID == "x01_153");

            for (int i = 0; i < 4; i++)
            {
                add("x01_153");
                click(0);
                Engine.Run(0.1f);
            }
            Assert.Equal(strength + 3, player.stats.strength.mathTotal());
            Assert.True(FlagController.CheckFlag(8002));
            Assert.DoesNotContain(ItemLiblary.instance.getShopItems(merchant), r => r.itemID == "x01_153");

            player.stats.init(player.gameObject, player.playerClass);
            ItemLiblary.instance.lastingBuffItems.restoreBuffs(player);
            Assert.Equal(strength + 3, player.stats.strength.mathTotal());
        }

        [Fact]
        public void SavedSlotsComeBackButNosaveItemsAndItemsInUseAreDropped()
        {
            build(Universe.PlayerClass.Sword);
            add("sword01", "key01", "tonic01", "ring01", "sword01");
            click(0); click(2);
            slot(3).isLock = true;
            CharacterSaveData data = new CharacterSaveData("1", "", "Test", Universe.PlayerClass.Sword);

            UIInventoryController.instance.saveItems(data);
            Assert.Equal(new[] { "sword01", "", "", "ring01", "sword01" }, data.items[..5]);
            Assert.Equal(new[] { true, false, false, false, false }, data.equiped[..5]);
            Assert.True(data.locked[3]);

            UIInventoryController.instance.loadItems(data);
            Assert.True(slot(0).isEquip);
            Assert.True(slot(3).isLock);
            Assert.Equal(-1, UIInventoryController.getItemByName("OldKey"));
            // The rebuilt count knows one sword is equipped: the other one swaps it out.
            click(4);
            Assert.False(slot(0).isEquip);
        }

        [Fact]
        public void ShopTakesThePriceItShowsWithTheSaleRounded()
        {
            build(Universe.PlayerClass.Sword);
            ShopperController shopper = new GameObject("Shopper").AddComponent<ShopperController>();
            shop.doOpen(new ShopRequestDataSet { shopName = "Merchant", isSalePrice = true }, shopper);
            // Rows are filled while still inactive, so their texts are written by this refresh.
            shop.updateGoldAndPrice();

            List<string> names = new List<string>();
            int shown = -1;
            foreach (Transform row in shop.itemTemplate.transform.parent)
            {
                if (row == shop.itemTemplate.transform || row.GetComponent<Button>() == null) continue;
                Text[] texts = row.GetComponentsInChildren<Text>();
                names.Add(texts[0].text);
                if (texts[0].text == "Dagger") shown = int.Parse(texts[1].text);
            }
            Assert.Equal(new[] { "Potion", "Strength Tonic", "Return Scroll" }, names.GetRange(0, 3));
            Assert.Equal(68, shown); // 30 x 3 x 0.75 = 67.5

            player.stats.gold.add(shown - 1);
            Assert.False(shop.checkCanBuy("dagger01"));
            player.stats.gold.add(1);
            Assert.True(shop.checkCanBuy("dagger01"));
            Assert.False(shop.checkCanBuy("gold"));
            shop.doBuyShopItem("dagger01");
            Assert.Equal(0L, player.stats.gold.read());
        }

        [Fact]
        public void StorageSortsByTypeAndTakesNoMoreThanItsSlotCount()
        {
            build(Universe.PlayerClass.Sword);
            storage.doOpen(new GameObject("Box", typeof(SpriteRenderer)).AddComponent<StorageController>());
            string[] ids = { "sword01", "ring01", "potion01", "armor01", "dagger01" };
            for (int i = 0; i < 15; i++) Assert.True(storage.doMoveFromInventoryItem(ids[i % ids.Length]));
            Assert.True(storage.isFull);
            Assert.False(storage.doMoveFromInventoryItem("ring01"));
            Assert.True(Universe.doStorageAddSlot(5));
            Assert.True(storage.doMoveFromInventoryItem("ring01"));
            Assert.Equal("16/20", storage.countText.text);

            List<StorageDataSet> saved = new List<StorageDataSet>();
            Gatekeeper.loadStorageItems(saved);
            Assert.Equal(16, saved.Count);
            for (int i = 1; i < saved.Count; i++)
                Assert.True(ItemLiblary.getItemSortPriority(saved[i - 1].itemType) <= ItemLiblary.getItemSortPriority(saved[i].itemType));
            Assert.Equal(new[] { ItemType.Potion, ItemType.Ring }, new[] { saved[0].itemType, saved[3].itemType });
        }

        static ItemDropListSet list(string items, int weight, float notEmptyWeight)
        {
            return new ItemDropListSet { listText = new TextAsset(items), weight = weight, notEmptyWeight = notEmptyWeight };
        }

        [Fact]
        public void DropRollPicksListsByWeightAndItemsByTheirChance()
        {
            UnityEngine.Random.InitState(7);
            ItemDropController dropper = new ItemDropController { lists = new[] { list("b", 1, 100), list("a\r\nc", 3, 100), list("never", 0, 100) } };
            Dictionary<string, int> counts = new Dictionary<string, int> { ["a"] = 0, ["b"] = 0, ["c"] = 0 };
            for (int i = 0; i < 4000; i++) counts[dropper.doItemRoll()]++;
            Assert.InRange(counts["b"], 900, 1100);
            Assert.InRange(counts["a"], 1400, 1600);
            Assert.InRange(counts["c"], 1400, 1600);

            ItemDropController rare = new ItemDropController { lists = new[] { list("gold", 1, 10) } };
            int hits = 0;
            for (int i = 0; i < 4000; i++) if (rare.doItemRoll() == "gold") hits++;
            Assert.InRange(hits, 330, 470);
        }

        [Fact]
        public void DroppedBoxStaysOnTheFloorAndGoesAwayOnceEmptied()
        {
            Engine.RegisterResource("Prefabs/TreasuryBox", () => Engine.CreateAsset(() =>
                new GameObject("TreasuryBox", typeof(TreasuryBoxController), typeof(BoxCollider2D), typeof(FloorInteractionReceiver))));
            GameObject floor = new GameObject("Floor");
            GameObject enemy = child(floor, "Enemy");
            enemy.transform.position = new Vector3(30f, 40f, 0f);

            TreasuryBoxController.doInstantiate("gold", enemy.transform);
            UnityEngine.Object.Destroy(enemy);
            Engine.Step(0.02f);
            TreasuryBoxController box = floor.GetComponentInChildren<TreasuryBoxController>();
            Assert.Equal(new Vector3(30f, 40f, 0f), box.transform.position);
            box.setItemID(string.Empty);
            Assert.Equal("gold", box.itemID);
            for (int i = 0; i < 50; i++) Assert.InRange(box.goldRoll(), 20, 80);

            box.emptyEnd();
            Assert.False(box.GetComponent<BoxCollider2D>().enabled);
            Engine.Run(1f);
            Assert.True(box == null);
        }
    }
}
