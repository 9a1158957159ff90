/*
 * Holds the stats and text of one item as plain serializable fields, with no behaviour of its own.
 * It groups identity and price fields, display names and per-language texts, a base value for each
 * stat with kill- and experience-linked companions, and some extra numeric and flag fields. Every
 * field has a default, so an entry that sets only some fields leaves the rest at empty strings,
 * zero, false or the enum value shown.
 */
using System;

namespace SyvoNo.Triglav
{
    [Serializable]
    public class ItemStatsDataSet
    {
		public string baseItemID = string.Empty;
        public string id = string.Empty;
        public int sellPrice = 0;
		/// <summary>
		/// Defaults to 1.0, unlike priceMultiplier below, which is an int defaulting to 0.
		/// </summary>
		public float salePriceMultiplier = 1.0f;
        public string iconName = string.Empty;
        public string dispName = string.Empty;
        public string dispName_jp = string.Empty;
		public int priceMultiplier = 0;
		
        public bool defaultEnabled = false;
        
        public ItemType itemType = ItemType.Other;
        public string name = string.Empty;
        public string picture = string.Empty;
		
        /// <summary>
        /// Eight language slots, en, jp, cn_sm, cn_td, sp, ru, fr and de; unlike
        /// TextChangeByLanguageBase there are none for pl, pt or it.
        /// </summary>
        public string description_en = string.Empty;
        public string description_jp = string.Empty;
        public string description_cn_sm = string.Empty;//中国語(簡体)
        public string description_cn_td = string.Empty;//中国語(繁体)
        public string description_sp = string.Empty;
        public string description_ru = string.Empty;
		public string description_fr = string.Empty;
		public string description_de = string.Empty;
		
		/// <summary>
		/// Same eight language slots as the descriptions.
		/// </summary>
		public string nonParamText_en = string.Empty;
        public string nonParamText_jp = string.Empty;
        public string nonParamText_cn_sm = string.Empty;//中国語(簡体)
        public string nonParamText_cn_td = string.Empty;//中国語(繁体)
        public string nonParamText_sp = string.Empty;
        public string nonParamText_ru = string.Empty;
		public string nonParamText_fr = string.Empty;
		public string nonParamText_de = string.Empty;
		
        public bool isConsumable = false;
        public float duration = 0.0f;

        /// <summary>
        /// From here each stat has a base field followed by _killOn and _killOn_killMax, then
        /// _expOn and _expOn_expMax; the _killMax and _expMax fields are ints even where the stat
        /// itself is a float.
        /// </summary>
        public int strength = 0;

        public int strength_killOn = 0;    
        public int strength_killOn_killMax = 0;
        
        public int strength_expOn = 0;
        public int strength_expOn_expMax = 0;
        

        /// <summary>
        /// damage has only a low and high pair, with no kill or experience companions.
        /// </summary>
        public int damageLow = 0;
        public int damageHigh = 0;

        /// <summary>
        /// defense has both a single value and a low and high pair.
        /// </summary>
        public int defense = 0;
        public int defenseLow = 0;
        public int defenseHigh = 0;

        public int defense_killOn = 0;
        public int defense_killOn_killMax = 0;
        public int defense_expOn = 0;
        public int defense_expOn_expMax = 0;
        

        public int dexterity = 0;

        public int dexterity_killOn = 0;
        public int dexterity_killOn_killMax = 0;
        public int dexterity_expOn = 0;
        public int dexterity_expOn_expMax = 0;
        

        public float range = 0;

        public float range_killOn = 0;
        public int range_killOn_killMax = 0;
        public float range_expOn = 0;
        public int range_expOn_expMax = 0;
        
        public float speed = 0;

        public float speed_killOn = 0;
        public int speed_killOn_killMax = 0;
        public float speed_expOn = 0;
        public int speed_expOn_expMax = 0;
        
        public int vitality = 0;

        public int vitality_killOn = 0;
        public int vitality_killOn_killMax = 0;
        public int vitality_expOn = 0;
        public int vitality_expOn_expMax = 0;
        
        public float attackTime = 0;

        public float attackTime_killOn = 0;
        public int attackTime_killOn_killMax = 0;
        public float attackTime_expOn = 0;
        public int attackTime_expOn_expMax = 0;
        
        public float special = 0;

        public float special_killOn = 0;
        public int special_killOn_killMax = 0;
        public float special_expOn = 0;
        public int special_expOn_expMax = 0;

        public float reflect = 0.0f;
        public float leech = 0.0f;
        public float experience_incomeAmp = 0; 

        public bool isReturnToBase = false;
        
        public string effectPrefabName = string.Empty;
        public string effectID = string.Empty;

        public float luck = 0.0f;
        
        /// <summary>
        /// The sa_ fields have no initializer and take the language default, 0 for each number.
        /// </summary>
        public int sa_strength;
        public int sa_dexterity;
        public int sa_defense;
        public int sa_vitality;
        public float sa_vitality_charge;
        public int sa_gold;
        public int sa_experience;

        /// <summary>
        /// Also uninitialized, so it holds the ItemQuality member whose value is 0.
        /// </summary>
        public ItemQuality colorOverride;
    }
}
