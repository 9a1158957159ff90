/*
 * Holds a character's designer-set starting values (the *_init fields) and, once init runs, builds
 * the live stat objects from them. init(owner, playerClass) first overwrites the *_init fields
 * from a per-class preset and then calls init(owner, true); init(owner) calls init(owner, false)
 * instead. The bool overload does the real work: it creates every FloatParameterSet and EncedLong
 * from the current *_init values and hands most stat sets the same experience and kill counters.
 * All runtime fields stay null until one of the init overloads has run, so checkLive and any other
 * reader depend on init being called first.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
namespace SyvoNo.Triglav
{
	/// <summary>
	/// Serializable lets Unity store these starting values as a field of a component and show them
	/// in the inspector.
	/// </summary>
	[Serializable] 
	public class CommonStats 
	{
		/// <summary>
		/// PropertyOrder groups the inspector: 10 for base stats, 20 for special and heal settings,
		/// 30 for counters, and 50 and 60 for runtime objects, with playTime placed among the
		/// runtime ones at 50.
		/// </summary>
		[PropertyOrder(10)] 
		public string dispName = string.Empty;
		public string dispName_jp = string.Empty;
        [PropertyOrder(10)]
        public int strength_init = 6;
        [PropertyOrder(10)]
        public int damage_low_init = 0;
        [PropertyOrder(10)]
        public int damage_high_init = 0;
        [PropertyOrder(10)]
        public int defense_init = 0;
        [PropertyOrder(10)]
        public int dexterity_init = 6;
        [PropertyOrder(10)]
        public int vitality_init = 100;
        [PropertyOrder(10)]
        public float leech_init = 0;
        [PropertyOrder(10)]
        public float reflect_init = 0;
        [PropertyOrder(10)]
        public int luck_init = 1;
        [PropertyOrder(10)]
        public float speed_init = 5.7f;
        [PropertyOrder(10)]
        public bool isDead = false;
        [PropertyOrder(10)]
        public float territoryRadius_init = 0;
        /// <summary>
        /// Evaluates to 256; the multiplication by 1 leaves the value unchanged.
        /// </summary>
        [PropertyOrder(10)]
        public float viewRadius_init = 10 * 1 * 25.6f;
        /// <summary>
        /// Evaluates to 48.
        /// </summary>
        [PropertyOrder(10)]
        public float attackDistance_init = 3 * 1 * 16f;       
        [PropertyOrder(10)]
        public float attackTime_init = 0.9f;

        /// <summary>
        /// Range limits the inspector slider to 0..1; init writes this value into special.charge.
        /// </summary>
        [PropertyOrder(20)]
        [Range(0, 1)]
        public float specialCharge_init = 1f;
        [PropertyOrder(20)]
        public float special_init = 720;
        [PropertyOrder(50)]
        public float playTime = 0f;        
        [PropertyOrder(20)]
        public float specialAtkDistAmp_init = 3.8f;
        [PropertyOrder(20)]
        public float specialDamageAmp_init = 1.5f;
        [PropertyOrder(20)]
        public float healSpeed_init = 15;

		/// <summary>
		/// Starting counters are long because they seed EncedLong instances in init.
		/// </summary>
		[PropertyOrder(30)]
		public long experience_init  = 0;
        [PropertyOrder(30)]
        public long gold_init = 0;
        [PropertyOrder(30)]
        public long kill_init = 0;

		/// <summary>
		/// Runtime stat objects are hidden outside play mode because they are null until init
		/// builds them.
		/// </summary>
		[PropertyOrder(50)]
		[HideInEditorMode]
		public FloatParameterSet strength;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet damage;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet defense;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet dexterity;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet vitality;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet leech;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet reflect;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet luck;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet speed;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet territoryRadius;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet viewRadius;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet attackDistance;
        [PropertyOrder(50)]
        [HideInEditorMode]
        public FloatParameterSet attackTime;
        [PropertyOrder(60)]
        [HideInEditorMode]
        public FloatParameterSet special;
        [PropertyOrder(60)]
        [HideInEditorMode]
        public FloatParameterSet specialAtkDistAmp;
        [PropertyOrder(60)]
        [HideInEditorMode]
        public FloatParameterSet specialDamageAmp;
        [PropertyOrder(60)]
        [HideInEditorMode]
        public FloatParameterSet healSpeed;
        [PropertyOrder(60)]
        [HideInEditorMode]
        public FloatParameterSet experienceIncomeAmp;

        /// <summary>
        /// These three counters are built first in init so the stat sets below can share them
        /// through expInst and killInst.
        /// </summary>
        [HideInEditorMode]
        [PropertyOrder(50)]
        public EncedLong experience;
        [HideInEditorMode]
        [PropertyOrder(50)]
        public EncedLong gold;
        [HideInEditorMode]
        [PropertyOrder(50)]
        public EncedLong kill;

        /// <summary>
        /// Set by init to the GameObject passed in.
        /// </summary>
        [HideInInspector]
        public GameObject owner;
        public const float defaultZ = 0f;

		/// <summary>
		/// Twice the physics step; with a fixedDeltaTime of 0.02 this gives 0.04.
		/// </summary>
		public static float triglavFixedTime
		{	
			get { return Time.fixedDeltaTime * 2; }
		}
        /// <summary>
        /// Steps per second at that doubled rate: 1 / 0.04 = 25, rounded so that a non-exact step
        /// still yields a whole factor.
        /// </summary>
        public static float dTriglavSpeed
        {
            get { return Mathf.Round( 1f / triglavFixedTime); }
        }
        /// <summary>
        /// The preset values must be copied before init(owner, true) builds the runtime objects,
        /// because that call reads the *_init fields. territoryRadius_init and viewRadius_init are
        /// not part of any preset and keep their inspector values.
        /// </summary>
        public virtual void init(GameObject owner, Universe.PlayerClass playerClass)
        {
            switch(playerClass)
            {
                case Universe.PlayerClass.Sword:
                    experience_init = SwordMasterInitial.experience;
                    gold_init = SwordMasterInitial.gold;
                    kill_init = SwordMasterInitial.kill;
                    strength_init = SwordMasterInitial.strength;
                    damage_low_init = SwordMasterInitial.damageLow;
                    damage_high_init = SwordMasterInitial.damageHigh;//加算上限値
                    defense_init = SwordMasterInitial.defence;
                    dexterity_init = SwordMasterInitial.dexterity;
                    vitality_init = SwordMasterInitial.vitality;//耐久
                    leech_init = SwordMasterInitial.leech;//吸血
                    reflect_init = SwordMasterInitial.reflect;//反射
                    luck_init = SwordMasterInitial.luck;
                    speed_init = SwordMasterInitial.speed;
                    attackDistance_init = SwordMasterInitial.attackDistance;
                    attackTime_init = SwordMasterInitial.attackTime;
                    special_init = SwordMasterInitial.special;
                    specialCharge_init = SwordMasterInitial.specialCharge;
                    specialAtkDistAmp_init = SwordMasterInitial.specialAtkDistAmp;
                    specialDamageAmp_init = SwordMasterInitial.specialDamageAmp;
                    healSpeed_init = SwordMasterInitial.healSpeed;
                break;

                case Universe.PlayerClass.Axe:                    
                    experience_init = AxeMasterInitial.experience;
                    gold_init = AxeMasterInitial.gold;
                    kill_init = AxeMasterInitial.kill;
                    strength_init = AxeMasterInitial.strength;
                    damage_low_init = AxeMasterInitial.damageLow;
                    damage_high_init = AxeMasterInitial.damageHigh;
                    defense_init = AxeMasterInitial.defence;
                    dexterity_init = AxeMasterInitial.dexterity;
                    vitality_init = AxeMasterInitial.vitality;
                    leech_init = AxeMasterInitial.leech;
                    reflect_init = AxeMasterInitial.reflect;
                    luck_init = AxeMasterInitial.luck;
                    speed_init = AxeMasterInitial.speed;
                    attackDistance_init = AxeMasterInitial.attackDistance;
                    attackTime_init = AxeMasterInitial.attackTime;
                    special_init = AxeMasterInitial.special;
                    specialCharge_init = AxeMasterInitial.specialCharge;
                    specialAtkDistAmp_init = AxeMasterInitial.specialAtkDistAmp;
                    specialDamageAmp_init = AxeMasterInitial.specialDamageAmp;
                    healSpeed_init = AxeMasterInitial.healSpeed;
                break;

                case Universe.PlayerClass.Dagger:
                    experience_init = DaggerMasterInitial.experience;
                    gold_init = DaggerMasterInitial.gold;
                    kill_init = DaggerMasterInitial.kill;
                    strength_init = DaggerMasterInitial.strength;
                    damage_low_init = DaggerMasterInitial.damageLow;
                    damage_high_init = DaggerMasterInitial.damageHigh;
                    defense_init = DaggerMasterInitial.defence;
                    dexterity_init = DaggerMasterInitial.dexterity;
                    vitality_init = DaggerMasterInitial.vitality;
                    leech_init = DaggerMasterInitial.leech;
                    reflect_init = DaggerMasterInitial.reflect;
                    luck_init = DaggerMasterInitial.luck;
                    speed_init = DaggerMasterInitial.speed;
                    attackDistance_init = DaggerMasterInitial.attackDistance;
                    attackTime_init = DaggerMasterInitial.attackTime;
                    special_init = DaggerMasterInitial.special;
                    specialCharge_init = DaggerMasterInitial.specialCharge;
                    specialAtkDistAmp_init = DaggerMasterInitial.specialAtkDistAmp;
                    specialDamageAmp_init = DaggerMasterInitial.specialDamageAmp;
                    healSpeed_init = DaggerMasterInitial.healSpeed;
                break;

                // An unmatched class leaves every *_init value as set in the inspector but still
                // builds the stats as a player.
                default:
                break;
            }
            init(owner, true);
        }
 
        /// <summary>
        /// Builds the stats as a non-player, which only changes the healSpeed lower limit.
        /// </summary>
        public virtual void init(GameObject owner)
        {
            init(owner, false);
        }  
        
        /// <summary>
        /// Each call replaces every runtime object, so calling init again resets experience, gold,
        /// kill and all stat progress to the *_init values.
        /// </summary>
        public virtual void init(GameObject owner, bool isPC)
        {
			this.owner = owner;
			
			// Created before the stat sets because those sets are linked to these exact instances
			// further down.
			experience = new EncedLong(experience_init);
            gold = new EncedLong(gold_init);
            kill = new EncedLong(kill_init);
            strength = new FloatParameterSet(strength_init);
            // Damage starts from the low value, and the gap to the high value goes to
            // addBaseAddRandom; for example, low 3 and high 7 pass 4.
            damage = new FloatParameterSet(damage_low_init);
            damage.addBaseAddRandom(damage_high_init - damage_low_init);
			defense = new FloatParameterSet(defense_init);            
            dexterity = new FloatParameterSet(dexterity_init);            
            vitality = new FloatParameterSet(vitality_init);            
            leech = new FloatParameterSet(leech_init);            
			reflect = new FloatParameterSet(reflect_init);            
			luck = new FloatParameterSet(luck_init);            
			// Speed is stored per second at the doubled step rate: the default 5.7 × 25 gives
			// 142.5.
			speed = new FloatParameterSet(speed_init * dTriglavSpeed);            
			territoryRadius = new FloatParameterSet(territoryRadius_init);            
            viewRadius = new FloatParameterSet(viewRadius_init);           
     		attackDistance = new FloatParameterSet(attackDistance_init);            
			attackTime = new FloatParameterSet(attackTime_init);

            // The inspector value is scaled and rounded: 720 × 0.0416 = 29.952, stored as 30.
            special = new FloatParameterSet(Mathf.Round(special_init * 0.0416f));
            // The charge is written after the set is constructed, so the inspector's starting
            // charge in 0..1 takes effect.
            special.charge.write(specialCharge_init);
            special.setChargedZeroCharge(1);//special使用直後のspecialcharge
            specialAtkDistAmp = new FloatParameterSet(specialAtkDistAmp_init);
            specialDamageAmp = new FloatParameterSet(specialDamageAmp_init);
            healSpeed = new FloatParameterSet(healSpeed_init);
                // A player's healSpeed total gets a lower limit of 0, while other characters get
                // negative infinity, which leaves their total without a lower bound.
                healSpeed.totalLowerLimit.write(isPC ? 0 : float.NegativeInfinity);
            // Starts at 1 regardless of class and is not linked to the experience or kill counters
            // below.
            experienceIncomeAmp = new FloatParameterSet(1);                        
			
			// Each set from strength through special gets the same experience and kill objects, so
			// a change to either counter is seen by all of them. specialAtkDistAmp,
			// specialDamageAmp, healSpeed and experienceIncomeAmp are not given these links here.
			strength.expInst = experience;
			strength.killInst = kill;

			damage.expInst = experience;
			damage.killInst = kill;

			defense.expInst = experience;
			defense.killInst = kill;

			dexterity.expInst = experience;
			dexterity.killInst = kill;

			vitality.expInst = experience;
			vitality.killInst = kill;
			
			leech.expInst = experience;
			leech.killInst = kill;

			reflect.expInst = experience;
			reflect.killInst = kill;

			luck.expInst = experience;
			luck.killInst =kill;

			speed.expInst = experience;
			speed.killInst = kill;

			territoryRadius.expInst = experience;
			territoryRadius.killInst = kill;

			viewRadius.expInst = experience ;
			viewRadius.killInst = kill;
		  
			attackDistance.expInst = experience;
			attackDistance.killInst = kill;

			attackTime.expInst = experience;
			attackTime.killInst = kill;

            special.expInst = experience;
            special.killInst = kill;

        }//void
        /// <summary>
        /// A null stats object counts as dead, and so does a vitality charge of exactly 0 or below.
        /// The isDead field is not read. A CommonStats object that exists but has not been through
        /// init has a null vitality, so this check throws on it.
        /// </summary>
        public static bool checkLive(CommonStats stats)
        {
            return stats != null && stats.vitality.getCharge() > 0;
        }
    }//class
}//namespace
