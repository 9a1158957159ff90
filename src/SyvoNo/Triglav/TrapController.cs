/*
 * A trigger that judges its own fixed stats against the player's whenever the player's collider
 * enters it. It also turns its animation to face the way it has moved since the last physics step.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    //--------------------------------------------------------------------------------------------------------------
    public class TrapController : MonoBehaviour
    {
		public float damageTickTime = 15f / 225f;

		public int tickDamageLow = 1;
		public int tickDamageHigh = 1;

		private CommonStats stats;

		private Vector3 oldPosition = Vector3.zero;

		void Awake()
		{
			// Seeded here so the first movement check compares against the spawn point, not the
			// origin.
			oldPosition = transform.position;

			stats = new CommonStats();
			stats.damage_low_init = tickDamageLow;
			stats.damage_high_init = tickDamageHigh;

			stats.vitality_init = int.MaxValue; // 破壊不能
			stats.defense_init = int.MaxValue; // ダメージゼロ

			stats.init(gameObject);
		}

		void FixedUpdate()
		{
			updateSprite();
		}

		void OnTriggerEnter2D(Collider2D collision)
		{
			if(collision.gameObject.layer == LayerMask.NameToLayer("Player"))
			{
				long exp;
				// Runs once per entry, not on every step while the player stays inside. The
				// experience output is discarded.
				Judgement.Judge(stats, PlayerController.instance.stats, false, out exp);
			}
		}

		private void updateSprite()
		{
			if(transform.position != oldPosition)
			{
				CharacterAnimationController cac = GetComponent<CharacterAnimationController>();
				int dir = Mathfx.VectorToDir4((transform.position - oldPosition).normalized, (int)CharacterAnimationController.DirectionState.Down);
				cac.directionState = (CharacterAnimationController.DirectionState)dir;
				oldPosition = transform.position;
			}
		}
    }
}
