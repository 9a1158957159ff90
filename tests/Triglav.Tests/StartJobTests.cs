using System;
using System.Collections;
using System.Linq;
using Triglav.Player;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace SyvoNo.Triglav.Tests
{
    /// <summary>Jobs 1-5, 12-16 and 19 driven by typed commands, as a user runs them.</summary>
    public class StartJobTests : GameTestBase
    {
        /// <summary>Clicks a control of the System scene's canvas; returns the screen after.</summary>
        string ui(string path)
        {
            return cmd("click SystemRoot/Canvas/" + path) + Game.show();
        }

        /// <summary>The same in the character select scene.</summary>
        string sel(string path)
        {
            return cmd("click CharacterSelect/" + path) + Game.show();
        }

        /// <summary>A character an earlier run (an older version) left in the save.</summary>
        static CharacterSaveData savedBefore(string name, Action<CharacterSaveData> edit)
        {
            var data = new CharacterSaveData(Application.version, Guid.NewGuid().ToString("N"), name, Universe.PlayerClass.Axe);
            edit(data);
            var summary = new CharacterSummary();
            summary.copyFrom(data);
            Gatekeeper.saveCharacterSummary(summary);
            Gatekeeper.saveCharacterData(data);
            return data;
        }

        static BitArray flagsOf(CharacterSaveData data)
        {
            var flags = new BitArray(FlagController.flags.Length);
            FlagController.convertStrToBitArray(data.flagData, flags);
            return flags;
        }

        static void arrive(string floor)
        {
            Assert.True(Engine.RunUntil(() => FloorController.currentFloorName == floor && !FloorController.isLoading, 5f));
        }

        /// <summary>After playNewCharacter: the guide closed, up the stairs.</summary>
        void upToFloor1()
        {
            ui("QuickGuide/Close");
            cmd("wait 2");
            cmd("touch floor00/Stairs");
            arrive(Floors.First);
        }

        static bool on(string path)
        {
            return Game.find(path).activeInHierarchy;
        }

        // Job 1: Boot runs the install check and goes on to the character select scene.
        [Fact]
        public void BootChecksTheInstallThenOpensCharacterSelect()
        {
            string screen = start();
            Assert.True(GooglePlayInstallCheck.isCheckPassed);
            Assert.Contains("CharacterSelect (active)", screen);
            Assert.Contains("[click] CharacterSelect/Slots/Slot1  \"NEW\"", screen);
            Assert.DoesNotContain("Slot2", screen);
        }

        // Job 2: a new character is listed, opened and started on its floor at entry 0; no event
        // card without the game clock.
        [Fact]
        public void CharacterIsListedOpenedAndStartedAtItsFloorEntry()
        {
            start();
            cmd("select CharacterSelect/ClassDropdown Dagger");
            Assert.Contains("Slot1  \"Player 1  Dagger   Base\"", sel("Slots/Slot1"));
            Assert.Contains("Name: Player 1", sel("Slots/Slot1"));
            sel("CharacterPanel/Start");
            cmd("wait 3");
            ui("QuickGuide/Close");
            string screen = cmd("wait 2") + Game.show();
            Assert.Contains("System (active), floor00", screen);
            Assert.Contains("player: Dagger 'Player 1' on floor00 at (0,-240)  life 80/80", screen);
            Assert.Contains("(SystemRoot/Canvas/HUD)\n  Floor: 00", screen);
            Assert.DoesNotContain("HUD/Event", screen);
        }

        // Job 2: deleting a character removes its data and summary and frees its slot.
        [Fact]
        public void DeletedCharacterLeavesTheListAndTheSave()
        {
            start();
            sel("Slots/Slot1");
            string id = Gatekeeper.loadCharacterSummary("Player 1").id;
            sel("Slots/Slot1");
            string screen = sel("CharacterPanel/Delete");
            Assert.Contains("Slot1  \"NEW\"", screen);
            Assert.DoesNotContain("panel Character  (", screen);
            Assert.Null(Gatekeeper.loadCharacterData(id));
            Assert.Empty(Gatekeeper.loadCharactersSummury().characters);
        }

        // Job 2: a dead character is revived only by a paid purchase.
        [Fact]
        public void DeadCharacterIsRevivedOnlyByAPaidPurchase()
        {
            CharacterSaveData dead = savedBefore("Ghost", d => d.isRIP = true);
            Assert.Contains("\"Ghost  Axe   Base  R.I.P.\"", start());
            sel("Slots/Slot1");
            Assert.False(on("CharacterSelect/CharacterPanel/Start"));
            Assert.Contains("Failed: The purchase failed.", sel("CharacterPanel/Resurrect"));
            Assert.True(Gatekeeper.loadCharacterData(dead.id).isRIP);

            UnityPurchasing.SetPaidForTests(true);
            string screen = sel("CharacterPanel/Resurrect");
            Assert.Contains("Complete: Completed.", screen);
            Assert.Contains("\"Ghost  Axe   Base\"", screen);
            Assert.False(Gatekeeper.loadCharacterData(dead.id).isRIP);
        }

        // Job 2: a boost reset (a purchase) clears the boost flags and counts only when paid.
        [Fact]
        public void BoostResetClearsBoostFlagsAndCountsWhenPaid()
        {
            CharacterSaveData boosted = savedBefore("Strong", d =>
            {
                BitArray flags = flagsOf(d);
                flags.Set(8001, true);
                flags.Set(Floors.StarterKitFlag, true);
                FlagController.convertBitArrayToStr(flags, ref d.flagData);
                d.records.useElixir = 3;
            });
            start();
            sel("Slots/Slot1");
            sel("CharacterPanel/ResetBoost");
            Assert.Contains("Failed: The purchase failed.", sel("ResetBoostPanel/Buy"));
            Assert.Equal(3L, Gatekeeper.loadCharacterData(boosted.id).records.useElixir);

            UnityPurchasing.SetPaidForTests(true);
            Assert.Contains("Complete: Completed.", sel("ResetBoostPanel/Buy"));
            CharacterSaveData after = Gatekeeper.loadCharacterData(boosted.id);
            Assert.False(flagsOf(after).Get(8001));
            Assert.True(flagsOf(after).Get(Floors.StarterKitFlag));
            Assert.Equal(0L, after.records.useElixir);
        }

        // Job 3: the System scene started alone plays a throwaway debug character, never listed.
        [Fact]
        public void SystemStartedAlonePlaysAThrowawayDebugCharacter()
        {
            Assert.Contains("player: Sword 'AdminDebugger' on floor00 at (0,-240)", start(SystemScene.Name));
            upToFloor1();
            Assert.Equal("AdminDebugger", Gatekeeper.loadCharacterData("SyvoNo_Triglav_DebugCharacterData").name);
            Assert.Empty(Gatekeeper.loadCharactersSummury().characters);
        }

        // Job 4: Boot patches a save from before the patch (so no starter kit); floor changes save
        // the character and its summary, and only a start floor moves the resume point, where
        // the next play starts.
        [Fact]
        public void BootPatchesOlderSavesAndFloorChangesSaveCharacterAndSummary()
        {
            CharacterSaveData old = savedBefore("Veteran", d => { });
            start();
            Assert.True(flagsOf(Gatekeeper.loadCharacterData(old.id)).Get(Floors.StarterKitFlag));
            sel("Slots/Slot1");
            sel("CharacterPanel/Start");
            cmd("wait 3");
            Assert.Equal(-1, UIInventoryController.getItemByName("Potion"));

            upToFloor1();
            CharacterSaveData saved = Gatekeeper.loadCharacterData(old.id);
            Assert.Equal(Floors.Base, saved.lastFloorName);
            Assert.True(saved.playTime > 0f);
            Assert.Equal(saved.playTime, Gatekeeper.loadCharacterSummary("Veteran").playTime);
            cmd("touch floor01/StairsDown");
            arrive(Floors.Base);
            Assert.Equal(1, Gatekeeper.loadCharacterData(old.id).enterIndex);
            Assert.Equal(1, Gatekeeper.loadCharacterSummary("Veteran").enterIndex);

            // Played again, the character starts at that saved entry.
            cmd("key Escape");
            ui("ExitDialog/OK");
            cmd("wait 2");
            sel("Slots/Slot1");
            sel("CharacterPanel/Start");
            Assert.Contains("on floor00 at (0,230)", cmd("wait 3") + Game.show());
        }

        // Job 5: cupboards open one at a time; stairs (with the save toast) and the return scroll
        // move the player between the floors' entries.
        [Fact]
        public void FloorTogglesStairsAndReturnScroll()
        {
            playNewCharacter();
            ui("QuickGuide/Close");
            cmd("touch floor00/CupboardA/Closed");
            cmd("wait 2");
            cmd("touch floor00/CupboardB/Closed");
            cmd("wait 2");
            Assert.True(on("floor00/CupboardB/Open"));
            Assert.True(on("floor00/CupboardA/Closed") && !on("floor00/CupboardA/Open"));
            Assert.DoesNotContain("panel Saved", Game.show());

            cmd("touch floor00/Stairs");
            arrive(Floors.First);
            string screen = Game.show();
            Assert.Contains("on floor01 at (0,-255)", screen);
            Assert.Contains("panel Saved", screen);
            ui("Inventory/Slot04");
            arrive(Floors.Base);
            Assert.Contains("on floor00 at (0,-240)", Game.show());
        }

        // Job 5: Escape asks (time stopped); Cancel plays on; OK saves and goes to character select.
        [Fact]
        public void EscapeAsksThenSavesAndReturnsToCharacterSelect()
        {
            playNewCharacter();
            string id = PlayerController.instance.getSaveData().id;
            ui("QuickGuide/Close");
            ui("Inventory/Slot02");
            Assert.Contains("MessageLoad: Save and go back to the character select?", cmd("key Escape") + Game.show());
            Assert.Equal(0f, Time.timeScale);
            Assert.DoesNotContain("panel Exit", ui("ExitDialog/Cancel"));
            Assert.Equal(1f, Time.timeScale);

            cmd("key Escape");
            ui("ExitDialog/OK");
            Assert.Contains("CharacterSelect (active)", cmd("wait 2") + Game.show());
            Assert.Equal(1L, Gatekeeper.loadCharacterData(id).records.usePotion);
        }

        // Job 5: killed on floor 1, a paid revive saves the character alive and restarts it at its
        // saved floor.
        [Fact]
        public void DeathOnAFloorIsRevivedByPurchaseAtTheSavedFloor()
        {
            playNewCharacter();
            string id = PlayerController.instance.getSaveData().id;
            upToFloor1();
            // The seed makes the fight one the mimic wins (a new character wins it now and then).
            UnityEngine.Random.InitState(1);
            cmd("touch floor01/Mimic");
            Assert.True(Engine.RunUntil(() => PlayerController.instance.stats.isDead, 60f));
            Assert.True(Gatekeeper.loadCharacterData(id).isRIP);
            string screen = Game.show();
            Assert.Contains("panel You died", screen);
            Assert.DoesNotContain("CharacterPanel/Delete", screen);

            UnityPurchasing.SetPaidForTests(true);
            ui("CharacterPanel/Resurrect");
            Assert.Contains("player: Sword 'Player 1' on floor00 at (0,-240)  life 100/100", cmd("wait 3") + Game.show());
            Assert.False(Gatekeeper.loadCharacterData(id).isRIP);
        }

        /// <summary>The System scene's card for the day: winter's from 20 December, else the calendar's.</summary>
        static string card(DateTime day)
        {
            if (day.Month == 12 && day.Day >= 20) return "Winter festival: elixirs can drop.";
            return new[] { "Hunt the slimes of floor 1.", "Treasure boxes hold more today.", "The merchant is holding a sale." }[day.Day % 3];
        }

        // Job 12: with the server's clock the day's card opens at start, closing it books the next
        // 7 days' cards, and the event board completes it for the day.
        [Fact]
        public void EventCardOfTheDayOpensBooksTheWeekAndCompletes()
        {
            using (ServerFixture fixture = new ServerFixture())
            {
                Environment.SetEnvironmentVariable("UNITY_WEB_HOSTS", "api.studio.example=127.0.0.1:" + fixture.server.Port);
                playNewCharacter();
                ui("QuickGuide/Close");
                DateTime today = Gatekeeper.getTriglavTime();
                Assert.Contains("Description: " + card(today), cmd("wait 2") + Game.show());
                ui("EventCard/Close");
                var booked = LocalNotificationManager.scheduled;
                Assert.Equal(7, booked.Count);
                for (int i = 0; i < 7; i++) Assert.Equal(card(today.AddDays(i + 1)), booked[i].message);

                cmd("touch floor00/Stairs");
                arrive(Floors.First);
                cmd("touch floor01/EventBoard");
                CharacterSaveData save = PlayerController.instance.getSaveData();
                Assert.True(Engine.RunUntil(() => save.lastEventComplete, 10f));
                Assert.Equal(today.Day, save.lastEventDay);
                Assert.DoesNotContain("HUD/Event", Game.show());
            }
        }

        // Job 12's rule: a season runs from its start day's first second to its end day's last (a
        // day past the month's end meaning its last day).
        [Fact]
        public void SeasonRunsFromItsStartDayToTheEndOfItsEndDay()
        {
            var season = new UIEventCardController.SeasonalDataSet { eventID = "fair", startMonth = 11, startDay = 31, endMonth = 12, endDay = 24 };
            Assert.False(season.checkSeason(new DateTime(2026, 11, 29, 23, 59, 59)));
            Assert.True(season.checkSeason(new DateTime(2026, 11, 30, 0, 0, 0)));
            Assert.True(season.checkSeason(new DateTime(2026, 12, 24, 23, 59, 59)));
            Assert.False(season.checkSeason(new DateTime(2026, 12, 25, 0, 0, 0)));
        }

        // Job 13: a potion drunk and an arena left are counted and shown in the record panel.
        [Fact]
        public void RecordsCountItemsAndActionsAndShowInTheRecordPanel()
        {
            playNewCharacter();
            upToFloor1();
            ui("Inventory/Slot02");
            cmd("touch floor01/Arena");
            cmd("wait 3");
            cmd("touch floor01/Entry0");
            cmd("wait 3");
            ui("HUD/Pause");
            string screen = ui("Pause/Records");
            Assert.Contains("nameText: The Path of Player 1", screen);
            Assert.Contains("usePotionParam: 1", screen);
            Assert.Contains("arenaClearParam: 1", screen);
        }

        // Job 14: options apply at once (Japanese texts once time runs) and outlive the program.
        [Fact]
        public void OptionsApplyAtOnceAndAreKeptWhenTheProgramQuits()
        {
            playNewCharacter();
            ui("QuickGuide/Close");
            cmd("touch floor00/ShopCorner");
            cmd("wait 2");
            ui("HUD/Pause");
            ui("Pause/Options");
            cmd("select SystemRoot/Canvas/Options/Language 1");
            ui("Options/AutoHeal");
            ui("Options/DeleteChest");
            ui("Options/Notification");
            cmd("select SystemRoot/Canvas/Options/BGMVolume -30");
            ui("Options/Close");
            Assert.Contains("HUD/Stats  \"ステータス\"", ui("Pause/Resume"));
            Assert.False(PlayerController.isAutoHeal);
            Assert.True(PlayerController.isEnableDeleteChest);
            Assert.Contains("mixer BGM -30 dB", cmd("show"));

            // A new run starts in Japanese and gives the options to the player again; the quick
            // guide's one-time flag keeps it closed.
            cmd("quit");
            Assert.Contains("キャラクターを選んでください", restart());
            sel("Slots/Slot1");
            string screen = sel("CharacterPanel/Start") + cmd("wait 3") + Game.show();
            Assert.Contains("player: Sword 'Player 1'", screen);
            Assert.DoesNotContain("panel Quick guide", screen);
            Assert.False(PlayerController.isAutoHeal);
            Assert.True(PlayerController.isEnableDeleteChest);
            Assert.False(Gatekeeper.loadNotification());
            Assert.Equal(-30f, Gatekeeper.loadBGMVolume());
        }

        // Job 15: quick guide and pause stop time; the manual opens from the options; the stats
        // panel shows the player's numbers.
        [Fact]
        public void QuickGuidePauseManualAndStatsPanel()
        {
            playNewCharacter();
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("Page2: Touch an inventory slot", ui("QuickGuide/Next"));
            ui("QuickGuide/Next");
            Assert.DoesNotContain("panel Quick guide", ui("QuickGuide/Next"));
            Assert.Equal(1f, Time.timeScale);

            ui("HUD/Pause");
            Assert.Equal(0f, Time.timeScale);
            ui("Pause/Options");
            Assert.Contains("panel How the stats work", ui("Options/Manual"));
            ui("ManualStats/Close");
            ui("Options/Close");
            ui("Pause/Resume");
            Assert.Equal(1f, Time.timeScale);

            ui("HUD/Stats");
            string screen = cmd("wait 1") + Game.show();
            Assert.Contains("Name: Player 1", screen);
            Assert.Contains("FloorName: Base", screen);
            Assert.Contains("Strength: 6", screen);
            Assert.Contains("VitalityNow: 100", screen);
        }

        static bool playing(string prefab)
        {
            return Engine.allRoots().Any(r => r.GetComponentsInChildren<AudioSource>().Any(a => a.name.StartsWith(prefab) && a.isPlaying));
        }

        // Job 16: the shop corner's tune fades in over its 1 s and, left, out over its 2 s; a
        // cupboard plays a UI sound and the storage an effect sound.
        [Fact]
        public void ZoneTuneFadesInAndOutAndSoundsPlay()
        {
            playNewCharacter();
            ui("QuickGuide/Close");
            cmd("touch floor00/ShopCorner");
            Assert.True(Engine.RunUntil(() => Universe.currentBGM != null, 5f));
            AudioSource tune = Universe.currentBGM.source;
            Assert.Equal("shopTune", tune.clip.name);
            Assert.True(tune.isPlaying && tune.volume < 0.5f);
            cmd("wait 1.5");
            Assert.Equal(1f, tune.volume);

            cmd("touch floor00/Plate");
            Assert.True(Engine.RunUntil(() => Universe.currentBGM == null, 5f));
            Assert.True(tune.volume < 1f);
            cmd("wait 1.5");
            Assert.True(tune != null && tune.volume > 0f);
            cmd("wait 1");
            Assert.True(tune == null);
            cmd("touch floor00/CupboardA/Closed");
            Assert.True(Engine.RunUntil(() => playing("AudioUI"), 5f));
            cmd("touch floor00/Storage");
            Assert.True(Engine.RunUntil(() => playing("AudioSE"), 5f));
        }

        // Job 19: a failed install check leads Boot to the licence error screen (saved language;
        // Escape quits); Boot records the first installed version.
        [Fact]
        public void FailedInstallCheckShowsTheLicenceErrorScreen()
        {
            Gatekeeper.saveLanguage(SystemLanguage.Japanese);
            Engine.LoadFirstScene(BootScenes.Boot);
            BootUp.instance.onLVLCheckComplete();
            string screen = Game.step(30) + Game.show();
            Assert.Contains("LVLError (active)", screen);
            Assert.Contains("NotGooglePlayInstall: Google Play からインストールされていません。", screen);
            Assert.Equal(Application.version, PlayerPrefs.GetString(Gatekeeper.FirstInstallVersionKeyName));
            cmd("key Escape");
            Assert.True(Engine.quitRequested);
        }

        // Job 19: the quick guide's one-time flag: it opens on an install's first play only.
        [Fact]
        public void QuickGuideOpensOnTheFirstPlayOnly()
        {
            playNewCharacter();
            Assert.Contains("panel Quick guide", Game.show());
            Assert.Equal(1, PlayerPrefs.GetInt("Common_TutorialPlayed"));
            ui("QuickGuide/Close");
            cmd("key Escape");
            ui("ExitDialog/OK");
            cmd("wait 2");
            sel("Slots/Slot1");
            sel("CharacterPanel/Start");
            string screen = cmd("wait 3") + Game.show();
            Assert.Contains("player: Sword 'Player 1'", screen);
            Assert.DoesNotContain("panel Quick guide", screen);
        }
    }
}
