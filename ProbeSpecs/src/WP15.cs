namespace ProbeSpecs
{
    /// <summary>
    /// Specs of the WP15 tri-axial DC probe (ProbeType SCD_WPH_DC_POL; WP30 is the same type).
    /// </summary>
    public static class WP15
    {
        /// <summary>
        /// Zero-offset (autozero) state. The device texts, the probe logic and the button use
        /// their own spellings; spellings of one state are aliases of one value.
        /// </summary>
        public enum OffsetStatus
        {
            RUNNING = 0,
            Busy = RUNNING,
            IN_PROGRESS = RUNNING,
            OFFSET_OK = 1,
            Valid = OFFSET_OK,
            VALID = OFFSET_OK,
            RESULT_DOUBTFUL = 2,
            Warning = RESULT_DOUBTFUL,
            PENDING = 3,
            Unknown = PENDING,
            NOT_AVAILABLE = 4,
            NotValid = NOT_AVAILABLE,
            ERROR = 5,
            Error = ERROR,
            /// <summary>No valid reply to the status query.</summary>
            ANY_FAIL = 6,
        }
    }
}
