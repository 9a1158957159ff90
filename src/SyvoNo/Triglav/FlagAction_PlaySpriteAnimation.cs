using UnityEngine;

namespace SyvoNo.Triglav {
    /// <summary>
    /// Sets isPause to false on every assigned SpriteAnimation, so it plays; null entries are
    /// skipped.
    /// </summary>
    public class FlagAction_PlaySpriteAnimation : MonoBehaviour {	// 対象となるオブジェクトのSpriteAnimationを再生する。

        public SpriteAnimation[] target;

        protected void actionProc() {
            if (target != null && target.Length > 0) {
                foreach (SpriteAnimation spriteAnimation in target) {
                    if (spriteAnimation != null) {
                        spriteAnimation.isPause = false;
                    }
                }
            }
        }

        public void doPlayAnimationAction(FlagControllerActionType actionsType) {
            actionProc();
        }

    }

}
