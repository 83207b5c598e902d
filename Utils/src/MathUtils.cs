using System;
using System.Collections.Generic;

namespace Utils
{
    public static class MathUtils
    {
        /// <summary>True when |a - b| &lt; 10^-decimals.</summary>
        public static bool DoublesMatch(double a, double b, int decimals)
        {
            return Math.Abs(a - b) < Math.Pow(10, -decimals);
        }

        /// <summary>True when a and b are equal after rounding both to decimals places.</summary>
        public static bool DoublesMatchToDecimalRounded(double a, double b, int decimals)
        {
            return Math.Round(a, decimals) == Math.Round(b, decimals);
        }
    }

    /// <summary>Doubles are equal when they round to the same value at the given decimals.</summary>
    public class DoubleComparer : IEqualityComparer<double>
    {
        private readonly int _decimals;

        public DoubleComparer(int decimals)
        {
            _decimals = decimals;
        }

        public bool Equals(double a, double b)
        {
            return MathUtils.DoublesMatchToDecimalRounded(a, b, _decimals);
        }

        public int GetHashCode(double value)
        {
            return Math.Round(value, _decimals).GetHashCode();
        }
    }

    public static class MeassureUtils
    {
        public static double HeightInMeterFromFeet(double feet)
        {
            return feet * 0.3048;
        }
    }

    public static class OsUtils
    {
        public static string GetUserFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }
    }
}
