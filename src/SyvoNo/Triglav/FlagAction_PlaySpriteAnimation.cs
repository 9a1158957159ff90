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
                foreach (SpriteAnimation targetTrans in target) {
                    if (targetTrans != null) {
                        targetTrans.isPause = false;
                    }
                }
            }
        }

        public void doPlayAnimationAction(FlagControllerActionType actionsType) {
            actionProc();
        }

    }

}
