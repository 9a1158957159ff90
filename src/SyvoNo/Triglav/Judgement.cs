using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Settles one attack between two characters from their stats: hit, damage, leech, reflect,
    /// death and the experience that goes to the winner.
    /// </summary>
    public static class Judgement
    {
        #region variable

        /// <summary>
        /// Hit chance with equal dexterity; each point of dexterity the attacker has over the
        /// defender adds hitPerDexterity, so a lead of 5 always hits.
        /// </summary>
        private const float baseHitRate = 0.75f;
        private const float hitPerDexterity = 0.05f;
        private const float minHitRate = 0.05f;

        /// <summary>
        /// Each point of luck is a 1% chance of a critical hit, which doubles the damage.
        /// </summary>
        private const float criticalPerLuck = 0.01f;
        private const float criticalDamageAmp = 2f;

        #endregion

        #region method

        /// <summary>
        /// The attacker strikes the defender once. A special attack multiplies the damage by the
        /// attacker's specialDamageAmp (traps pass false). The damage roll follows the stats
        /// panel: damage low + strength / 2 up to damage high + strength, less the defender's
        /// defense, never below 0. Leech heals the attacker by that share of the damage, reflect
        /// sends that share of it back. A character whose vitality charge reaches 0 is marked dead,
        /// and the other side gains its experience (times its experience income amp); exp is what
        /// the attacker gained. Returns true when the defender was defeated by this attack.
        /// </summary>
        public static bool Judge(CommonStats attacker, CommonStats defender, bool isSpecial, out long exp)
        {
            exp = 0L;

            // Nothing happens between characters that are already down.
            if (!CommonStats.checkLive(attacker) || !CommonStats.checkLive(defender))
            {
                return false;
            }

            if (!checkHit(attacker, defender))
            {
                return false;
            }

            float damage = mathDamage(attacker, defender, isSpecial);

            if (damage > 0f)
            {
                defender.vitality.diffCharged(-damage);

                float leech = attacker.leech.getCharged();
                if (leech > 0f)
                {
                    attacker.vitality.diffCharged(damage * leech);
                }

                float reflect = defender.reflect.mathTotal();
                if (reflect > 0f)
                {
                    attacker.vitality.diffCharged(-damage * reflect);
                }
            }

            bool isDefenderDefeated = false;
            if (!CommonStats.checkLive(defender))
            {
                defender.isDead = true;
                exp = giveExperience(attacker, defender);
                isDefenderDefeated = true;
            }

            // The attacker can fall to the reflected damage; then the defender wins.
            if (!CommonStats.checkLive(attacker) && !attacker.isDead)
            {
                attacker.isDead = true;
                if (!isDefenderDefeated)
                {
                    giveExperience(defender, attacker);
                }
            }

            return isDefenderDefeated;
        }

        private static bool checkHit(CommonStats attacker, CommonStats defender)
        {
            float rate = baseHitRate + (attacker.dexterity.mathTotal() - defender.dexterity.mathTotal()) * hitPerDexterity;
            rate = Mathf.Clamp(rate, minHitRate, 1f);
            return rate >= 1f || Random.value < rate;
        }

        private static float mathDamage(CommonStats attacker, CommonStats defender, bool isSpecial)
        {
            float strength = attacker.strength.mathTotal();
            float low = attacker.damage.mathTotalLow() + strength / 2f;
            float high = attacker.damage.mathTotalHigh() + strength;
            float damage = (high > low) ? Random.Range(low, high) : low;

            float critical = Mathf.Clamp01(attacker.luck.mathTotal() * criticalPerLuck);
            if (critical > 0f && Random.value < critical)
            {
                damage *= criticalDamageAmp;
            }

            if (isSpecial)
            {
                damage *= attacker.specialDamageAmp.mathTotal();
            }

            damage -= defender.defense.mathTotal();

            return Mathf.Max(0f, Mathf.Round(damage));
        }

        /// <summary>
        /// The winner gains the loser's experience scaled by its own income amp; returns the gain.
        /// </summary>
        private static long giveExperience(CommonStats winner, CommonStats loser)
        {
            long gain = (long)Mathf.Round(loser.experience.read() * winner.experienceIncomeAmp.mathTotal());
            if (gain > 0L)
            {
                winner.experience.add(gain);
            }
            return gain;
        }

        #endregion
    }
}
