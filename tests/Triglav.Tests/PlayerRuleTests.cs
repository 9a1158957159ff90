/*
 * Unit tests of combat, special-delay, facing and save rules run on bare stats and lone objects,
 * with no floor scene loaded. Each combat case builds its own CommonStats through makeStats and
 * passes two of them to Judgement.Judge, then reads vitality and experience back. The save test
 * hands a CharacterSaveData to a new PlayerController through Universe and reads the updated copy
 * back out. Those two shared statics are reset on disposal so no test sees another's character or
 * flags.
 */
using System.Collections;
using UnityEngine;
using Xunit;

namespace SyvoNo.Triglav.Tests
{
    /// <summary>
    /// Player rules that need no full scene: Judgement, the special delay, save round trip.
    /// </summary>
    public class PlayerRuleTests : TestBase
    {
        /// <summary>
        /// The save round trip leaves its character in Universe and sets flags 17 and 18, so both
        /// are cleared before the base teardown.
        /// </summary>
        public override void Dispose()
        {
            Universe.currentCharacterSaveData = null;
            FlagController.flags.SetAll(false);
            base.Dispose();
        }

        /// <summary>No spread, no critical, and a dexterity lead of 20 so every attack hits.</summary>
        static CommonStats makeStats(int strength, int damage, int defense, int dexterity, int vitality, long experience)
        {
            CommonStats s = new CommonStats
            {
                strength_init = strength, damage_low_init = damage, damage_high_init = damage, defense_init = defense,
                dexterity_init = dexterity, vitality_init = vitality, luck_init = 0, experience_init = experience
            };
            // Stats take their _init values only when init runs, so any later change to an _init
            // field needs another init call, as the leech and reflect cases do.
            s.init(null);
            return s;
        }

        [Fact]
        public void JudgeTakesDamageAndHalfStrengthLessDefense()
        {
            CommonStats attacker = makeStats(4, 10, 0, 20, 100, 0);
            CommonStats defender = makeStats(0, 0, 3, 0, 100, 40);
            long exp;
            // A hit that does not kill returns false and yields no experience.
            Assert.False(Judgement.Judge(attacker, defender, false, out exp));
            Assert.Equal(0L, exp);
            // 10 + 4/2 .. 10 + 4, less 3 defense.
            float left = defender.vitality.getCharged();
            Assert.InRange(left, 100f - 11f, 100f - 9f);
            Assert.False(defender.isDead);
        }

        [Fact]
        public void JudgeKillGivesTheLosersExperienceToTheWinner()
        {
            CommonStats attacker = makeStats(0, 20, 0, 20, 100, 5);
            CommonStats defender = makeStats(0, 0, 0, 0, 10, 50);
            long exp;
            // Vitality 10 against 20 damage kills, so the defender's 50 experience goes to the
            // attacker: 5 + 50 = 55.
            Assert.True(Judgement.Judge(attacker, defender, false, out exp));
            Assert.Equal(50L, exp);
            Assert.True(defender.isDead);
            Assert.Equal(0f, defender.vitality.getCharge());
            Assert.Equal(55L, attacker.experience.read());
            // Nothing more happens to a dead character.
            Assert.False(Judgement.Judge(attacker, defender, false, out exp));
            Assert.Equal(55L, attacker.experience.read());
        }

        [Fact]
        public void JudgeSpecialLeechReflectAndTrapDefense()
        {
            CommonStats attacker = makeStats(0, 10, 0, 20, 100, 0);
            attacker.specialDamageAmp_init = 2f;
            attacker.leech_init = 0.5f;
            // The second init applies the amp and leech set just above.
            attacker.init(null);
            // The attacker starts at 80 so that the heal from leech is visible.
            attacker.vitality.diffCharged(-20f);
            CommonStats defender = makeStats(0, 0, 0, 0, 100, 0);
            long exp;
            // A special hit doubles the 10 damage to 20, leaving the defender at 80. Half of it
            // leeches back, so the attacker goes from 80 to 90.
            Judgement.Judge(attacker, defender, true, out exp);
            Assert.Equal(80f, defender.vitality.getCharged(), 3);
            Assert.Equal(90f, attacker.vitality.getCharged(), 3);

            CommonStats thorns = makeStats(0, 0, 0, 0, 100, 0);
            thorns.reflect_init = 0.5f;
            thorns.init(null);
            CommonStats hitter = makeStats(0, 10, 0, 20, 100, 0);
            // Reflect 0.5 sends back half of the 10 damage, so the hitter drops to 95.
            Judgement.Judge(hitter, thorns, false, out exp);
            Assert.Equal(95f, hitter.vitality.getCharged(), 3);

            // The defense is as high as an int goes, so the hit is fully absorbed and the charge
            // stays full at 1.
            CommonStats trap = makeStats(0, 10, int.MaxValue, 0, int.MaxValue, 0);
            Judgement.Judge(hitter, trap, false, out exp);
            Assert.Equal(1f, trap.vitality.getCharge());
        }

        [Fact]
        public void SpecialTimeIsTheDelayLeft()
        {
            CommonStats s = new CommonStats();
            s.init(null, Universe.PlayerClass.Sword);
            // A Sword's full special delay is 30 s. At half charge 15 s remain, and a base
            // reduction of 40 s, longer than the whole delay, leaves 0.
            Assert.Equal(30f, PlayerController.mathSpecialTime(s));
            s.special.setCharge(0.5f);
            Assert.Equal(15f, PlayerController.mathSpecialTime(s));
            s.special.addBaseReduce(40f);
            Assert.Equal(0f, PlayerController.mathSpecialTime(s));
        }

        // A move faces the axis it runs along; a character drawn by a plain sprite (no
        // SpriteAnimation) turns too.
        [Fact]
        public void FacingFollowsTheMoveAxisAndTurnsPlainSprites()
        {
            // The axis with the larger magnitude decides the facing. (0.2, 1) faces Up, and (1,
            // -0.3) faces Right.
            Assert.Equal(CharacterAnimationController.DirectionState.Up, CharacterAnimationController.VectorToDirectionState(new Vector2(0.2f, 1f)));
            Assert.Equal(CharacterAnimationController.DirectionState.Right, CharacterAnimationController.VectorToDirectionState(new Vector2(1f, -0.3f)));
            Assert.Equal(CharacterAnimationController.DirectionState.Down, CharacterAnimationController.VectorToDirectionState(new Vector2(0f, -1f)));
            Assert.Equal(CharacterAnimationController.DirectionState.Left, CharacterAnimationController.VectorToDirectionState(new Vector2(-1f, 0.2f)));

            GameObject down = new GameObject("down"), up = new GameObject("up");
            down.AddComponent<SpriteRenderer>().sprite = new Sprite("d");
            up.AddComponent<SpriteRenderer>().sprite = new Sprite("u");
            CharacterAnimationController anim = new GameObject("walker").AddComponent<CharacterAnimationController>();
            anim.idleDown = down;
            anim.idleUp = up;
            // The first step draws the idle-down sprite. After the facing turns Up, the next step
            // must replace it, leaving one renderer whose name starts with "up" and no exception.
            Engine.Step(0.02f);
            anim.directionState = CharacterAnimationController.DirectionState.Up;
            Engine.Step(0.02f);
            Assert.Empty(Engine.exceptions);
            Assert.StartsWith("up", Assert.Single(anim.GetComponentsInChildren<SpriteRenderer>()).name);
        }

        [Fact]
        public void SaveDataRoundTrip()
        {
            CharacterSaveData data = new CharacterSaveData("1.0", "id1", "Hero", Universe.PlayerClass.Axe);
            data.experience = 120; data.gold = 30; data.kill = 4;
            BitArray saved = new BitArray(FlagController.flags.Length);
            saved.Set(17, true);
            // Flag 17 is stored only in the encoded flagData string, so seeing it set later shows
            // that PlayerController decoded it.
            FlagController.convertBitArrayToStr(saved, ref data.flagData);
            // PlayerController reads Universe.currentCharacterSaveData when it is created, so this
            // assignment must come before AddComponent.
            Universe.currentCharacterSaveData = data;

            PlayerController pc = new GameObject("Player").AddComponent<PlayerController>();
            Assert.Same(pc, PlayerController.instance);
            Assert.Equal(Universe.PlayerClass.Axe, pc.playerClass);
            Assert.Equal(120L, pc.stats.experience.read());
            Assert.Equal("Hero", pc.stats.dispName);
            Assert.True(FlagController.flags.Get(17));
            Assert.Same(data.records, PlayerController.getRecord());

            pc.stats.gold.add(5);
            pc.stats.kill.add(1);
            FlagController.flags.Set(18, true);
            // getUpdatedSaveData writes back into the same object. Gold goes from 30 + 5 to 35,
            // kills from 4 + 1 to 5, and the live flags 17 and 18 are re-encoded into flagData.
            Assert.Same(data, pc.getUpdatedSaveData());
            Assert.Equal(35L, data.gold);
            Assert.Equal(5L, data.kill);
            BitArray back = new BitArray(FlagController.flags.Length);
            FlagController.convertStrToBitArray(data.flagData, back);
            Assert.True(back.Get(17) && back.Get(18));
        }
    }
}
