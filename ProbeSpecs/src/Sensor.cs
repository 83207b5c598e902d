namespace ProbeSpecs
{
    /// <summary>
    /// Sensor kinds and identifiers; declared for the aliases of SMP2_reader/src/Smp2Reader.MeasurementList.cs.
    /// </summary>
    public class Sensor
    {
        public enum SensorType { }
        public enum Id { }
    }
}
