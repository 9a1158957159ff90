using UnityEngine;

namespace SyvoNo.Triglav {
    /// <summary>
    /// Sets isPause to true on every assigned SpriteAnimation; null entries are skipped.
    /// </summary>
    public class FlagAction_PlaySpriteAnimation : MonoBehaviour {	// 対象となるオブジェクトのSpriteAnimationを再生する。

        public SpriteAnimation[] target;

        protected void actionProc() {
            if (target != null && target.Length > 0) {
                foreach (SpriteAnimation targetTrans in target) {
                    if (targetTrans != null) {
                        targetTrans.isPause = true;
                    }
                }
            }
        }

        public void doPlayAnimationAction(FlagControllerActionType actionsType) {
            actionProc();
        }

    }

}
