using UnityEngine;

namespace SyvoNo.Triglav {
    /// <summary>
    /// Plays its BGM through BGMController (the one playing fades out) when the action is enter,
    /// and fades it out when the action is exit while it is still the current BGM.
    /// </summary>
    public class FlagAction_PlayBGM : MonoBehaviour {	// BGMを切り替える。

        public BGMController.BGMController_DataSet bgm = new BGMController.BGMController_DataSet();

        public void doPlayBGMAction(FlagControllerActionType actionsType) {
            if (actionsType == FlagControllerActionType.enter) {
                BGMController.Play(bgm);
            } else if (actionsType == FlagControllerActionType.exit && Universe.currentBGM == bgm) {
                BGMController.Stop(bgm, true);
            }
        }

    }

}
