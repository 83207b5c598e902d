/*
 * Holds the X, Y and Z correction factors at one frequency and converts them to and from a
 * comma-separated text form. ToString writes f, x, y, z and the flag with the invariant culture,
 * and Parse reads that same form back. Equals and GetHashCode compare all five members.
 */
using System;
using System.Globalization;

namespace ProbeSpecs
{
    /// <summary>
    /// Correction factors of the three axes at one frequency (Hz). With greater_f_are_valid the
    /// factors also apply above f.
    /// </summary>
    public class ProbeCorrectionFactorAtFrequency
    {
        private const char SEPARATOR = ',';

        public long f { get; private set; }
        public float x { get; private set; }
        public float y { get; private set; }
        public float z { get; private set; }
        public bool greater_f_are_valid { get; private set; }

        /// <summary>No negative frequency or factor.</summary>
        public bool is_valid { get { return f >= 0 && x >= 0 && y >= 0 && z >= 0; } }

        public ProbeCorrectionFactorAtFrequency(long f, float x, float y, float z, bool greater_f_are_valid)
        {
            this.f = f;
            this.x = x;
            this.y = y;
            this.z = z;
            this.greater_f_are_valid = greater_f_are_valid;
        }

        /// <summary>
        /// Reads the ToString form "f,x,y,z,g" (invariant numbers, g is 1 or 0).
        /// </summary>
        public static bool Parse(string token, out ProbeCorrectionFactorAtFrequency factor)
        {
            factor = null;
            // A null token gives an empty array, so the length check fails and Parse returns false
            // instead of throwing.
            string[] parts = token == null ? new string[0] : token.Split(SEPARATOR);
            long f;
            float x, y, z;
            // Exactly five parts are needed, and each is trimmed first. For example, "1000000,
            // 1.02,0.98,1,1" gives f = 1000000 and greater_f_are_valid true. A flag other than "1"
            // or "0", an f with a fraction or exponent, or a sixth part makes Parse return false.
            // Negative values still parse, and is_valid then reports them.
            if (parts.Length == 5 &&
                long.TryParse(parts[0].Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out f) &&
                float.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
                float.TryParse(parts[2].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out y) &&
                float.TryParse(parts[3].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out z) &&
                (parts[4].Trim() == "1" || parts[4].Trim() == "0"))
            {
                factor = new ProbeCorrectionFactorAtFrequency(f, x, y, z, parts[4].Trim() == "1");
            }
            return factor != null;
        }

        public override string ToString()
        {
            // The "R" format writes enough digits for each float to be read back as the same
            // value.
            return string.Join(SEPARATOR.ToString(), new string[] {
                f.ToString(CultureInfo.InvariantCulture),
                x.ToString("R", CultureInfo.InvariantCulture),
                y.ToString("R", CultureInfo.InvariantCulture),
                z.ToString("R", CultureInfo.InvariantCulture),
                greater_f_are_valid ? "1" : "0" });
        }

        public override bool Equals(object obj)
        {
            ProbeCorrectionFactorAtFrequency other = obj as ProbeCorrectionFactorAtFrequency;
            return other != null && f == other.f && x == other.x && y == other.y && z == other.z &&
                   greater_f_are_valid == other.greater_f_are_valid;
        }

        public override int GetHashCode()
        {
            // y and z are shifted by different amounts, so swapping equal factors between axes
            // usually changes the hash.
            return f.GetHashCode() ^ x.GetHashCode() ^ (y.GetHashCode() << 1) ^ (z.GetHashCode() << 2) ^ greater_f_are_valid.GetHashCode();
        }
    }
}
