namespace Physics
{
    /// <summary>
    /// One field sample: total and per-axis values in the default unit.
    /// </summary>
    public class FieldValue
    {
        private double _total, _x, _y, _z;
        private FieldUnits.Units _unit;

        private FieldValue() { }

        public static FieldValue NewSample(double total, double x, double y, double z, FieldUnits.Units unit,
                                           EmData.DetectorType detector, EmData.Filtering filtering)
        {
            FieldValue v = new FieldValue();
            v._total = total;
            v._x = x;
            v._y = y;
            v._z = z;
            v._unit = unit;
            return v;
        }

        public double total { get { return _total; } }
        public double x { get { return _x; } }
        public double y { get { return _y; } }
        public double z { get { return _z; } }
        public FieldUnits.Units unit { get { return _unit; } }
    }
}
