namespace Utilities.Common
{
    /// <summary>
    /// A yes/no check supplied by a caller, e.g. whether a running effect should stop early.
    /// </summary>
    public delegate bool ConditionalDelegate();
}
