using Physics;

namespace ProbeSpecs
{
    /// <summary>
    /// One voltage per probe axis, all in the same unit.
    /// </summary>
    public class ProbeVoltages
    {
        public Voltage x { get; private set; }
        public Voltage y { get; private set; }
        public Voltage z { get; private set; }
        public Voltage.Unit unit { get; private set; }

        public ProbeVoltages(double x, double y, double z, Voltage.Unit unit)
        {
            this.x = new Voltage(x, unit);
            this.y = new Voltage(y, unit);
            this.z = new Voltage(z, unit);
            this.unit = unit;
        }

        /// <summary>
        /// Converts the three axes in place; true when all three were converted.
        /// </summary>
        public bool ConvertToUnit(Voltage.Unit new_unit)
        {
            bool converted = x.ConvertToUnit(new_unit) & y.ConvertToUnit(new_unit) & z.ConvertToUnit(new_unit);
            if (converted)
                unit = new_unit;
            return converted;
        }
    }
}
