/*
 * Areas that tweaks are grouped by; RegistryTweakRepository filters on these values.
 */
namespace DoNotSpy10.model
{
    public enum Category
    {
        None,
        Advertising,
        Apps,
        Defender,
        Edge,
        GameDvr,
        Privacy,
        Search,
        Start,
        Updates
    }
}
