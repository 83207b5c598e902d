using System;
using System.Collections.Generic;

namespace Physics
{
    public delegate void NewSpectrumAddedHandler(Spectrum spectrum);

    /// <summary>
    /// Keeps the last max_spectra_to_average spectra and gives their per-bin quadratic average
    /// and max/min envelopes. The spectra held are expected to share one layout (see
    /// DataIsCompatible).
    /// </summary>
    public class SpectrumAverager
    {
        private readonly object _lock = new object();
        private readonly List<Spectrum> _spectra = new List<Spectrum>();
        private uint _max_spectra_to_average;
        private int _period_between_fft_ms;

        public event NewSpectrumAddedHandler OnnewSpectrumAdded;

        public SpectrumAverager(uint max_spectra_to_average)
        {
            _max_spectra_to_average = max_spectra_to_average;
        }

        public int spectrum_count { get { lock (_lock) { return _spectra.Count; } } }
        public int period_between_fft_ms { get { return _period_between_fft_ms; } }
        public uint max_spectra_to_average { get { return _max_spectra_to_average; } }

        /// <summary>
        /// Appends the newest spectrum, drops the oldest beyond the window (the newest is always
        /// kept) and raises OnnewSpectrumAdded.
        /// </summary>
        public void AddSpectrum(Spectrum s)
        {
            lock (_lock)
            {
                _spectra.Add(s);
                Trim();
            }
            NewSpectrumAddedHandler handler = OnnewSpectrumAdded;
            if (handler != null)
            {
                handler(s);
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _spectra.Clear();
            }
        }

        /// <summary>
        /// True if s has the layout of the spectra held (or none is held): same bin count, span,
        /// field, unit and axis.
        /// </summary>
        public bool DataIsCompatible(Spectrum s)
        {
            lock (_lock)
            {
                if (_spectra.Count == 0)
                {
                    return true;
                }
                Spectrum last = _spectra[_spectra.Count - 1];
                return s.bins.Count == last.bins.Count && s.f_start_hz == last.f_start_hz && s.f_end_hz == last.f_end_hz &&
                    s.field == last.field && s.unit == last.unit && s.axis == last.axis;
            }
        }

        public void SetAvgCount(uint n)
        {
            lock (_lock)
            {
                _max_spectra_to_average = n;
                Trim();
            }
        }

        public void SetPeriodBetweenFftMs(int ms)
        {
            _period_between_fft_ms = ms;
        }

        public bool GetLastSpectrum(out Spectrum s)
        {
            lock (_lock)
            {
                s = _spectra.Count > 0 ? _spectra[_spectra.Count - 1] : null;
            }
            return s != null;
        }

        /// <summary>Per bin sqrt(mean(v²)) over the window.</summary>
        public bool GetQuadraticAvg(out Spectrum s)
        {
            return Combine((acc, v) => acc + v * v, (acc, n) => Math.Sqrt(acc / n), true, out s);
        }

        public bool GetEnvelopeMax(out Spectrum s)
        {
            return Combine(Math.Max, (acc, n) => acc, false, out s);
        }

        public bool GetEnvelopeMin(out Spectrum s)
        {
            return Combine(Math.Min, (acc, n) => acc, false, out s);
        }

        // Folds the bins of all spectra held into one spectrum with the newest one's layout.
        // With from_zero the fold starts at 0, otherwise at the oldest spectrum's bins.
        private bool Combine(Func<double, double, double> fold, Func<double, int, double> finish, bool from_zero, out Spectrum s)
        {
            s = null;
            lock (_lock)
            {
                if (_spectra.Count == 0)
                {
                    return false;
                }
                Spectrum last = _spectra[_spectra.Count - 1];
                List<double> bins = new List<double>();
                for (int i = 0; i < last.bins.Count; i++)
                {
                    double acc = from_zero ? 0 : _spectra[0].bins[i];
                    for (int k = from_zero ? 0 : 1; k < _spectra.Count; k++)
                    {
                        acc = fold(acc, _spectra[k].bins[i]);
                    }
                    bins.Add(finish(acc, _spectra.Count));
                }
                s = new Spectrum(last.field, last.unit, last.f_start_hz, last.f_end_hz, bins, last.axis);
            }
            return true;
        }

        private void Trim()
        {
            int keep = (int)Math.Max(1u, Math.Min(_max_spectra_to_average, int.MaxValue));
            if (_spectra.Count > keep)
            {
                _spectra.RemoveRange(0, _spectra.Count - keep);
            }
        }
    }
}
