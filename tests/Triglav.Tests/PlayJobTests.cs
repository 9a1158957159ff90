using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Triglav.Player;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace SyvoNo.Triglav.Tests
{
    /// <summary>
    /// Jobs 6 to 11 and 17 played in the program's own scenes with its typed commands, as a user
    /// plays them from a new character's start on the base floor, and the rules of those jobs
    /// that no other test file checks (the doorway's key, the boss's fixed drop).
    /// </summary>
    public class PlayJobTests : GameTestBase
    {
        const string Slot = "SystemRoot/Canvas/Inventory/Slot";
        const string Info = "SystemRoot/Canvas/ItemInfo/";
        const string Box = "SystemRoot/Canvas/TreasuryBox/";

        static CommonStats stats { get { return PlayerController.instance.stats; } }
        static ItemController slot(int i) { return UIInventoryController.getSlot(i); }

        /// <summary>A typed command, which must also have found what it names.</summary>
        new string cmd(string line)
        {
            string printed = base.cmd(line);
            Assert.DoesNotMatch("(?m)^(click|touch|hold|type|select): ", printed);
            return printed;
        }

        /// <summary>A new character on the base floor, the quick guide closed.</summary>
        void play()
        {
            playNewCharacter();
            cmd("click SystemRoot/Canvas/QuickGuide/Close");
        }

        void toFirstFloor()
        {
            cmd("touch floor00/Stairs");
            cmd("wait 5");
            Assert.Equal(Floors.First, FloorController.currentFloorName);
        }

        /// <summary>The path of the control whose line on the screen shows the text.</summary>
        static string control(string screen, string text)
        {
            foreach (string line in screen.Split('\n'))
            {
                string l = line.Trim();
                if (l.StartsWith("[") && l.Contains(text)) return l.Substring(l.IndexOf("] ") + 2).Split("  ")[0];
            }
            Assert.Fail("nothing shows '" + text + "':\n" + screen);
            return null;
        }

        /// <summary>The dropped or spawned boxes on the floor that still hold something.</summary>
        static List<TreasuryBoxController> boxes()
        {
            return StageRoot.instance.GetComponentsInChildren<TreasuryBoxController>()
                .Where(b => b.name.StartsWith("TreasuryBox") && b.GetComponent<Collider2D>().enabled).ToList();
        }

        static List<string> boxItems()
        {
            return boxes().Select(b => b.itemID).OrderBy(id => id).ToList();
        }

        void openBox(TreasuryBoxController box)
        {
            cmd("touch " + Game.pathOf(box.gameObject));
            cmd("click " + Box + "Frame/Open");
        }

        void take(string itemID)
        {
            openBox(boxes().First(b => b.itemID == itemID));
            cmd("click " + Info + "TakeButtons/Download");
            cmd("wait 1");
        }

        void quitToSelect()
        {
            cmd("click SystemRoot/Canvas/HUD/Pause");
            cmd("click SystemRoot/Canvas/Pause/Quit");
            cmd("click SystemRoot/Canvas/ExitDialog/OK");
            cmd("wait 3");
            Assert.True(PlayerController.instance == null);
        }

        // Job 6: the disk altar (a trigger) gives four disk boxes and sets work flag 17, which its
        // FlagCheckToAction answers by closing the altar. Disks 9, 7, 1, 3 on the magic square clear
        // it (a ring box, saved flag 3218). The next load of the floor clears the work flag only.
        // On arrival a start action spawns the random pots, whose completion locks the old key.
        [Fact]
        public void FloorScriptingRunsThroughTriggerFlagCheckAndFlagActions()
        {
            play();
            toFirstFloor();
            Assert.True(slot(5).isLock);
            cmd("touch floor01/DiskAltar");
            cmd("wait 2");
            Assert.True(FlagController.flags_work.Get(Floors.DisksWorkFlag));
            cmd("touch floor01/Entry0");
            cmd("wait 2");
            cmd("touch floor01/DiskAltar");
            cmd("wait 2");
            Assert.Equal(new[] { "disk1", "disk3", "disk7", "disk9" }, boxItems());

            foreach (string disk in new[] { "disk9", "disk7", "disk1", "disk3" }) take(disk);
            for (int i = 0; i < 4; i++) cmd("touch floor01/MagicSquare/Space" + i);
            Assert.Equal(new[] { "ring01" }, boxItems());
            Assert.Equal("", UIInventoryController.checkItemByNameStartsWith("Disk"));
            Assert.True(FlagController.CheckFlag(Floors.MagicSquareFlag));

            cmd("touch floor01/StairsDown");
            cmd("wait 5");
            toFirstFloor();
            Assert.False(FlagController.flags_work.Get(Floors.DisksWorkFlag));
            Assert.True(FlagController.CheckFlag(Floors.MagicSquareFlag));
            cmd("touch floor01/DiskAltar");
            cmd("wait 2");
            Assert.Equal(4, boxItems().Count);
        }

        // Job 6's item rule: the doorway opens only for a carrier of the old key, which it uses
        // up; the saved door flag keeps the door open on the next visit.
        [Fact]
        public void DoorwayOpensOnlyWithTheKeyAndStaysOpen()
        {
            play();
            cmd("hold " + Slot + "05");
            cmd("click " + Info + "InventoryButtons/Remove");
            toFirstFloor();
            cmd("touch floor01/Doorway");
            cmd("wait 2");
            Assert.DoesNotContain("armor01", boxItems());
            Assert.True(Game.find("floor01/Door").activeSelf);

            Assert.True(UIInventoryController.addItem("key01"));
            cmd("touch floor01/Entry0");
            cmd("wait 2");
            cmd("touch floor01/Doorway");
            cmd("wait 2");
            Assert.Contains("armor01", boxItems());
            Assert.False(Game.find("floor01/Door").activeSelf);
            Assert.Equal(-1, UIInventoryController.getItemByName("OldKey"));
            Assert.True(FlagController.CheckFlag(Floors.DoorFlag));

            cmd("touch floor01/StairsDown");
            cmd("wait 5");
            toFirstFloor();
            Assert.False(Game.find("floor01/Door").activeSelf);
        }

        // Job 7 on the starter kit: 0 sword (equipped, locked), 1 shield (equipped), 2 potion,
        // 3 straw puppet, 4 return scroll, 5 old key.
        [Fact]
        public void InventoryEquipsUsesAndManagesItemsThroughSlotsAndInfoPanel()
        {
            play();
            float defense = stats.defense.mathTotal(), strength = stats.strength.mathTotal(), vitality = stats.vitality.mathTotal();
            cmd("click SystemRoot/Canvas/HUD/Stats");
            cmd("click " + Slot + "01");
            Assert.Equal(defense - 3, stats.defense.mathTotal());
            Assert.Contains("Defence: " + (defense - 3), cmd("show"));
            cmd("click " + Slot + "01");
            cmd("click " + Slot + "00");
            Assert.True(slot(0).isEquip);
            Assert.Equal(defense, stats.defense.mathTotal());

            // At the class's limit a second sword swaps out the first, unless that one is
            // locked; an axe is refused to a Sword.
            Assert.True(UIInventoryController.addItem("sword01"));
            Assert.True(UIInventoryController.addItem("axe01"));
            cmd("click " + Slot + "06");
            Assert.False(slot(6).isEquip);
            cmd("hold " + Slot + "00");
            cmd("click " + Info + "Lock");
            cmd("click " + Info + "Close");
            cmd("click " + Slot + "06");
            Assert.True(slot(6).isEquip);
            Assert.False(slot(0).isEquip);
            Assert.False(slot(0).GetComponent<Toggle>().isOn);
            cmd("click " + Slot + "07");
            Assert.False(slot(7).isEquip);
            Assert.False(slot(7).GetComponent<Toggle>().isOn);

            // The puppet: used at once with its effect on the player (the scarecrow starts
            // swaying), used up after its 60 s.
            SpriteAnimation sway = Game.find("floor00/Scarecrow").GetComponent<SpriteAnimation>();
            Assert.True(sway.isPause);
            cmd("click " + Slot + "03");
            Assert.True(slot(3).isUse);
            Assert.False(sway.isPause);
            Assert.Equal(defense + 2, stats.defense.mathTotal());
            Assert.NotNull(PlayerController.instance.GetComponentInChildren<ItemEffectController>());
            cmd("wait 61");
            Assert.Equal("", slot(3).itemID);
            Assert.Equal(defense, stats.defense.mathTotal());
            Assert.True(PlayerController.instance.GetComponentInChildren<ItemEffectController>() == null);

            // The return scroll is refused on the base floor; it stays, unmarked, and a second
            // click is refused too.
            cmd("click " + Slot + "04");
            cmd("click " + Slot + "04");
            Assert.False(slot(4).isEquip);
            Assert.False(slot(4).isUse);

            // The elixir's boost lasts: it is there again when the character is played again.
            Assert.True(UIInventoryController.addItem("x01_153"));
            cmd("click " + Slot + "03");
            Assert.Equal(strength + 1, stats.strength.mathTotal());
            quitToSelect();
            cmd("click CharacterSelect/Slots/Slot1");
            cmd("click CharacterSelect/CharacterPanel/Start");
            cmd("wait 3");
            Assert.Equal(4, UIInventoryController.getItemByName("ReturnScroll"));
            Assert.Equal(strength + 1, stats.strength.mathTotal());
            Assert.Equal(vitality + 5, stats.vitality.mathTotal());

            // The info panel: a locked potion is not used by a click; move it right; throw away
            // the return scroll (and the finger focused on it).
            cmd("hold " + Slot + "02");
            string potion = cmd("show");
            Assert.Contains("Name: Potion", potion);
            Assert.Contains("Heal: +50", potion);
            cmd("click " + Info + "Lock");
            cmd("click " + Info + "InventoryButtons/Next");
            cmd("click " + Info + "Close");
            Assert.True(slot(3).isLock);
            Assert.Equal("potion01", slot(3).itemID);
            cmd("click " + Game.pathOf(slot(3).gameObject));
            Assert.Equal("potion01", slot(3).itemID);
            // A finger over the focused return scroll goes with the scroll.
            Transform focus = Game.find("SystemRoot/Canvas/ItemFocus").transform;
            focus.GetComponent<ItemFocusBlinkController>().doFocus("ReturnScroll");
            Assert.Equal(1, focus.childCount);
            cmd("hold " + Game.pathOf(slot(4).gameObject));
            cmd("click " + Info + "InventoryButtons/Remove");
            Assert.Equal(-1, UIInventoryController.getItemByName("ReturnScroll"));
            Assert.Equal(0, focus.childCount);
        }

        // Job 8: the merchant's rows show prices and sale tags; the return scroll is sold for the
        // price its panel shows and the potion bought for the price its row shows.
        [Fact]
        public void ShopSellsAndBuysForThePricesItShows()
        {
            play();
            cmd("touch floor00/Merchant");
            string screen = cmd("show");
            Assert.Contains("\"Potion 15 50% OFF\"", screen);
            Assert.Contains("\"Leather Armor 150\"", screen);
            Assert.Contains("\"Dagger 68 25% OFF\"", screen);
            Assert.Matches("Potion 15[^\n]*\n[^\n]*Strength Tonic 60[^\n]*\n[^\n]*Return Scroll 75", screen);

            cmd("hold " + Slot + "04");
            Assert.Contains("Price: 25 G", cmd("show"));
            cmd("click " + Info + "TradeButtons/Upload");
            Assert.Equal(25L, stats.gold.read());
            Assert.Equal(-1, UIInventoryController.getItemByName("ReturnScroll"));
            // No consumable is used while the shop is open.
            cmd("click " + Slot + "02");
            Assert.Equal("potion01", slot(2).itemID);

            cmd("click " + control(cmd("show"), "\"Potion 15"));
            cmd("click " + Info + "TakeButtons/Download");
            Assert.Equal(10L, stats.gold.read());
            Assert.Equal("potion01", slot(4).itemID);
            // Ten gold buys no armour: the panel offers no purchase.
            screen = cmd("show");
            Assert.DoesNotContain("\"Potion 15", screen);
            cmd("click " + control(screen, "\"Leather Armor 150"));
            Assert.DoesNotContain("TakeButtons/Download", cmd("show"));
            cmd("click " + Info + "Close");
            cmd("click SystemRoot/Canvas/Shop/Close");
            Assert.Equal(10L, Gatekeeper.loadCharacterData(Universe.currentCharacterSaveData.id).gold);
        }

        // Job 9: a puppet may not be stored; a potion put into the storage, after fourteen rings,
        // fills it (no more goes in), is sorted before the rings and is written to the
        // PlayerPrefs file encrypted; the character is deleted, and a new one of another class
        // takes the potion out.
        [Fact]
        public void StorageKeepsItemsForEveryCharacterEncrypted()
        {
            play();
            cmd("touch floor00/Storage");
            for (int i = 0; i < 14; i++) Assert.True(UIStoragePanelController.instance.doMoveFromInventoryItem("ring01"));
            cmd("hold " + Slot + "03");
            Assert.DoesNotContain("StorageButtons/Upload", cmd("show"));
            cmd("click " + Info + "Close");
            cmd("hold " + Slot + "02");
            cmd("click " + Info + "StorageButtons/Upload");
            Assert.Contains("Count: 15/15", cmd("show"));
            Assert.Equal(-1, UIInventoryController.getItemByName("Potion"));
            cmd("hold " + Slot + "04");
            Assert.DoesNotContain("StorageButtons/Upload", cmd("show"));
            cmd("click " + Info + "Close");
            cmd("click SystemRoot/Canvas/Storage/Close");
            Assert.DoesNotContain("potion01", File.ReadAllText(prefsPath));
            PlayerPrefs.reload();
            List<StorageDataSet> stored = new List<StorageDataSet>();
            Gatekeeper.loadStorageItems(stored);
            Assert.Equal(15, stored.Count);
            Assert.Equal("potion01", stored[0].itemID);

            quitToSelect();
            cmd("click CharacterSelect/Slots/Slot1");
            cmd("click CharacterSelect/CharacterPanel/Delete");
            cmd("select CharacterSelect/ClassDropdown Axe");
            cmd("click CharacterSelect/Slots/Slot1");
            cmd("click CharacterSelect/Slots/Slot1");
            cmd("click CharacterSelect/CharacterPanel/Start");
            cmd("wait 3");
            Assert.Equal(Universe.PlayerClass.Axe, PlayerController.instance.playerClass);
            cmd("touch floor00/Storage");
            cmd("click " + control(cmd("show"), "\"Potion\""));
            cmd("click " + Info + "TakeButtons/Download");
            Assert.Equal("potion01", slot(6).itemID);
            Assert.Contains("Count: 14/15", cmd("show"));
        }

        // Job 10: the slime drops a box where it stood (the seed makes its roll a potion); with
        // the delete-chest option on, the box is disposed of with its item and goes away. The offering altar takes the potion
        // and drops a box of gold, which opening gives.
        [Fact]
        public void EnemyDropsABoxThatIsDisposedAndAGoldBoxIsTaken()
        {
            play();
            cmd("click SystemRoot/Canvas/HUD/Pause");
            cmd("click SystemRoot/Canvas/Pause/Options");
            cmd("click SystemRoot/Canvas/Options/DeleteChest");
            cmd("click SystemRoot/Canvas/Options/Close");
            cmd("click SystemRoot/Canvas/Pause/Resume");
            toFirstFloor();
            UnityEngine.Random.InitState(4);
            Vector3 slime = Game.find("floor01/Slime").transform.position;
            cmd("touch floor01/Slime");
            cmd("wait 8");
            Assert.Equal(1L, stats.kill.read());
            TreasuryBoxController drop = Assert.Single(boxes());
            Assert.Equal("potion01", drop.itemID);
            Assert.Equal(slime, drop.transform.position);
            openBox(drop);
            cmd("click " + Info + "TakeButtons/Remove");
            Assert.Empty(boxes());
            cmd("wait 1");
            Assert.True(drop == null);
            Assert.Equal(6, UIInventoryController.getEmptySlotIndex());

            cmd("touch floor01/OfferingAltar");
            Assert.Equal(-1, UIInventoryController.getItemByName("Potion"));
            TreasuryBoxController gold = Assert.Single(boxes());
            Assert.Equal("gold", gold.itemID);
            openBox(gold);
            Assert.InRange(stats.gold.read(), 20L, 80L);
            Assert.Empty(boxes());
        }

        // Job 10's boss rule: the mimic drops its fixed ring while its flag check holds (the door
        // still locked), and rolls its own list once the door flag is set.
        [Fact]
        public void BossDropsItsFixedItemOnlyWhileItsFlagCheckHolds()
        {
            play();
            toFirstFloor();
            CustomItemDropperForBoss boss = Game.find("floor01/Mimic").GetComponent<CustomItemDropperForBoss>();
            boss.doCustonDrop();
            Assert.Equal(new[] { "ring01" }, boxItems());
            FlagController.setByIndex(Floors.DoorFlag, true);
            for (int i = 0; i < 10; i++) boss.doCustonDrop();
            Assert.Single(boxItems(), "ring01");
            Assert.Equal(11, boxItems().Count);
        }

        /// <summary>Clicks the buy button; the screen must show the store's refusal.</summary>
        void unpaid(string buy)
        {
            cmd("click " + buy);
            string screen = cmd("show");
            Assert.Contains("Failed: The purchase failed.", screen);
            Assert.DoesNotContain("Completed.", screen);
        }

        // Job 11: the storage slot and character slot screens, reached through the program's
        // buttons, show the store's unpaid answer and grant nothing; a paid storage expansion adds
        // its five slots. (The resurrection and boost reset screens are played in StartJobTests.)
        [Fact]
        public void PurchaseScreensShowUnpaidAnswersAndAPaidStorageExpansionAddsSlots()
        {
            const string expansion = "SystemRoot/Canvas/StorageExpansionPanel/";
            play();
            cmd("touch floor00/Storage");
            cmd("click SystemRoot/Canvas/Storage/AddSlots");
            unpaid(expansion + "Add5");
            Assert.Equal(15, Universe.getStorageSlotCount());
            cmd("click " + expansion + "Response/OK");
            UnityPurchasing.SetPaidForTests(true);
            cmd("click " + expansion + "Add5");
            UnityPurchasing.SetPaidForTests(false);
            Assert.Contains("Complete: Completed.", cmd("show"));
            cmd("click " + expansion + "Response/OK");
            cmd("click " + expansion + "Close");
            Assert.Contains("Count: 0/20", cmd("show"));
            Assert.Equal("com.syvono.triglav.storage_slot05", Assert.Single(Gatekeeper.loadPurchaseCompleteList()).productID);

            cmd("click SystemRoot/Canvas/Storage/Close");
            quitToSelect();
            cmd("click CharacterSelect/AddSlot");
            unpaid("CharacterSelect/SlotAddPanel/Buy");
            Assert.Equal(1, Universe.getCharacterSlotCount());
            Assert.Equal(20, Universe.getStorageSlotCount());
            Assert.Single(Gatekeeper.loadPurchaseCompleteList());
        }

        // Job 17 from the character select's data transfer screen: an invalid e-mail is refused;
        // an upload takes both characters (the list empties) and blocks the next upload for seven
        // days, until the debug code lifts the block; a download onto a new device's empty store
        // brings back both characters with their gold and the bought slot.
        [Fact]
        public void DataTransferScreenUploadsAndDownloadsAllCharacters()
        {
            const string panel = "CharacterSelect/DataTransferPanel/";
            using (ServerFixture server = new ServerFixture())
            {
                Environment.SetEnvironmentVariable("UNITY_WEB_HOSTS", "api.studio.example=127.0.0.1:" + server.server.Port);
                play();
                cmd("touch floor00/Merchant");
                cmd("hold " + Slot + "04");
                cmd("click " + Info + "TradeButtons/Upload");
                cmd("click SystemRoot/Canvas/Shop/Close");
                quitToSelect();
                UnityPurchasing.SetPaidForTests(true);
                cmd("click CharacterSelect/AddSlot");
                cmd("click CharacterSelect/SlotAddPanel/Buy");
                UnityPurchasing.SetPaidForTests(false);
                cmd("click CharacterSelect/SlotAddPanel/Response/OK");
                cmd("click CharacterSelect/Slots/Slot2");

                cmd("click CharacterSelect/DataTransfer");
                cmd("type " + panel + "Email not-an-address");
                cmd("type " + panel + "Password secret1");
                cmd("click " + panel + "Upload");
                Assert.Contains("InvalidEmail: ", cmd("show"));
                cmd("type " + panel + "Email me@example.com");
                cmd("click " + panel + "Upload");
                cmd("wait 2");
                string screen = cmd("show");
                Assert.Contains("Complete: Completed.", screen);
                Assert.Contains("Slot1  \"NEW\"", screen);
                Assert.DoesNotContain("Slot2", screen);
                cmd("click " + panel + "Upload");
                Assert.Contains("UploadNotYet: ", cmd("show"));
                cmd("click CharacterSelect/Debug");
                cmd("type CharacterSelect/DebugPanel/Code uploadunblock");
                Assert.True(Gatekeeper.checkEnableBackupNextUpload());

                cmd("quit");
                File.Delete(prefsPath);
                restart();
                cmd("click CharacterSelect/DataTransfer");
                cmd("type " + panel + "Email me@example.com");
                cmd("type " + panel + "Password wrong");
                cmd("click " + panel + "Download");
                cmd("wait 2");
                Assert.Contains("Failed: The transfer failed, code -4", cmd("show"));
                cmd("type " + panel + "Password secret1");
                cmd("click " + panel + "Download");
                cmd("wait 2");
                screen = cmd("show");
                Assert.Contains("Slot1  \"Player 1  Sword", screen);
                Assert.Contains("Slot2  \"Player 2  Sword", screen);
                Assert.Equal(25L, Gatekeeper.loadCharacterSummary("Player 1").gold);
                Assert.Equal(2, Universe.getCharacterSlotCount());
            }
        }
    }
}
