/*
 * Stores the settings and summary values of one measurement so they can travel on a ListViewItem's
 * Tag, and reads them back through static helpers. Each helper casts item.Tag to this class and
 * returns one field, so every item passed in must carry an instance of this class. Most numeric
 * setters drop out-of-range values without an error and keep the previous value. Fields start from
 * sentinels (-1, NaN, double.MaxValue, double.MinValue or DateTime.MinValue) that mark a value
 * never filled in. isPeakValuePrincipalValue combines probe type, data type, filtering, limit and
 * the fast RMS flag through RfSafety.GetRelevantDataSet.
 */
using System;
using System.Windows.Forms;

using Physics;
using ProbeSpecs;

namespace SMP2_reader {
    /// <summary>
    /// This class is used in main window in between of the many objects
    /// that are in the main window of the software.
    /// </summary>
    class infoListViewMeasurement {

        /// <summary>
        /// default constructor
        /// </summary>
        public infoListViewMeasurement() {

        }

        //Samples value
        /// <summary>
        /// Property to access protected attributs _log_interval_second 
        /// </summary>
        /// <value>Time in seconds of the delta between the start time of two samples in seconds</value>
        public double log_interval_second {
            get {
                return _log_interval_second;
            }
            set {
                // Values below 0.5 are ignored without an error, so setting 0.2 leaves the
                // previous value in place; until a valid value arrives the getter returns 0.
                if (value >= 0.5) { //Minimum delay between 2 Measures is 0.5 sec
                    _log_interval_second = value;
                }
            }
        }
        /// <summary>
        /// Starts at the double default of 0, which the setter itself would never accept.
        /// </summary>
        protected double _log_interval_second;

        /// <summary>
        /// Property to access protected attributs _init_time 
        /// </summary>
        public DateTime init_time {
            get {
                return _init_time;
            }
            set {
                _init_time = value;
            }
        }
        /// <summary>
        /// DateTime.MinValue stands for a start time that has not been set.
        /// </summary>
        protected DateTime _init_time = DateTime.MinValue;

        /// <summary>
        /// Property to access protected attributs _avg_interval_sec 
        /// </summary>
        public int avg_interval_sec {
            get {
                return _avg_interval_sec;
            }
            set {
                // Zero and negative intervals are dropped, so the field stays at its default of 0
                // until it is given a value of 1 or more.
                if (value >= 1) {
                    _avg_interval_sec = value;
                }
            }
        }
        protected int _avg_interval_sec;
        public int span {
            get {
                return _span;
            }
            set {
                // Same rule as avg_interval_sec: values below 1 are ignored, and the field starts
                // at 0.
                if (value >= 1) {
                    _span = value;
                }
            }
        }
        protected int _span;
        public long sample_last_id {
            get {
                return _sample_last_id;
            }
            set {
                // Negative values are rejected, so once a real id is stored the property cannot be
                // put back to the -1 sentinel.
                if (value >= 0) {
                    _sample_last_id = value;
                }
            }
        }
        /// <summary>
        /// -1 marks that no sample id is known yet.
        /// </summary>
        protected long _sample_last_id = -1;
        public int samples {
            get {
                return _samples;
            }
            set {
                // Negative counts are ignored; like sample_last_id, the -1 starting value can only
                // be replaced, never restored.
                if (value >= 0) {
                    _samples = value;
                }
            }
        }   
        /// <summary>
        /// -1 means the sample count has not been read, which is different from a real count of 0.
        /// </summary>
        protected int _samples = -1;
        public bool gps {
            get {
                return _gps;
            }
            set {
                _gps = value;
            }
        }
        protected bool _gps;
        public bool correctionFactor {
            get {
                return _correctionFactor;
            }
            set {
                _correctionFactor = value;
            }
        }
        protected bool _correctionFactor;
        public bool fastRMS {
            get {
                return _fastRMS;
            }
            set {
                _fastRMS = value;
            }
        }
        protected bool _fastRMS;

        /// <summary>
        /// Property to access protected attributs _maxHold 
        /// </summary>
        public MaxHoldColumn maxHold {
            get {
                return _maxHold;
            }
            set {
                _maxHold = value;
            }
        }
        /// <summary>
        /// Starts from a MaxHoldColumn built with false, and the setter replaces it with no check.
        /// </summary>
        protected MaxHoldColumn _maxHold = new MaxHoldColumn(false);
        public int field {
            get {
                return _field;
            }
            set {
                // Negative values are ignored and the field starts at 0.
                if (value >= 0) {
                    _field = value;
                }
            }
        }
        protected int _field;
        public EmData.Filtering fieldType {
            get {
                return _fieldType;
            }
            set {
                // The enum is compared with the literal 0, so only members with a negative
                // underlying value are rejected; every other member, named or not, is stored.
                if (value >= 0) {
                    _fieldType = value;
                }
            }
        }
        protected EmData.Filtering _fieldType;

        //Probe variables
        public int probeVersion {
            get {
                return _probeVersion;
            }
            set {
                if (value >= 0) {
                    _probeVersion = value;
                }
            }
        }
        protected int _probeVersion;
        public int probeClass {
            get {
                return _probeClass;
            }
            set {
                if (value >= 0) {
                    _probeClass = value;
                }
            }
        }
        protected int _probeClass;
        public Probes.ProbeType probeType {
            get {
                return _probeType;
            }
            set {
                // Same enum guard as fieldType: only negative underlying values are dropped.
                if (value >= 0) {
                    _probeType = value;
                }
            }
        }
        protected Probes.ProbeType _probeType;
        public Limit.Id limit {
            get {
                return _limit;
            }
            set {
                // Same guard; a rejected value leaves the limit at its default or last accepted
                // value.
                if (value >= 0) {
                    _limit = value;
                }
            }
        }
        /// <summary>
        /// Starts on this limit id, so a measurement whose limit is never set is looked up with it
        /// in isPeakValuePrincipalValue.
        /// </summary>
        protected Limit.Id _limit = Limit.Id.ICNIRP_2010_General_public_ElecField_LIMIT;
        public int filter {
            get {
                return _filter;
            }
            set {
                // Values below 1 are ignored, so the field keeps 0 until a valid filter is given.
                if (value >=1) {
                    _filter = value;
                }
            }
        }
        protected int _filter;

        //GPS coordinates 
        public int gps_count {
            get {
                return _gps_count;
            }
            set {
                if (value >= 0) {
                    _gps_count = value;
                }
            }
        }
        protected int _gps_count;
        public int gps_best_sample_id {
            get {
                return _gps_best_sample_id;
            }
            set {
                // Negative ids are dropped, so the -1 sentinel cannot be set again once replaced.
                if (value >= 0) {
                    _gps_best_sample_id = value;
                }
            }
        }
        /// <summary>
        /// -1 means no best GPS sample has been recorded.
        /// </summary>
        protected int _gps_best_sample_id = -1;

        public double min {
            get {
                return _min;
            }
            set {
                _min = value;
            }
        }
        /// <summary>
        /// Starts at double.MaxValue so that any real measured minimum lies below it; a getter
        /// still returning this value means nothing was stored.
        /// </summary>
        protected double _min = double.MaxValue;
        public double max {
            get {
                return _max;
            }
            set {
                _max = value;
            }
        }
        /// <summary>
        /// double.MinValue is the most negative double, so any real maximum lies above it and
        /// replaces it in a comparison.
        /// </summary>
        protected double _max = double.MinValue;
        public double maxFrequency {
            get {
                return _maxFrequency;
            }
            set {
                _maxFrequency = value;
            }
        }
        /// <summary>
        /// Uses the same double.MinValue sentinel as max.
        /// </summary>
        protected double _maxFrequency = double.MinValue;
        public double lastAvg {
            get {
                return _lastAvg;
            }
            set {
                _lastAvg = value;
            }
        }
        /// <summary>
        /// NaN means no average is known; NaN compares false with every value, including itself, so
        /// callers must test it with double.IsNaN.
        /// </summary>
        protected double _lastAvg = double.NaN;
        public double precision {
            get {
                return _precision;
            }
            set {
                _precision = value;
            }
        }
        /// <summary>
        /// Starts at double.MaxValue rather than NaN, and the setter accepts any value.
        /// </summary>
        protected double _precision = double.MaxValue;
        public double height {
            get {
                return _height;
            }
            set {
                _height = value;
            }
        }
        /// <summary>
        /// Height, latitude and longitude start as NaN and accept any value, including NaN again.
        /// </summary>
        protected double _height = double.NaN;
        public double latitude {
            get {
                return _latitude;
            }
            set {
                _latitude = value;
            }
        }
        protected double _latitude = double.NaN;
        public double longitude {
            get {
                return _longitude;
            }
            set {
                _longitude = value;
            }
        }
        protected double _longitude = double.NaN;

        //Variable added for SW time report
        public double FFTrmsValue {
            get {
                return _FFTrmsValue;
            }
            set {
                _FFTrmsValue = value;
            }
        }
        /// <summary>
        /// The FFT RMS and peak values, for the total and for each axis, all start as NaN and stay
        /// NaN until the report fills them in.
        /// </summary>
        protected double _FFTrmsValue = double.NaN;
        public double FFTrmsXValue {
            get {
                return _FFTrmsXValue;
            }
            set {
                _FFTrmsXValue = value;
            }
        }
        protected double _FFTrmsXValue = double.NaN;
        public double FFTrmsYValue {
            get {
                return _FFTrmsYValue;
            }
            set {
                _FFTrmsYValue = value;
            }
        }
        protected double _FFTrmsYValue = double.NaN;
        public double FFTrmsZValue {
            get {
                return _FFTrmsZValue;
            }
            set {
                _FFTrmsZValue = value;
            }
        }
        protected double _FFTrmsZValue = double.NaN;
        public double FFTpeakValue {
            get {
                return _FFTpeakValue;
            }
            set {
                _FFTpeakValue = value;
            }
        }
        protected double _FFTpeakValue = double.NaN;
        public double FFTpeakXValue {
            get {
                return _FFTpeakXValue;
            }
            set {
                _FFTpeakXValue = value;
            }
        }
        protected double _FFTpeakXValue = double.NaN;
        public double FFTpeakYValue {
            get {
                return _FFTpeakYValue;
            }
            set {
                _FFTpeakYValue = value;
            }
        }
        protected double _FFTpeakYValue = double.NaN;
        public double FFTpeakZValue {
            get {
                return _FFTpeakZValue;
            }
            set {
                _FFTpeakZValue = value;
            }
        }
        protected double _FFTpeakZValue = double.NaN;
        public long workingFrequency {
            get {
                return _workingFrequency;
            }
            set {
                _workingFrequency = value;
            }
        }
        /// <summary>
        /// -1 marks an unknown working frequency; the setter stores any value, negative values
        /// included.
        /// </summary>
        protected long _workingFrequency = -1;

        //Additional information
        public Physics.FieldUnits.Units units {
            get {
                return _units;
            }
            set {
                _units = value;
            }
        }
        /// <summary>
        /// The unit, data type, average type and sampling mode setters accept any value; until set,
        /// each field holds its enum's zero value.
        /// </summary>
        protected Physics.FieldUnits.Units _units;
        public ProbeSpecs.Probes.DataType data_type {
            get {
                return _dataType;
            }
            set {
                _dataType = value;
            }
        }
        protected ProbeSpecs.Probes.DataType _dataType;
        public ProbeSpecs.Probes.AvgType avg_type {
            get {
                return _avgType;
            }
            set {
                _avgType = value;
            }
        }
        protected ProbeSpecs.Probes.AvgType _avgType;
        public ProbeSpecs.Probes.SamplingMode sampling_mode {
            get {
                return _samplingMode;
            }
            set {
                _samplingMode = value;
            }
        }
        protected ProbeSpecs.Probes.SamplingMode _samplingMode;
        public int id {
            get {
                return _id;
            }
            set {
                _id = value;
            }
        }
        protected int _id;

        //get the meas avg interval in an item that contain the measure reference.
        public static int getMeasAvgInterval(ListViewItem item) {
            // An explicit cast, so an item whose Tag holds another type throws
            // InvalidCastException, and an item with a null Tag throws NullReferenceException on
            // the next line.
            infoListViewMeasurement temp = (infoListViewMeasurement)item.Tag;
            return temp.avg_interval_sec;
        }

        //get Measurement ID
        public static int getMeasId(ListViewItem item) {
            infoListViewMeasurement temp = (infoListViewMeasurement)item.Tag;
            return temp.id;
        }

        //get Measurement log interval
        public static double getMeasLogInterval(ListViewItem item) {
            infoListViewMeasurement temp = (infoListViewMeasurement)item.Tag;
            return temp.log_interval_second;
        }

        //get Measurement data type
        public static ProbeSpecs.Probes.DataType getMeasDataType(ListViewItem item) {
            infoListViewMeasurement temp = (infoListViewMeasurement)item.Tag;
            return temp.data_type;
        }

        //is dc value principal value ? 
        public static bool isDCValuePrincipalValue(ListViewItem item) {
            infoListViewMeasurement temp = (infoListViewMeasurement)item.Tag;
            // True only when the filtering is exactly DC_COMPONENT; any other filtering, including
            // a default one never set, returns false.
            return temp.fieldType == Physics.EmData.Filtering.DC_COMPONENT;
        }

        //get meas sampling mode
        public static ProbeSpecs.Probes.SamplingMode getMeasSamplingMode(ListViewItem item) {
            infoListViewMeasurement temp = (infoListViewMeasurement)item.Tag;
            return temp.sampling_mode;
        }

        //get the avg type of measure
        public static ProbeSpecs.Probes.AvgType getAvgTypeMode(ListViewItem item) {
            infoListViewMeasurement temp = (infoListViewMeasurement)item.Tag;
            return temp.avg_type;
        }

        //Get Working frequency of the meas
        public static long getWorkingFrequency(ListViewItem item) {
            infoListViewMeasurement temp = (infoListViewMeasurement)item.Tag;
            return temp.workingFrequency;
        }

        //Get correction factor state
        public static bool isCorrectionFactorEnable(ListViewItem item) {
            infoListViewMeasurement temp = (infoListViewMeasurement)item.Tag;
            return temp.correctionFactor;
        }

        //Is peak value the principal value of the measurement ?
        public static bool isPeakValuePrincipalValue(ListViewItem item) {
            // Reads the probe, data type and limit from the Tag first, because all three are
            // needed for the lookup on the last line.
            infoListViewMeasurement tmp = (infoListViewMeasurement)item.Tag;
            ProbeSpecs.Probes.ProbeType type = tmp.probeType;
            ProbeSpecs.Probes.DataType data = tmp.data_type;
            Limit.Id limit = tmp.limit;
            bool isFastRMS = tmp.fastRMS;

            // Fast RMS decides the answer before the lookup, so fieldType is not read and RfSafety
            // is not called when fastRMS is true.
            if ( tmp.fastRMS ) return true;

            EmData.Filtering flt = tmp.fieldType;

            // Returns true only when the relevant data set RfSafety chooses for these inputs is
            // PEAK; isFastRMS is always false by this point, because the true case returned above.
            return EmData.DetectorType.PEAK == RfSafety.GetRelevantDataSet(type, data, flt, limit, isFastRMS);
        }
    }
}
