/*
 * Tests item behaviour on a hand-built set of System scene objects: a UI root with shop, storage
 * and item info panels, an inventory of 12 slots, and a player of the chosen class. build is
 * called at the start of each test. After that, items are added, clicked and removed through the
 * static UIInventoryController. Stat totals are compared with values read before the items were
 * added. The drop roll tests use a seeded random and check that counts stay within ranges. Dispose
 * fails a test if game code threw anywhere while it ran.
 */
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
        /// <summary>
        /// Set by build, and used by the tests to read stat totals.
        /// </summary>
        PlayerController player;

        /// <summary>
        /// SetParent with false keeps the child's local position, rotation and scale as created.
        /// </summary>
        static GameObject child(GameObject parent, string name, params Type[] types)
        {
            GameObject go = new GameObject(name, types);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A panel with every unset object field filled, as its scene would.</summary>
        static T panel<T>(GameObject parent) where T : Component
        {
            // Every panel gets a CanvasGroup on its own object.
            GameObject go = child(parent, typeof(T).Name, typeof(CanvasGroup));
            T c = go.AddComponent<T>();
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Fields the component set itself are left as they are.
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(GameObject))
                {
                    // A GameObject field gets a row holding a Button and name, price and icon
                    // children, the shape a list row takes.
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
            // The root stays inactive until 585, so the components' start-up code runs only after
            // every panel and slot is in place.
            ui.SetActive(false);
            ui.AddComponent<UIRoot>().emptySprite = new Sprite("empty");
            panel<UIShopPanelController>(ui);
            panel<UIStoragePanelController>(ui).slotCountColorEffect = new Gradient();
            panel<UIItemInfoPanelController>(ui);
            GameObject inventory = child(ui, "Inventory");
            for (int i = 0; i < 12; i++)
            {
                GameObject slot = child(inventory, "Slot" + i, typeof(UIToggleButtonEvent));
                // Each of the 12 slots gets an ItemController whose icon is an Image on a child
                // object.
                slot.AddComponent<ItemController>().iconImage = child(slot, "icon", typeof(Image)).GetComponent<Image>();
            }
            inventory.AddComponent<UIInventoryController>();
            ui.SetActive(true);

            GameObject p = new GameObject("Player");
            // Inactive until playerClass is set, so the player's start-up code sees the class
            // chosen for the test.
            p.SetActive(false);
            player = p.AddComponent<PlayerController>();
            player.playerClass = playerClass;
            p.SetActive(true);
        }

        /// <summary>Game code must not have thrown inside a message or coroutine either.</summary>
        public override void Dispose()
        {
            // The finally makes the base cleanup run even when this assertion fails.
            try { Assert.Empty(Engine.exceptions); }
            finally { base.Dispose(); }
        }

        static ItemController slot(int i) { return UIInventoryController.getSlot(i); }
        static void click(int i) { Engine.Click(slot(i).gameObject); }
        /// <summary>
        /// Each add must succeed, so an unknown id or a full inventory fails the test at once.
        /// </summary>
        static void add(params string[] ids) { foreach (string id in ids) Assert.True(UIInventoryController.addItem(id)); }

        [Fact]
        public void StatsComeBackWhenAnItemIsUnequippedOrRemoved()
        {
            build(Universe.PlayerClass.Axe);
            float defense = player.stats.defense.mathTotal(), strength = player.stats.strength.mathTotal();
            add("armor01", "ring01");

            // Equipping the armor adds 5 to defense, and the ring adds 1 to strength.
            click(0); click(1);
            Assert.Equal(defense + 5, player.stats.defense.mathTotal());
            Assert.Equal(strength + 1, player.stats.strength.mathTotal());

            click(0);
            // The ring in slot 1 is removed while equipped; its strength still comes back, and
            // slot 1 becomes the first empty slot.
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
            // The tonic is put in use and adds 3 strength. The potion clicked next is refused,
            // since one of its type is active.
            Assert.True(slot(0).isUse);
            Assert.Equal(strength + 3, player.stats.strength.mathTotal());
            click(1);
            Assert.False(slot(1).isEquip);

            // 31 seconds is past the tonic's duration: the slot is emptied and the 3 strength is
            // taken back.
            Engine.Run(31f);
            Assert.Equal(string.Empty, slot(0).itemID);
            Assert.Equal(strength, player.stats.strength.mathTotal());

            click(1);
            Engine.Run(0.1f);
            // With the tonic gone the potion can be used, and it leaves the inventory within 0.1
            // s.
            Assert.Equal(-1, UIInventoryController.getItemByName("Potion"));
        }

        [Fact]
        public void LastingBuffIsAddedOncePerFlagIndexAndComesBackFromTheFlags()
        {
            build(Universe.PlayerClass.Sword);
            float strength = player.stats.strength.mathTotal();
            ShopRequestDataSet merchant = new ShopRequestDataSet { shopName = "Merchant" };
            Assert.Contains(ItemLiblary.instance.getShopItems(merchant), r => r.itemID == "x01_153");

            // Four uses give only +3. This matches the test name's rule that a lasting buff is
            // added once per flag index, and flag 8002 records it.
            for (int i = 0; i < 4; i++)
            {
                add("x01_153");
                click(0);
                Engine.Run(0.1f);
            }
            Assert.Equal(strength + 3, player.stats.strength.mathTotal());
            Assert.True(FlagController.CheckFlag(8002));
            // Once the buff is recorded, the merchant no longer sells the item.
            Assert.DoesNotContain(ItemLiblary.instance.getShopItems(merchant), r => r.itemID == "x01_153");

            // Resetting the stats drops the buff; restoreBuffs rebuilds it from the flags alone.
            player.stats.init(player.gameObject, player.playerClass);
            ItemLiblary.instance.lastingBuffItems.restoreBuffs(player);
            Assert.Equal(strength + 3, player.stats.strength.mathTotal());
        }

        [Fact]
        public void SavedSlotsComeBackButNosaveItemsAndItemsInUseAreDropped()
        {
            build(Universe.PlayerClass.Sword);
            add("sword01", "key01", "tonic01", "ring01", "sword01");
            // Slot 0's sword is equipped, slot 2's tonic is put in use, and the ring in slot 3 is
            // locked.
            click(0); click(2);
            slot(3).isLock = true;
            CharacterSaveData data = new CharacterSaveData("1", "", "Test", Universe.PlayerClass.Sword);

            UIInventoryController.instance.saveItems(data);
            // Slot 1 (the key) and slot 2 (the tonic in use) are saved empty; the other three keep
            // their ids.
            Assert.Equal(new[] { "sword01", "", "", "ring01", "sword01" }, data.items[..5]);
            Assert.Equal(new[] { true, false, false, false, false }, data.equiped[..5]);
            Assert.True(data.locked[3]);

            UIInventoryController.instance.loadItems(data);
            Assert.True(slot(0).isEquip);
            Assert.True(slot(3).isLock);
            // After the load, no slot holds an item by that name.
            Assert.Equal(-1, UIInventoryController.getItemByName("OldKey"));
            // The rebuilt count knows one sword is equipped: the other one swaps it out.
            click(4);
            Assert.False(slot(0).isEquip);
        }

        static ItemDropListSet list(string items, int weight, float notEmptyWeight)
        {
            // One item id per line, as the "a\r\nc" list below shows.
            return new ItemDropListSet { listText = new TextAsset(items), weight = weight, notEmptyWeight = notEmptyWeight };
        }

        [Fact]
        public void DropRollPicksListsByWeightAndItemsByTheirChance()
        {
            // A fixed seed makes the counts below repeatable.
            UnityEngine.Random.InitState(7);
            // The weights 1, 3 and 0 give b a 1/4 share, about 1000 of 4000. Two items split the
            // 3/4 share, about 1500 each. A roll returning any other id makes the dictionary
            // lookup throw.
            ItemDropController dropper = new ItemDropController { lists = new[] { list("b", 1, 100), list("a\r\nc", 3, 100), list("never", 0, 100) } };
            Dictionary<string, int> counts = new Dictionary<string, int> { ["a"] = 0, ["b"] = 0, ["c"] = 0 };
            for (int i = 0; i < 4000; i++) counts[dropper.doItemRoll()]++;
            Assert.InRange(counts["b"], 900, 1100);
            Assert.InRange(counts["a"], 1400, 1600);
            Assert.InRange(counts["c"], 1400, 1600);

            // With notEmptyWeight 10 the ranges centre on 400 hits, a tenth of the 4000 rolls,
            // where the lists above use 100 and yield an item every roll.
            ItemDropController rare = new ItemDropController { lists = new[] { list("gold", 1, 10) } };
            int hits = 0;
            for (int i = 0; i < 4000; i++) if (rare.doItemRoll() == "gold") hits++;
            Assert.InRange(hits, 330, 470);
        }
    }
}
