using System;
using System.Collections.Generic;
using Physics;

namespace ProbeSpecs
{
    /// <summary>
    /// The frequency curve of one limit for one field. Values are kept in the default field units
    /// (V/m for E, µT for H) and converted with FieldUnits on the way out.
    /// </summary>
    public class LimitDefinition
    {
        /// <summary>value = k * (f / f_unit)^exp on f_lo &lt; f &lt;= f_hi (Hz); the first segment
        /// also holds its lower edge.</summary>
        private class Segment
        {
            public double f_lo, f_hi, k, f_unit, exp;
            public Segment(double f_lo, double f_hi, double k, double f_unit, double exp)
            {
                this.f_lo = f_lo; this.f_hi = f_hi; this.k = k; this.f_unit = f_unit; this.exp = exp;
            }
        }

        private const double HZ = 1, KHZ = 1e3, MHZ = 1e6;

        // GB 8702-2014, public exposure: E in V/m.
        private static readonly Segment[] GB8702_E =
        {
            new Segment(1 * HZ, 25 * HZ, 8000, HZ, 0),
            new Segment(25 * HZ, 2.9 * KHZ, 200, KHZ, -1),
            new Segment(2.9 * KHZ, 57 * KHZ, 70, HZ, 0),
            new Segment(57 * KHZ, 100 * KHZ, 4000, KHZ, -1),
            new Segment(100 * KHZ, 3 * MHZ, 40, HZ, 0),
            new Segment(3 * MHZ, 30 * MHZ, 67, MHZ, -0.5),
            new Segment(30 * MHZ, 3000 * MHZ, 12, HZ, 0),
            new Segment(3000 * MHZ, 15000 * MHZ, 0.22, MHZ, 0.5),
            new Segment(15000 * MHZ, 300000 * MHZ, 27, HZ, 0),
        };

        // GB 8702-2014, public exposure: B in µT.
        private static readonly Segment[] GB8702_B =
        {
            new Segment(1 * HZ, 8 * HZ, 40000, HZ, -2),
            new Segment(8 * HZ, 25 * HZ, 5000, HZ, -1),
            new Segment(25 * HZ, 1.2 * KHZ, 5, KHZ, -1),
            new Segment(1.2 * KHZ, 2.9 * KHZ, 4.1, HZ, 0),
            new Segment(2.9 * KHZ, 100 * KHZ, 12, KHZ, -1),
            new Segment(100 * KHZ, 3 * MHZ, 0.12, HZ, 0),
            new Segment(3 * MHZ, 30 * MHZ, 0.21, MHZ, -0.5),
            new Segment(30 * MHZ, 3000 * MHZ, 0.04, HZ, 0),
            new Segment(3000 * MHZ, 15000 * MHZ, 0.00074, MHZ, 0.5),
            new Segment(15000 * MHZ, 300000 * MHZ, 0.092, HZ, 0),
        };

        private readonly EmData.Field _field;
        private readonly Segment[] _segments;

        private LimitDefinition(EmData.Field field, Segment[] segments)
        {
            _field = field;
            _segments = segments;
        }

        /// <summary>
        /// The curve of the limit for the field; false when this library has none. Only GB 8702
        /// (also used for GB/T 37130) is tabulated: the PSA limit tables are not available here.
        /// </summary>
        public static bool GetDefinition(Limit.Id limit, EmData.Field field, out LimitDefinition definition)
        {
            definition = null;
            if (limit == Limit.Id.GuideLines_gb8702)
            {
                if (field == EmData.Field.E)
                    definition = new LimitDefinition(field, GB8702_E);
                else if (field == EmData.Field.H)
                    definition = new LimitDefinition(field, GB8702_B);
            }
            return definition != null;
        }

        /// <summary>
        /// The curve sampled from f_min_hz every f_step_hz up to f_max_hz, in units; points where the
        /// curve has no value are left out. False when nothing could be given in that unit.
        /// </summary>
        public static bool GetValues(Limit.Id limit, FieldUnits.Units units, double f_min_hz, double f_max_hz, double f_step_hz, out Dictionary<double, double> values)
        {
            values = new Dictionary<double, double>();
            EmData.Field field;
            LimitDefinition definition;
            if (FieldUnits.GetFieldByUnit(units, out field) && GetDefinition(limit, field, out definition))
            {
                int steps = f_step_hz > 0 ? (int)Math.Floor((f_max_hz - f_min_hz) / f_step_hz + 1e-9) : 0;
                for (int i = 0; i <= steps; i++)
                {
                    double f = f_min_hz + i * f_step_hz;
                    double value;
                    if (definition.GetValueAtFreq(f, units, out value))
                        values[f] = value;
                }
            }
            return values.Count > 0;
        }

        /// <summary>
        /// True when the curve exists for the field somewhere in [f_min_hz, f_max_hz]; frequencies
        /// outside the curve then have no value.
        /// </summary>
        public bool IsDefined(EmData.Field field, double f_min_hz, double f_max_hz)
        {
            return field == _field && f_max_hz >= _segments[0].f_lo && f_min_hz <= _segments[_segments.Length - 1].f_hi;
        }

        /// <summary>
        /// The limit at freq_hz in units. False outside the curve, or for a unit that is not an
        /// absolute unit of this field.
        /// </summary>
        public bool GetValueAtFreq(double freq_hz, FieldUnits.Units units, out double value)
        {
            value = 0;
            EmData.Field unit_field;
            if (!FieldUnits.IsAbsoluteUnit(units) || !FieldUnits.GetFieldByUnit(units, out unit_field) || unit_field != _field)
                return false;

            for (int i = 0; i < _segments.Length; i++)
            {
                Segment s = _segments[i];
                if (freq_hz <= s.f_hi && (freq_hz > s.f_lo || (i == 0 && freq_hz == s.f_lo)))
                {
                    value = FieldUnits.convertFieldFromDefaultUnit(s.k * Math.Pow(freq_hz / s.f_unit, s.exp), units);
                    return true;
                }
            }
            return false;
        }
    }
}
