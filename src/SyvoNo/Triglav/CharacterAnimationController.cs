/*
 * Each physics step this component picks one animation prefab from the requested state and facing
 * direction, instantiates it as a child, and destroys the previous one. It also resizes this
 * object's 2D colliders to the new sprite's size and pivot. The private slot fields that feed the
 * selection are refreshed on every pick, from a named dress set when dressName matches one,
 * otherwise from the public inspector fields. On a swap, the old instance hands data to the new
 * one. Within one state it copies control parameters; when a PlayerController is present, the
 * frame reached on leaving Attack is kept so that a quickly resumed attack continues from it.
 * Frame events from attack animations are re-raised through this controller's own events, and
 * Blank removes the shown instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class CharacterAnimationController : MonoBehaviour
    {
        /// <summary>
        /// animationSelect multiplies these values by 10 and adds a DirectionState to build its
        /// switch key. Blank has no case there, because doUpdate handles it by destroying the
        /// current instance instead.
        /// </summary>
        public enum State
        {
            Idle,
            Move,
            Attack,
            SpecialMove,
            Blank
        }

        /// <summary>
        /// The explicit values 1–4 must stay below 10 so every state/direction switch key is
        /// unique, e.g. Attack (2) facing Down (3) gives 23. None has no case, so the prefab
        /// already shown stays selected.
        /// </summary>
        public enum DirectionState
        {
            None = 0,

            Up = 1,
            Right = 2,
            Down = 3,
            Left = 4
        }

        /// <summary>
        /// A named set of twelve idle, move and attack prefabs, looked up by name through
        /// dressName. Special move prefabs are not part of it and always come from the specialMove
        /// fields.
        /// </summary>
        [Serializable]
        public class DressAnimationDataSet
        {
            public string name;
            public GameObject idleUp;
            public GameObject idleRight;
            public GameObject idleDown;
            public GameObject idleLeft;
            public GameObject moveUp;
            public GameObject moveRight;
            public GameObject moveDown;
            public GameObject moveLeft;
            public GameObject attackUp;
            public GameObject attackRight;
            public GameObject attackDown;
            public GameObject attackLeft;
        }

        /// <summary>
        /// Requested state, set from outside. doInstantiateSelected compares it with currentState
        /// to tell a direction change within one state from a state transition.
        /// </summary>
        public State state = State.Idle;

        public string dressName;

        /// <summary>
        /// Written to the instance's local position on every update, but only while the state is
        /// SpecialMove.
        /// </summary>
        [HideInInspector]
        public Vector3 spriteOffset = new Vector3();


        public DirectionState directionState = DirectionState.Down;

        /// <summary>
        /// Used only when dressName is empty or no dress dictionary exists. They are copied into
        /// the matching underscore fields whenever any of them changes.
        /// </summary>
        public GameObject idleUp;
        public GameObject idleRight;
        public GameObject idleDown;
        public GameObject idleLeft;
        public GameObject moveUp;
        public GameObject moveRight;
        public GameObject moveDown;
        public GameObject moveLeft;
        public GameObject attackUp;
        public GameObject attackRight;
        public GameObject attackDown;
        public GameObject attackLeft;
        public DressAnimationDataSet[] dressSets;
        /// <summary>
        /// Built once in Awake from dressSets, skipping entries with an empty name; it stays null
        /// when the array is empty. A repeated name makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, DressAnimationDataSet> _dressSets;

        [Space(10)]
        public GameObject specialMoveUp;
        public GameObject specialMoveRight;
        public GameObject specialMoveDown;
        public GameObject specialMoveLeft;
        [HideInInspector]
        public float attackTime = 0;
        public event EventHandler attackKeyFrame;
        /// <summary>
        /// Subscribed to the StartFrame, KeyFrame and LastFrame events of each attack instance; the
        /// handlers re-raise them with this controller as sender.
        /// </summary>
        private void onAttackKeyFrame(object sender, EventArgs e)
        {
            if (attackKeyFrame != null)
            {
                attackKeyFrame(this, e);
            }
        }

        public event EventHandler attackStartFrame;
        private void onAttackStartFrame(object sender, EventArgs e)
        {
            if (attackStartFrame != null)
            {
                attackStartFrame(this, e);
            }
        }

        public event EventHandler attackLastFrame;
        private void onAttackLastFrame(object sender, EventArgs e)
        {
            if (attackLastFrame != null)
            {
                attackLastFrame(this, e);
            }
        }


        /// <summary>
        /// The state in force when the current instance was created.
        /// </summary>
        private State currentState;

        /// <summary>
        /// The prefab the current instance came from, compared by reference to decide whether a new
        /// instance is needed.
        /// </summary>
        private GameObject currentSelect;
        private GameObject currentInstance;



        /// <summary>
        /// Updated only when a BoxCollider2D is resized, and returned by getSizeAndOffset.
        /// </summary>
        private Vector2 currentOffset = Vector2.zero;
        private Rect currentSize = new Rect();

        private PlayerController pc;
        private EnemyController ec;

        /// <summary>
        /// Carry attack progress across a state change: the frame to resume from and the time until
        /// which resuming is allowed.
        /// </summary>
        private int attackForceNextFrameIndex = 0;
        private float pcNextAttackStartMinTime = 0;

        /// <summary>
        /// Active idle, move and attack slots that animationSelect reads, filled by setDressSet.
        /// </summary>
        private GameObject _idleUp;
        private GameObject _idleRight;
        private GameObject _idleDown;
        private GameObject _idleLeft;
        private GameObject _moveUp;
        private GameObject _moveRight;
        private GameObject _moveDown;
        private GameObject _moveLeft;
        private GameObject _attackUp;
        private GameObject _attackRight;
        private GameObject _attackDown;
        private GameObject _attackLeft;

        /// <summary>
        /// The dictionary must exist before the first pick. The first instance comes from the
        /// public idle fields in the order Down, Up, Left, Right, because the underscore slots are
        /// still empty here.
        /// </summary>
        private void Awake()
        {
            pc = GetComponent<PlayerController>();
            ec = GetComponent<EnemyController>();

            createDressDic();

            doInstantiateSelected(selectNotNull(idleDown, idleUp, idleLeft, idleRight));
        }

        // Use this for initialization
        void Start()
        {

        }

        void FixedUpdate()
        {
            // Swapping in the physics step keeps the collider resizing aligned with physics.
            doUpdate();
        }

        private void createDressDic()
        {
            if (dressSets != null && dressSets.Length > 0)
            {
                _dressSets = new Dictionary<string, DressAnimationDataSet>();
                foreach (DressAnimationDataSet das in dressSets)
                {
                    if (!String.IsNullOrEmpty(das.name))
                    {
                        _dressSets.Add(das.name, das);
                    }
                }
            }
        }

        /// <summary>
        /// Blank clears the display. Every other state picks a prefab, swaps it in if it changed,
        /// then applies the special-move offset.
        /// </summary>
        private void doUpdate()
        {
            if (state != State.Blank)
            {
                GameObject selected = animationSelect();

                doInstantiateSelected(selected);
                updateSpriteOffset();

            }
            else
            {
                if (currentInstance != null)
                {
                    // Clearing currentSelect forces the next non-Blank update to instantiate
                    // again, even when the same prefab is picked.
                    currentSelect = null;
                    Destroy(currentInstance);
                }
            }
        }

        /// <summary>
        /// Runs after the swap, so the offset lands on the current instance; a fresh instance
        /// otherwise starts at local (0, 0, z).
        /// </summary>
        private void updateSpriteOffset()
        {
            if (state == State.SpecialMove)
            {
                currentInstance.transform.localPosition = spriteOffset;
            }
        }

        private void doInstantiateSelected(GameObject selected)
        {
            // Same prefab means no swap; only the attackTime override below runs.
            if (selected != currentSelect)
            {
                GameObject newObj = Instantiate<GameObject>(selected, transform);
                // Keeps the prefab's own z, so its draw depth is preserved, while centring it on
                // this object.
                newObj.transform.localPosition = new Vector3(0, 0, newObj.transform.localPosition.z);

                SpriteAnimation currentSA = newObj.GetComponent<SpriteAnimation>();

                if (currentInstance != null)
                {
                    // Same state with a different prefab, such as a turn or a dress change. The
                    // old animation is passed to copyCtrlParamFromSpriteAnimation on the new one.
                    if (this.state == this.currentState)
                    {
                        SpriteAnimation oldSA = currentInstance.GetComponent<SpriteAnimation>();
                        if (currentSA != null)
                        {
                            currentSA.copyCtrlParamFromSpriteAnimation(oldSA);
                        }
                    }
                    else if (pc != null)
                    {
                        // Leaving Attack records where the attack stopped. If 0.3 s remain at
                        // Time.time 10 and the next frame index is 2, an attack re-entered before
                        // 10.3 starts at frame 2.
                        if (currentState == State.Attack && currentInstance.GetComponent<SpriteAnimation>() != null)
                        {
                            SpriteAnimation oldSA = currentInstance.GetComponent<SpriteAnimation>();
                            int frameCount;
                            int nextFrameIndex;
                            float attackRemainTime;
                            getAttackRemainKeyFrameCountAndTime(oldSA, out attackRemainTime, out nextFrameIndex, out frameCount);

                            if (frameCount > 0)
                            {
                                attackForceNextFrameIndex = nextFrameIndex;
                            }
                            else
                            {
                                // An index of 0 disables forcing, because the resume branch
                                // requires an index above zero.
                                attackForceNextFrameIndex = 0;
                            }
                            pcNextAttackStartMinTime = Time.time + attackRemainTime;
                        }
                        else if (
                            state == State.Attack
                             && Time.time < pcNextAttackStartMinTime
                               && attackForceNextFrameIndex > 0
                                 && currentSA != null)
                        {
                            // Entering Attack inside the window forces the recorded frame. The
                            // index is then cleared so it is used only once.
                            currentSA.setForceFrameIndex(attackForceNextFrameIndex);
                            attackForceNextFrameIndex = 0;
                        }
                    }
                }
                // Recorded before the old instance is destroyed, so the next swap compares against
                // this state.
                currentState = state;
                currentSelect = selected;

                Rect size;
                Vector2 offset;
                if (currentSA != null)
                {
                    size = currentSA.sizeRect;
                    offset = currentSA.pivotOffset;

                    if (state == State.Attack)
                    {
                        // Only attack instances are subscribed. The handlers go away with the
                        // instance when it is destroyed on a later swap.
                        currentSA.StartFrame += onAttackStartFrame;
                        currentSA.KeyFrame += onAttackKeyFrame;
                        currentSA.LastFrame += onAttackLastFrame;
                    }
                }
                else
                {
                    // Without a SpriteAnimation, size and pivot are measured from the
                    // SpriteRenderer's sprite through the static helper.
                    SpriteRenderer sr = newObj.GetComponent<SpriteRenderer>();
                    SpriteAnimation.getSizeRectAndOffset(sr.sprite, out size, out offset);
                }

                // Colliders are resized only on objects that carry a PlayerController or an
                // EnemyController.
                if (pc != null || ec != null)
                { 
                    Collider2D[] cs = GetComponents<Collider2D>();
                    foreach (var c in cs)
                    {

                        if (c is BoxCollider2D)
                        {
                            BoxCollider2D box2d = (c as BoxCollider2D);
                            box2d.offset = offset;
                            box2d.size = new Vector2(size.width, size.height);
                            currentOffset = offset;
                            currentSize = size;
                        }
                        else if (c is CircleCollider2D)
                        {
                            CircleCollider2D cir2d = (c as CircleCollider2D);
                            // Radius is a quarter of the width, e.g. width 2 gives 0.5. A circle
                            // collider does not update currentOffset or currentSize.
                            cir2d.radius = size.width / 4;
                        }
                    }
                }
                // The old instance is destroyed only after the new one is fully set up and has
                // taken its data.
                Destroy(currentInstance);
                currentInstance = newObj;
            }

            // Applied on every update, so a changed attackTime also affects an attack already
            // playing.
            if (attackTime > 0 
                && state == State.Attack 
                && currentInstance != null)
            {
                SpriteAnimation currentSA = currentInstance.GetComponent<SpriteAnimation>();
                if (currentSA != null)
                {
                    currentSA.totalTime = attackTime;
                }

            }
        }

        /// <summary>
        /// Returns the last values given to a BoxCollider2D. These are a zero Rect and zero offset
        /// if none was ever resized.
        /// </summary>
        public void getSizeAndOffset(out Rect size, out Vector2 offset)
        {
            offset = currentOffset;
            size = currentSize;
        }



        /// <summary>
        /// A dress set takes priority and is reapplied on every call. If dressName names no entry,
        /// neither branch runs and the previous slots stay. Public fields are copied only when one
        /// differs from its slot, so runtime edits take effect on the next update.
        /// </summary>
        private GameObject animationSelect()
        {
            if (!String.IsNullOrEmpty(dressName) && _dressSets != null && _dressSets.Count > 0)
            {
                if (_dressSets.ContainsKey(dressName))
                {
                    setDressSet(_dressSets[dressName].idleUp, _dressSets[dressName].idleRight, _dressSets[dressName].idleDown, _dressSets[dressName].idleLeft,
                        _dressSets[dressName].moveUp, _dressSets[dressName].moveRight, _dressSets[dressName].moveDown, _dressSets[dressName].moveLeft,
                        _dressSets[dressName].attackUp, _dressSets[dressName].attackRight, _dressSets[dressName].attackDown, _dressSets[dressName].attackLeft);
                }
            }
            else if (this._idleUp != idleUp
                || this._idleRight != idleRight
                || this._idleDown != idleDown
                || this._idleLeft != idleLeft
                || this._moveUp != moveUp
                || this._moveRight != moveRight
                || this._moveDown != moveDown
                || this._moveLeft != moveLeft
                || this._attackUp != attackUp
                || this._attackRight != attackRight
                || this._attackDown != attackDown
                || this._attackLeft != attackLeft)
            {
                setDressSet(idleUp, idleRight, idleDown, idleLeft,
                        moveUp, moveRight, moveDown, moveLeft,
                        attackUp, attackRight, attackDown, attackLeft);
            }

            // Combinations without a case, such as direction None, keep the prefab already shown.
            GameObject selected = currentSelect;
            // Example: Move (1) facing Left (4) gives key 14.
            switch ((int)state * 10 + (int)directionState)
            {
                case ((int)State.Idle * 10 + (int)DirectionState.Up):
                    // A missing idle direction falls back to the first non-null idle slot in the
                    // order Down, Up, Left, Right.
                    selected = _idleUp == null ? idleNotNullSelect() : _idleUp;
                    break;
                case ((int)State.Idle * 10 + (int)DirectionState.Right):
                    selected = _idleRight == null ? idleNotNullSelect() : _idleRight;
                    break;
                case ((int)State.Idle * 10 + (int)DirectionState.Down):
                    selected = _idleDown == null ? idleNotNullSelect() : _idleDown;
                    break;
                case ((int)State.Idle * 10 + (int)DirectionState.Left):
                    selected = _idleLeft == null ? idleNotNullSelect() : _idleLeft;
                    break;

                case ((int)State.Move * 10 + (int)DirectionState.Up):
                    // Fallback chain: this direction, then any move slot, then any idle slot.
                    selected = _moveUp == null ? moveNotNullSelect() : _moveUp;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;
                case ((int)State.Move * 10 + (int)DirectionState.Right):
                    selected = _moveRight == null ? moveNotNullSelect() : _moveRight;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;
                case ((int)State.Move * 10 + (int)DirectionState.Down):
                    selected = _moveDown == null ? moveNotNullSelect() : _moveDown;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;
                case ((int)State.Move * 10 + (int)DirectionState.Left):
                    selected = _moveLeft == null ? moveNotNullSelect() : _moveLeft;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;

                case ((int)State.Attack * 10 + (int)DirectionState.Up):
                    // Attack uses the same chain: this direction, then any attack slot, then any
                    // idle slot.
                    selected = _attackUp == null ? attackNotNullSelect() : _attackUp;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;
                case ((int)State.Attack * 10 + (int)DirectionState.Right):
                    selected = _attackRight == null ? attackNotNullSelect() : _attackRight;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;
                case ((int)State.Attack * 10 + (int)DirectionState.Down):
                    selected = _attackDown == null ? attackNotNullSelect() : _attackDown;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;
                case ((int)State.Attack * 10 + (int)DirectionState.Left):
                    selected = _attackLeft == null ? attackNotNullSelect() : _attackLeft;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;

                case ((int)State.SpecialMove * 10 + (int)DirectionState.Up):
                    // Special moves read the public fields directly, so dress sets never change
                    // them.
                    selected = specialMoveUp == null ? specialMoveNotNullSelect() : specialMoveUp;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;
                case ((int)State.SpecialMove * 10 + (int)DirectionState.Right):
                    selected = specialMoveRight == null ? specialMoveNotNullSelect() : specialMoveRight;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;
                case ((int)State.SpecialMove * 10 + (int)DirectionState.Down):
                    selected = specialMoveDown == null ? specialMoveNotNullSelect() : specialMoveDown;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;
                case ((int)State.SpecialMove * 10 + (int)DirectionState.Left):
                    selected = specialMoveLeft == null ? specialMoveNotNullSelect() : specialMoveLeft;
                    if (selected == null)
                    {
                        selected = idleNotNullSelect();
                    }
                    break;
            }

            return selected;
        }

        /// <summary>
        /// The parameters share names with the public fields, so "this._" is needed to reach the
        /// private slots.
        /// </summary>
        private void setDressSet(GameObject idleUp, GameObject idleRight, GameObject idleDown, GameObject idleLeft
            , GameObject moveUp, GameObject moveRight, GameObject moveDown, GameObject moveLeft
            , GameObject attackUp, GameObject attackRight, GameObject attackDown, GameObject attackLeft)
        {
            this._idleUp = idleUp;
            this._idleRight = idleRight;
            this._idleDown = idleDown;
            this._idleLeft = idleLeft;
            this._moveUp = moveUp;
            this._moveRight = moveRight;
            this._moveDown = moveDown;
            this._moveLeft = moveLeft;
            this._attackUp = attackUp;
            this._attackRight = attackRight;
            this._attackDown = attackDown;
            this._attackLeft = attackLeft;
        }


        /// <summary>
        /// Each helper below tries its slots in the order Down, Up, Left, Right.
        /// </summary>
        private GameObject idleNotNullSelect()
        {
            return selectNotNull(_idleDown, _idleUp, _idleLeft, _idleRight);
        }
        private GameObject moveNotNullSelect()
        {
            return selectNotNull(_moveDown, _moveUp, _moveLeft, _moveRight);
        }
        private GameObject attackNotNullSelect()
        {
            return selectNotNull(_attackDown, _attackUp, _attackLeft, _attackRight);
        }
        private GameObject specialMoveNotNullSelect()
        {
            return selectNotNull(specialMoveDown, specialMoveUp, specialMoveLeft, specialMoveRight);
        }
        /// <summary>
        /// Returns the first non-null argument in order. Unity's overloaded comparison also treats
        /// destroyed objects as null.
        /// </summary>
        private static GameObject selectNotNull(GameObject a1, GameObject a2, GameObject a3, GameObject a4)
        {
            if (a1 != null)
            {
                return a1;
            }
            if (a2 != null)
            {
                return a2;
            }
            if (a3 != null)
            {
                return a3;
            }
            return a4;//最后为空结果也为空
        }

        public static DirectionState VectorToDirectionState(Vector2 dirV, DirectionState zeroDirResult = DirectionState.Down)
        {
            // A zero vector yields zeroDirResult, which defaults to Down.
            DirectionState result = zeroDirResult;
            if (dirV.sqrMagnitude > 0)
            {
                // The angle is measured clockwise from Vector2.left and turned into a full 0–360
                // range by the sign of the cross product. Shifted by 45 degrees, each 90-degree
                // sector is centred on one axis and maps to its direction.
                float angle = Vector2.Angle(Vector2.left, dirV);
                if (Vector3.Cross(Vector2.left, dirV).z > 0)
                {
                    angle = 360 - angle;
                }
                // Example: (0, 1) gives angle 90 with cross z = -1, so it stays 90; adding 45
                // gives 135, which is Up. (0, -1) has cross z = 1, so 90 becomes 270, plus 45 is
                // 315, which is Down. The diagonal (1, 1) gives 135 + 45 = 180, which is Right.
                angle = (angle + 45) % 360;

                if (angle >= 0 && angle < 90)
                {
                    result = DirectionState.Left;
                }
                else if (angle >= 90 && angle < 180)
                {
                    result = DirectionState.Up;
                }
                else if (angle >= 180 && angle < 270)
                {
                    result = DirectionState.Right;
                }
                else if (angle >= 270 && angle < 360)
                {
                    result = DirectionState.Down;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the public attack fields, not the dress slots, trying Down, Up, Right, Left in
        /// that order. It returns 0 when all four are null.
        /// </summary>
        public int getAttackKeyFrameCount()
        {
            int result = 0;
            if (attackDown != null)
            {
                SpriteAnimation sa4Atk = attackDown.GetComponent<SpriteAnimation>();
                result = sa4Atk.getKeyCount();
            }
            else if (attackUp != null)
            {
                SpriteAnimation sa4Atk = attackUp.GetComponent<SpriteAnimation>();
                result = sa4Atk.getKeyCount();
            }
            else if (attackRight != null)
            {
                SpriteAnimation sa4Atk = attackRight.GetComponent<SpriteAnimation>();
                result = sa4Atk.getKeyCount();
            }
            else if (attackLeft != null)
            {
                SpriteAnimation sa4Atk = attackLeft.GetComponent<SpriteAnimation>();
                result = sa4Atk.getKeyCount();
            }

            return result;
        }

        /// <summary>
        /// Remaining time comes back as the return value; the next frame index and key count come
        /// back through the out parameters.
        /// </summary>
        private void getAttackRemainKeyFrameCountAndTime(SpriteAnimation sa
            , out float remainTime, out int nextFrameIndex, out int keyCount)
        {
            remainTime = sa.getRemainTimeAndKeyFrameCount(out nextFrameIndex, out keyCount);
        }

        /// <summary>
        /// Reads whichever instance is shown now, whatever the state, and delegates to
        /// mathAttackKeyFrameTime.
        /// </summary>
        public float getAttackKeyFrameTime()
        {
            SpriteAnimation sa = currentInstance.GetComponent<SpriteAnimation>();
            return sa.mathAttackKeyFrameTime();
        }
    }
}
