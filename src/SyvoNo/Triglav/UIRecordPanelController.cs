/*
 * Shows the player's achievement record in a panel that is shown and hidden through a CanvasGroup.
 * doOpen first refreshes every Text from FlagController flags and from the record returned by
 * PlayerController.getRecord, then shows the panel and sets the open flag. doClose only hides the
 * panel and clears the flag. Floor milestones, the no-miss clear and found items appear as check
 * or dash marks, while counts appear as grouped numbers. Awake stores the component as the static
 * instance without any check, so the last one to wake is the one reachable through it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
	/// <summary>
	/// Record panel listing the player's achievements; values are re-read on every open.
	/// </summary>
	public class UIRecordPanelController : MonoBehaviour
	{
		/// <summary>
		/// Set only by doOpen and doClose, so it mirrors the last of those calls rather than
		/// reading the CanvasGroup itself.
		/// </summary>
		private bool _isOpen = false;
		public bool isOpen	{
			get{
				return _isOpen;
			}
		}

		/// <summary>
		/// Each Text below receives exactly one value in dpUpdateParams; an unassigned field would
		/// throw there and stop the refresh partway through.
		/// </summary>
		public Text nameText;
		public Text floor10Param;
		public Text floor20Param;
		public Text floor30Param;
		public Text floor40Param;
		public Text floor50Param;
		public Text floor50TimeParam;
		public Text floor50KillParam;
		public Text nomissParam;
		public Text goldTotanParam;
		public Text itemBuyParam;
		public Text itemSellParam;
		public Text normalItemParam;
		public Text rareItemParam;
		public Text artifactItemParam;
		public Text usePuppetParam;
		public Text usePotionParam;
		public Text usePoisonParam;
		public Text boostUpCpuntParam;
		public Text nostrumParam;
		public Text elixirParam;
		public Text gioganParam;
		public Text nectarParam;
		public Text hydrabrewParam;
		public Text splendidItemTradeParam;
		public Text craftRingParam;
		public Text craftHelmParam;
		public Text bananaParam;
		public Text eatBananaParam;
		public Text tradeBananaParam;
		public Text rottenBananaParam;
		public Text specialAttackParam;
		public Text mimicKillParam;
		public Text arenaClearParam;
		public Text mirrorClearParam;
		public Text lastBossKillParam;
		public Text kaiseiKillParam;
		public Text fatmanUltraKillParam;
		public Text syenKillParam;
		public Text lunaticKillParam;
		public Text vampirKillParam;
		public Text scarabKillParam;
		public Text scarabQueenKillParam;
		public Text itemSplendidSwordParam;
		public Text itemSplendidAxeParam;
		public Text itemSplendidDaggerParam;
		public Text itemSplendidArmorParam;
		public Text itemSplendidRingParam;
		public Text itemSplendidHelmParam;
		public Text itemSplendidGlovesParam;
		public Text itemSplendidBootsParam;
		public Text itemSplendidShieldParam;
		public Text itemSplendidMantleParam;
		public Text itemGrandMonkeysParam;
		public Text itemMartialMonkeysParam;
		public Text itemProudMonkeysParam;
		public Text itemBraveMonkeysParam;
		public Text itemCunningMonkeysParam;
		public Text itemGraceMonkeysParam;
		public Text itemButterKnifeParam;
		public Text itemBusStopParam;
		public Text itemWokWithAnEggParam;
		public Text itemUsedHighSocksParam;
		public Text itemKitchenPotHolderParam;
		public Text itemDivingGearParam;
		public Text itemChickenHeadParam;
		public Text itemSilkDrawersParam;

		private static UIRecordPanelController _instance;
		public static UIRecordPanelController instance { get { return _instance; } }

		/// <summary>
		/// Rich-text marks: a coloured check for achieved, a dash for not achieved.
		/// </summary>
		private const string nameHeadText = "The Path of ";
		private const string checkMarkStr = "<color=#FFD12FFF>✔</color>";
		private const string uncheckMarkStr = "<color=#FFFFF6FF>-</color>";

		private void Awake() {
			_instance = this;
			init ();
		}

		private void init()
		{
		}

		/// <summary>
		/// The refresh runs before the group is enabled, so values are already current when the
		/// panel becomes visible.
		/// </summary>
		public void doOpen()
		{
			dpUpdateParams ();
			// Requires a CanvasGroup on this same GameObject; it is looked up on every call rather
			// than cached.
			var cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, true);
			_isOpen = true;
		}

		/// <summary>
		/// Closing neither refreshes nor clears the texts; they keep their last values until the
		/// next doOpen.
		/// </summary>
		public void doClose()
		{
			var cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, false);
			_isOpen = false;
		}

		/// <summary>
		/// Reads flags and the record each time, so the panel reflects progress at the moment of
		/// opening.
		/// </summary>
		private void dpUpdateParams()
		{
			// Requires PlayerController.instance and its stats to exist at the moment the panel
			// opens.
			nameText.text = nameHeadText + PlayerController.instance.stats.dispName;
			// Each floor milestone is a yes-or-no flag, so only a mark is shown, never a count.
			floor10Param.text = FlagController.CheckFlag(FlagController.GameEndPointFlag.TriglavFloor10) ? checkMarkStr : uncheckMarkStr;
			floor20Param.text = FlagController.CheckFlag(FlagController.GameEndPointFlag.TriglavFloor20) ? checkMarkStr : uncheckMarkStr;
			floor30Param.text = FlagController.CheckFlag(FlagController.GameEndPointFlag.TriglavFloor30) ? checkMarkStr : uncheckMarkStr;
			floor40Param.text = FlagController.CheckFlag(FlagController.GameEndPointFlag.TriglavFloor40) ? checkMarkStr : uncheckMarkStr;
			floor50Param.text = FlagController.CheckFlag(FlagController.GameEndPointFlag.TriglavFloor50) ? checkMarkStr : uncheckMarkStr;
			// The record is fetched once here, and every later line in this method reads from this
			// same value.
			var record = PlayerController.getRecord ();
			// A time of 0 or less is shown as not achieved rather than as 00:00:00.
			if (record.onTopOfTriglavTime > 0) {
				// FromSeconds reads the value as seconds; 93909 gives 1 day, 2 hours, 5 minutes
				// and 9 seconds, and the "00" hour format still prints three digits from 100 hours
				// upward.
				var time = System.TimeSpan.FromSeconds (record.onTopOfTriglavTime);
				// Hours include whole days, so runs longer than 24 hours show as, for example,
				// 26:05:09 instead of wrapping.
				floor50TimeParam.text = string.Format ("{0:00}:{1:D2}:{2:D2}", time.Days * 24 + time.Hours, time.Minutes, time.Seconds);
			} else {
				// The dash mark makes an unset time look like any other unmet achievement.
				floor50TimeParam.text = uncheckMarkStr;
			}
			// The "#,0" format adds group separators, as in 12,345.
			floor50KillParam.text = record.onTopOfTriglavKills.ToString ("#,0");
			// Unlike the counts below, no-miss is a boolean and shows a mark.
			nomissParam.text = record.nomissClear ? checkMarkStr : uncheckMarkStr;
			// Counts use the current culture's group separator, so 1234567 prints as 1,234,567 in
			// English cultures.
			goldTotanParam.text = record.totalGold.ToString ("#,0");
			itemBuyParam.text = record.buyItems.ToString ("#,0");
			itemSellParam.text = record.sellItems.ToString ("#,0");
			normalItemParam.text = record.pickUpItems.ToString ("#,0");
			rareItemParam.text = record.pickUpRareItems.ToString ("#,0");
			artifactItemParam.text = record.pickUpArtifactItems.ToString ("#,0");
			usePuppetParam.text = record.usePuppet.ToString ("#,0");
			usePotionParam.text = record.usePotion.ToString ("#,0");
			usePoisonParam.text = record.usePoison.ToString ("#,0");
			// Sum of the five boost item counts, shown without group separators unlike the single
			// counts.
			long boostUpCount = record.useNostrum + record.useElixir + record.useGiogan + record.useNectar + record.useHydrabrew;
			boostUpCpuntParam.text = boostUpCount.ToString ();
			// The five boost items are still listed one by one after their total.
			nostrumParam.text = record.useNostrum.ToString ("#,0");
			elixirParam.text = record.useElixir.ToString ("#,0");
			gioganParam.text = record.useGiogan.ToString ("#,0");
			nectarParam.text = record.useNectar.ToString ("#,0");
			hydrabrewParam.text = record.useHydrabrew.ToString ("#,0");
			// Banana counts for held, eaten, traded and rotten each come from their own record
			// field.
			bananaParam.text = record.banana.ToString ("#,0");
			eatBananaParam.text = record.bananaEat.ToString ("#,0");
			tradeBananaParam.text = record.bananaTrade.ToString ("#,0");
			rottenBananaParam.text = record.rottenBanana.ToString ("#,0");
			// The splendid-item trade line is filled from record.gamble.
			splendidItemTradeParam.text = record.gamble.ToString ("#,0");
			craftRingParam.text = record.craftRing.ToString ("#,0");
			craftHelmParam.text = record.craftHelm.ToString ("#,0");
			specialAttackParam.text = record.specialAttacks.ToString ("#,0");
			// Kill and clear counts follow as grouped numbers; a 0 prints as "0" because the
			// format always keeps one digit.
			mimicKillParam.text = record.mimicKills.ToString ("#,0");
			arenaClearParam.text = record.arenaClear.ToString ("#,0");
			mirrorClearParam.text = record.mirrorClear.ToString ("#,0");
			lastBossKillParam.text = record.lastBossKill.ToString ("#,0");
			kaiseiKillParam.text = record.kaiseiKills.ToString ("#,0");
			fatmanUltraKillParam.text = record.fatmanUltraKill.ToString ("#,0");
			syenKillParam.text = record.syenKill.ToString ("#,0");
			lunaticKillParam.text = record.lunaticKills.ToString ("#,0");
			vampirKillParam.text = record.vampirKill.ToString ("#,0");
			scarabKillParam.text = record.scarabKill.ToString ("#,0");
			scarabQueenKillParam.text = record.scarabQueenKill.ToString ("#,0");
			// Items count as found when their record value is above 0; the number itself is not
			// shown.
			itemSplendidSwordParam.text = record.item_SplendidSword > 0 ? checkMarkStr : uncheckMarkStr;
			// The same greater-than-zero test repeats for all 24 item lines, so a negative value
			// shows the dash.
			itemSplendidAxeParam.text = record.item_SplendidAxe > 0 ? checkMarkStr : uncheckMarkStr;
			itemSplendidDaggerParam.text = record.item_SplendidDagger > 0 ? checkMarkStr : uncheckMarkStr;
			itemSplendidArmorParam.text = record.item_SplendidArmor > 0 ? checkMarkStr : uncheckMarkStr;
			itemSplendidRingParam.text = record.item_SplendidRing > 0 ? checkMarkStr : uncheckMarkStr;
			itemSplendidHelmParam.text = record.item_SplendidHelm > 0 ? checkMarkStr : uncheckMarkStr;
			itemSplendidGlovesParam.text = record.item_SplendidGloves > 0 ? checkMarkStr : uncheckMarkStr;
			itemSplendidBootsParam.text = record.item_SplendidBoots > 0 ? checkMarkStr : uncheckMarkStr;
			itemSplendidShieldParam.text = record.item_SplendidShield > 0 ? checkMarkStr : uncheckMarkStr;
			itemSplendidMantleParam.text = record.item_SplendidMantle > 0 ? checkMarkStr : uncheckMarkStr;
			itemGrandMonkeysParam.text = record.item_GrandMonkeys > 0 ? checkMarkStr : uncheckMarkStr;
			itemMartialMonkeysParam.text = record.item_MartialMonkeys > 0 ? checkMarkStr : uncheckMarkStr;
			itemProudMonkeysParam.text = record.item_ProudMonkeys > 0 ? checkMarkStr : uncheckMarkStr;
			itemBraveMonkeysParam.text = record.item_BraveMonkeys > 0 ? checkMarkStr : uncheckMarkStr;
			itemCunningMonkeysParam.text = record.item_CunningMonkeys > 0 ? checkMarkStr : uncheckMarkStr;
			itemGraceMonkeysParam.text = record.item_GraceMonkeys > 0 ? checkMarkStr : uncheckMarkStr;
			itemButterKnifeParam.text = record.item_ButterKnife > 0 ? checkMarkStr : uncheckMarkStr;
			itemBusStopParam.text = record.item_BusStop > 0 ? checkMarkStr : uncheckMarkStr;
			itemWokWithAnEggParam.text = record.item_WokWithAnEgg > 0 ? checkMarkStr : uncheckMarkStr;
			itemUsedHighSocksParam.text = record.item_UsedHighSocks > 0 ? checkMarkStr : uncheckMarkStr;
			itemKitchenPotHolderParam.text = record.item_KitchenPotHolder > 0 ? checkMarkStr : uncheckMarkStr;
			itemDivingGearParam.text = record.item_DivingGear > 0 ? checkMarkStr : uncheckMarkStr;
			itemChickenHeadParam.text = record.item_ChickenHead > 0 ? checkMarkStr : uncheckMarkStr;
			// Adding an item needs a new Text field, its scene assignment and one more line here.
			itemSilkDrawersParam.text = record.item_SilkDrawers > 0 ? checkMarkStr : uncheckMarkStr;
		}
	}
}
