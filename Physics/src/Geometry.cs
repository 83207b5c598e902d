namespace Physics
{
    public static class Geometry
    {
        /// <summary>
        /// Axis of a sample or FFT. T, TOTAL and TIME are the total field (wire text "t").
        /// </summary>
        public enum Axis
        {
            T = 0,
            X = 1,
            Y = 2,
            Z = 3,
            ALL = 4,
            NONE = 5,

            TOTAL = T,
            TIME = T,
            UNDEFINED = NONE,
        }
    }
}
