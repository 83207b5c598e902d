namespace ProbeSpecs
{
    /// <summary>
    /// Values keep declaration order, so casts to int depend on it.
    /// The upper-case and UI spellings after Invalid are aliases of the device states above them.
    /// </summary>
    public enum AutozeroStatus { idle, started, ongoing, done, error, not_available, Invalid,
        IDLE = idle, OFF = idle, Off = idle,
        STARTING = started, PAUSED = started,
        RUNNING = ongoing, IN_PROGRESS = ongoing,
        DONE = done, PASS = done, SUCCESS = done, OffWoRangeMessage = done,
        ERROR = error, INCOMPLETE = error, FAIL = error, FAIL_OTHER = error,
        NOT_AVAILABLE = not_available,
        INVALID = Invalid, UNDEFINED = Invalid }
}
