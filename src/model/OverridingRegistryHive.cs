/*
 * Hive codes for a setting; Coexisting and None share the value 4.
 */
namespace DoNotSpy10.model
{
    public enum OverridingRegistryHive
    {
        HKCU = 1,
        HKLM = 2,
        Coexisting = 4,
        None = 4
    }
}
