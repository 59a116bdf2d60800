/*
 * Advice levels a tweak carries, numbered 0 to 3.
 */
namespace DoNotSpy10.model
{
    public enum Recommendation
    {
        Recommended,
        Caution,
        NotRecommended,
        None
    }
}
