namespace GeoLoc
{
    /// <summary>
    /// One GPS fix. pdop is the dilution of precision (lower is better; float.MaxValue when
    /// unknown). Two fixes are equal when all their values are.
    /// </summary>
    public class GpsData
    {
        private readonly Coordinate _latitude;
        private readonly Coordinate _longitude;
        private readonly double _height_m;
        private readonly double _pdop;

        public GpsData(double lat, double lon, double height_m, Coordinate.InputFormat fmt, double pdop)
        {
            _latitude = new Coordinate(lat, fmt);
            _longitude = new Coordinate(lon, fmt);
            _height_m = height_m;
            _pdop = pdop;
        }

        /// <summary>A fix without altitude (height 0).</summary>
        public GpsData(double lat, double lon, Coordinate.InputFormat fmt, double pdop)
            : this(lat, lon, 0, fmt, pdop)
        {
        }

        public Coordinate latitude { get { return _latitude; } }
        public Coordinate longitude { get { return _longitude; } }
        public double height_m { get { return _height_m; } }

        public override bool Equals(object obj)
        {
            GpsData other = obj as GpsData;
            return !ReferenceEquals(other, null) &&
                _latitude.DD_dddddd_degrees == other._latitude.DD_dddddd_degrees &&
                _longitude.DD_dddddd_degrees == other._longitude.DD_dddddd_degrees &&
                _height_m == other._height_m && _pdop == other._pdop;
        }

        public override int GetHashCode()
        {
            return _latitude.DD_dddddd_degrees.GetHashCode() ^ (_longitude.DD_dddddd_degrees.GetHashCode() * 31) ^
                _height_m.GetHashCode() ^ _pdop.GetHashCode();
        }

        public static bool operator ==(GpsData a, GpsData b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(GpsData a, GpsData b)
        {
            return !(a == b);
        }
    }
}
