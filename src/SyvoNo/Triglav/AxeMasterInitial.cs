/*
 * Holds the axe class's fixed starting values as constants, plus static tables that the static
 * constructor builds once before first use: twelve empty item names, twelve false equip flags, and
 * a limit for each ItemType. Code reads the constants directly and reads the tables through the
 * static fields or getEquipLimit. The tables are shared and mutable, so a change made through one
 * caller is seen by every other.
 */
using System.Collections.Generic;

namespace SyvoNo.Triglav
{
    public class AxeMasterInitial : PlayerDefine
    {
        public const int strength = 8;
		public const int damageLow = 0;
		public const int damageHigh = 0;
		public const int defence = 0;
        public const int dexterity = 4;
        /// <summary>
        /// This is the highest starting vitality of the three class tables in this code: axe 120,
        /// sword 100, dagger 80.
        /// </summary>
        public const int vitality = 120;
        public const int leech = 0;
        public const int reflect = 0;
        public const long experience = 0;
	    public const long gold = 0;
	    public const long kill = 0;
        public const int luck = 1;
        public const float speed = 5.4f;
        public const float viewRadius = 256f;
        public const float attackDistance = 48f;
        public const float attackTime = 25f;
        public const float special = 720f;
		public const float specialCharge = 1f;
		public const float specialAtkDistAmp = 3f;
		public const float specialDamageAmp = 3f;
        public const float healSpeed = 15f;

        public static string[] items;
		public static bool[] equiped;
        public static Dictionary<ItemType, int> equipLimit;

        public static Dictionary<ItemType, int> getEquipLimit()
        {
            // Returns the same dictionary instance every time, not a copy.
            return equipLimit;
        }

        static AxeMasterInitial()
        {
            // Twelve entries, the same length as equiped.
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


            // The table is built in a local and only then assigned to the static field, so the
            // field is never seen half filled. Add throws on a repeated key, so each ItemType
            // appears once. Axe and Mantle get one each, while Sword, Shield and Dagger get zero.
            Dictionary<ItemType, int> equipLimit = new Dictionary<ItemType, int>();
            equipLimit.Add(ItemType.Puppet, 8);
            equipLimit.Add(ItemType.Potion, 1);
            equipLimit.Add(ItemType.Ring, 2);
            equipLimit.Add(ItemType.Armor, 1);
            equipLimit.Add(ItemType.Helm, 1);
            equipLimit.Add(ItemType.Gloves, 1);
            equipLimit.Add(ItemType.Boots, 1);
            equipLimit.Add(ItemType.Sword, 0);
            equipLimit.Add(ItemType.Shield, 0);
            equipLimit.Add(ItemType.Axe, 1);
            equipLimit.Add(ItemType.Mantle, 1);
            equipLimit.Add(ItemType.Dagger, 0);
            equipLimit.Add(ItemType.Nosave, 0);
            equipLimit.Add(ItemType.Other, 0);
            equipLimit.Add(ItemType.Freshy, 1);

            AxeMasterInitial.equipLimit = equipLimit;
        }
    }
}
