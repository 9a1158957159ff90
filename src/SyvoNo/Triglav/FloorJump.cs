/*
 * A trigger that loads floorName at entryIndex for the current player class when a collider
 * matching targetTags enters it. The load can also be started directly through doFloorJumpAction.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class FloorJump : MonoBehaviour
    {
        public string floorName;
        public int entryIndex;
        public string[] targetTags = new string[] { "Player" };

        private void OnTriggerEnter2D(Collider2D col)
        {
            if (FlagController.CompareTags(col, targetTags))
            {
                doFloorJumpAction();
            }
        }

        public void doFloorJumpAction()
        {
            // If a floor load is already running, loadFloor ignores this request.
            Universe.GlobalStartCoroutine(FloorController.instance.loadFloor(Universe.currentPlayerClass, floorName, entryIndex));
        }
    }
}
