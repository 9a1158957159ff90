using System.Collections;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// The player character (on the player prefab FloorController instantiates). It is built from
    /// the current save data (Universe.currentCharacterSaveData), takes touches on the floor:
    /// a floor object with a FloorInteractionReceiver is used, an enemy is attacked, an empty spot
    /// is walked to; and it writes its progress back into the same save data.
    /// </summary>
    public class PlayerController : CharacterControllerBase
    {
        #region variable

        public CommonStats stats = new CommonStats();
        /// <summary>
        /// Taken from the save data when there is one; the prefab's value otherwise.
        /// </summary>
        public Universe.PlayerClass playerClass;

        /// <summary>
        /// Radius in stage units around a touch in which objects are found.
        /// </summary>
        public float touchRadius = 16f;
        /// <summary>
        /// Layers a touch can hit; left at 0 it becomes Default, Character and TreasuryBox.
        /// </summary>
        public LayerMask touchLayerMask;
        /// <summary>
        /// With auto heal on, a healing potion is used once the vitality charge drops to this.
        /// </summary>
        [Range(0, 1)]
        public float autoHealCharge = 0.3f;

        [HideInInspector]
        public bool initialized = false;

        /// <summary>
        /// Options, loaded from Gatekeeper when a player is made and set by the option panel.
        /// </summary>
        public static bool isAutoHeal = true;
        public static bool isAutoTarget = true;
        public static bool isEnableDeleteChest = false;

        private static PlayerController _instance;

        private EnemyController target = null;
        private bool isMoving = false;
        private Vector2 moveTargetPosition;
        private float nextAttackTime = 0f;
        private bool isDeadProcessed = false;
        /// <summary>
        /// Seconds a used potion is given to work before auto heal may use another.
        /// </summary>
        private const float autoHealWaitTime = 1f;
        private float nextAutoHealTime = 0f;

        #endregion

        #region method

        public static PlayerController instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The live records of the current character, null without a player.
        /// </summary>
        public static CharacterRecordData getRecord()
        {
            if (_instance == null)
            {
                return null;
            }
            CharacterSaveData data = _instance.getSaveData();
            return (data != null) ? data.records : null;
        }

        /// <summary>
        /// Seconds until the special is ready again. The special's charge counts down from 1 (just
        /// used, CommonStats' setChargedZeroCharge) to 0 (ready) over special.mathTotal() seconds;
        /// 0 when the special has no delay.
        /// </summary>
        public static float mathSpecialTime(CommonStats stats)
        {
            float delay = stats.special.mathTotal();
            if (delay <= 0f)
            {
                return 0f;
            }
            return delay * Mathf.Clamp01(stats.special.getCharge());
        }

        /// <summary>
        /// Stats, counters, flags and inventory are restored here, as soon as the player exists,
        /// so the floor that loads next already sees them.
        /// </summary>
        private void Awake()
        {
            _instance = this;

            isAutoHeal = Gatekeeper.loadPlayerAutoHeal();
            isAutoTarget = Gatekeeper.loadPlayerAutoTarget();
            isEnableDeleteChest = Gatekeeper.loadDeleteChest();

            if (touchLayerMask == 0)
            {
                touchLayerMask = CommonHelper.getCharacterLayerMask(CommonHelper.getTreasuryBoxLayerMask(1 << 0));
            }

            CharacterSaveData data = getSaveData();
            if (data != null)
            {
                playerClass = data.playerClass;
            }

            // Stats come first: equipping the saved items adds to them.
            stats.init(gameObject, playerClass);
            if (data != null)
            {
                stats.dispName = data.name;
                stats.experience.add(data.experience);
                stats.gold.add(data.gold);
                stats.kill.add(data.kill);
                stats.playTime = data.playTime;

                FlagController.convertStrToBitArray(data.flagData, FlagController.flags);
                ItemLiblary.instance.lastingBuffItems.restoreBuffs(this);

                if (UIInventoryController.instance != null)
                {
                    UIInventoryController.instance.loadItems(data);
                }
            }

            UIStatsPanelController.stats = stats;
        }

        private void Start()
        {
            initialized = true;
        }

        private void Update()
        {
            if (getSaveData() == null)
            {
                return;
            }

            stats.playTime += Time.deltaTime;

            if (isDeadProcessed)
            {
                // SystemRoot.doRevive gives the vitality back and clears isDead; the character is
                // then no longer dead in the save either.
                if (stats.isDead || !CommonStats.checkLive(stats))
                {
                    return;
                }
                isDeadProcessed = false;
                getSaveData().isRIP = false;
            }

            checkDead();
            if (isDeadProcessed)
            {
                return;
            }

            // A floor load moves the player to another entry: the walk and target are dropped.
            if (FloorController.isLoading)
            {
                isMoving = false;
                target = null;
                return;
            }

            updateSpecialCharge();
            updateAutoHeal();

            if (Time.timeScale > 0f)
            {
                updateTouch();
            }

            if (target == null && !isMoving && isAutoTarget)
            {
                selectAutoTarget();
            }

            if (target != null)
            {
                updateTarget();
            }
            else if (isMoving)
            {
                updateMove(moveTargetPosition);
            }
        }

        /// <summary>
        /// The live save object; changes made on it stay (and are saved by whoever saves it).
        /// </summary>
        public CharacterSaveData getSaveData()
        {
            return Universe.currentCharacterSaveData;
        }

        /// <summary>
        /// Writes the player's counters, play time, inventory and flags into the save object and
        /// returns it; saving it is up to the caller.
        /// </summary>
        public CharacterSaveData getUpdatedSaveData()
        {
            CharacterSaveData data = getSaveData();
            if (data == null)
            {
                return null;
            }

            data.experience = stats.experience.read();
            data.gold = stats.gold.read();
            data.kill = stats.kill.read();
            data.playTime = stats.playTime;

            if (UIInventoryController.instance != null)
            {
                UIInventoryController.instance.saveItems(data);
            }

            FlagController.convertBitArrayToStr(FlagController.flags, ref data.flagData);

            return data;
        }

        /// <summary>
        /// Saves the character before the exit dialog leaves the game scene; the dialog itself
        /// loads the next scene.
        /// </summary>
        public void doQuitPlay()
        {
            unselectTarget();
            isMoving = false;

            CharacterSaveData data = getUpdatedSaveData();
            if (data != null)
            {
                Gatekeeper.saveCharacterData(data);
            }
        }

        public void unselectTarget()
        {
            target = null;
            if (!isMoving)
            {
                setAnimationState(CharacterAnimationController.State.Idle);
            }
        }

        /// <summary>
        /// Plays the effect of a used item one frame after the request, once the effect object
        /// the item loads has been placed under the player.
        /// </summary>
        public void puppetEffectRequest(ItemController item)
        {
            StartCoroutine(doPuppetEffect(item));
        }

        private IEnumerator doPuppetEffect(ItemController item)
        {
            yield return null;

            if (item == null)
            {
                yield break;
            }

            foreach (ItemEffectController effect in GetComponentsInChildren<ItemEffectController>(true))
            {
                if (effect.owner == item)
                {
                    foreach (ParticleSystem ps in effect.GetComponentsInChildren<ParticleSystem>(true))
                    {
                        ps.Play();
                    }
                }
            }
        }

        /// <summary>
        /// When the vitality is gone the character is saved as dead and the revive panel of the
        /// System scene opens for it. Called after every hit the player takes.
        /// </summary>
        public void checkDead()
        {
            if (isDeadProcessed)
            {
                return;
            }
            if (stats.isDead || !CommonStats.checkLive(stats))
            {
                doDead();
            }
        }

        private void doDead()
        {
            isDeadProcessed = true;
            stats.isDead = true;
            target = null;
            isMoving = false;
            setAnimationState(CharacterAnimationController.State.Idle);

            CharacterSaveData data = getUpdatedSaveData();
            if (data == null)
            {
                return;
            }
            data.isRIP = true;

            // The summary cache is loaded first, so the save also marks the summary dead.
            Gatekeeper.loadCharactersSummury();
            Gatekeeper.saveCharacterData(data);

            if (UICharacterDeleteResurrectController.instance != null)
            {
                CharacterSummary summary = Gatekeeper.loadCharacterSummary(data.name);
                if (summary == null || summary.id != data.id)
                {
                    summary = new CharacterSummary();
                    summary.copyFrom(data);
                }
                UICharacterDeleteResurrectController.instance.doOpen(summary);
            }
        }

        #region touch

        private void updateTouch()
        {
            Touch[] touches = InputController.touches;
            if (touches == null || StageRoot.instance == null)
            {
                return;
            }

            foreach (Touch touch in touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    onTouchStage(touch.position);
                    break;
                }
            }
        }

        /// <summary>
        /// A floor object wins over an enemy, an enemy over walking.
        /// </summary>
        private void onTouchStage(Vector2 screenPosition)
        {
            Vector2 position = StageRoot.screenPointToStagePosition(screenPosition);
            Collider2D[] hits = Physics2D.OverlapCircleAll(position, touchRadius, touchLayerMask);

            foreach (Collider2D hit in hits)
            {
                if (hit.gameObject == gameObject)
                {
                    continue;
                }
                FloorInteractionReceiver receiver = hit.GetComponentInParent<FloorInteractionReceiver>();
                if (receiver != null)
                {
                    isMoving = false;
                    unselectTarget();
                    receiver.onTouch();
                    return;
                }
            }

            foreach (Collider2D hit in hits)
            {
                EnemyController ec = hit.GetComponentInParent<EnemyController>();
                if (ec != null && CommonHelper.checkTargetLive(ec.gameObject))
                {
                    isMoving = false;
                    target = ec;
                    return;
                }
            }

            target = null;
            moveTargetPosition = position;
            isMoving = true;
        }

        #endregion

        #region action

        /// <summary>
        /// Walks towards the point at the speed stat (units per second); true once there.
        /// </summary>
        private bool updateMove(Vector2 destination)
        {
            Vector2 current = transform.position;
            Vector2 toDestination = destination - current;
            float step = stats.speed.mathTotal() * Time.deltaTime;

            bool isArrived = toDestination.magnitude <= step;
            Vector2 next = isArrived ? destination : current + toDestination.normalized * step;
            transform.position = new Vector3(next.x, next.y, transform.position.z);
            if (Universe.instance != null)
            {
                CommonHelper.set25D(transform);
            }

            if (isArrived && destination == moveTargetPosition)
            {
                isMoving = false;
            }
            setAnimationState(isArrived ? CharacterAnimationController.State.Idle : CharacterAnimationController.State.Move, toDestination);
            return isArrived;
        }

        /// <summary>
        /// Walks up to the target, then attacks it every attack interval while it lives.
        /// </summary>
        private void updateTarget()
        {
            if (!CommonHelper.checkTargetLive(target.gameObject))
            {
                target = null;
                setAnimationState(CharacterAnimationController.State.Idle);
                return;
            }

            Vector2 toTarget = target.transform.position - transform.position;
            float range = stats.attackDistance.mathTotal();
            if (isSpecialReady())
            {
                range *= stats.specialAtkDistAmp.mathTotal();
            }

            if (toTarget.magnitude > range)
            {
                updateMove(target.transform.position);
                return;
            }

            CharacterAnimationController animCtrl = setAnimationState(CharacterAnimationController.State.Attack, toTarget);
            if (animCtrl != null)
            {
                animCtrl.attackTime = stats.attackTime.mathTotal();
            }
            if (Time.time >= nextAttackTime)
            {
                doAttack();
            }
        }

        /// <summary>
        /// A ready special makes this attack a special one: longer reach, the special damage amp,
        /// and the special starts its delay again.
        /// </summary>
        private void doAttack()
        {
            nextAttackTime = Time.time + Mathf.Max(1f, stats.attackTime.mathTotal()) * CommonStats.triglavFixedTime;

            bool isSpecial = isSpecialReady();
            target.onAttacked(gameObject);

            long exp;
            Judgement.Judge(stats, target.stats, isSpecial, out exp);

            if (isSpecial)
            {
                stats.special.doChargedZero();
                CharacterRecordData record = getRecord();
                if (record != null)
                {
                    record.specialAttacks++;
                }
            }

            // Reflected damage can bring the player down too.
            checkDead();
        }

        private bool isSpecialReady()
        {
            return stats.special.getCharge() <= 0f;
        }

        private void updateSpecialCharge()
        {
            float charge = stats.special.getCharge();
            if (charge > 0f)
            {
                float delay = stats.special.mathTotal();
                stats.special.setCharge((delay > 0f) ? charge - Time.deltaTime / delay : 0f);
            }
        }

        /// <summary>
        /// Auto target: with no target and no walk ordered, the nearest live enemy that is
        /// fighting the player within the view radius becomes the target.
        /// </summary>
        private void selectAutoTarget()
        {
            Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, stats.viewRadius.mathTotal(), touchLayerMask);
            float nearest = float.PositiveInfinity;
            foreach (Collider2D hit in hits)
            {
                EnemyController ec = hit.GetComponentInParent<EnemyController>();
                if (ec != null && CommonHelper.checkTargetInCombat(ec) && ec.targetGameObject == gameObject && CommonHelper.checkTargetLive(ec.gameObject))
                {
                    float distance = ((Vector2)(ec.transform.position - transform.position)).magnitude;
                    if (distance < nearest)
                    {
                        nearest = distance;
                        target = ec;
                    }
                }
            }
        }

        /// <summary>
        /// Auto heal: at low vitality the first unused healing potion in the inventory is used.
        /// </summary>
        private void updateAutoHeal()
        {
            if (!isAutoHeal || Time.time < nextAutoHealTime || stats.vitality.getCharge() > autoHealCharge)
            {
                return;
            }
            if (UIInventoryController.instance == null || UIInventoryController.instance.slotItems == null || ItemLiblary.instance == null)
            {
                return;
            }

            foreach (ItemController slot in UIInventoryController.instance.slotItems)
            {
                if (slot == null || string.IsNullOrEmpty(slot.itemID) || slot.isEquip || slot.isUse)
                {
                    continue;
                }
                if (!CommonHelper.checkItemType(slot.getItemType(), ItemType.Potion) || !ItemLiblary.instance.items.ContainsKey(slot.itemID))
                {
                    continue;
                }
                ItemStatsDataSet itemStats = ItemLiblary.instance.items[slot.itemID].getItemStats(playerClass);
                if (itemStats != null && itemStats.isConsumable && itemStats.sa_vitality_charge > 0f)
                {
                    nextAutoHealTime = Time.time + autoHealWaitTime;
                    slot.isEquip = true;
                    break;
                }
            }
        }

        #endregion

        #endregion
    }
}
