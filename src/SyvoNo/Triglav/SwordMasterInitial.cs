/*
 * Holds the sword class's fixed starting values as constants, with static item names, equip flags
 * and equip limits built once by the static constructor. Its numbers sit between the axe and
 * dagger tables: 6 strength, 6 dexterity, 100 vitality and an attackTime of 18. getEquipLimit
 * returns the single shared dictionary, so edits by one caller reach all others.
 */
using System.Collections.Generic;

namespace SyvoNo.Triglav
{
    //--------------------------------------------------------------------------------------------------------------
    public class SwordMasterInitial : PlayerDefine
	{
        public const int strength = 6;
		public const int damageLow = 0;
		public const int damageHigh = 0;
		public const int defence = 0;
        public const int dexterity = 6;
        public const int vitality = 100;
        public const int leech = 0;
        public const int reflect = 0;
        public const long experience = 0;
	    public const long gold = 0;
	    public const long kill = 0;
        public const int luck = 1;
        public const float speed = 5.7f;
        public const float viewRadius = 420f;
        public const float attackDistance = 42f;
        public const float attackTime = 18f;
        public const float special = 720f;
		public const float specialCharge = 1f;
		public const float specialAtkDistAmp = 3f;
		/// <summary>
		/// At 1.5, this is the lowest special damage multiplier of the three classes, though the
		/// class shares the axe's reach multiplier of 3.
		/// </summary>
		public const float specialDamageAmp = 1.5f;
        public const float healSpeed = 15f;

	    /// <summary>
	    /// Public, static and mutable; the static constructor sets it to twelve empty strings.
	    /// </summary>
	    public static string[] items;
		public static bool[] equiped;
		public static Dictionary<ItemType, int> equipLimit;

		public static Dictionary<ItemType, int> getEquipLimit()
		{
		    return equipLimit;
		}

        static SwordMasterInitial()
        {
            items = new string[]
            {
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty
            };

            equiped = new bool[12]
            {
                false,
                false,
                false,
                false,
                false,
                false,
                false,
                false,
                false,
                false,
                false,
                false
            };

            // The table is built as a local and stored in the static only once complete; Add
            // throws on a repeated key. Only this class allows Sword and Shield, one of each, and
            // it blocks Axe, Mantle and Dagger. Puppet 8, Ring 2 and one of each armour piece
            // match the other classes.
            Dictionary<ItemType,int> equipLimit = new Dictionary<ItemType, int>();
            equipLimit.Add(ItemType.Puppet,8);
            equipLimit.Add(ItemType.Potion,1);
            equipLimit.Add(ItemType.Ring,2);
            equipLimit.Add(ItemType.Armor,1);
            equipLimit.Add(ItemType.Helm,1);
            equipLimit.Add(ItemType.Gloves,1);
            equipLimit.Add(ItemType.Boots,1);
            equipLimit.Add(ItemType.Sword,1);
            equipLimit.Add(ItemType.Shield,1);
            equipLimit.Add(ItemType.Axe,0);
            equipLimit.Add(ItemType.Mantle,0);
            equipLimit.Add(ItemType.Dagger,0);
            equipLimit.Add(ItemType.Nosave,0);
            equipLimit.Add(ItemType.Other,0);
            equipLimit.Add(ItemType.Freshy,1);

            SwordMasterInitial.equipLimit = equipLimit;
        }
    }
}
