namespace ProbeSpecs
{
    /// <summary>
    /// Gain of the probe: the fixed level in use (-1 for auto or unknown), how many levels the
    /// probe has, and the mode.
    /// </summary>
    public class ProbeGain
    {
        public int level { get; private set; }
        public int level_count { get; private set; }
        public Probes.GainMode mode { get; private set; }

        /// <summary>Unknown gain.</summary>
        public ProbeGain() : this(-1, 0, Probes.GainMode.None)
        {
        }

        public ProbeGain(int level, int level_count, Probes.GainMode mode)
        {
            this.level = level;
            this.level_count = level_count;
            this.mode = mode;
        }

        /// <summary>
        /// The level, where a gain stands for the selected item of a list of levels.
        /// </summary>
        public static implicit operator int(ProbeGain gain)
        {
            return gain.level;
        }
    }
}
