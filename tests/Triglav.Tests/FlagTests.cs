/*
 * Tests the flag rules on FlagController's static saved flags and work flags, which every test
 * shares, so the constructor resets them before each one. Flags are read in rows of 16 bits: row
 * r, bit n is index r × 16 + n. The pattern helper builds a row pattern from a use mask and an on
 * mask. The tests cover setting, inverting and checking patterns, clearing work flags on a floor
 * load, the flagData text round trip, the change notice to listening components, and flag actions
 * on spawned or copied objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace SyvoNo.Triglav.Tests
{
    /// <summary>
    /// The flag rules: patterns, saved versus work flags, the flagData text and the change notice.
    /// </summary>
    public class FlagTests : TestBase
    {
        /// <summary>
        /// The flag state is static and outlives each test instance, so it is reset here rather
        /// than per test.
        /// </summary>
        public FlagTests()
        {
            FlagController.initialized = false;
            // Reads no flag data into the saved flags so that a test does not start from bits left
            // by an earlier one.
            FlagController.convertStrToBitArray(null, FlagController.flags);
            FlagController.clearWorkFlags();
        }

        /// <summary>A pattern on row index: the bits in use, and which of them are on.</summary>
        static FlagController_FlagDataSet pattern(int index, int use, int on)
        {
            // The index and the on mask go through the constructor, but the use bits are the
            // separate fields useBit0 to useBit15.
            FlagController_FlagDataSet set = new FlagController_FlagDataSet(index, on);
            for (int n = 0; n < 16; n++)
            {
                // Sets each useBitN field by name from bit n of the mask: use 0b0111 turns on
                // useBit0, useBit1 and useBit2 and leaves the other 13 off.
                typeof(FlagController_FlagDataSet).GetField("useBit" + n).SetValue(set, (use & (1 << n)) != 0);
            }
            return set;
        }

        static FlagController_FlagDataSet[] list(params FlagController_FlagDataSet[] sets)
        {
            return sets;
        }

        [Fact]
        public void SetAndInvertTouchOnlyTheBitsInUse()
        {
            BitArray flags = FlagController.flags;
            // Row 3 starts at index 48. Bits 49 and 52 are turned on first, so the test can show
            // that one in-use bit is cleared and one unused bit is kept.
            flags.Set(16 * 3 + 1, true);
            flags.Set(16 * 3 + 4, true);

            // Bits 0..2 in use: bit 0 on, bit 1 off (cleared), bit 2 off; bit 4 is not in use.
            FlagController.SetFlags(flags, list(pattern(3, 0b0111, 0b0001)));
            Assert.True(flags.Get(48));
            Assert.False(flags.Get(49));
            Assert.False(flags.Get(50));
            Assert.True(flags.Get(52));

            // Mask 0b10011 uses bits 0, 1 and 4, so indexes 48, 49 and 52 flip: true to false,
            // false to true, true to false. Bit 50 is not in use and stays false.
            FlagController.InvertFlags(flags, list(pattern(3, 0b10011, 0)));
            Assert.False(flags.Get(48));
            Assert.True(flags.Get(49));
            Assert.False(flags.Get(52));
            Assert.False(flags.Get(50));
        }

        [Fact]
        public void CheckFlagsNeedsEveryAndAndOneOr()
        {
            // Saved row 5 becomes bit 80 on and bit 81 off. Work row 2 becomes bit 32 on.
            FlagController.SetFlags(FlagController.flags, list(pattern(5, 0b11, 0b01)));
            FlagController.SetFlags(FlagController.flags_work, list(pattern(2, 0b1, 0b1)));

            FlagController_FlagDataSet savedOn = pattern(5, 0b01, 0b01);
            FlagController_FlagDataSet savedOff = pattern(5, 0b10, 0b00);
            FlagController_FlagDataSet savedWrong = pattern(5, 0b10, 0b10);
            FlagController_FlagDataSet workOn = pattern(2, 0b1, 0b1);
            FlagController_FlagDataSet workOff = pattern(2, 0b1, 0b0);

            bool check(FlagController_FlagDataSet[] or, FlagController_FlagDataSet[] orWork, FlagController_FlagDataSet[] and, FlagController_FlagDataSet[] andWork)
            {
                return FlagController.CheckFlags(FlagController.flags, FlagController.flags_work, or, orWork, and, andWork);
            }

            // Every AND pattern matches: 80 is on, 81 is off, and work bit 32 is on.
            Assert.True(check(null, null, list(savedOn, savedOff), list(workOn)));
            // savedWrong wants bit 81 on, but it is off, so one failing AND pattern makes the
            // whole check fail.
            Assert.False(check(null, null, list(savedOn, savedWrong), list(workOn)));
            // A work pattern reads the work flags only: row 2 of the saved flags is off.
            Assert.False(check(null, null, list(pattern(2, 0b1, 0b1)), null));
            // workOff wants work bit 32 off, but it is on.
            Assert.False(check(null, null, null, list(workOff)));
            // OR patterns given: one must match, saved or work.
            Assert.False(check(list(savedWrong), list(workOff), list(savedOn), null));
            Assert.True(check(list(savedWrong), list(workOn), list(savedOn), null));
            // The OR pattern matches but the AND pattern does not, so both groups must hold.
            Assert.False(check(list(savedOn), null, list(savedWrong), null));

            Assert.True(FlagController.CheckFlags_OR(FlagController.flags, list(savedWrong, savedOff)));
            Assert.False(FlagController.CheckFlags_OR(FlagController.flags, list(savedWrong)));
            // An empty OR list gives false, not true.
            Assert.False(FlagController.CheckFlags_OR(FlagController.flags, new FlagController_FlagDataSet[0]));
        }

        [Fact]
        public void FloorLoadClearsWorkFlagsAndKeepsSavedOnes()
        {
            GameObject go = new GameObject("monitor");
            FlagWorkMonitor monitor = go.AddComponent<FlagWorkMonitor>();
            // With floorNo 2 the monitor shows work row 2, indexes 32 to 47. The step lets its
            // start-up code run.
            monitor.floorNo = 2;
            Engine.Step(1f / 60f);

            // Mask 0b1000_0000_0000_0001 turns on bits 0 and 15 of work row 2, which are indexes
            // 32 and 47.
            FlagController.SetFlags(FlagController.flags_work, list(pattern(2, 0b1000_0000_0000_0001, 0b1000_0000_0000_0001)));
            // Index 32 is set in the saved flags as well; the asserts after the clear show it
            // stays there.
            FlagController.setByIndex(32, true);
            // The monitor shows the change without another step being run.
            Assert.True(monitor.bit00);
            Assert.True(monitor.bit15);

            FlagController.clearWorkFlags();
            Assert.False(monitor.bit00);
            Assert.False(monitor.bit15);
            // The work copy of index 32 is cleared, while the saved copy checked next is kept.
            Assert.False(FlagController.flags_work.Get(32));
            Assert.True(FlagController.CheckFlag(32));
        }

        [Fact]
        public void FlagDataRoundTripGivesTheSameBitsAndDropsStaleOnes()
        {
            BitArray source = new BitArray(FlagController.flags.Length);
            // A fixed seed keeps the bits the same on every run. About one bit in three is on.
            System.Random random = new System.Random(7);
            for (int i = 0; i < source.Length; i++)
            {
                source.Set(i, random.Next(3) == 0);
            }
            // The first and last bits are forced on, so both ends of the array are covered.
            source.Set(0, true);
            source.Set(source.Length - 1, true);

            string[] flagData = new string[8];
            FlagController.convertBitArrayToStr(source, ref flagData);
            // Converting fills the array it is given, and its length of 8 is unchanged.
            Assert.Equal(8, flagData.Length);

            // One array reused for two characters, as Gatekeeper does: nothing of the first stays.
            BitArray reused = new BitArray(10000, true);
            FlagController.convertStrToBitArray(flagData, reused);
            for (int i = 0; i < reused.Length; i++)
            {
                Assert.Equal(i < source.Length && source.Get(i), reused.Get(i));
            }

            // The end point flags are the first flag of floors 10..50.
            FlagController.convertStrToBitArray(flagData, FlagController.flags);
            // Floor 10's end point flag is index 160 (10 × 16), so it follows whatever the random
            // source held there.
            Assert.Equal(source.Get(160), FlagController.CheckFlag(FlagController.GameEndPointFlag.TriglavFloor10));
            // Index 800 is 50 × 16, the first bit of row 50.
            FlagController.setByIndex(800, true);
            Assert.True(FlagController.CheckFlag(FlagController.GameEndPointFlag.TriglavFloor50));
        }

        [Fact]
        public void ChangeNoticeFiresFlagCheckToActionOncePerMatch()
        {
            GameObject go = new GameObject("checker");
            FlagCheckToAction checker = go.AddComponent<FlagCheckToAction>();
            // The checker needs saved row 40 bit 2 (index 642), together with either bit 0 or bit
            // 1 of work row 1 (indexes 16 and 17).
            checker.AND_FlagsPattern = list(pattern(40, 0b100, 0b100));
            checker.OR_WorkFlagsPattern = list(pattern(1, 0b1, 0b1), pattern(1, 0b10, 0b10));
            List<FlagControllerActionType> fired = new List<FlagControllerActionType>();
            // The listener list is a private field, so it is read by reflection to record each
            // action type that is sent.
            FlagActionEvent actions = (FlagActionEvent)typeof(FlagCheckToAction)
                .GetField("m_actions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(checker);
            actions.AddListener(fired.Add);
            // The flag is turned on before the first step, and no flags match at that point, so
            // nothing must fire yet.
            FlagController.initialized = true;
            Engine.Step(1f / 60f);
            Assert.Empty(fired);

            FlagController.SetFlags(FlagController.flags, list(pattern(40, 0b100, 0b100)));
            // The AND pattern now holds, but no OR pattern does, so there is still no match.
            Assert.Empty(fired);
            FlagController.SetFlags(FlagController.flags_work, list(pattern(1, 0b10, 0b10)));
            // Work bit 17 completes the match, and exactly one match message is sent.
            Assert.Equal(new[] { FlagControllerActionType.match }, fired);

            // Still matching: no second message until the match is lost and found again.
            FlagController.SetFlags(FlagController.flags_work, list(pattern(1, 0b1, 0b1)));
            Assert.Single(fired);
            // The first invert clears index 642 and the match is lost; the second sets it again
            // and the match is found. One more message arrives, so the count is 2.
            FlagController.InvertFlags(FlagController.flags, list(pattern(40, 0b100, 0)));
            FlagController.InvertFlags(FlagController.flags, list(pattern(40, 0b100, 0)));
            Assert.Equal(2, fired.Count);

            // A disabled checker is no longer told.
            go.SetActive(false);
            // Clearing the work flags and setting bit 16 again would restore the match, but the
            // disabled checker sends nothing.
            FlagController.clearWorkFlags();
            FlagController.SetFlags(FlagController.flags_work, list(pattern(1, 0b1, 0b1)));
            Assert.Equal(2, fired.Count);
        }

        // A random spawner whose spawned prefab holds two nested spawners completes only when
        // both of them have.
        [Fact]
        public void RandomSpawnerCompletesAfterEveryNestedSpawner()
        {
            GameObject pair = new GameObject("pair");
            new GameObject("left").AddComponent<FlagAction_InstantiateRandom>().transform.SetParent(pair.transform);
            new GameObject("right").AddComponent<FlagAction_InstantiateRandom>().transform.SetParent(pair.transform);
            FlagAction_InstantiateRandom spawner = new GameObject("spawner").AddComponent<FlagAction_InstantiateRandom>();
            // The only position is the spawner's own transform, so the spawned copy becomes its
            // child 0, which the test reads below.
            spawner.positions = new List<FlagController_InstantiationPositionSet> { new FlagController_InstantiationPositionSet { transform = spawner.transform } };
            spawner.prefabs = new List<FlagController_ShufflePrefabSet> { new FlagController_ShufflePrefabSet { prefab = pair } };
            // The step runs the start-up code of all three spawners before the action is sent.
            Engine.Step(0.02f);

            spawner.doInstantiateRandomAction(FlagControllerActionType.match);
            Engine.Step(0.02f);
            // Searches the spawned copy, not the pair prefab, so these two are the new nested
            // spawners.
            FlagAction_InstantiateRandom[] nested = spawner.transform.GetChild(0).GetComponentsInChildren<FlagAction_InstantiateRandom>();
            Assert.Equal(2, nested.Length);
            nested[0].onCompleteInstantiateRandom();
            // One nested spawner done out of two is not enough.
            Assert.False(spawner.isComplete);
            nested[1].onCompleteInstantiateRandom();
            Assert.True(spawner.isComplete);
        }

        // Transform, behaviour and collider settings survive the copy a prefab is instantiated
        // from; a rotation is set once, not added twice.
        [Fact]
        public void SetTransformEnableAndColliderActionsWorkOnAnInstantiatedCopy()
        {
            GameObject target = new GameObject("target");
            BoxCollider2D box = target.AddComponent<BoxCollider2D>();
            box.enabled = false;
            FlagAction_SetActive behaviour = target.AddComponent<FlagAction_SetActive>();
            behaviour.enabled = false;
            target.transform.localEulerAngles = new Vector3(0f, 0f, 30f);

            GameObject lever = new GameObject("lever");
            // The target is a child of the lever, so instantiating the lever copies the target
            // along with the actions' references to it.
            target.transform.SetParent(lever.transform);
            lever.AddComponent<FlagAction_SetTransform>().targets = new[] { new FlagAction_SetTransform.FlagAction_SetTransform_DataSet { target = target.transform, setRotation = true, rotationEulerAngles = new Vector3(0f, 0f, 90f) } };
            lever.AddComponent<FlagAction_SetEnable>().targets = new[] { new FlagAction_SetEnable.FlagAction_SetEnable_DataSet { target = behaviour, enable = true } };
            lever.AddComponent<FlagAction_SetEnableCollider>().targets = new[] { new FlagAction_SetEnableCollider.FlagAction_SetEnableCollider_DataSet { target = box, enable = true } };

            // References inside the copied hierarchy point to the copy's own child, which is why
            // the asserts read the copy and the original box stays disabled.
            GameObject copy = Object.Instantiate(lever);
            copy.GetComponent<FlagAction_SetTransform>().doSetTransformAction(FlagControllerActionType.match);
            copy.GetComponent<FlagAction_SetEnable>().doSetEnableAction(FlagControllerActionType.match);
            copy.GetComponent<FlagAction_SetEnableCollider>().doSetEnableColliderAction(FlagControllerActionType.match);
            Transform copied = copy.transform.GetChild(0);
            // Starting from 30 degrees, setting gives 90; adding would have given 120.
            Assert.Equal(90f, copied.localEulerAngles.z, 3);
            Assert.True(copied.GetComponent<FlagAction_SetActive>().enabled);
            Assert.True(copied.GetComponent<BoxCollider2D>().enabled);
            Assert.False(box.enabled);
        }
    }
}
