/*
 * Keeps a rolling history of spectra and paints it into a PictureBox, with one row per spectrum,
 * the newest at the top, and colour standing for amplitude. Process appends spectra.
 * RenderSpectrogram rescales the colours to the stored data, stores the scale in _min, _max and
 * _range, and grows the history to the picture height. RenderSpectrogramLegend paints a colour bar
 * from those stored values, so it only matches after a spectrogram render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace SMP2_reader
{
    class Spectrogram
    {
        double[] _fftLeft;
        bool _isTest;
        public bool IsDetectingEvents = false;
        public bool IsEventActive = false;
        /// <summary>
        /// Each element is a double[] spectrum; the oldest sits at index 0.
        /// </summary>
        ArrayList _fftLeftSpect = new ArrayList();

        /// <summary>
        /// Starts at 1, so only the latest spectrum is kept until RenderSpectrogram raises it to
        /// the picture height.
        /// </summary>
        int _maxHeightLeftSpect = 1;
        public double _min = Double.MaxValue;
        public double _max = Double.MinValue;
        public double _range; //peak
        public int AmplitudeThreshold = 16384;

        public Spectrogram()
        {
        }

        public Spectrogram(bool isTest)
        {
            _isTest = isTest;
        }

        /// <summary>
        /// Keeps a reference to the array, so it is stored as given and not copied; the oldest row
        /// is dropped once the limit is passed.
        /// </summary>
        public void Process(double[] _fft)
        {
            _fftLeft = _fft;
            _fftLeftSpect.Add(_fftLeft);
            if (_fftLeftSpect.Count > _maxHeightLeftSpect)
                _fftLeftSpect.RemoveAt(0);
        }

        /// <summary>
        /// Only the values are kept, in the dictionary's enumeration order; the keys are discarded.
        /// </summary>
        public void Process(Dictionary<double, double> _ftt)
        {
            double[] a = new double [_ftt.Count];
            int i = 0;
            foreach (KeyValuePair<double, double> kp in _ftt)
            {
                a[i++] = kp.Value;            
            }
            Process(a);
        }

        public void Clear(ref PictureBox pictureBox)
        {
            _fftLeftSpect.Clear();
            pictureBox.Image = null;
        }

        public void RenderSpectrogramLegend(ref PictureBox pictureBox)
        {

            if (pictureBox.Image == null)
                pictureBox.Image = new Bitmap(pictureBox.Width, pictureBox.Height);

            int width = pictureBox.Image.Width;
            int height = pictureBox.Image.Height;

            try
            {
                for (int y = 0; y < height; y++)
                {
                    // Maps the rows linearly from _min + _range at the top (y = 0) down towards
                    // _min at the bottom, coloured on a linear scale.
                    double val = _range * ((double)(height - y) / (double)(height)) + _min;
                    for (int x = 0; x < width; x++)
                    {
                        int[] i = GetColorRGB(_min, _max, _range, val, false);
                        ((Bitmap)pictureBox.Image).SetPixel(x, y, Color.FromArgb(i[0], i[1], i[2]));
                    }

                }
                pictureBox.Refresh();                
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        public void RenderSpectrogram(ref PictureBox pictureBox)
        {

            if (pictureBox.Image == null)
                pictureBox.Image = new Bitmap(pictureBox.Width, pictureBox.Height);


            int width = pictureBox.Image.Width;
            int height = pictureBox.Image.Height;

            double min = double.MaxValue;
            double max = double.MinValue;
            double range = 0;


            // The limit only grows: shrinking the picture keeps the larger history.
            if (height > _maxHeightLeftSpect)
                _maxHeightLeftSpect = height;


            for (int t = 0; t < _fftLeftSpect.Count; t++)
            {
                for (int i = 0; i < ((double[])_fftLeftSpect[t]).Length; i++)
                {
                    double amplitude = ((double[])_fftLeftSpect[t])[i];
                    if (min > amplitude)
                        min = amplitude;

                    if (max < amplitude)
                        max = amplitude;
                }
            }

            // A zero minimum is nudged to 0.00001 so the logarithmic colour scale below never
            // takes log10 of zero.
            if (min == 0)
                min = 0.00001;

            // Padding the limits to 90% and 115% keeps the extremes inside the colour scale; for
            // example, min 10 and max 100 become 9 and 115, a range of 106.
            min = min * 0.9;
            _min = min;

            max = max * 1.15;//115%
            _max = max;                    

            if (min < 0 || max < 0)
            {
                if (min < 0 && max < 0)
                    range = max - min;
                else
                    range = Math.Abs(min) + max;
            }
            else
            {
                range = max - min;
            }
            _range = range;
            
            try
            {
                for (int y = 0; y < height; y++)
                {
                    
                    if (y < _fftLeftSpect.Count)
                        for (int x = 0; x < width; x++)
                        {
                            // Row y shows the y-th newest spectrum. Columns sample bins at a
                            // stride of length/width taken from the latest spectrum; for example,
                            // 1024 bins across 256 pixels read every fourth bin.
                            double amplitude = ((double[])_fftLeftSpect[_fftLeftSpect.Count - y - 1])[(int)(((double)_fftLeft.Length / (double)width) * x)];
                            int[] i = GetColorRGB(min, max, range, amplitude, true);

                            ((Bitmap)pictureBox.Image).SetPixel(x, y, Color.FromArgb(i[0], i[1], i[2]));
                        }
                }
                pictureBox.Refresh();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

        }

        /// <summary>
        /// Scales an amplitude to 0–255. It returns 0 when the limits are unset or the range is
        /// zero. For non-negative data it uses 255 + 20·ln((amplitude − min)/range), clipped at 0.
        /// </summary>
        static int GetColor(double min, double max, double range, double amplitude)
        {
            double result;
            if (min != Double.NegativeInfinity &&
                min != Double.MaxValue &&
                max != Double.PositiveInfinity &&
                max != Double.MinValue &&
                range != 0)
            {
                if (min < 0 || max < 0)
                {
                    if (min < 0 && max < 0)
                        result = ((255.0 / range) * (Math.Abs(min) - (Math.Abs(amplitude))));
                    else
                        if (amplitude < 0)
                            result = ((255.0 / range) * (Math.Abs(min) - (Math.Abs(amplitude))));
                        else
                            result = ((255.0 / range) * (amplitude + (Math.Abs(min))));
                }
                else
                {
                    result = Math.Max(255.0 + 20.0 * Math.Log((amplitude - min) / range), 0.0);
                }
            }
            else
            {
                result = 0;
            }
            return ((int)result);
        }

        
        /// <summary>
        /// Turns an amplitude into a colour ramp. val is its position from 0 to 1 between min and
        /// max, and H = (1 − val)/0.2 splits this into five bands. For example, val 1 gives red,
        /// val 0.5 gives H 2.5 (green with blue 127), and val 0 gives black.
        /// </summary>
        static int[] GetColorRGB(double min, double max, double range, double amplitude, bool logarithmic)
        {
            int[] i = new int[3];

            double val;

            if (logarithmic)
                val = (Math.Log10(amplitude) - Math.Log10(min)) / (Math.Log10(max) - Math.Log10(min));
            else
                val = (amplitude - min) / (max - min);

            double H = (1 - val) / 0.2;
            int Hi = (int)Math.Floor(H);
            int f = (int)Math.Floor(255*(H - Hi));

            int red = 0;
            int grn = 0;
            int blu = 0;

            // Values outside 0–1 give Hi outside 0–5 and fall through the switch, leaving the
            // colour black.
            switch (Hi)
            {                
                case 0:
                    red = 255;
                    grn = f;
                    blu = 0;
                    break;
                case 1:
                    red = 255 - f;
                    grn = 255 ;
                    blu = 0;
                    break;
                case 2:
                    red = 0;
                    grn = 255;
                    blu = f;
                    break;
                case 3:
                    red = 0;
                    grn = 255 - f;
                    blu = 255;
                    break;
                 
                case 4:
                    red = 0;
                    grn = 0;
                    blu = 255 - f;
                    break;
                case 5:
                    red = 0;
                    grn = 0;
                    blu = 0;
                    break;
            }

            i[0] = red;
            i[2] = blu;
            i[1] = grn;
            return i;
        }

    }
}
