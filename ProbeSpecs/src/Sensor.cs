namespace ProbeSpecs
{
    /// <summary>
    /// Sensor kinds and identifiers; declared for the aliases of SMP2_reader/src/Smp2Reader.2.cs.
    /// </summary>
    public class Sensor
    {
        public enum SensorType { }
        public enum Id { }
    }
}
