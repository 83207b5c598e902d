using System.Globalization;

namespace GeoLoc
{
    /// <summary>
    /// One latitude or longitude, kept in signed decimal degrees.
    /// </summary>
    public class Coordinate
    {
        /// <summary>
        /// Encoding of the raw number a coordinate is built from. The meter's replies (GET_SAMPLE,
        /// GET_FFT, GET_GPS_DATA) all give signed decimal degrees.
        /// </summary>
        public enum InputFormat
        {
            DD = 0,
            DecDouble = DD,
        }

        public enum StringFormat
        {
            /// <summary>"DD.dddddd°": signed decimal degrees, six decimals.</summary>
            DD_dddddd_degrees,
        }

        private readonly double _degrees;

        public Coordinate(double value, InputFormat format)
        {
            _degrees = value;
        }

        /// <summary>Signed decimal degrees (north and east positive).</summary>
        public double DD_dddddd_degrees { get { return _degrees; } }

        public string ToString(StringFormat format)
        {
            return _degrees.ToString("0.000000", CultureInfo.CurrentCulture) + "°";
        }
    }
}
