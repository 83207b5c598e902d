namespace ProbeSpecs
{
    /// <summary>
    /// Specs shared by the WP10 FFT probes used with the 400k expansion board.
    /// </summary>
    public static class WP10_common
    {
        /// <summary>
        /// FFT averaging; the number is the avg code of EXP400K_AVG and of the fft_avg status
        /// (0 off, 1-3 rising averaging, 3 also the max hold the board reports as its highest code).
        /// </summary>
        public enum FFTAvg
        {
            _1 = 0,
            NA = _1,
            AVERAGE_OFF = _1,
            LINEAR = _1,
            NoMaxHold = _1,
            _2 = 1,
            low = _2,
            _4 = 2,
            med = _4,
            _8 = 3,
            high = _8,
            MAXHOLD = _8,
            MaxHold = _8,
            Max = _8,
        }

        /// <summary>Probe filter; the number is the filter in Hz (0 unknown).</summary>
        public enum Filter
        {
            NA = 0,
            F1 = 1,
            hz1 = F1,
            FILTER_1Hz = F1,
            OneHz = F1,
            F10 = 10,
            hz10 = F10,
            FILTER_10Hz = F10,
            TenHz = F10,
            F25 = 25,
            hz25 = F25,
            FILTER_25Hz = F25,
            TwentyFiveHz = F25,
            F100 = 100,
            hz100 = F100,
            FILTER_100Hz = F100,
            OneHundredHz = F100,
        }

        /// <summary>
        /// Width in Hz of one FFT bin: the span (kHz) spread over the bins.
        /// </summary>
        public static double getBinResolution(int span, int samples)
        {
            return span * 1000.0 / samples;
        }
    }
}
