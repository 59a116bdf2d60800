namespace DoNotSpy10.model
{
    /// <summary>
    /// License editions a tweak is offered to; Any is 0.
    /// </summary>
    public enum SupportedUserLicense
    {
        Any,
        Pro,
        Free
    }
}
