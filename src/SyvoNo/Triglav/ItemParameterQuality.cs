/*
 * Three grades of item parameter quality; Normal is 0, so it is the default.
 */
namespace SyvoNo.Triglav
{
    public enum ItemParameterQuality
    {
        Normal = 0,
        Lesser,
        Greater,
    }
}
