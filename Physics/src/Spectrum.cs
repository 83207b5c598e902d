using System.Collections.Generic;
using System.Linq;

namespace Physics
{
    /// <summary>
    /// One FFT: bins in the default unit, evenly spread from f_start_hz (first bin) to f_end_hz
    /// (last bin). Two spectra are equal when all their data are.
    /// </summary>
    public class Spectrum
    {
        private readonly EmData.Field _field;
        private readonly FieldUnits.Units _unit;
        private readonly double _f_start_hz;
        private readonly double _f_end_hz;
        private readonly List<double> _bins;
        private readonly Geometry.Axis _axis;

        public Spectrum(EmData.Field field, FieldUnits.Units unit, double f_start_hz, double f_end_hz, List<double> bins, Geometry.Axis axis)
        {
            _field = field;
            _unit = unit;
            _f_start_hz = f_start_hz;
            _f_end_hz = f_end_hz;
            _bins = bins == null ? new List<double>() : new List<double>(bins);
            _axis = axis;
        }

        /// <summary>
        /// False for a missing span (-1) or no bins. Several bins need a span that grows.
        /// </summary>
        public bool is_valid
        {
            get
            {
                return _bins.Count > 0 && _f_start_hz >= 0 &&
                    (_bins.Count == 1 ? _f_end_hz >= _f_start_hz : _f_end_hz > _f_start_hz);
            }
        }

        public Geometry.Axis axis { get { return _axis; } }

        internal EmData.Field field { get { return _field; } }
        internal FieldUnits.Units unit { get { return _unit; } }
        internal double f_start_hz { get { return _f_start_hz; } }
        internal double f_end_hz { get { return _f_end_hz; } }
        internal List<double> bins { get { return _bins; } }

        /// <summary>
        /// Frequency (Hz) to value, in ascending frequency. Frequencies are taken at float
        /// precision, so a cursor frequency the meter sends as a float finds its bin.
        /// </summary>
        public bool GetFreqValuePairs(out Dictionary<double, double> hz_to_value)
        {
            hz_to_value = new Dictionary<double, double>();
            if (!is_valid)
            {
                return false;
            }
            double step = _bins.Count > 1 ? (_f_end_hz - _f_start_hz) / (_bins.Count - 1) : 0;
            for (int i = 0; i < _bins.Count; i++)
            {
                hz_to_value[(double)(float)(_f_start_hz + i * step)] = _bins[i];
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            Spectrum other = obj as Spectrum;
            return !ReferenceEquals(other, null) && _field == other._field && _unit == other._unit &&
                _f_start_hz == other._f_start_hz && _f_end_hz == other._f_end_hz &&
                _axis == other._axis && _bins.SequenceEqual(other._bins);
        }

        public override int GetHashCode()
        {
            return _f_start_hz.GetHashCode() ^ _f_end_hz.GetHashCode() ^ _bins.Count ^ ((int)_unit << 8) ^ ((int)_axis << 16);
        }

        public static bool operator ==(Spectrum a, Spectrum b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Spectrum a, Spectrum b)
        {
            return !(a == b);
        }
    }
}
