/*
 * A scene component whose only data is a direction, set per instance.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class PlayerEntry : MonoBehaviour
    {
        public CharacterAnimationController.DirectionState direction;
    }
}
