using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// A monster on a floor. It stands until the player fights it, then strikes back through
    /// Judgement every attack interval while the player is within its attack distance. When its
    /// vitality runs out, its item droppers roll their drops, the kill counts on the player, and
    /// the object is destroyed.
    /// </summary>
    public class EnemyController : CharacterControllerBase
    {
        #region variable

        /// <summary>
        /// Filled in the inspector (*_init values); attackTime is in Triglav steps
        /// (CommonStats.triglavFixedTime each) and experience_init is what the winner gains.
        /// </summary>
        public CommonStats stats = new CommonStats();

        /// <summary>
        /// The player once they fight; null while out of combat.
        /// </summary>
        [HideInInspector]
        public GameObject targetGameObject;

        private float nextAttackTime = 0f;
        private bool isDeadProcessed = false;

        #endregion

        #region method

        private void Awake()
        {
            stats.init(gameObject);
        }

        private void Update()
        {
            if (isDeadProcessed)
            {
                return;
            }

            if (!CommonStats.checkLive(stats))
            {
                doDead();
                return;
            }

            if (targetGameObject == null)
            {
                return;
            }

            // The fight ends when the player is gone or down.
            if (!CommonHelper.checkTargetLive(targetGameObject))
            {
                targetGameObject = null;
                setAnimationState(CharacterAnimationController.State.Idle);
                return;
            }

            Vector2 toTarget = targetGameObject.transform.position - transform.position;
            if (toTarget.magnitude > stats.attackDistance.mathTotal())
            {
                setAnimationState(CharacterAnimationController.State.Idle);
                return;
            }

            setAnimationState(CharacterAnimationController.State.Attack, toTarget);
            if (Time.time >= nextAttackTime)
            {
                doAttack();
            }
        }

        /// <summary>
        /// Called by the player's attack: the first one starts the fight, and the first strike
        /// back comes one attack interval later.
        /// </summary>
        public void onAttacked(GameObject attacker)
        {
            if (targetGameObject == null)
            {
                targetGameObject = attacker;
                nextAttackTime = Time.time + mathAttackInterval();
            }
        }

        private void doAttack()
        {
            nextAttackTime = Time.time + mathAttackInterval();

            CommonStats targetStats = CommonHelper.getCommonStats(targetGameObject);
            long exp;
            Judgement.Judge(stats, targetStats, false, out exp);

            PlayerController pc = targetGameObject.GetComponent<PlayerController>();
            if (pc != null)
            {
                pc.checkDead();
            }
        }

        /// <summary>
        /// Seconds between attacks, never shorter than one Triglav step.
        /// </summary>
        private float mathAttackInterval()
        {
            return Mathf.Max(1f, stats.attackTime.mathTotal()) * CommonStats.triglavFixedTime;
        }

        private void doDead()
        {
            isDeadProcessed = true;
            stats.isDead = true;
            targetGameObject = null;

            foreach (CustomItemDropperBase dropper in GetComponents<CustomItemDropperBase>())
            {
                dropper.doCustonDrop();
            }

            if (PlayerController.instance != null)
            {
                PlayerController.instance.stats.kill.add(1);
            }

            Destroy(gameObject);
        }

        #endregion
    }
}
