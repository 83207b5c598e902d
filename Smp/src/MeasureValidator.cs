/*
 * Cross-checks one stored measurement for internal consistency and records each finding as an
 * error or warning in a single MeasureCoherenceReport. CheckMeasureDataValidy drives the run. It
 * loads the measure and its probe, then gets the measure statistics three ways: from the command
 * server, from the database table, and recalculated from the data. It stops at the first load that
 * fails. It then checks snapshot rows and files, and the GPS id ranges of each statistics source.
 * Only for spot RMS-poll measures does it also compare the statistics pairwise and walk every
 * sample. All helpers write into the shared _report, and later steps read flags that earlier steps
 * left there, so call order matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Globalization;
using Utils;
using ProbeSpecs;
using RJCP.IO.Ports;

namespace Smp
{
    /// <summary>
    /// Holds one measure id and one report. The report fills in as CheckMeasureDataValidy runs and
    /// is read back through the report property afterwards.
    /// </summary>
    public class MeasureValidator
    {
        /// <summary>
        /// Absolute slack used by the one-sided bound checks (value above a maximum or below a
        /// minimum). Equality-style checks instead round both values to 2 decimals through
        /// MathUtils.DoublesMatchToDecimalRounded.
        /// </summary>
        private const float FLOAT_COMPARISON_PRECISSION = 0.000001f;
        protected NumberFormatInfo _number_format = new NumberFormatInfo() { NumberGroupSeparator = "."};

        protected SMP2 _smp;
        protected Communications _comms;
        protected Database _db;
        /// <summary>
        /// Starts at -1 but the constructor always overwrites it. It is used in the report's
        /// constructor, in the queries, and in the "Measure #" text of the measure-level items.
        /// </summary>
        protected long _measure_id = -1;
        /// <summary>
        /// Set to true at the very start of CheckMeasureDataValidy, before any query runs. It
        /// therefore reads true even when the run ended early on a load failure, and it only means
        /// the check was run.
        /// </summary>
        protected bool _report_ready = false;
        /// <summary>
        /// Created in the constructor, so the report property is never null, even before
        /// CheckMeasureDataValidy is called.
        /// </summary>
        protected MeasureCoherenceReport _report;

        public bool report_ready
        {
            get { return _report_ready; }
        }

        public MeasureCoherenceReport report
        {
            get { return _report; }
        }

        /// <summary>
        /// Takes the communication channel and user database from the SMP2 instance. The instance
        /// itself is kept because the snapshot check asks its disk whether remote files exist.
        /// </summary>
        public MeasureValidator(long measure_id, SMP2 smp)
        {
            _measure_id = measure_id;
            _smp = smp;
            _comms = smp.comms;
            _db = smp.user_data;
            _report = new MeasureCoherenceReport(measure_id);
        }

        /// <summary>
        /// Runs the whole validation once. Every load step reports its own flag and returns at
        /// once, so at most one load-failure error is added and no validation runs on partial data.
        /// </summary>
        public void CheckMeasureDataValidy()
        {
            MeasureStats stats_from_db = null, stats_from_cmd_srv = null, calculated_stats = null;
            Measure measure = null;
            ProbeData probe_data = null;

            // Set before the early returns, so a caller sees a ready report that may contain only
            // a single load error.
            _report_ready = true;

            #region QUERY MEASURE DATA
            // Query measure data off the database
            if (!Measure.GetFromId(_measure_id, _comms, out measure))
            {
                _report.AddError(MeasureCoherenceReport.Flags.CouldNotQueryMeasureEntry, "Measure #" + _measure_id.ToString());
                return;
            }

            // Query probe data off the database
            if (!ProbeData.GetFromId(measure.probe_id, _comms, out probe_data))
            {
                _report.AddError(MeasureCoherenceReport.Flags.CouldNotQueryProbeEntry, "Id: " + measure.probe_id.ToString());
                return;
            }
            #endregion

            #region QUERY MEASURE STATS DATA
            // Query stats saved from the command server
            if (!MeasureStats.GetFromCommandByIdBlocking(_measure_id, _comms, out stats_from_cmd_srv, 60000))
            {
                // The command-server request blocks for up to the 60000 timeout passed above, so
                // this step can dominate the run time.
                _report.AddError(MeasureCoherenceReport.Flags.CouldNotGetStatsViaCmdServer, string.Empty);
                return;
            }

            // Query stats saved in the measure entry
            if (!MeasureStats.GetFromDbById(_measure_id, _comms, out stats_from_db))
            {
                _report.AddError(MeasureCoherenceReport.Flags.CouldNotQueryStatsFromDatabaseTable, string.Empty);
                return;
            }

            // Calculate stats from the measure data
            if (!MeasureStats.CalculateWithQuerys(measure, probe_data, _comms, out calculated_stats))
            {
                _report.AddError(MeasureCoherenceReport.Flags.CouldNotCalculateMeasureStats, string.Empty);
                return;
            }
            #endregion

            #region VALIDATE DATA
            // Validate snapshots stored
            ValidateSnapshotsData(stats_from_cmd_srv);

            // Validate GPS data
            ValidateGpsData(measure, stats_from_cmd_srv, "Stats from CMD Server", _report);
            ValidateGpsData(measure, stats_from_db, "Stats from table", _report);
            ValidateGpsData(measure, calculated_stats, "Stats calculated", _report);

            // Only spot measures polled as RMS get the full comparison. Every other combination
            // gets a single "not implemented" warning that names the measure, probe type and data
            // type.
            if ((measure.sampling_mode == Probes.SamplingMode.Spot_Measure) && (measure.data_type == Probes.DataType.RMS_Poll))
            {
                // Compare the two measure statistics
                CompareStats(stats_from_cmd_srv, calculated_stats, MeasureCoherenceReport.Flags.CmdServerStatsAndCalcStatsDiffer);
                CompareStats(stats_from_db, calculated_stats, MeasureCoherenceReport.Flags.MeasureStatsInDbAndCalcStatsDiffer);
                CompareStats(stats_from_db, stats_from_cmd_srv, MeasureCoherenceReport.Flags.CmdServerStatsAndMeasureStatsInDbDiffer);

                // Check stats RMS validity
                if (!stats_from_db.rms_is_valid)
                {
                    _report.AddError(MeasureCoherenceReport.Flags.MeasureStatsRmsDataInvalid, "RMS min: " + stats_from_db.rms_min + " <= RMS avg max : " + stats_from_db.rms_avg_max + " <= RMS max " + stats_from_db.rms_max);
                }
                // Check stats Peak validity
                if (!stats_from_db.peak_is_valid)
                {
                    _report.AddError(MeasureCoherenceReport.Flags.MeasureStatsPeakDataInvalid, "Peak min: " + stats_from_db.p_min + " <= Peak max : " + stats_from_db.p_max);
                }
                // Check GPS validity
                if (!stats_from_db.gps_data_is_valid)
                {
                    // Invalid GPS data in the statistics is only a warning, unlike the RMS, peak
                    // and sample-count findings, which are errors.
                    _report.AddWarning(MeasureCoherenceReport.Flags.MeasureStatsGpsDataInvalid, string.Empty);
                }
                // Check sample count validity
                if (!stats_from_db.sample_count_is_valid)
                {
                    _report.AddError(MeasureCoherenceReport.Flags.MeasureStatsSampleCountInvalid, "Sample count: " + stats_from_db.sample_count + " Sample lowest id: " + stats_from_db.sample_lowest_id);
                }

                #region SAMPLES DATA VALIDATION
                // Uses the command-server statistics as the reference for sample id ranges,
                // extrema and GPS ranges.
                ValidateSamplesData(measure, probe_data, stats_from_cmd_srv);
                #endregion
            } else
            {
                // The suffix "/Spatial Avg" is added only for spatial-average sampling, so the
                // warning text tells the unsupported combinations apart.
                _report.AddWarning(MeasureCoherenceReport.Flags.ValidationForThisTypeOfMeasureNotImplemented, "Measurement #" + measure.id + " Probe " + probe_data.type + " " + measure.data_type +
                        ((measure.sampling_mode == Probes.SamplingMode.Spatial_Average) ? "/Spatial Avg" : string.Empty));

            }
            #endregion
        }

        /// <summary>
        /// Checks GPS ids only when the measure had GPS turned on and the statistics mark their GPS
        /// data as valid. Otherwise it adds nothing. Valid ids form the range [gps_lowest_id,
        /// gps_lowest_id + gps_count). For example, lowest 100 and count 5 allow ids 100 to 104, so
        /// a best sample id of 105 is reported as inconsistent.
        /// </summary>
        private void ValidateGpsData(Measure measure, MeasureStats stats, string on_error_msg_prepend, MeasureCoherenceReport report)
        {
            // Check GPS counts
            if (measure.gps_on && stats.gps_data_is_valid)
            {
                // A zero or negative count with GPS on and valid data counts as "no GPS data": a
                // warning, not an inconsistency.
                if (stats.gps_count <= 0)
                {
                    if (!_report.ItemReported(MeasureCoherenceReport.Flags.NoGpsData))
                        _report.AddWarning(MeasureCoherenceReport.Flags.NoGpsData, string.Empty);
                } else
                {
                    // A lowest id of 0 or below is treated as unset and reported even when the
                    // best id would fall within range.
                    if ((stats.gps_lowest_id <= 0) || (stats.gps_best_sample_id < stats.gps_lowest_id) || (stats.gps_best_sample_id >= (stats.gps_lowest_id + stats.gps_count)))
                    {
                        if (!_report.ItemReported(MeasureCoherenceReport.Flags.GpsInconsistent))
                            _report.AddError(MeasureCoherenceReport.Flags.GpsInconsistent, on_error_msg_prepend + " Gps lowest id = " + stats.gps_lowest_id + " <= Gps best id = " + stats.gps_best_sample_id + " <=  Gps max id = " + (stats.gps_lowest_id + stats.gps_count - 1));
                    }
                }
            }
        }

        /// <summary>
        /// Compares two statistics sets field by field and adds one error per differing field, all
        /// under the given flag. Integer ids and counts must match exactly. The floating extrema
        /// are compared in one of two ways, depending on which sides say their extrema are exact.
        /// </summary>
        private void CompareStats(MeasureStats stats_ref, MeasureStats stats_test, MeasureCoherenceReport.Flags code_of_error)
        {
            if (stats_ref.gps_best_sample_id != stats_test.gps_best_sample_id)
            {
                _report.AddError(code_of_error, "Gps best sample id mismatch (" + stats_ref.gps_best_sample_id + " vs " + stats_test.gps_best_sample_id + ")");
            }

            if (stats_ref.gps_count != stats_test.gps_count)
            {
                _report.AddError(code_of_error, "Gps count mismatch (" + stats_ref.gps_count + " vs " + stats_test.gps_count + ")");
            }

            if (stats_ref.gps_data_is_valid != stats_test.gps_data_is_valid)
            {
                _report.AddError(code_of_error, "Gps data validty mismatch (" + stats_ref.gps_data_is_valid + " vs " + stats_test.gps_data_is_valid + ")");
            }

            if (stats_ref.gps_lowest_id != stats_test.gps_lowest_id)
            {
                _report.AddError(code_of_error, "Gps lowest id mistmatch (" + stats_ref.gps_lowest_id + " vs " + stats_test.gps_lowest_id + ")");
            }

            // When both sides hold exact extrema, each value must agree after rounding to 2
            // decimals. For example, 1.234 and 1.2349 both become 1.23 and match, while 1.23 and
            // 1.24 do not.
            if ((stats_ref.extrema_are_exact == true) && (stats_test.extrema_are_exact == true))
            {
                if (!MathUtils.DoublesMatchToDecimalRounded(stats_ref.p_max, stats_test.p_max, 2))
                {
                    _report.AddError(code_of_error, "Peak max value mismatch (" + stats_ref.p_max + " vs " + stats_test.p_max + ")");
                }

                if (!MathUtils.DoublesMatchToDecimalRounded(stats_ref.p_min, stats_test.p_min, 2))
                {
                    _report.AddError(code_of_error, "Peak min value mismatch (" + stats_ref.p_min + " vs " + stats_test.p_min + ")");
                }

                if (!MathUtils.DoublesMatchToDecimalRounded(stats_ref.rms_avg_max, stats_test.rms_avg_max, 2))
                {
                    _report.AddError(code_of_error, "Max RMS avg mismatch (" + stats_ref.rms_avg_max + " vs " + stats_test.rms_avg_max + ")");
                }

                if (!MathUtils.DoublesMatchToDecimalRounded(stats_ref.rms_max, stats_test.rms_max, 2))
                {
                    _report.AddError(code_of_error, "Max RMS mismatch (" + stats_ref.rms_max + " vs " + stats_test.rms_max + ")");
                }

                if (!MathUtils.DoublesMatchToDecimalRounded(stats_ref.rms_min, stats_test.rms_min, 2))
                {
                    _report.AddError(code_of_error, "Min RMS mismatch (" + stats_ref.rms_min + " vs " + stats_test.rms_min + ")");
                }

                if (!MathUtils.DoublesMatchToDecimalRounded(stats_ref.limit_instant_max_pc, stats_test.limit_instant_max_pc, 2))
                {
                    _report.AddError(code_of_error, "Instant limit max value mismatch (" + stats_ref.limit_instant_max_pc + " vs " + stats_test.limit_instant_max_pc + ")");
                }
            } else if ((stats_ref.extrema_are_exact == true) && (stats_test.extrema_are_exact == false))
            {
                if ((stats_ref.p_max + FLOAT_COMPARISON_PRECISSION) < stats_test.p_max)
                {
                    _report.AddError(code_of_error, "Peak max value inconsistent (Ref: " + stats_ref.p_max + " vs " + stats_test.p_max + ")");
                }

                if ((stats_ref.p_min - FLOAT_COMPARISON_PRECISSION) > stats_test.p_min)
                {
                    _report.AddError(code_of_error, "Peak min value inconsistent (Ref: " + stats_ref.p_min + " vs " + stats_test.p_min + ")");
                }

                // Unlike the other maxima here, the operands are written test-then-ref. It still
                // fails only when the test average maximum is above the reference one.
                if ((stats_test.rms_avg_max - FLOAT_COMPARISON_PRECISSION) > stats_ref.rms_avg_max)
                {
                    _report.AddError(code_of_error, "Max RMS avg inconsistent (Ref: " + stats_ref.rms_avg_max + " vs " + stats_test.rms_avg_max + ")");
                }

                if ((stats_ref.rms_max + FLOAT_COMPARISON_PRECISSION) < stats_test.rms_max)
                {
                    _report.AddError(code_of_error, "Max RMS inconsistent (Ref: " + stats_ref.rms_max + " vs " + stats_test.rms_max + ")");
                }

                if ((stats_ref.rms_min - FLOAT_COMPARISON_PRECISSION) > stats_test.rms_min)
                {
                    _report.AddError(code_of_error, "Min RMS inconsistent (Ref: " + stats_ref.rms_min + " vs " + stats_test.rms_min + ")");
                }

                if ((stats_ref.limit_instant_max_pc + FLOAT_COMPARISON_PRECISSION) < stats_test.limit_instant_max_pc)
                {
                    _report.AddError(code_of_error, "Max instant limit inconsistent (" + stats_ref.limit_instant_max_pc + " vs " + stats_test.limit_instant_max_pc + ")");
                }
            }

            // The measure id and sample fields are checked whatever the exactness flags say.
            if (stats_ref.meas_id != stats_test.meas_id)
            {
                _report.AddError(code_of_error, "Measure id mistmatch (" + stats_ref.meas_id + " vs " + stats_test.meas_id + ")");
            }

            if (stats_ref.sample_count != stats_test.sample_count)
            {
                _report.AddError(code_of_error, "Sample count mistmatch (" + stats_ref.sample_count + " vs " + stats_test.sample_count + ")");
            }

            if (stats_ref.sample_lowest_id != stats_test.sample_lowest_id)
            {
                _report.AddError(code_of_error, "Sample lowest id mistmatch (" + stats_ref.sample_lowest_id + " vs " + stats_test.sample_lowest_id + ")");
            }
        }

        /// <summary>
        /// Loads every snapshot row whose sample_id falls in [sample_lowest_id, sample_lowest_id +
        /// sample_count) of the given statistics and checks each row. Each snapshot gets at most
        /// one finding, because the checks are chained with else-if in this order: row validity,
        /// date, file name, then whether the remote file exists.
        /// </summary>
        private void ValidateSnapshotsData(MeasureStats stats_from_cmd)
        {
            QueryOp query = new QueryOp("SELECT * FROM Snapshots " +
                                        "WHERE sample_id >= " + stats_from_cmd.sample_lowest_id + " " +
                                        "AND sample_id < " + (stats_from_cmd.sample_lowest_id + stats_from_cmd.sample_count), 4000, _comms);
            // The query is built from numeric ids only and blocks until it completes or the 4000
            // timeout given above runs out.
            QueryOpEventArgs args = query.RunBlocking();

            if (!args.is_success)
            {
                // A failed query adds one error and skips all per-snapshot checks.
                _report.AddError(MeasureCoherenceReport.Flags.ErrorRetrievingSnapshotsData, string.Empty);
                return;
            }

            // The name part must be 1 to 8 non-whitespace characters, a dot, then 1 to 3
            // non-whitespace characters. For example, IMG00001.jpg matches, while a 9-character
            // stem or a 4-character extension does not.
            Regex regex = new Regex("^\\S{1,8}\\.\\S{1,3}$");
            foreach (DataRow row in args.data.Rows)
            {
                Snapshot snapshot = new Snapshot(row);

                if (!snapshot.data_is_valid)
                {
                    _report.AddError(MeasureCoherenceReport.Flags.FoundInvalidSnapshotEntry, "Id: " + snapshot.id);
                } else if (snapshot.date_taken > (DateTime.Now + new TimeSpan(0, 5, 0)))
                {
                    _report.AddError(MeasureCoherenceReport.Flags.FoundSnapshotWithDateInTheFuture, "Id: " + snapshot.id + " - " + snapshot.date_taken.ToString("yyyy-MM-dd HH:mm:ss"));
                } else if ((snapshot.file_name == string.Empty) || (!regex.IsMatch(System.IO.Path.GetFileName(snapshot.file_name))))
                {
                    _report.AddError(MeasureCoherenceReport.Flags.FoundSnapshotWithInvalidName, "Id: " + snapshot.id + " - " + snapshot.file_name);
                } else
                {
                    bool exists = false;
                    // A failed existence check is reported separately from a file that is
                    // confirmed missing, so the two cases can be told apart.
                    if (_smp.disk.CheckRemoteFileExistence(snapshot.file_name, out exists))
                    {
                        if (!exists)
                        {
                            _report.AddError(MeasureCoherenceReport.Flags.MissingSnapshotFile, "Id: " + snapshot.id + " - " + snapshot.file_name);
                        }
                    } else
                    {
                        _report.AddError(MeasureCoherenceReport.Flags.CouldNotCheckSnapshotFileExistence, "Id: " + snapshot.id + " - " + snapshot.file_name);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Walks every stored sample of the measure and checks it against its own axes, the
        /// command-server statistics and the GPS table. The resulting per-sample items are then
        /// post-processed: all-zero axes replace per-sample zero warnings, and a flag raised by
        /// every sample is replaced by one measure-level item. Nothing past the sample load runs
        /// unless the statistics are present and valid.
        /// </summary>
        private void ValidateSamplesData(Measure measure, ProbeData probe_data, MeasureStats stats_from_cmd)
        {
            bool peak_axis_x_has_data = false, peak_axis_y_has_data = false, peak_axis_z_has_data = false;
            double peak_x_sum = 0.0, peak_y_sum = 0.0, peak_z_sum = 0.0;
            bool rms_axis_x_has_data = false, rms_axis_y_has_data = false, rms_axis_z_has_data = false;
            double rms_x_sum = 0.0, rms_y_sum = 0.0, rms_z_sum = 0.0;
            Averager averager;

            // Query samples
            List<Sample> samples_in_db;
            // Short-circuit order keeps GetSamples from running on a null or invalid measure or
            // probe. Any of these cases adds a single retrieval error.
            if ((measure == null) || (measure.is_valid == false) || (probe_data == null) || (probe_data.is_valid == false) || (measure.GetSamples(out samples_in_db, 60000) == false))
            {
                _report.AddError(MeasureCoherenceReport.Flags.CouldNotRetrieveSamples, string.Empty);
                return;
            }

            // Check sample count validity
            if (stats_from_cmd != null && stats_from_cmd.data_is_valid)
            {
                if (samples_in_db.Count != stats_from_cmd.sample_count)
                {
                    _report.AddError(MeasureCoherenceReport.Flags.SamplesRetrievedCountAndMeasureStatsMismatch, samples_in_db.Count  + " vs " + stats_from_cmd.sample_count);
                }

                // An empty measure is only a warning. The loop and axis checks then do nothing,
                // and the method returns before the "all samples" aggregation.
                if (samples_in_db.Count == 0)
                {
                    _report.AddWarning(MeasureCoherenceReport.Flags.MeasureWithNoSamples, "Id: " + measure.id);
                }

                // Check sample data validity
                bool can_do_peak_check = !_report.ItemReported(MeasureCoherenceReport.Flags.MeasureStatsPeakDataInvalid);
                bool can_do_rms_check = !_report.ItemReported(MeasureCoherenceReport.Flags.MeasureStatsRmsDataInvalid);

                // Setup an averager
                averager = new Averager(measure, probe_data);
                if (can_do_rms_check)
                {
                    // Averager warnings only matter to the RMS average check, so they are merged
                    // only when that check will run.
                    _report.Combine(averager.GetAveragerWarnings());
                }

                for (int idx = 0; idx < samples_in_db.Count; idx++)
                {
                    // Check if the sample is within the count range
                    if ((samples_in_db[idx].id < stats_from_cmd.sample_lowest_id) || (samples_in_db[idx].id > ((stats_from_cmd.sample_count + stats_from_cmd.sample_lowest_id) - 1)))
                    {
                        _report.AddError(MeasureCoherenceReport.Flags.SampleIdInconsistentWithMeasureStats, "Found sample id " + samples_in_db[idx].id + " but measure statistics lowest id = " + stats_from_cmd.sample_lowest_id + " and count = " + samples_in_db.Count);
                    }

                    if (can_do_peak_check)
                    {
                        // Check peak sample data validy
                        if (samples_in_db[idx].peak_is_valid == false)
                        {
                            _report.AddError(MeasureCoherenceReport.Flags.InvalidPeakDataDetectedInValidPeakMeasure, "Sample #" + samples_in_db[idx].id + " t_p: " + samples_in_db[idx].t_p + " px: " + samples_in_db[idx].px + " py: " + samples_in_db[idx].py + " pz: " + samples_in_db[idx].pz);
                        }
                        // Zero in the total or in any one axis adds only a warning. If a whole
                        // axis turns out zero, these warnings are cleared after the loop.
                        if ((samples_in_db[idx].t_p == 00) || (samples_in_db[idx].px == 0) || (samples_in_db[idx].py == 0) || (samples_in_db[idx].pz == 0))
                        {
                            _report.AddWarning(MeasureCoherenceReport.Flags.SamplePeakZeroDetected, "Sample #" + samples_in_db[idx].id + " t_p: " + samples_in_db[idx].t_p + " px: " + samples_in_db[idx].px + " py: " + samples_in_db[idx].py + " pz: " + samples_in_db[idx].pz);
                        }
                        // The total must equal the vector length of the three axes to 2 decimals.
                        // For example, px 3, py 4 and pz 0 need t_p of 5.00. A negative total is
                        // always an error. Negative axis values are an error for every probe type
                        // except Tri.
                        if ((samples_in_db[idx].t_p < 0) || ((probe_data.type != Probes.ProbeType.Tri) && ((samples_in_db[idx].px < 0) || (samples_in_db[idx].py < 0) || (samples_in_db[idx].pz < 0))) || (!MathUtils.DoublesMatchToDecimalRounded(samples_in_db[idx].t_p, Math.Sqrt((samples_in_db[idx].px * samples_in_db[idx].px) + (samples_in_db[idx].py * samples_in_db[idx].py) + (samples_in_db[idx].pz * samples_in_db[idx].pz)), 2)))
                        {
                            _report.AddError(MeasureCoherenceReport.Flags.SampleInconsistentPeakDataDetected, "Sample #" + samples_in_db[idx].id + " t_p: " + samples_in_db[idx].t_p + " px: " + samples_in_db[idx].px + " py: " + samples_in_db[idx].py + " pz: " + samples_in_db[idx].pz);
                        }
                        // The peak total must lie within [p_min, p_max] of the statistics, with
                        // FLOAT_COMPARISON_PRECISSION slack on both sides.
                        if (((samples_in_db[idx].t_p - FLOAT_COMPARISON_PRECISSION) > stats_from_cmd.p_max) || ((samples_in_db[idx].t_p + FLOAT_COMPARISON_PRECISSION) < stats_from_cmd.p_min))
                        {
                            _report.AddError(MeasureCoherenceReport.Flags.SamplePeakDataInconsistentWithStatsExtrema, "Sample #" + samples_in_db[idx].id + " p_min: " + stats_from_cmd.p_min + " <= t_p: " + samples_in_db[idx].t_p + " <= p_max: " + stats_from_cmd.p_max);
                        }

                        // Only positive values set the has-data flag, so an axis holding only zero
                        // or negative values counts as "all zero" after the loop.
                        if (samples_in_db[idx].px > 0)
                        {
                            peak_x_sum += samples_in_db[idx].px;
                            peak_axis_x_has_data = true;
                        }

                        if (samples_in_db[idx].py > 0)
                        {
                            peak_y_sum += samples_in_db[idx].py;
                            peak_axis_y_has_data = true;
                        }

                        if (samples_in_db[idx].pz > 0)
                        {
                            peak_z_sum += samples_in_db[idx].pz;
                            peak_axis_z_has_data = true;
                        }
                    }

                    if (can_do_rms_check)
                    {
                        // Check RMS sample data validity
                        if (samples_in_db[idx].rms_is_valid == false)
                        {
                            _report.AddError(MeasureCoherenceReport.Flags.InvalidRmsDataDetectedInValidRmsMeasure, "Sample #" + samples_in_db[idx].id + " t: " + samples_in_db[idx].t + " x: " + samples_in_db[idx].x + " y: " + samples_in_db[idx].y + " z: " + samples_in_db[idx].z);
                        } else if (averager.can_calculate_from_db)
                        {
                            // The averager keeps a running state, so samples must be added in list
                            // order and before its averages are read. Each sample's stored t_avg
                            // is the average up to and including that sample.
                            averager.Add(samples_in_db[idx]);

                            // A stored average that matches neither the running quadratic nor the
                            // arithmetic average to 2 decimals is an error. One matching only the
                            // arithmetic average adds a single warning for the whole measure,
                            // because of the ItemReported guard.
                            if (!MathUtils.DoublesMatchToDecimalRounded(samples_in_db[idx].t_avg, averager.quadratic_average, 2))
                            {
                                if (MathUtils.DoublesMatchToDecimalRounded(samples_in_db[idx].t_avg, averager.arithmetic_average, 2))
                                {
                                    if (!_report.ItemReported(MeasureCoherenceReport.Flags.UsingArithmeticAvgInsteadOfRms))
                                        _report.AddWarning(MeasureCoherenceReport.Flags.UsingArithmeticAvgInsteadOfRms, string.Empty);
                                } else
                                {
                                    _report.AddError(MeasureCoherenceReport.Flags.InvalidAverage, "Sample " + samples_in_db[idx].id + "  AVG: " + samples_in_db[idx].t_avg + " (QUADRATIC AVG: " + averager.quadratic_average + "   ARITHM.AVG: " + averager.arithmetic_average + " )");
                                }

                            }                         
                        }
                        if ((samples_in_db[idx].t == 00) || (samples_in_db[idx].x == 0) || (samples_in_db[idx].y == 0) || (samples_in_db[idx].z == 0))
                        {
                            _report.AddWarning(MeasureCoherenceReport.Flags.SampleRmsZeroDetected, "Sample #" + samples_in_db[idx].id + " t: " + samples_in_db[idx].t + " x: " + samples_in_db[idx].x + " y: " + samples_in_db[idx].y + " z: " + samples_in_db[idx].z);
                        }
                        // Uses the same vector-length and sign rules as the peak check, applied to
                        // t against x, y and z.
                        if ((samples_in_db[idx].t < 0) || ((probe_data.type != Probes.ProbeType.Tri) && ((samples_in_db[idx].x < 0) || (samples_in_db[idx].y < 0) || (samples_in_db[idx].z < 0))) ||(!MathUtils.DoublesMatchToDecimalRounded(samples_in_db[idx].t, Math.Sqrt((samples_in_db[idx].x * samples_in_db[idx].x) + (samples_in_db[idx].y * samples_in_db[idx].y) + (samples_in_db[idx].z * samples_in_db[idx].z)), 2)))
                        {
                            _report.AddError(MeasureCoherenceReport.Flags.SampleInconsistentRmsDataDetected, "Sample #" + samples_in_db[idx].id + " t: " + samples_in_db[idx].t + " x: " + samples_in_db[idx].x + " y: " + samples_in_db[idx].y + " z: " + samples_in_db[idx].z);
                        }
                        // The RMS value must lie within [rms_min, rms_max], and the running
                        // average may not exceed rms_avg_max. Each comparison has
                        // FLOAT_COMPARISON_PRECISSION slack.
                        if ((samples_in_db[idx].t - FLOAT_COMPARISON_PRECISSION) > stats_from_cmd.rms_max || ((samples_in_db[idx].t + FLOAT_COMPARISON_PRECISSION) < stats_from_cmd.rms_min) || ((samples_in_db[idx].t_avg - FLOAT_COMPARISON_PRECISSION) > stats_from_cmd.rms_avg_max))
                        {
                            _report.AddError(MeasureCoherenceReport.Flags.SampleRmsDataInconsistentWithStatsExtrema, "Sample #" + samples_in_db[idx].id + " rms_min: " + stats_from_cmd.rms_min + " <= t: " + samples_in_db[idx].t + " <= rms_max: " + stats_from_cmd.rms_max +  "; avg up to this sample: " + samples_in_db[idx].t_avg + " <= max average: " + stats_from_cmd.rms_avg_max);
                        }

                        if (samples_in_db[idx].x > 0)
                        {
                            rms_x_sum += samples_in_db[idx].x;
                            rms_axis_x_has_data = true;
                        }

                        if (samples_in_db[idx].y > 0)
                        {
                            rms_y_sum += samples_in_db[idx].y;
                            rms_axis_y_has_data = true;
                        }

                        if (samples_in_db[idx].z > 0)
                        {
                            rms_z_sum += samples_in_db[idx].z;
                            rms_axis_z_has_data = true;
                        }
                    }

                    // Runs only when both checks are enabled, and warns only when both halves of
                    // the sample are valid and the peak total is below the RMS total.
                    if (can_do_peak_check && can_do_rms_check)
                    {
                        if ((samples_in_db[idx].rms_is_valid) && (samples_in_db[idx].peak_is_valid) && (samples_in_db[idx].t_p < samples_in_db[idx].t))
                        {
                            _report.AddWarning(MeasureCoherenceReport.Flags.SampleWithLowerPeakThanRms, "Sample #" + samples_in_db[idx].id + " t_rms: " + samples_in_db[idx].t + " <= t_p: " + samples_in_db[idx].t_p);
                        }
                    }

                    // A gps_id of 0 or below means the sample has no GPS link and skips all GPS
                    // checks.
                    if (samples_in_db[idx].gps_id > 0)
                    {
                        // Check if stats report that there were no GPS samples
                        if (stats_from_cmd.gps_count <= 0)
                        {
                            _report.AddError(MeasureCoherenceReport.Flags.SampleWithGpsWhenStatsSayNoGpsAvailable, "Sample #" + samples_in_db[idx].id + " Gps id: " + samples_in_db[idx].gps_id);
                            // Once the statistics say there is no GPS, the range and database
                            // checks for this sample are skipped, so it gets at most one GPS
                            // finding here.
                            continue;
                        }

                        // Check if this gsp id lies within the expected gps ids range for this measure
                        if ((samples_in_db[idx].gps_id < stats_from_cmd.gps_lowest_id) ||
                             (samples_in_db[idx].gps_id >= (stats_from_cmd.gps_lowest_id + stats_from_cmd.gps_count)))
                        {
                            _report.AddError(MeasureCoherenceReport.Flags.SampleWithGpsIdInconsistentWithStats, "Sample #" + samples_in_db[idx].id + " Gps id: " + samples_in_db[idx].gps_id + " Stats-Min gps_id: " + stats_from_cmd.gps_lowest_id + " Stats-Gps count: " + stats_from_cmd.gps_count);
                            continue;
                        }

                        // Check if gps entry is still there on the database
                        if (samples_in_db[idx].gps_id > 0)
                        {
                            int count;
                            // The row must exist exactly once. A failed or timed-out count query
                            // is reported the same way as a missing row. This runs one blocking
                            // query per sample that has GPS.
                            if (!_db.GetIntBlocking("SELECT COUNT(*) AS gps_count FROM GpsSamples WHERE id = " + samples_in_db[idx].gps_id, out count, 3000) || (count != 1))
                            {
                                _report.AddError(MeasureCoherenceReport.Flags.GpsEntriesMissing, "Sample #" + samples_in_db[idx].id + " Gps id: " + samples_in_db[idx].gps_id);
                            }
                        }
                    }
                }

                // The Count guard matters: with no samples every has-data flag stays false and
                // would wrongly report every axis as zero.
                if (can_do_peak_check && samples_in_db.Count > 0)
                {
                    // Check if peak axis have zero data
                    if (!peak_axis_x_has_data)
                    {
                        _report.AddWarning(MeasureCoherenceReport.Flags.AxisZero, "All peak data is zero for axis X");
                        // When a whole axis is zero, the per-sample zero warnings would be raised
                        // by every sample and add nothing, so they are removed in favour of this
                        // one AxisZero warning. This also leaves nothing for the "all samples peak
                        // zero" check below to count.
                        _report.RemoveItems(MeasureCoherenceReport.Flags.SamplePeakZeroDetected);
                    }
                    if (!peak_axis_y_has_data)
                    {
                        _report.AddWarning(MeasureCoherenceReport.Flags.AxisZero, "All peak data is zero for axis Y");
                        _report.RemoveItems(MeasureCoherenceReport.Flags.SamplePeakZeroDetected);
                    }
                    if (!peak_axis_z_has_data)
                    {
                        _report.AddWarning(MeasureCoherenceReport.Flags.AxisZero, "All peak data is zero for axis Z");
                        _report.RemoveItems(MeasureCoherenceReport.Flags.SamplePeakZeroDetected);
                    }
                }

                // The same all-zero rule as for the peak axes, using the RMS has-data flags and
                // SampleRmsZeroDetected warnings.
                if (can_do_rms_check && samples_in_db.Count > 0)
                {
                    // Check if RMS axis have zero data
                    if (!rms_axis_x_has_data)
                    {
                        _report.AddWarning(MeasureCoherenceReport.Flags.AxisZero, "All RMS data is zero for axis X");
                        _report.RemoveItems(MeasureCoherenceReport.Flags.SampleRmsZeroDetected);
                    }
                    if (!rms_axis_y_has_data)
                    {
                        _report.AddWarning(MeasureCoherenceReport.Flags.AxisZero, "All RMS data is zero for axis Y");
                        _report.RemoveItems(MeasureCoherenceReport.Flags.SampleRmsZeroDetected);
                    }
                    if (!rms_axis_z_has_data)
                    {
                        _report.AddWarning(MeasureCoherenceReport.Flags.AxisZero, "All RMS data is zero for axis Z");
                        _report.RemoveItems(MeasureCoherenceReport.Flags.SampleRmsZeroDetected);
                    }
                }

                // This return is needed before the aggregation. With no samples, every CountItem
                // result of 0 would equal the sample count and each "all samples" item would be
                // added.
                if (samples_in_db.Count == 0)
                    return;

                // log error all samples have wrong data
                if (report.CountItem(MeasureCoherenceReport.Flags.InvalidPeakDataDetectedInValidPeakMeasure) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.InvalidPeakDataDetectedInValidPeakMeasure);
                    _report.AddError(MeasureCoherenceReport.Flags.AllSamplesInvalidPeakDataDetectedInValidPeakMeasure, "Measure #" + _measure_id);
                }

                // log error if all samples have peak zero
                if (report.CountItem(MeasureCoherenceReport.Flags.SamplePeakZeroDetected) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.SamplePeakZeroDetected);
                    _report.AddWarning(MeasureCoherenceReport.Flags.AllSamplesPeakZero, "Measure #" + _measure_id);
                }

                // log error all samples have wrong (inconsistent) data
                if (report.CountItem(MeasureCoherenceReport.Flags.SampleInconsistentPeakDataDetected) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.SampleInconsistentPeakDataDetected);
                    _report.AddWarning(MeasureCoherenceReport.Flags.AllSamplesInconsistentPeakData, "Measure #" + _measure_id);
                }

                // log error all samples have wrong (inconsistent) data
                if (report.CountItem(MeasureCoherenceReport.Flags.SamplePeakDataInconsistentWithStatsExtrema) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.SamplePeakDataInconsistentWithStatsExtrema);
                    _report.AddError(MeasureCoherenceReport.Flags.AllSamplesPeakDataInconsistentWithStatsExtrema, "Measure #" + _measure_id);
                }




                // log error all samples have wrong data
                if (report.CountItem(MeasureCoherenceReport.Flags.InvalidRmsDataDetectedInValidRmsMeasure) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.InvalidRmsDataDetectedInValidRmsMeasure);
                    _report.AddError(MeasureCoherenceReport.Flags.AllSamplesInvalidRmsDataDetectedInValidRmsMeasure, "Measure #" + _measure_id);
                }

                    // log error all samples have wrong data
                if (report.CountItem(MeasureCoherenceReport.Flags.InvalidAverage) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.InvalidAverage);
                    _report.AddError(MeasureCoherenceReport.Flags.AllSamplesInvalidAverage, "Measure #" + _measure_id);
                }

                // log error if all samples have RMS zero
                if (report.CountItem(MeasureCoherenceReport.Flags.SampleRmsZeroDetected) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.SampleRmsZeroDetected);
                    _report.AddWarning(MeasureCoherenceReport.Flags.AllSamplesRmsZeroDetected, "Measure #" + _measure_id);
                }

                // log error all samples have wrong (inconsistent) data
                if (report.CountItem(MeasureCoherenceReport.Flags.SampleInconsistentRmsDataDetected) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.SampleInconsistentRmsDataDetected);
                    _report.AddError(MeasureCoherenceReport.Flags.AllSamplesInconsistentRmsDataDetected, "Measure #" + _measure_id);
                }

                // log error all samples have wrong (inconsistent) data
                if (report.CountItem(MeasureCoherenceReport.Flags.SampleRmsDataInconsistentWithStatsExtrema) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.SampleRmsDataInconsistentWithStatsExtrema);
                    _report.AddError(MeasureCoherenceReport.Flags.AllSamplesRmsDataInconsistentWithStatsExtrema, "Measure #" + _measure_id);
                }




                // log error all samples have wrong (inconsistent) data
                if (report.CountItem(MeasureCoherenceReport.Flags.SampleWithLowerPeakThanRms) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.SampleWithLowerPeakThanRms);
                    _report.AddWarning(MeasureCoherenceReport.Flags.AllSamplesWithLowerPeakThanRms, "Measure #" + _measure_id);
                }

                // log error all samples have wrong (inconsistent) data
                if (report.CountItem(MeasureCoherenceReport.Flags.SampleWithGpsWhenStatsSayNoGpsAvailable) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.SampleWithGpsWhenStatsSayNoGpsAvailable);
                    _report.AddError(MeasureCoherenceReport.Flags.AllSamplesWithGpsWhenStatsSayNoGpsAvailable, "Measure #" + _measure_id);
                }

                // log error all samples have wrong (inconsistent) data
                if (report.CountItem(MeasureCoherenceReport.Flags.SampleWithGpsIdInconsistentWithStats) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.SampleWithGpsIdInconsistentWithStats);
                    _report.AddError(MeasureCoherenceReport.Flags.AllSamplesWithGpsIdInconsistentWithStats, "Measure #" + _measure_id);
                }

                // log error if all samples have gps entry missing
                if (report.CountItem(MeasureCoherenceReport.Flags.GpsEntriesMissing) == samples_in_db.Count)
                {
                    _report.RemoveItems(MeasureCoherenceReport.Flags.GpsEntriesMissing);
                    _report.AddError(MeasureCoherenceReport.Flags.AllSamplesGpsEntriesMissing, "Measure #" + _measure_id);
                }
            }
        }
    }
}
