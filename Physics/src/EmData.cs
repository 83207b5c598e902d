namespace Physics
{
    /// <summary>
    /// Codes describing electromagnetic field data. Several members are other spellings of one
    /// value (aliases); Field and Filtering are cast from the meter's integer codes.
    /// </summary>
    public static class EmData
    {
        public enum Field
        {
            E = 0,
            H = 1,

            ELECTRIC = E,
            MAGNETIC = H,
        }

        /// <summary>
        /// Static (DC) / variable (AC) filtering of the probe. STATIC_VARIABLE is both together.
        /// </summary>
        public enum Filtering
        {
            GND = 0,
            STATIC = 1,
            VARIABLE = 2,
            STATIC_VARIABLE = STATIC | VARIABLE,

            Static = STATIC,
            NON_VARIABLE_CURRENTS = STATIC,
            DC = STATIC,
            DC_FIELD = STATIC,
            DC_COMPONENT = STATIC,
            field_dc = STATIC,
            Electric = STATIC,

            Variable = VARIABLE,
            VARIABLE_BY_VOLTAGES = VARIABLE,
            FieldTypeAC = VARIABLE,

            RawPower = STATIC_VARIABLE,
            VARIABLE_BY_CURRENTS = STATIC_VARIABLE,
            AcDc = STATIC_VARIABLE,
            FieldTypeACandDC = STATIC_VARIABLE,
            Unweighted = STATIC_VARIABLE,
            FILTERING_OFF = STATIC_VARIABLE,
        }

        public enum DetectorType
        {
            All,
            Rms,
            MaximumFastRms,
            Peak,

            RMS = Rms,
            PEAK = Peak,
        }

        /// <summary>
        /// Magnitude class used to pick a default display unit (see FieldUnits.GetDefaultUnit).
        /// </summary>
        public enum Magnitude
        {
            Peak,
            Decimal,
            High,
            Low,
        }

        /// <summary>
        /// Display name of a raw field code, as stored in the measurement table.
        /// </summary>
        public static string FieldGetName(int field)
        {
            switch ((Field)field)
            {
                case Field.E:
                    return "E";
                case Field.H:
                    return "H";
                default:
                    return "?";
            }
        }
    }
}
