namespace ProbeSpecs
{
    /// <summary>
    /// Values keep declaration order, so casts to int depend on it.
    /// </summary>
    public enum AutozeroStatus { idle, started, ongoing, done, error, not_available, Invalid }
}
