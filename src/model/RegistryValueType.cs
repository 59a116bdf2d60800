/*
 * Registry value kinds numbered from 1, so the default value 0 has no name.
 */
namespace DoNotSpy10.model
{
    public enum RegistryValueType
    {
        Binary = 1,
        DWord,
        ExpandString,
        MultiString,
        QWord,
        String,
        None
    }
}
