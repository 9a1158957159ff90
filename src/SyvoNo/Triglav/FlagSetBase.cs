using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Base of the flag actions that run their actionProc when a FlagActionEvent calls their
    /// do…Action handler (flag set and invert, the class switch, the delayed action, the item
    /// trigger).
    /// </summary>
    public class FlagSetBase : MonoBehaviour
    {
        /// <summary>
        /// Gives the component its enable checkbox in the inspector; the handlers are called by
        /// events and need no setup here.
        /// </summary>
        protected void Start()
        {
        }
    }
}
