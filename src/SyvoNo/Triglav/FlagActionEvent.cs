using System;
using UnityEngine.Events;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// The inspector event of the flag components, wired in scenes to the do…Action handlers. A
    /// concrete class, because Unity cannot serialize the generic UnityEvent itself.
    /// </summary>
    [Serializable]
    public class FlagActionEvent : UnityEvent<FlagControllerActionType>
    {
    }
}
