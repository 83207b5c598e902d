namespace Physics
{
    public class Temperature
    {
        private readonly double _celsius;

        public Temperature(double celsius)
        {
            _celsius = celsius;
        }

        /// <summary>Degrees Celsius.</summary>
        public double value { get { return _celsius; } }
    }
}
