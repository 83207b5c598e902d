/*
 * Holds a frequency range f_min..f_max and an ordered list of correction factors, each tied to a
 * frequency. ToString writes "f_min;f_max;factor;...;", and Parse reads that layout back by
 * splitting on ';'. Parse sends every token after the first two to
 * ProbeCorrectionFactorAtFrequency.Parse. is_valid checks the range and that the factor
 * frequencies rise strictly within it. Equality compares the bounds through MathUtils.DoublesMatch
 * and the factor lists in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utils;

namespace ProbeSpecs
{
    public class ProbeCorrectionFactors
    {
        private long _f_min, _f_max;

        public bool is_valid
        {
            // True only when 0 <= f_min < f_max, at least one factor exists, and each factor is
            // valid, inside the range and above the previous one. For range 100..1000, factors at
            // 100, 500, 900 pass, while 100, 500, 500 fail on the repeat. last_f starts at -1, so
            // a first factor at 0 passes that check.
            get
            {
                bool valid = false;
                // With f_min at -1 the first test fails before factors.Count is read, so the Parse
                // failure placeholder with a null list yields false.
                if (f_min >= 0 && f_max >= 0 && f_min < f_max && factors.Count > 0)
                {
                    float last_f = -1;
                    foreach (ProbeCorrectionFactorAtFrequency cf in factors)
                    {
                        float crt_f = cf.f;
                        if (cf.is_valid && crt_f >= f_min && crt_f <= f_max && crt_f > last_f)
                        {
                            valid = true;
                            last_f = cf.f;
                        }
                        else
                        {
                            valid = false;
                            break;
                        }
                    }
                }
                return valid;
            }
        }
        
        public long f_min { get { return _f_min; } }
        public long f_max { get { return _f_max; } }
        public List<ProbeCorrectionFactorAtFrequency> factors { get { return _factors; } }

        private List<ProbeCorrectionFactorAtFrequency> _factors = new List<ProbeCorrectionFactorAtFrequency>();

        public ProbeCorrectionFactors(long f_min, long f_max, List<ProbeCorrectionFactorAtFrequency> factors)
        {
            _f_min = f_min;
            _f_max = f_max;
            // Keeps the caller's list reference rather than a new list.
            _factors = factors;
        }

        public static bool operator ==(ProbeCorrectionFactors pcf1, ProbeCorrectionFactors pcf2)
        {
            bool match = false;
            if (ReferenceEquals(pcf1, null) && ReferenceEquals(pcf2, null)) match = true;
            else if (ReferenceEquals(pcf1, null) || ReferenceEquals(pcf2, null)) match = false;
            else match = (MathUtils.DoublesMatch((double)pcf1.f_max, (double)pcf2.f_max, 4) &&
                          MathUtils.DoublesMatch((double)pcf1.f_min, (double)pcf2.f_min, 4) &&
                          pcf1.factors.SequenceEqual(pcf2.factors));
            return match;
        }

        public static bool operator !=(ProbeCorrectionFactors pcf1, ProbeCorrectionFactors pcf2)
        {
            return !(pcf1 == pcf2);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;
            ProbeCorrectionFactors other = (ProbeCorrectionFactors)obj;
            return (this == other);
        }

        public override int GetHashCode()
        {
            throw new NotImplementedException("Sorry, Don't know what GetHashCode should do for this class");
        }

        public static bool Parse(string str, out ProbeCorrectionFactors pcf)
        {
            bool created = false;
            // On failure pcf is not null but a placeholder with bounds -1 and no factor list.
            pcf = pcf = new ProbeCorrectionFactors(-1, -1, null);
            if (str != null)
            {
                string[] tokens = str.Split(new char[] { ';' });
                // Fewer than three tokens means no factor slot, so Parse fails. "100;1000;" gives
                // three tokens, but the last is empty, so the factor parse still fails.
                if (tokens.Length >= 3)
                {
                    long f_min = -1, f_max = -1;
                    List<ProbeCorrectionFactorAtFrequency> factors = null;
                    // Short-circuit order: a bad f_min skips everything after it, and the factor
                    // tokens are read only when both bounds parse as long.
                    created = (long.TryParse(tokens[0], out f_min) && long.TryParse(tokens[1], out f_max) && ParseCorrectionFactorAtFrequencies(tokens, out factors));
                    if (created)
                    {
                        pcf = new ProbeCorrectionFactors(f_min, f_max, factors);
                    }
                }
            }
            return created;
        }

        public override string ToString()
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            str.Append(f_min.ToString());
            str.Append(";");
            str.Append(f_max.ToString());
            str.Append(";");
            foreach (ProbeCorrectionFactorAtFrequency factor in factors)
            {
                str.Append(factor.ToString());
                str.Append(";");
            }
            return str.ToString();
        }

        private static bool ParseCorrectionFactorAtFrequencies(string[] tokens, out List<ProbeCorrectionFactorAtFrequency> factors)
        {
            // Starts false, so it returns true only if at least one non-empty token is found and
            // every non-empty token parses. Empty tokens, such as the one after ToString's
            // trailing ';', are skipped. The first bad token stops the loop with false.
            bool success = false;
            factors = new List<ProbeCorrectionFactorAtFrequency>();
            for (int i = 2; i < tokens.Length; i++)
            {
                if (!string.IsNullOrEmpty(tokens[i]))
                {
                    ProbeCorrectionFactorAtFrequency cf = null;
                    if (ProbeCorrectionFactorAtFrequency.Parse(tokens[i], out cf))
                    {
                        success = true;
                        factors.Add(cf);
                    }
                    else
                    {
                        success = false;
                        break;
                    }
                }
            }
            return success;
        }
    }
}
