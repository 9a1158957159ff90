/*
 * Maps a player class to its per-category equipment slot limits by delegating to one
 * initial-settings type per class.
 */
using System.Collections.Generic;
namespace SyvoNo.Triglav
{
	/// <summary>
	/// プレイヤー定義値.
	/// </summary>	
	public class PlayerDefine
	{
		/// <summary>
		/// 戦士ごとの装備カテゴリの上限枠を取得します.
		/// </summary>
		public static Dictionary<ItemType, int> getEquipLimit(Universe.PlayerClass playerClas)
		{
			// Unlisted classes get the sword limits.
			switch (playerClas) {
			// Each case returns the matching type's dictionary directly, adding no limits of its
			// own.
			case Universe.PlayerClass.Sword: return SwordMasterInitial.getEquipLimit ();
			case Universe.PlayerClass.Axe: return AxeMasterInitial.getEquipLimit ();
			case Universe.PlayerClass.Dagger: return DaggerMasterInitial.getEquipLimit ();
			default: return SwordMasterInitial.getEquipLimit ();
			}
		}
	}
}
