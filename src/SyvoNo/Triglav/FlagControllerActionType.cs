namespace SyvoNo.Triglav
{
    /// <summary>
    /// Why a FlagActionEvent fired: a flag match (also the start and item checks), or a trigger
    /// area being entered or left.
    /// </summary>
    public enum FlagControllerActionType
    {
        match = 0,
        enter,
        exit,
    }
}
