/*
 * Collects the problems found while checking one measure, tagged with that measure's id, as two
 * ordered lists of flag-and-message pairs: one for errors and one for warnings. Callers create a
 * report with the id, add entries through AddError and AddWarning, and merge reports from separate
 * checks with Combine. They can then ask whether a flag was reported, count it or strip it.
 * ToString renders every error first and then every warning, one per line, using the fixed text
 * from GetFlagDescription followed by the optional message. The list an entry lands in depends
 * only on which add method was called, not on the flag or its text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Smp
{
    /// <summary>
    /// Stores information about individual measure coherency/fidelity checks
    /// </summary>
    public class MeasureCoherenceReport:ICloneable
    {
        /// <summary>
        /// Members take consecutive values from zero in declaration order, and GetFlagDescription
        /// has a case for each one. The "AllSamples" members are separate values from their
        /// per-sample counterparts, and nothing in this class links or derives one from the other.
        /// </summary>
        public enum Flags
        {
            /// <summary>
            /// The explicit zero makes this member the default value of Flags. An uninitialised
            /// Flags field, or a default KeyValuePair, therefore reads as this flag.
            /// </summary>
            CouldNotRetrieveSamples = 0,
            CouldNotGetStatsViaCmdServer,
            CouldNotQueryStatsFromDatabaseTable,
            CouldNotCalculateMeasureStats,
            CmdServerStatsAndCalcStatsDiffer,
            MeasureStatsInDbAndCalcStatsDiffer,
            CmdServerStatsAndMeasureStatsInDbDiffer,
            MeasureStatsRmsDataInvalid,
            MeasureStatsPeakDataInvalid,
            MeasureStatsGpsDataInvalid,
            MeasureStatsSampleCountInvalid,
            SamplePeakZeroDetected,
            SampleInconsistentPeakDataDetected,
            InvalidPeakDataDetectedInValidPeakMeasure,
            InvalidRmsDataDetectedInValidRmsMeasure,
            SampleRmsZeroDetected,
            SampleInconsistentRmsDataDetected,
            SampleWithLowerPeakThanRms,
            SamplesRetrievedCountAndMeasureStatsMismatch,
            SampleIdInconsistentWithMeasureStats,
            SamplePeakDataInconsistentWithStatsExtrema,
            SampleRmsDataInconsistentWithStatsExtrema,
            SampleWithGpsWhenStatsSayNoGpsAvailable,
            SampleWithGpsIdInconsistentWithStats,
            GpsEntriesMissing,
            ErrorRetrievingSnapshotsData,
            FoundInvalidSnapshotEntry,
            FoundSnapshotWithDateInTheFuture,
            MissingSnapshotFile,
            FoundSnapshotWithInvalidName,
            CouldNotCheckSnapshotFileExistence,
            InvalidNumberOfSamples,
            AxisZero,
            UsingArithmeticAvgInsteadOfRms,
            InvalidAverage,
            CouldNotQueryMeasureEntry,
            CouldNotQueryProbeEntry,
            AllSamplesInvalidPeakDataDetectedInValidPeakMeasure,
            AllSamplesPeakZero,
            AllSamplesInconsistentPeakData,
            AllSamplesPeakDataInconsistentWithStatsExtrema,
            AllSamplesInvalidRmsDataDetectedInValidRmsMeasure,
            AllSamplesInvalidAverage,
            AllSamplesRmsZeroDetected,
            AllSamplesInconsistentRmsDataDetected,
            AllSamplesRmsDataInconsistentWithStatsExtrema,
            AllSamplesWithLowerPeakThanRms,
            AllSamplesWithGpsWhenStatsSayNoGpsAvailable,
            AllSamplesWithGpsIdInconsistentWithStats,
            AllSamplesGpsEntriesMissing,
            CannotCalculateAverageFromDbData,
            AveragerCouldOverflow,
            ValidationForThisTypeOfMeasureNotImplemented,
            MeasureWithNoSamples,
            SmpSummaryWindowError,
            GpsInconsistent,
            NoGpsData
        }
        /// <summary>
        /// Entries keep insertion order and the same flag may appear any number of times; CountItem
        /// relies on those repeats to report how often a flag was raised.
        /// </summary>
        private List<KeyValuePair<Flags, string>> _error_flags;
        /// <summary>
        /// Returns the live list rather than a copy. A caller can add or remove entries directly
        /// without AddError, and such changes show up in is_empty, ToString and the query methods.
        /// </summary>
        public List<KeyValuePair<Flags,string>> error_flags{
            get { return _error_flags; }
       }

        /// <summary>
        /// Held apart from the error list only by which add method was used; the "Warning" or
        /// "ERROR" prefix in a flag's description plays no part in choosing the list.
        /// </summary>
        private List<KeyValuePair<Flags, string>> _warning_flags;
        /// <summary>
        /// Like error_flags, this hands out the live list itself, so outside edits change the
        /// report.
        /// </summary>
        public List<KeyValuePair<Flags, string>> warning_flags
        {
            get { return _warning_flags; }
        }

        /// <summary>
        /// True only when both lists are empty. A report holding only warnings is not empty, so
        /// ToString prints those warnings rather than "No errors found".
        /// </summary>
        public bool is_empty
        {
            get
            {
                return _error_flags.Count==0 && _warning_flags.Count == 0;
            }
        }

        private long _id; // id of measure that was being checked
        /// <summary>
        /// Set once in the constructor and never changed afterwards. Combine does not touch it, so
        /// a merged report keeps its own id even when the other report was about a different
        /// measure.
        /// </summary>
        public long id
        {
            get { return _id; }
        }
        #region Public methods

        /// <summary>
        /// Both lists start empty, so a newly built report is_empty until something is added.
        /// </summary>
        public MeasureCoherenceReport(long id_)
        {
            _id = id_;
            _error_flags = new List<KeyValuePair<Flags,string>>();
            _warning_flags = new List<KeyValuePair<Flags, string>>();
        }
        /// <summary>
        /// MemberwiseClone is shallow: the clone gets the same two List objects as the original, so
        /// adding or removing entries through either report changes both. Only the id is an
        /// independent copy.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Appends the other report's errors and then its warnings to the ends of this report's
        /// matching lists, keeping their order; the other report is left as it was. Passing null
        /// throws a NullReferenceException when error_flags is read.
        /// </summary>
        public void Combine(MeasureCoherenceReport new_data)
        {
            _error_flags.AddRange(new_data.error_flags);
            _warning_flags.AddRange(new_data.warning_flags);
        }
        /// <summary>
        /// The message is stored exactly as given and may be null or empty; in that case ToString
        /// prints only the flag's description. No check is made for an existing entry with the same
        /// flag.
        /// </summary>
        public void AddError(Flags new_item, string message)
        {
            _error_flags.Add(new KeyValuePair<Flags, string>(new_item,message));
        }

        /// <summary>
        /// Same storage rules as AddError, but the entry goes to the warning list and is printed
        /// after all errors.
        /// </summary>
        public void AddWarning(Flags new_item, string message)
        {
            _warning_flags.Add(new KeyValuePair<Flags, string>(new_item, message));
        }

        /// <summary>
        /// Searches errors and then warnings, and returns true on the first match in either list.
        /// An empty report returns false. Example: with no errors and one AxisZero warning, the
        /// first loop finds nothing and the second matches at index zero.
        /// </summary>
        public bool ItemReported(Flags needle)
        {
            bool reported=false;
            // Testing !reported in the loop condition ends the scan at the first match. The second
            // loop checks it as well, so it does not run at all once an error entry has matched.
            for(int i=0;!reported && i<_error_flags.Count;i++)
            {
                KeyValuePair<Flags,string> val=_error_flags[i];
                if (val.Key == needle)
                    reported = true;
            }
            for(int i=0;!reported && i<_warning_flags.Count;i++)
            {
                KeyValuePair<Flags,string> val=_warning_flags[i];
                if (val.Key == needle)
                    reported = true;
            }
            return reported;
        }

        /// <summary>
        /// Removes every entry with the given flag from both lists. The index only moves forward
        /// when the current entry is kept, because RemoveAt shifts every later entry down one
        /// place. Example: errors [A, A, B] with A removed: at i=0 the first A goes and the list
        /// becomes [A, B]; i stays 0, so the second A goes too, leaving [B]; then B is kept and i
        /// becomes 1, ending the loop. Moving forward after a removal would skip the second A.
        /// </summary>
        public void RemoveItems(Flags unwanted_tag)
        {
            KeyValuePair<Flags,string> flag;
            int i=0;
            while(i < _error_flags.Count)
            {
                flag = _error_flags[i];
                if (flag.Key == unwanted_tag)
                    _error_flags.RemoveAt(i);
                else
                    i++;
            }
            // The index is reset so the warning list is walked from its start with the same
            // remove-or-advance rule.
            i = 0;
            while (i < _warning_flags.Count)
            {
                flag = _warning_flags[i];
                if (flag.Key == unwanted_tag)
                    _warning_flags.RemoveAt(i);
                else
                   i++;
            }
        }

        /// <summary>
        /// Counts matches across both lists together, so a flag added once as an error and once as
        /// a warning gives 2, and an unreported flag gives 0.
        /// </summary>
        public int CountItem(Flags item)
        {
            int counter = 0;
            for(int i=0;i<_error_flags.Count;i++)
            {
                KeyValuePair<Flags,string> value=_error_flags[i];
                if (value.Key == item)
                {
                    counter++;
                }
            }
            for (int i = 0; i < _warning_flags.Count; i++)
            {
                KeyValuePair<Flags, string> value = _warning_flags[i];
                if (value.Key == item)
                {
                    counter++;
                }
            }
            return counter;
        }

        /// <summary>
        /// Builds one line per entry, ending with Environment.NewLine, or a single "No errors
        /// found" line when both lists are empty. Example: an error (InvalidAverage, "avg=3")
        /// renders as "ERROR - Invalid data average - avg=3". An error with an empty message
        /// renders as the description alone.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb=new StringBuilder();
            if(this.is_empty)
            {
                sb.Append("No errors found" + Environment.NewLine);
            }
            else
            {
                // All errors are written first, in insertion order, whatever order errors and
                // warnings were added in overall.
                foreach (KeyValuePair<Flags, string> curr_error in _error_flags)
                {
                    sb.Append(MeasureCoherenceReport.GetFlagDescription(curr_error.Key));
                    // The " - " separator and message are added only when the message is neither
                    // null nor empty. A message made only of spaces still counts as present and is
                    // printed after the separator.
                    if ((curr_error.Value != null) && (curr_error.Value != string.Empty))
                    {
                        sb.Append(" - ");
                        sb.Append(curr_error.Value);
                    }
                    sb.Append(Environment.NewLine);
                }
                // Warnings follow the errors using the same layout, so a warning's position in the
                // output never interleaves with errors.
                foreach (KeyValuePair<Flags, string> curr_warning in _warning_flags)
                {
                    sb.Append(MeasureCoherenceReport.GetFlagDescription(curr_warning.Key));
                    if((curr_warning.Value!=null)&&(curr_warning.Value!=string.Empty))
                    {
                        sb.Append(" - ");
                        sb.Append(curr_warning.Value);
                    }
                    sb.Append(Environment.NewLine);
                }
            }
            return sb.ToString();
        }
        #endregion
        #region Public static methods
        /// <summary>
        /// Maps a flag to fixed display text. It is static, so it can be called without a report.
        /// The leading "ERROR" or "Warning" is part of the text only, and does not depend on which
        /// list the flag was stored in.
        /// </summary>
        public static string GetFlagDescription(Flags flag)
        {
            // The empty initial value is always replaced, since every branch, including the
            // default, assigns ret_val.
            string ret_val = string.Empty;
            switch (flag)
            {
                case Flags.CouldNotRetrieveSamples:
                    ret_val = "ERROR - Couldn't retrieve samples";
                    break;
                case Flags.CouldNotGetStatsViaCmdServer:
                    ret_val = "ERROR - Couldn't get measure stats via command server";
                    break;
                case Flags.CouldNotQueryStatsFromDatabaseTable:
                    ret_val = "ERROR - Couldn't query stats from database";
                    break;
                case Flags.CouldNotCalculateMeasureStats:
                    ret_val = "ERROR - Couldn't calculate statistics";
                    break;
                case Flags.CmdServerStatsAndCalcStatsDiffer:
                    ret_val = "ERROR - Statistics from cmd server and calculated statistics differ.";
                    break;
                case Flags.MeasureStatsInDbAndCalcStatsDiffer:
                    ret_val = "ERROR - Statistics in database table and calculated statistics differ.";
                    break;
                case Flags.CmdServerStatsAndMeasureStatsInDbDiffer:
                    ret_val = "ERROR - Statistics in database table and those received via command differ.";
                    break;
                case Flags.MeasureStatsRmsDataInvalid:
                    ret_val = "ERROR - Overall RMS data in statistics is invalid";
                    break;
                case Flags.MeasureStatsPeakDataInvalid:
                    ret_val = "ERROR - Overall peak data in statistics is invalid";
                    break;
                case Flags.MeasureStatsGpsDataInvalid:
                    ret_val = "ERROR - Overall GPS data in statistics is invalid";
                    break;
                case Flags.MeasureStatsSampleCountInvalid:
                    ret_val = "ERROR - Sample count in statistics is invalid";
                    break;
                case Flags.SamplePeakZeroDetected:
                    ret_val = "Warning - Zero detected in peak data";
                    break;
                case Flags.SampleInconsistentPeakDataDetected:
                    ret_val = "ERROR - Inconsistent sample peak data detected";
                    break;
                case Flags.InvalidPeakDataDetectedInValidPeakMeasure:
                    ret_val = "ERROR - Sample with invalid peak data when stats gave valid peak data";
                    break;
                case Flags.InvalidRmsDataDetectedInValidRmsMeasure:
                    ret_val = "ERROR - Sample with invalid RMS data when stats gave valid rms data";
                    break;
                case Flags.SampleRmsZeroDetected:
                    ret_val = "Warning - Zero detected in RMS data";
                    break;
                case Flags.SampleInconsistentRmsDataDetected:
                    ret_val = "ERROR - Inconsistent sample RMS data detected";
                    break;
                case Flags.SampleWithLowerPeakThanRms:
                    ret_val = "ERROR - Found sample with lower peak value than RMS";
                    break;
                case Flags.SamplesRetrievedCountAndMeasureStatsMismatch:
                    ret_val = "ERROR - Number of samples in statistics and number of entries in Samples table mismatch";
                    break;
                case Flags.SampleIdInconsistentWithMeasureStats:
                    ret_val = "ERROR - Sample id incosistent with measure statistics";
                    break;
                case Flags.SamplePeakDataInconsistentWithStatsExtrema:
                    ret_val = "ERROR - Sample peak data inconsistent with stats extrema";
                    break;
                case Flags.SampleRmsDataInconsistentWithStatsExtrema:
                    ret_val = "ERROR - Sample rms data inconsistent with stats extrema";
                    break;
                case Flags.SampleWithGpsWhenStatsSayNoGpsAvailable:
                    ret_val = "ERROR - Gps entry found when statistics said no gps available";
                    break;
                case Flags.SampleWithGpsIdInconsistentWithStats:
                    ret_val = "ERROR - Gps id inconsistent with statistics";
                    break;
                case Flags.GpsEntriesMissing:
                    ret_val = "ERROR - Gps entry missing";
                    break;
                case Flags.ErrorRetrievingSnapshotsData:
                    ret_val = "ERROR - Could not retrieve snapshots data from DB";
                    break;
                case Flags.FoundInvalidSnapshotEntry:
                    ret_val = "ERROR - Found invalid snapshot entry in the db";
                    break;
                case Flags.FoundSnapshotWithDateInTheFuture:
                    ret_val = "Warning - Found an snapshot with a date in the future";
                    break;
                case Flags.MissingSnapshotFile:
                    ret_val = "Warning - Missing file for snapshot listed in database";
                    break;
                case Flags.FoundSnapshotWithInvalidName:
                    ret_val = "ERROR - Found snapshot with invalid name";
                    break;
                case Flags.CouldNotCheckSnapshotFileExistence:
                    ret_val = "Warning - Could not check the existence of a snapshot file";
                    break;
                case Flags.InvalidNumberOfSamples:
                    ret_val = "ERROR - Invalid number of samples";
                    break;
                // This text has no space before its hyphen, unlike the others, so any caller that
                // splits descriptions on " - " would treat this one differently.
                case Flags.AxisZero:
                    ret_val = "Warning- Axis not measuring - all zeros";
                    break;
                case Flags.UsingArithmeticAvgInsteadOfRms:
                    ret_val = "Warning - Measure uses arithmetic avg. instead of quadratic";
                    break;
                case Flags.InvalidAverage:
                    ret_val = "ERROR - Invalid data average";
                    break;
                case Flags.CouldNotQueryMeasureEntry:
                    ret_val = "ERROR - Could not query measure entry in database";
                    break;
                case Flags.CouldNotQueryProbeEntry:
                    ret_val = "ERROR - Could not query probe entry in database";
                    break;
                case Flags.AllSamplesInvalidPeakDataDetectedInValidPeakMeasure:
                    ret_val = "ERROR - ALL SAMPLES have invalid peak data";
                    break;
                case Flags.AllSamplesPeakZero:
                    ret_val = "Warning - ALL SAMPLES have a zero in peak data";
                    break;
                case Flags.AllSamplesInconsistentPeakData:
                    ret_val = "ERROR - ALL SAMPLES have inconsistent peak data";
                    break;
                case Flags.AllSamplesPeakDataInconsistentWithStatsExtrema:
                    ret_val = "ERROR - ALL SAMPLES have peak data inconsistent with extrema";
                    break;
                case Flags.AllSamplesInvalidRmsDataDetectedInValidRmsMeasure:
                    ret_val = "ERROR - ALL SAMPLES have invalid RMS data";
                    break;
                case Flags.AllSamplesInvalidAverage:
                    ret_val = "ERROR - ALL SAMPLES have an invalid average";
                    break;
                case Flags.AllSamplesRmsZeroDetected:
                    ret_val = "Warning - ALL SAMPLES have a zero in RMS data";
                    break;
                case Flags.AllSamplesInconsistentRmsDataDetected:
                    ret_val = "ERROR - ALL SAMPLES have inconsistent RMS data";
                    break;
                case Flags.AllSamplesRmsDataInconsistentWithStatsExtrema:
                    ret_val = "ERROR - ALL SAMPLES have RMS data inconsistent with extrema";
                    break;
                case Flags.AllSamplesWithLowerPeakThanRms:
                    ret_val = "ERROR - ALL SAMPLES have a peak value lower than RMS";
                    break;
                case Flags.AllSamplesWithGpsWhenStatsSayNoGpsAvailable:
                    ret_val = "ERROR - ALL SAMPLES have a gps sample when no GPS should've been logged";
                    break;
                case Flags.AllSamplesWithGpsIdInconsistentWithStats:
                    ret_val = "ERROR - ALL SAMPLES have a gps sample id inconsistent with stats in database";
                    break;
                case Flags.AllSamplesGpsEntriesMissing:
                    ret_val = "ERROR - ALL SAMPLES have a missing associated GPS entry";
                    break;
                // Stored as text only; nothing here prevents a caller from adding this flag to the
                // error list, where it would still print with its "Warning" prefix.
                case Flags.CannotCalculateAverageFromDbData:
                    ret_val = "Warning - Cannot verify the average, not all the samples were logged";
                    break;
                case Flags.AveragerCouldOverflow:
                    ret_val = "Warning - The averaging window could overflow";
                    break;
                case Flags.ValidationForThisTypeOfMeasureNotImplemented:
                    ret_val = "Warning - Validation for this kind of measure is not yet implemented";
                    break;
                case Flags.MeasureWithNoSamples:
                    ret_val = "Warning - Measure with no samples";
                    break;
                case Flags.SmpSummaryWindowError:
                    // The whole multi-sentence text stays on one output line in ToString, because
                    // a newline is appended only after the description and optional message.
                    ret_val = "ERROR - The behavior of the SMP at the end of the measure was not the expected one and loading the summary took too long. The device may have run out of battery and turned off, or it may have been a long measure that took a long time to close.";
                    break;
                case Flags.GpsInconsistent:
                    ret_val = "ERROR - Inconsistent GPS data";
                    break;
                case Flags.NoGpsData:
                    ret_val = "Warning - No GPS data. Bad coverage?";
                    break;
                // Reached only by an integer cast to Flags that matches no member, because each
                // declared member has its own case above; such a value yields this placeholder
                // instead of throwing.
                default:
                    ret_val = "DataFlagDescription ERROR";
                    break;
            }

            // The single return after the switch means every path, including the default, ends
            // with ret_val holding non-empty text.
            return ret_val;
        }
        #endregion
    }
}
