/*
 * Processor platform a tweak targets; Any is the default, 0.
 */
namespace DoNotSpy10.model
{
    public enum RegistryPlatform
    {
        Any,
        X64,
        X86
    }
}
