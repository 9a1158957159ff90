/*
 * Flag action that force-saves the game. It takes the player's updated save data, stores it
 * through Gatekeeper and shows the saved toast, and does nothing when no PlayerController instance
 * exists.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_Forcesave : MonoBehaviour {
        private void actionProc () {
            if (PlayerController.instance != null) {
                CharacterSaveData character = PlayerController.instance.getUpdatedSaveData ();
                Gatekeeper.saveCharacterData (character);
                UISavedToastController.doToast ();
            }
        }
        public void doSaveAction (FlagControllerActionType actionsType) {
            this.actionProc ();
        }
    }
}
