using System;

namespace Physics
{
    /// <summary>
    /// Units of field values. Raw samples, averages, limits and spectrum bins are kept in the
    /// default unit of their field: V/m for the electric field, µT for the magnetic field. Units
    /// of one family are converted from that default; W/m² is the far-field power density of a
    /// V/m value (E²/Z0), A/m the H of a µT value (B/µ0).
    /// </summary>
    public static class FieldUnits
    {
        /// <summary>
        /// The numbers are the meter's unit codes (replies, Conf table, Measures.unit_id): 0 is the
        /// default when a tag is missing, and the E-unit list box writes its index 0 (V/m) or
        /// 1 (W/m²). nat / default_dou_field is no unit: values stay as they are.
        /// </summary>
        public enum Units
        {
            nat = -1,
            V_m = 0,
            W_m2 = 1,
            uT = 2,
            A_m = 3,
            uA = 4,
            nano_Tesla = 5,
            pico_Tesla = 6,
            Gauss = 7,
            mili_Gauss = 8,

            default_dou_field = nat,
            V_per_m = V_m,
            VOLTS_PER_METER = V_m,
            Flux = W_m2,
            LinearFlux = W_m2,
            micro_Tesla = uT,
            MICROTESLAS = uT,
            A_per_m = A_m,
        }

        /// <summary>Free-space impedance, ohm.</summary>
        private const double Z0 = 376.730313668;
        /// <summary>µ0 in µT per A/m.</summary>
        private const double MU0_UT = 1.25663706212;

        public static double convertFieldFromDefaultUnit(double value, Units unit)
        {
            switch (unit)
            {
                case Units.W_m2:
                    return value * value / Z0;
                case Units.A_m:
                    return value / MU0_UT;
                case Units.uA:
                    return value / MU0_UT * 1e6;
                case Units.nano_Tesla:
                    return value * 1e3;
                case Units.pico_Tesla:
                    return value * 1e6;
                case Units.Gauss:
                    return value / 100;
                case Units.mili_Gauss:
                    return value * 10;
                default:
                    return value;
            }
        }

        /// <summary>
        /// Inverse of convertFieldFromDefaultUnit: a value in the given unit back to V/m (E units)
        /// or µT (H units).
        /// </summary>
        public static double convertFieldToVmorUt(double value, Units unit)
        {
            switch (unit)
            {
                case Units.W_m2:
                    return Math.Sqrt(value * Z0);
                case Units.A_m:
                    return value * MU0_UT;
                case Units.uA:
                    return value / 1e6 * MU0_UT;
                case Units.nano_Tesla:
                    return value / 1e3;
                case Units.pico_Tesla:
                    return value / 1e6;
                case Units.Gauss:
                    return value * 100;
                case Units.mili_Gauss:
                    return value / 10;
                default:
                    return value;
            }
        }

        public static string GetUnitString(Units unit)
        {
            switch (unit)
            {
                case Units.V_m:
                    return "V/m";
                case Units.W_m2:
                    return "W/m²";
                case Units.uT:
                    return "µT";
                case Units.A_m:
                    return "A/m";
                case Units.uA:
                    return "µA/m";
                case Units.nano_Tesla:
                    return "nT";
                case Units.pico_Tesla:
                    return "pT";
                case Units.Gauss:
                    return "G";
                case Units.mili_Gauss:
                    return "mG";
                case Units.nat:
                    return "";
                default:
                    return "?";
            }
        }

        /// <summary>
        /// Inverse of GetUnitString; false for a text no unit gives.
        /// </summary>
        public static bool GetUnitByString(string text, out Units unit)
        {
            foreach (Units u in Enum.GetValues(typeof(Units)))
            {
                if (GetUnitString(u) == text)
                {
                    unit = u;
                    return true;
                }
            }
            unit = Units.nat;
            return false;
        }

        /// <summary>
        /// Rounds for display to three significant digits, keeping every integer digit: 1234.5
        /// gives 1235, 61.37 gives 61.4 and 0.012345 gives 0.0123.
        /// </summary>
        public static double RoundDecimalsGivenValue(double value)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            int decimals = 2 - (int)Math.Floor(Math.Log10(Math.Abs(value)));
            return Math.Round(value, Math.Min(15, Math.Max(0, decimals)));
        }

        /// <summary>
        /// True for the physical units (those of a field family).
        /// </summary>
        public static bool IsAbsoluteUnit(Units unit)
        {
            EmData.Field field;
            return GetFieldByUnit(unit, out field);
        }

        /// <summary>
        /// Display unit for a raw limit: the field's default unit, or W/m² for the decimal
        /// (flux) magnitude of the E field. False when the pair has none.
        /// </summary>
        public static bool GetDefaultUnit(EmData.Field field, EmData.Magnitude magnitude, out Units unit)
        {
            unit = Units.nat;
            if (field == EmData.Field.E)
            {
                unit = magnitude == EmData.Magnitude.Decimal ? Units.W_m2 : Units.V_m;
                return magnitude != EmData.Magnitude.Peak;
            }
            if (field == EmData.Field.H && magnitude != EmData.Magnitude.Decimal && magnitude != EmData.Magnitude.Peak)
            {
                unit = Units.uT;
                return true;
            }
            return false;
        }

        public static bool GetFieldByUnit(Units unit, out EmData.Field field)
        {
            switch (unit)
            {
                case Units.V_m:
                case Units.W_m2:
                    field = EmData.Field.E;
                    return true;
                case Units.uT:
                case Units.A_m:
                case Units.uA:
                case Units.nano_Tesla:
                case Units.pico_Tesla:
                case Units.Gauss:
                case Units.mili_Gauss:
                    field = EmData.Field.H;
                    return true;
                default:
                    field = EmData.Field.E;
                    return false;
            }
        }
    }
}
