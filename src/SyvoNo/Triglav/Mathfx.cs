using System;
using System.Security.Cryptography;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Small math and text helpers.
    /// </summary>
    public static class Mathfx
    {
        #region method

        /// <summary>
        /// n random bytes written as hex, so the text is exactly 2n characters of 0-9 and a-f
        /// (Gatekeeper's AES seed relies on the two characters per unit).
        /// </summary>
        public static string makeRandomText(int n)
        {
            byte[] bytes = RandomNumberGenerator.GetBytes(n);
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        /// <summary>
        /// The CharacterAnimationController.DirectionState number (Up 1, Right 2, Down 3, Left 4)
        /// of the axis the direction mostly points along; a tie counts as horizontal. A zero
        /// vector returns zeroDirResult, as VectorToDirectionState does.
        /// </summary>
        public static int VectorToDir4(Vector3 dir, int zeroDirResult)
        {
            if (dir.x == 0f && dir.y == 0f)
            {
                return zeroDirResult;
            }

            if (Mathf.Abs(dir.x) >= Mathf.Abs(dir.y))
            {
                return dir.x > 0f ? (int)CharacterAnimationController.DirectionState.Right : (int)CharacterAnimationController.DirectionState.Left;
            }

            return dir.y > 0f ? (int)CharacterAnimationController.DirectionState.Up : (int)CharacterAnimationController.DirectionState.Down;
        }

        #endregion
    }
}
