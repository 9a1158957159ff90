/*
 * Per-character play statistics: a flat set of public counters, a first-arrival snapshot of time
 * and kills, a no-miss flag and one found-marker per unique item, carried inside the save data.
 * Each static recorder takes the same path: fetch the live record from
 * PlayerController.getRecord(), return silently when it is null, otherwise change exactly one
 * field in place (doRecordOnTopOfTriglav sets two). The recorders write nothing to disk
 * themselves, and no recorder reads another's field, so they can be called in any order.
 */
using System;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// One character's records, saved in CharacterSaveData.records and shown by
    /// UIRecordPanelController. The static recorders count on the live player's record
    /// (PlayerController.getRecord()) and do nothing while there is no player.
    /// </summary>
    [Serializable]
    public class CharacterRecordData
    {
        #region variable

        /// <summary>
        /// Play time in seconds and kills when the top of Triglav was first reached; a time of 0
        /// means not reached yet.
        /// </summary>
        public float onTopOfTriglavTime = 0f;
        /// <summary>
        /// Filled together with onTopOfTriglavTime by doRecordOnTopOfTriglav, from the unmasked
        /// kill counter; it stays 0 until the first arrival.
        /// </summary>
        public long onTopOfTriglavKills = 0;
        /// <summary>
        /// Set once a clear without a miss is reported (FlagAction_RecordCheckNomiss).
        /// </summary>
        public bool nomissClear = false;
        /// <summary>
        /// Gold taken in from every source; buyGold and sellGold are kept apart from it (the panel
        /// does not show them).
        /// </summary>
        public long totalGold = 0;
        /// <summary>
        /// Item counts and gold amounts are recorded by separate calls, so one purchase that
        /// reports both raises buyItems by 1 and buyGold by its price.
        /// </summary>
        public long buyItems = 0;
        public long buyGold = 0;
        public long sellItems = 0;
        public long sellGold = 0;
        /// <summary>
        /// No recorder in this class changes the pick-up counters, banana, rottenBanana or
        /// specialAttacks; they are only carried and saved here.
        /// </summary>
        public long pickUpItems = 0;
        public long pickUpRareItems = 0;
        public long pickUpArtifactItems = 0;
        public long usePuppet = 0;
        public long usePotion = 0;
        public long usePoison = 0;
        public long useNostrum = 0;
        public long useElixir = 0;
        public long useGiogan = 0;
        public long useNectar = 0;
        public long useHydrabrew = 0;
        public long banana = 0;
        /// <summary>
        /// Raised once per eaten banana of either kind, so this counter does not tell rotten ones
        /// apart.
        /// </summary>
        public long bananaEat = 0;
        /// <summary>
        /// Raised by doIncMonkeyTrading, not by a recorder of its own name.
        /// </summary>
        public long bananaTrade = 0;
        public long rottenBanana = 0;
        public long gamble = 0;
        public long craftRing = 0;
        public long craftHelm = 0;
        public long specialAttacks = 0;
        public long mimicKills = 0;
        public long arenaClear = 0;
        public long mirrorClear = 0;
        public long lastBossKill = 0;
        public long kaiseiKills = 0;
        public long fatmanUltraKill = 0;
        public long syenKill = 0;
        public long lunaticKills = 0;
        public long vampirKill = 0;
        public long scarabKill = 0;
        public long scarabQueenKill = 0;

        /// <summary>
        /// Unique items found: above 0 once picked up.
        /// </summary>
        public long item_SplendidSword = 0;
        /// <summary>
        /// No recorder in this class sets these markers; they are only stored here and read as
        /// found when above 0.
        /// </summary>
        public long item_SplendidAxe = 0;
        public long item_SplendidDagger = 0;
        public long item_SplendidArmor = 0;
        public long item_SplendidRing = 0;
        public long item_SplendidHelm = 0;
        public long item_SplendidGloves = 0;
        public long item_SplendidBoots = 0;
        public long item_SplendidShield = 0;
        public long item_SplendidMantle = 0;
        public long item_GrandMonkeys = 0;
        public long item_MartialMonkeys = 0;
        public long item_ProudMonkeys = 0;
        public long item_BraveMonkeys = 0;
        public long item_CunningMonkeys = 0;
        public long item_GraceMonkeys = 0;
        public long item_ButterKnife = 0;
        public long item_BusStop = 0;
        public long item_WokWithAnEgg = 0;
        public long item_UsedHighSocks = 0;
        public long item_KitchenPotHolder = 0;
        public long item_DivingGear = 0;
        public long item_ChickenHead = 0;
        public long item_SilkDrawers = 0;

        #endregion

        #region recorder

        /// <summary>
        /// The pattern of every counter recorder: one call adds exactly 1, and a call made while
        /// getRecord() returns null is lost rather than queued for later.
        /// </summary>
        public static void doIncSyenKill()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                // Nothing caps the counter; it is a plain long, so repeated kills simply
                // accumulate across the character's whole life.
                record.syenKill++;
            }
        }

        public static void doIncMimicKill()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.mimicKills++;
            }
        }

        public static void doIncKaiseiKill()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.kaiseiKills++;
            }
        }

        public static void doIncScarabKill()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.scarabKill++;
            }
        }

        public static void doIncVampirKill()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.vampirKill++;
            }
        }

        public static void doIncLunaticKill()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.lunaticKills++;
            }
        }

        public static void doIncLastBossKill()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.lastBossKill++;
            }
        }

        public static void doIncFatmanUltraKill()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.fatmanUltraKill++;
            }
        }

        public static void doIncScarabQueenKill()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.scarabQueenKill++;
            }
        }

        /// <summary>
        /// Counts gambles, not gold spent on them; the cost, if any, is not recorded by this call.
        /// </summary>
        public static void doIncGambling()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.gamble++;
            }
        }

        public static void doIncCraftHelm()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.craftHelm++;
            }
        }

        public static void doIncCraftRing()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.craftRing++;
            }
        }

        /// <summary>
        /// Arena and mirror room clears are tallied per call, so clearing the same room twice
        /// counts twice.
        /// </summary>
        public static void doIncClearArena()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.arenaClear++;
            }
        }

        public static void doIncClearMirrorRoom()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.mirrorClear++;
            }
        }

        public static void doIncUsePoison()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.usePoison++;
            }
        }

        public static void doIncUsePotion()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.usePotion++;
            }
        }

        public static void doIncUseNostrum()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.useNostrum++;
            }
        }

        public static void doIncUseElixir()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.useElixir++;
            }
        }

        public static void doIncUseGiogan()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.useGiogan++;
            }
        }

        public static void doIncUseNectar()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.useNectar++;
            }
        }

        public static void doIncUseHydrabrew()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.useHydrabrew++;
            }
        }

        public static void doIncUsePuppet()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.usePuppet++;
            }
        }

        /// <summary>
        /// Counts sales only; the gold earned goes through doAddPlayerRecordSellGold, which a
        /// caller must invoke separately.
        /// </summary>
        public static void doIncPlayerRecordSellItems()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.sellItems++;
            }
        }

        public static void doIncPlayerRecordBuyItems()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.buyItems++;
            }
        }

        /// <summary>
        /// A monkey trade takes a banana, so it counts as a banana trade.
        /// </summary>
        public static void doIncMonkeyTrading()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                // Counts the trade itself; the banana it takes is not subtracted from any other
                // counter here.
                record.bananaTrade++;
            }
        }

        /// <summary>
        /// Called for both the banana and the rotten banana (x01_122, x01_123).
        /// </summary>
        public static void doRecordEatBanana()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.bananaEat++;
            }
        }

        /// <summary>
        /// Only ever sets the flag to true; nothing in this class clears it, so repeated reports
        /// change nothing.
        /// </summary>
        public static void doRecordNomiss()
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.nomissClear = true;
            }
        }

        /// <summary>
        /// The value is added as given, with no sign check: 50 then 30 leaves totalGold at 80, a 0
        /// changes nothing, and a negative value would lower the total.
        /// </summary>
        public static void doAddPlayerRecordGold(long value)
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.totalGold += value;
            }
        }

        /// <summary>
        /// Accumulates independently of totalGold, so a sale reported to both is counted in each;
        /// for example a 120 gold sale adds 120 to sellGold and, if also reported, 120 to
        /// totalGold.
        /// </summary>
        public static void doAddPlayerRecordSellGold(long value)
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.sellGold += value;
            }
        }

        /// <summary>
        /// Same accumulation as sellGold: buying for 40 and then 60 leaves buyGold at 100.
        /// </summary>
        public static void doAddPlayerRecordBuyGold(long value)
        {
            CharacterRecordData record = PlayerController.getRecord();
            if (record != null)
            {
                record.buyGold += value;
            }
        }

        /// <summary>
        /// Keeps the play time and kills of the first arrival only; later arrivals change nothing.
        /// </summary>
        public static void doRecordOnTopOfTriglav()
        {
            CharacterRecordData record = PlayerController.getRecord();
            // Three conditions must hold: a record exists, no arrival is stored yet (time not
            // above 0), and a live player exists, because the time and kills come from
            // PlayerController.instance.stats rather than from the record. A stored time of
            // exactly 0 still reads as not reached, so the next arrival would record again.
            if (record != null && record.onTopOfTriglavTime <= 0 && PlayerController.instance != null)
            {
                CommonStats stats = PlayerController.instance.stats;
                // Example: a first arrival at 3600.5 seconds with 420 kills stores 3600.5 and 420;
                // a later arrival at 5000 seconds sees 3600.5 above 0 and keeps both values.
                record.onTopOfTriglavTime = stats.playTime;
                // kill is an EncedLong, so read() unmasks it here; the snapshot is kept as a plain
                // long and no longer follows later kills.
                record.onTopOfTriglavKills = stats.kill.read();
            }
        }

        #endregion
    }
}
