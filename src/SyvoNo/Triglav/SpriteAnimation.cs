using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Plays a row of sprites on this object's SpriteRenderer over totalTime, counted in Triglav
    /// steps (CommonStats.triglavFixedTime each), and raises StartFrame, KeyFrame and LastFrame
    /// as the play position enters the first frame, a key frame and the last frame.
    /// </summary>
    public class SpriteAnimation : MonoBehaviour
    {
        #region variable

        public Sprite[] frames;
        /// <summary>
        /// Frame indices that raise KeyFrame (for an attack, the frames where the hit lands).
        /// </summary>
        public int[] keyFrames;
        /// <summary>
        /// Length of one pass in Triglav steps; CharacterAnimationController writes the attack
        /// time here.
        /// </summary>
        public float totalTime = 10f;
        public bool isLoop = true;
        public bool isPause = false;

        public event EventHandler StartFrame;
        public event EventHandler KeyFrame;
        public event EventHandler LastFrame;

        /// <summary>
        /// Play position in Triglav steps within the current pass.
        /// </summary>
        private float elapsed = 0f;
        private int currentFrameIndex = -1;
        private bool isEnd = false;

        #endregion

        #region method

        /// <summary>
        /// Size of the first frame (or of the renderer's sprite when there are no frames).
        /// </summary>
        public Rect sizeRect
        {
            get
            {
                Rect size;
                Vector2 offset;
                getSizeRectAndOffset(getBaseSprite(), out size, out offset);
                return size;
            }
        }

        /// <summary>
        /// Offset from the sprite's pivot to its centre, for the same sprite as sizeRect.
        /// </summary>
        public Vector2 pivotOffset
        {
            get
            {
                Rect size;
                Vector2 offset;
                getSizeRectAndOffset(getBaseSprite(), out size, out offset);
                return offset;
            }
        }

        private void Start()
        {
            if (currentFrameIndex < 0)
            {
                showFrame(mathFrameIndex());
            }
        }

        private void Update()
        {
            if (isPause || isEnd || getFrameCount() == 0)
            {
                return;
            }

            elapsed += Time.deltaTime / CommonStats.triglavFixedTime;
            float passTime = getTotalTime();
            if (elapsed >= passTime)
            {
                // The last frame is always shown (and its event raised) before a new pass starts.
                showFrame(getFrameCount() - 1);
                if (isLoop)
                {
                    elapsed %= passTime;
                    currentFrameIndex = -1;
                }
                else
                {
                    elapsed = passTime;
                    isEnd = true;
                    return;
                }
            }
            showFrame(mathFrameIndex());
        }

        /// <summary>
        /// Continues the other animation's play position, so a change of direction does not
        /// restart it.
        /// </summary>
        public void copyCtrlParamFromSpriteAnimation(SpriteAnimation source)
        {
            if (source == null)
            {
                return;
            }
            totalTime = source.totalTime;
            isLoop = source.isLoop;
            isPause = source.isPause;
            isEnd = source.isEnd;
            elapsed = source.elapsed;
            // The frame already shown by the source is not announced a second time.
            currentFrameIndex = -1;
            int index = mathFrameIndex();
            setSprite(index);
            currentFrameIndex = index;
        }

        /// <summary>
        /// Jumps to the start of the given frame; its events are raised when it is shown.
        /// </summary>
        public void setForceFrameIndex(int index)
        {
            int count = getFrameCount();
            if (count == 0)
            {
                return;
            }
            index = Mathf.Clamp(index, 0, count - 1);
            elapsed = index * getFrameTime();
            isEnd = false;
            currentFrameIndex = -1;
            showFrame(index);
        }

        public int getKeyCount()
        {
            return (keyFrames != null) ? keyFrames.Length : 0;
        }

        /// <summary>
        /// Returns the seconds left in this pass. nextFrameIndex is the first key frame after the
        /// current frame and keyCount the number of key frames still ahead (0 when none is left).
        /// </summary>
        public float getRemainTimeAndKeyFrameCount(out int nextFrameIndex, out int keyCount)
        {
            nextFrameIndex = 0;
            keyCount = 0;
            int current = Mathf.Max(currentFrameIndex, mathFrameIndex());
            if (keyFrames != null)
            {
                int next = int.MaxValue;
                foreach (int key in keyFrames)
                {
                    if (key > current)
                    {
                        keyCount++;
                        if (key < next)
                        {
                            next = key;
                        }
                    }
                }
                if (keyCount > 0)
                {
                    nextFrameIndex = next;
                }
            }
            return Mathf.Max(0f, getTotalTime() - elapsed) * CommonStats.triglavFixedTime;
        }

        /// <summary>
        /// Seconds from the start of a pass to the first key frame (0 without key frames).
        /// </summary>
        public float mathAttackKeyFrameTime()
        {
            int first = -1;
            if (keyFrames != null)
            {
                foreach (int key in keyFrames)
                {
                    if (first < 0 || key < first)
                    {
                        first = key;
                    }
                }
            }
            return (first > 0) ? first * getFrameTime() * CommonStats.triglavFixedTime : 0f;
        }

        /// <summary>
        /// Size of the sprite in world units and the offset from its pivot to its centre; both are
        /// zero without a sprite.
        /// </summary>
        public static void getSizeRectAndOffset(Sprite sprite, out Rect size, out Vector2 offset)
        {
            if (sprite == null)
            {
                size = new Rect();
                offset = Vector2.zero;
                return;
            }
            float ppu = (sprite.pixelsPerUnit > 0f) ? sprite.pixelsPerUnit : 1f;
            float width = sprite.rect.width / ppu;
            float height = sprite.rect.height / ppu;
            size = new Rect(0f, 0f, width, height);
            offset = new Vector2(width / 2f - sprite.pivot.x / ppu, height / 2f - sprite.pivot.y / ppu);
        }

        private Sprite getBaseSprite()
        {
            if (frames != null && frames.Length > 0)
            {
                return frames[0];
            }
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            return (sr != null) ? sr.sprite : null;
        }

        private int getFrameCount()
        {
            return (frames != null) ? frames.Length : 0;
        }

        /// <summary>
        /// A pass never takes less than one Triglav step.
        /// </summary>
        private float getTotalTime()
        {
            return Mathf.Max(1f, totalTime);
        }

        private float getFrameTime()
        {
            int count = getFrameCount();
            return (count > 0) ? getTotalTime() / count : 0f;
        }

        private int mathFrameIndex()
        {
            int count = getFrameCount();
            if (count == 0)
            {
                return 0;
            }
            return Mathf.Clamp(Mathf.FloorToInt(elapsed / getFrameTime()), 0, count - 1);
        }

        /// <summary>
        /// Shows the frame and raises its events, once per entry into the frame.
        /// </summary>
        private void showFrame(int index)
        {
            if (index == currentFrameIndex || getFrameCount() == 0)
            {
                return;
            }
            currentFrameIndex = index;
            setSprite(index);

            if (index == 0 && StartFrame != null)
            {
                StartFrame(this, EventArgs.Empty);
            }
            if (keyFrames != null && Array.IndexOf(keyFrames, index) >= 0 && KeyFrame != null)
            {
                KeyFrame(this, EventArgs.Empty);
            }
            if (index == getFrameCount() - 1 && LastFrame != null)
            {
                LastFrame(this, EventArgs.Empty);
            }
        }

        private void setSprite(int index)
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr != null && frames != null && index >= 0 && index < frames.Length)
            {
                sr.sprite = frames[index];
            }
        }

        #endregion
    }
}
