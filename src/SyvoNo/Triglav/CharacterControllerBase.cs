using UnityEngine;
namespace SyvoNo.Triglav
{
    /// <summary>
    /// MonoBehaviour base of the player and the enemies; its constructor does nothing, so setup has
    /// to happen elsewhere.
    /// </summary>
    public class CharacterControllerBase : MonoBehaviour
    {
        public CharacterControllerBase()
        {
        }//.ctor

        protected void setAnimationState(CharacterAnimationController.State state)
        {
            CharacterAnimationController animCtrl = GetComponent<CharacterAnimationController>();
            if (animCtrl != null)
            {
                animCtrl.state = state;
            }
        }

        /// <summary>
        /// Also turns the character toward direction; returns the animation controller, or null.
        /// </summary>
        protected CharacterAnimationController setAnimationState(CharacterAnimationController.State state, Vector2 direction)
        {
            CharacterAnimationController animCtrl = GetComponent<CharacterAnimationController>();
            if (animCtrl != null)
            {
                animCtrl.state = state;
                animCtrl.directionState = CharacterAnimationController.VectorToDirectionState(direction, animCtrl.directionState);
            }
            return animCtrl;
        }
    }//class
}//namespace
