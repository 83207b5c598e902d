/*
 * For one gain value, keeps an offset and a noise voltage triple that are built in the same unit.
 * Serialize briefly switches both triples to milli to write "gain;x;y;z;nx;ny;nz;" and then
 * restores the unit it read from avg. Parse reads that layout back and always assumes milli.
 * ConvertToUnit moves both triples together.
 */
using System;
using Physics;
using System.Globalization;

namespace ProbeSpecs
{
    /// <summary>
    /// Storage class to contains one pair of average and noise voltages for one given gain.
    /// </summary>
    public class ProbeOffsetPerGain
    {
        private uint _gain;
        /// <summary>
        /// The offset triple; it is exposed as avg.
        /// </summary>
        private ProbeVoltages _offset;
        private ProbeVoltages _noise;

        public uint gain { get { return _gain; } }
        public ProbeVoltages avg { get { return _offset; } }
        public ProbeVoltages noise { get { return _noise; } }

        public ProbeOffsetPerGain(uint gain_, double offset_x, double offset_y, double offset_z,
                                              double noise_x, double noise_y, double noise_z, Voltage.Unit unit_)
        {
            _gain = gain_;
            _offset = new ProbeVoltages(offset_x, offset_y, offset_z, unit_);
            _noise = new ProbeVoltages(noise_x, noise_y, noise_z, unit_);
        }

        public bool ConvertToUnit(Voltage.Unit new_unit)
        {
            // With &&, the noise triple is converted only if the offset conversion succeeded, and
            // true requires both to succeed.
            return (_offset.ConvertToUnit(new_unit) && _noise.ConvertToUnit(new_unit));
        }

        public string Serialize()
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            // Only avg's unit is saved, and noise is restored to that same unit afterwards. The
            // object is changed while this runs, and the results of both conversions are ignored.
            Voltage.Unit crt_unit = avg.unit;
            ConvertToUnit(Voltage.Unit.milli);
            // Example: gain 2, offsets 1.5, -0.2, 0 mV and noise 0.01 on each axis give
            // "2;1.5;-0.2;0;0.01;0.01;0.01;".
            s.Append(gain);
            s.Append(';');
            s.Append(avg.x.value.ToString(CultureInfo.InvariantCulture));
            s.Append(';');
            s.Append(avg.y.value.ToString(CultureInfo.InvariantCulture));
            s.Append(';');
            s.Append(avg.z.value.ToString(CultureInfo.InvariantCulture));
            s.Append(';');
            s.Append(noise.x.value.ToString(CultureInfo.InvariantCulture));
            s.Append(';');
            s.Append(noise.y.value.ToString(CultureInfo.InvariantCulture));
            s.Append(';');
            s.Append(noise.z.value.ToString(CultureInfo.InvariantCulture));
            s.Append(';');
            ConvertToUnit(crt_unit);
            return (s.ToString());
        }

        public static bool Parse(string str, out ProbeOffsetPerGain offset)
        {
            bool created = false;
            offset = null;
            if (!string.IsNullOrEmpty(str))
            {
                // RemoveEmptyEntries drops the trailing empty token that Serialize leaves. Tokens
                // after the seventh are ignored, and fewer than seven leave offset null and return
                // false.
                string[] tokens = str.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length >= 7)
                {
                    uint gain = 0; 
                    double avg_x = 0, avg_y = 0, avg_z = 0;
                    double noise_x = 0, noise_y = 0, noise_z = 0;
                    // A leading sign is allowed: offsets written by Serialize can be negative.
                    created = (UInt32.TryParse(tokens[0].Trim(), out gain) &&
                               Double.TryParse(tokens[1].Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out avg_x) && 
                               Double.TryParse(tokens[2].Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out avg_y) && 
                               Double.TryParse(tokens[3].Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out avg_z) &&
                               Double.TryParse(tokens[4].Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out noise_x) &&
                               Double.TryParse(tokens[5].Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out noise_y) &&
                               Double.TryParse(tokens[6].Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out noise_z));

                    // The unit is fixed to milli because Serialize always writes milli values.
                    if (created) offset = new ProbeOffsetPerGain(gain, avg_x, avg_y, avg_z, noise_x, noise_y, noise_z, Voltage.Unit.milli);
                }
            }
            return created;
        }
    }
}
