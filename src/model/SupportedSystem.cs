/*
 * OS codes; Sys stores one, as an int, in Info.Os.
 */
namespace DoNotSpy10.model
{
    public enum SupportedSystem
    {
        Any,
        WindowsXp,
        WindowsVista,
        Windows7,
        Windows8,
        Windows81,
        Windows10
    }
}
