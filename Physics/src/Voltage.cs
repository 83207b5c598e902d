using System;
using System.Globalization;

namespace Physics
{
    /// <summary>
    /// A voltage with its unit. Comparisons take the unit into account.
    /// </summary>
    public class Voltage
    {
        public enum Unit
        {
            V,
            mV,

            milli = mV,
            MilliVolt = mV,
        }

        private double _value;
        private Unit _unit;

        public Voltage(double value, Unit unit)
        {
            _value = value;
            _unit = unit;
        }

        public double value { get { return _value; } }

        /// <summary>
        /// Rescales the value to the given unit and keeps that unit. Always true.
        /// </summary>
        public bool ConvertToUnit(Unit unit)
        {
            _value = Scale(_value, Exponent(_unit) - Exponent(unit));
            _unit = unit;
            return true;
        }

        public static bool operator <(Voltage a, Voltage b)
        {
            return a.InVolts() < b.InVolts();
        }

        public static bool operator >(Voltage a, Voltage b)
        {
            return a.InVolts() > b.InVolts();
        }

        public override string ToString()
        {
            return _value.ToString(CultureInfo.CurrentCulture) + " " + (_unit == Unit.mV ? "mV" : "V");
        }

        private double InVolts()
        {
            return Scale(_value, Exponent(_unit));
        }

        // value * 10^exponent, dividing for negative exponents to keep 5000 mV at exactly 5 V
        private static double Scale(double value, int exponent)
        {
            return exponent >= 0 ? value * Math.Pow(10, exponent) : value / Math.Pow(10, -exponent);
        }

        // the unit as a power of ten of volts
        private static int Exponent(Unit unit)
        {
            return unit == Unit.mV ? -3 : 0;
        }
    }
}
