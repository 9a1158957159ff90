using System;
using Triglav.Player;
using UnityEngine;
using Xunit;

namespace SyvoNo.Triglav.Tests
{
    /// <summary>
    /// Save data and licence storage through Gatekeeper, and the rules they rest on:
    /// the encrypted store, summaries by name, stat handles, exp/kill bonuses, slot limits and
    /// the game-wide Universe object.
    /// </summary>
    public class CoreTests : TestBase
    {
        /// <summary>A restart of the program: PlayerPrefs are read back from their file.</summary>
        private static void restart()
        {
            PlayerPrefs.Save();
            Engine.Reset();
        }

        private static CharacterSaveData newCharacter(string name, Universe.PlayerClass playerClass)
        {
            CharacterSummary summary = new CharacterSummary(name, playerClass, "floor00", 0, 0, 0, 0, 0, 0f);
            Gatekeeper.saveCharacterSummary(summary);
            CharacterSaveData data = new CharacterSaveData(Application.version, summary.id, name, playerClass);
            Gatekeeper.saveCharacterData(data);
            return data;
        }

        // Job 4: a character is saved, listed, loaded back after a restart and removed.
        [Fact]
        public void CharacterIsSavedListedLoadedAndRemoved()
        {
            CharacterSaveData data = newCharacter("Core_Anna", Universe.PlayerClass.Axe);
            data.gold = 120;
            data.playTime = 33.5f;
            data.records.useElixir = 2;
            Gatekeeper.saveCharacterData(data);
            restart();

            CharacterSummary summary = Gatekeeper.loadCharactersSummury().characters["Core_Anna"];
            Assert.Equal(data.id, summary.id);
            Assert.Equal(Universe.PlayerClass.Axe, summary.playerClass);
            Assert.Equal(120L, summary.gold);
            Assert.Equal("floor00", summary.lastFloorName);
            // This one reads the stored summary, not the cached one, and each listed character.
            int floorMax;
            float playtimeMax, playtimeTotal;
            Gatekeeper.getSavedCharactersMaxFloorAndPlaytime(out floorMax, out playtimeMax, out playtimeTotal);
            Assert.Equal(33.5f, playtimeTotal);

            CharacterSaveData loaded = Gatekeeper.loadCharacterData(data.id);
            Assert.Equal("Core_Anna", loaded.name);
            Assert.Equal(2L, loaded.records.useElixir);
            Assert.DoesNotContain("Core_Anna", PlayerPrefs.GetString(data.id));

            Assert.True(Gatekeeper.removeCharacter("Core_Anna"));
            Assert.Null(Gatekeeper.loadCharacterData(data.id));
            Assert.Null(Gatekeeper.loadCharacterSummary("Core_Anna"));
        }

        // Summaries are keyed by name: the same name replaces the entry, and saving the
        // character's data updates the summary found by that name.
        [Fact]
        public void SummariesAreKeyedByName()
        {
            newCharacter("Core_Bob", Universe.PlayerClass.Sword);
            CharacterSaveData second = newCharacter("Core_Bob", Universe.PlayerClass.Dagger);
            second.kill = 7;
            second.lastFloorName = "floor01";
            Gatekeeper.saveCharacterData(second);

            CharacterSummary summary = Gatekeeper.loadCharacterSummary("Core_Bob");
            Assert.Equal(second.id, summary.id);
            Assert.Equal(Universe.PlayerClass.Dagger, summary.playerClass);
            Assert.Equal(7L, summary.kill);
            Assert.Equal("floor01", summary.lastFloorName);

            Assert.True(Gatekeeper.removeCharacter("Core_Bob"));
            Assert.Null(Gatekeeper.loadCharacterSummary("Core_Bob"));
        }

        // Job 4's patches: one recorded on an earlier launch is not applied again, and a later
        // new one still reaches a character older than it.
        [Fact]
        public void LaterPatchReachesOlderCharacterWhenTheFirstWasRecordedBefore()
        {
            PatchDataSet first = new PatchDataSet { patchID = "first", version = "1.0.1", list = Kit.Flags(Kit.Flag(40)) };
            PatchDataSet second = new PatchDataSet { patchID = "second", version = "1.0.2", list = Kit.Flags(Kit.Flag(41)) };
            Gatekeeper.allCharacterFlagsPatch(new[] { first });
            CharacterSaveData data = newCharacter("Core_Old", Universe.PlayerClass.Axe);
            Gatekeeper.allCharacterFlagsPatch(new[] { first, second });

            System.Collections.BitArray flags = new System.Collections.BitArray(FlagController.flags.Length);
            FlagController.convertStrToBitArray(Gatekeeper.loadCharacterData(data.id).flagData, flags);
            Assert.False(flags.Get(40));
            Assert.True(flags.Get(41));
        }

        // Job 19: the licence check result is stored encrypted; one dated in the future is
        // ignored. The first install version is written once and never replaced.
        [Fact]
        public void LicenceResultAndFirstInstallVersionAreStored()
        {
            DateTime past = DateTime.Now.AddMinutes(-5);
            Gatekeeper.saveGLVL(past, past.AddDays(1), past.AddDays(2), 256);
            restart();
            GoogleLVLSaveDataSet result;
            Gatekeeper.loadGLVL(out result);
            Assert.Equal(256, result.GR);
            Assert.Equal(past.AddDays(2), result.GT);

            Gatekeeper.saveGLVL(DateTime.Now.AddDays(1), past, past, 256);
            Gatekeeper.loadGLVL(out result);
            Assert.Null(result);

            Gatekeeper.checkFirstInstallVersion();
            Assert.Equal(Application.version, PlayerPrefs.GetString(Gatekeeper.FirstInstallVersionKeyName));
            PlayerPrefs.SetString(Gatekeeper.FirstInstallVersionKeyName, "0.9.0");
            Gatekeeper.checkFirstInstallVersion();
            Assert.Equal("0.9.0", PlayerPrefs.GetString(Gatekeeper.FirstInstallVersionKeyName));
        }

        // A stored value is a 40 character seed followed by the cipher text; each save gets its
        // own seed, and the value reads back.
        [Fact]
        public void EncryptedValuesCarryTheirSeedAndReadBack()
        {
            const string key = "ss2SG_jYAMlLRFEQsjCBlPj4nw6wM1SlICRq9bvbJW";
            Gatekeeper.saveUserCommonStatus(new UserCommonStatus("1.2.3", 3, 40, 9));
            string first = PlayerPrefs.GetString(key);
            Gatekeeper.saveUserCommonStatus(new UserCommonStatus("1.2.3", 3, 40, 9));
            string second = PlayerPrefs.GetString(key);

            Assert.Matches("^[0-9a-f]{40}[A-Za-z0-9+/=]+$", first);
            Assert.NotEqual(first.Substring(0, 40), second.Substring(0, 40));
            Assert.DoesNotContain("1.2.3", first);

            UserCommonStatus loaded = Gatekeeper.loadUserCommonStatus();
            Assert.Equal("1.2.3", loaded.version);
            Assert.Equal(40, loaded.storageSlotCount);
            Assert.Equal(9, loaded.gemCount);
        }

        // Each add returns a handle; removing them brings the total back, and an unknown or
        // already removed handle changes nothing. The lower limit bounds every total.
        [Fact]
        public void StatHandlesRestoreTheTotal()
        {
            FloatParameterSet set = new FloatParameterSet(10);
            int add = set.addBaseAdd(5);
            int reduce = set.addBaseReduce(3);
            int random = set.addBaseAddRandom(4);
            Assert.Equal(12f, set.mathTotalLow());
            Assert.Equal(16f, set.mathTotalHigh());
            Assert.InRange(set.mathTotal(), 12f, 16f);

            set.removeBaseAdd(add);
            set.removeBaseReduce(reduce);
            set.removeBaseAddRandom(random);
            set.removeBaseAdd(0);
            set.removeBaseAdd(add);
            Assert.Equal(10f, set.mathTotal());

            set.totalLowerLimit.write(0);
            set.addBaseReduce(25);
            Assert.Equal(0f, set.mathTotal());
        }

        // An exp or kill bonus grows by 1 per max counts and stops at its value, in step with the
        // item panel's gauge (counter over value × max).
        [Fact]
        public void CounterBonusGrowsUpToItsValue()
        {
            FloatParameterSet set = new FloatParameterSet(10);
            set.expInst = new EncedLong(0);
            set.killInst = new EncedLong(0);
            set.addBasedOnExpAdd(4, 100);
            int kill = set.addBasedOnKillAdd(-2, 10);
            Assert.Equal(10f, set.mathTotal());

            set.expInst.add(200);
            set.killInst.add(5);
            Assert.Equal(10f + 2f - 0.5f, set.mathTotal());

            set.expInst.add(10000);
            set.killInst.add(1000);
            Assert.Equal(10f + 4f - 2f, set.mathTotal());

            set.removeBasedOnKillAdd(kill);
            Assert.Equal(14f, set.mathTotal());
        }

        // Character slots stop at 6 and storage slots at 200; a refused grant changes nothing.
        [Fact]
        public void SlotGrantsStopAtTheirMaximum()
        {
            for (int i = UserCommonStatus.InitCharacterSlotCount; i < UserCommonStatus.CharacterSlotMax; i++)
            {
                Assert.True(Universe.doAddCharacterSlot());
            }
            Assert.False(Universe.doAddCharacterSlot());
            Assert.Equal(6, Universe.getCharacterSlotCount());

            Assert.True(Universe.doStorageAddSlot(180));
            Assert.False(Universe.doStorageAddSlot(10));
            Assert.True(Universe.doStorageAddSlot(5));
            restart();
            Assert.Equal(200, Universe.getStorageSlotCount());
        }

        // The Universe object outlives scene loads; the copy in the System scene removes itself.
        [Fact]
        public void UniverseSurvivesTheSystemSceneLoad()
        {
            Universe copy = null;
            Engine.RegisterScene("System", 4, () => { copy = new GameObject("Universe").AddComponent<Universe>(); });
            Universe first = new GameObject("Universe").AddComponent<Universe>();
            Universe.currentCharacterSaveData = new CharacterSaveData(Application.version, "id", "Core_Cid", Universe.PlayerClass.Sword);

            Universe.GlobalStartCoroutine(Universe.loadSystemScene());
            Engine.Run(0.1f);

            Assert.Equal("System", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(first == Universe.instance);
            Assert.True(first);
            Assert.True(copy == null);
            Assert.Equal("Core_Cid", Universe.currentCharacterSaveData.name);
            Universe.clearUserData();
            Assert.Null(Universe.currentCharacterSaveData);
        }
    }
}
