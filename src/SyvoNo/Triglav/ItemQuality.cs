namespace SyvoNo.Triglav
{
    /// <summary>
    /// Normal is the default, so a colorOverride left alone keeps the type's own color.
    /// </summary>
    public enum ItemQuality
    {
        Normal = 0,
        Rare,
        Artifact,
    }
}
