/*
 * Product a tweak depends on; Any, value 0, is the default.
 */
namespace DoNotSpy10.model
{
    public enum SupportedProduct
    {
        Any,
        Office2013,
        OSBuild
    }
}
