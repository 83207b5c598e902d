using ProbeSpecs;
using System;
using System.Text;

namespace SMP2_reader
{
    /// <summary>
    /// Manages the availability of the Max Hold column
    /// </summary>
    class MaxHoldColumn
    {
        bool _is_max_hold;
        Firmware.FwVersionNumber _fw;

        /// <summary>
        /// -1 for the non-MH constructor, 0 for old firmware, otherwise the log interval in
        /// seconds.
        /// </summary>
        public float _max_hold_len_s { get; set; }

        /// <summary>
        /// Returns whether this is a MH probe, regardless of FW version or SD card content
        /// </summary>
        public bool enabled { get { return _is_max_hold; } }

        /// <summary>
        /// New instance for a non MH probe
        /// </summary>
        /// <param name="is_max_hold_"></param>
        public MaxHoldColumn(bool is_max_hold_)
        {
            _is_max_hold = is_max_hold_;
            _max_hold_len_s = -1; // Not relevant for non-MH probes
        }

        /// <summary>
        /// New instance for a MH probe
        /// </summary>
        /// <param name="is_max_hold_"></param>
        /// <param name="log_interval_s"></param>
        /// <param name="fw"></param>
        public MaxHoldColumn(bool is_max_hold_, float log_interval_s, Firmware.FwVersionNumber fw)
        {
            _is_max_hold = is_max_hold_;

            // A duration is kept only on firmware that supports the max-hold length; _fw stays
            // null otherwise, and ToString then falls back to the yes label.
            if (is_max_hold_ && fw >= Smp.Smp2Specs.FEATURE_MAX_HOLD_LENGTH)
            {
                // New FW: '60sec'
                _max_hold_len_s = log_interval_s;
                _fw = fw;
            }
            else
            {
                // Old FW: 'On', not relevant value
                _max_hold_len_s = 0;
            }
        }

        override public string ToString()
        {
            return ToStringCustomLabels(Properties.Resources.yes, Properties.Resources.no);
        }

        /// <summary>
        /// Same as ToString but the client provides the translations for "yes" and "no"
        /// This is done to support asynchronous queries where the translations can not be fetched in this worker thread
        /// </summary>
        /// <param name="text_yes"></param>
        /// <param name="text_no"></param>
        /// <returns></returns>
        public string ToStringCustomLabels(string text_yes, string text_no)
        {
            StringBuilder s = new StringBuilder();

            if (_is_max_hold)
            {
                // Lengths of 1 s or less print the yes label. For example, 60 s becomes a TimeSpan
                // of 60000 ms before formatting.
                if (_fw != null && _fw >= Smp.Smp2Specs.FEATURE_MAX_HOLD_LENGTH &&  _max_hold_len_s > 1)
                {
                    // New FW: '60sec'
                    s.Append(Utils.StringUtils.FormatTimeSpan(
                        new TimeSpan(0, 0, 0, 0, (int)(1000.0f * _max_hold_len_s)), 0));
                }
                else
                {
                    // Old FW: 'On'
                    s.Append(text_yes);
                }
            }
            else
            {
                s.Append(text_no);
            }
           
            return s.ToString();
        }
    }
}
