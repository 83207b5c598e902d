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
        /// Rescales the value to the given unit and keeps that unit. False for an unknown unit,
        /// leaving the voltage unchanged.
        /// </summary>
        public bool ConvertToUnit(Unit unit)
        {
            int from, to;
            if (!GetExponent(_unit, out from) || !GetExponent(unit, out to))
            {
                return false;
            }
            _value = Scale(_value, from - to);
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
            int exponent;
            GetExponent(_unit, out exponent);
            return Scale(_value, exponent);
        }

        // value * 10^exponent, dividing for negative exponents to keep 5000 mV at exactly 5 V
        private static double Scale(double value, int exponent)
        {
            return exponent >= 0 ? value * Math.Pow(10, exponent) : value / Math.Pow(10, -exponent);
        }

        // the unit as a power of ten of volts
        private static bool GetExponent(Unit unit, out int exponent)
        {
            switch (unit)
            {
                case Unit.V:
                    exponent = 0;
                    return true;
                case Unit.mV:
                    exponent = -3;
                    return true;
                default:
                    exponent = 0;
                    return false;
            }
        }
    }
}
