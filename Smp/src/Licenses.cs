/*
 * Caches the device's license state for GPS, probe types, languages and limits. It refreshes on
 * construction, on each connection state change, and after every license-set command completes. A
 * refresh first resets all fields to unknown or empty values and clears the valid flag, then
 * starts a non-blocking GPS query. The GPS query's completion handler runs the probe, language and
 * limit queries one after another as blocking calls, then marks the data valid and raises the data
 * updated event. Each "can be licensed" flag records whether its query produced a typed reply.
 */
using System;
using System.Collections.Generic;
using ProbeSpecs;
using Smp2Commands;
using Utils;

namespace Smp
{
    public class Licenses : SmpComponent
    {
        public bool all_instaled_langs_are_licensed { get { return _all_installed_langs_are_licensed; } }
        public List<string> available_languages { get { return _available_languages; } }
        public List<string> licensed_languages { get { return _licensed_languages; } }

        public DataUtils.TriStateBool gps_is_licensed { get { return _gps_is_licensed; } }
        public Probes.ProbeLicenseType probe_license_type { get { return _probe_license; } }
        public List<Limit.Id> available_limits { get { return _available_limits; } }
        public List<Limit.Id> licensed_limits { get { return _licensed_limits; } }

        public DataUtils.TriStateBool GPS_can_be_licensed       { get { return _GPS_can_be_licensed;       } }
        public DataUtils.TriStateBool languages_can_be_licensed { get { return _languages_can_be_licensed; } }
        public DataUtils.TriStateBool probe_types_can_be_licensed   { get { return _probe_types_can_be_licensed;   } }
        public DataUtils.TriStateBool limits_can_be_licensed { get { return _limits_can_be_licensed; } }

        /// <summary>
        /// This is false from the reset at the start of a refresh until the whole query chain
        /// finishes, so while it is false the other values are only reset placeholders.
        /// </summary>
        public bool info_is_valid { get { return _info_is_valid; } }

        // Data
        private DataUtils.TriStateBool _gps_is_licensed;
        /// <summary>
        /// The reset at the start of each refresh overwrites this with Unknown, so Error only
        /// appears after a failed probe query.
        /// </summary>
        private Probes.ProbeLicenseType _probe_license = Probes.ProbeLicenseType.Error;
        private List<string> _available_languages;
        private List<string> _licensed_languages;
        private bool _all_installed_langs_are_licensed;
        private bool _info_is_valid;
        private List<Limit.Id> _available_limits;
        private List<Limit.Id> _licensed_limits;

        // info about whether user can/can't modify the licenses
        private DataUtils.TriStateBool _GPS_can_be_licensed       = DataUtils.TriStateBool.Unknown;
        /// <summary>
        /// Each of these four flags becomes Yes when its get query returns a typed reply and No
        /// when it does not, staying Unknown only while a refresh is pending.
        /// </summary>
        private DataUtils.TriStateBool _languages_can_be_licensed = DataUtils.TriStateBool.Unknown;
        private DataUtils.TriStateBool _probe_types_can_be_licensed   = DataUtils.TriStateBool.Unknown;
        private DataUtils.TriStateBool _limits_can_be_licensed = DataUtils.TriStateBool.Unknown;

        /// <summary>
        /// The refresh starts before the connection handler is attached, so the first read does not
        /// wait for a connection event.
        /// </summary>
        internal Licenses(Communications comms)
            : base(comms)
        {
            GetLicensesInfo();
            _comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(my_comms_OnConnectionStateChanged);
        }

        /// <summary>
        /// Returns at once; results arrive later through the data updated event once the GPS
        /// completion handler has run the other three queries.
        /// </summary>
        public void GetLicensesInfo()
        {
            DiscardLicensesData();

            DeviceOperation op;
            op = new DeviceOperation(new CommandGetLicenseGps(1000), _comms);
            op.OnOperationComplete += new EventHandler<DeviceOperationEventArgs>(op_OnGetGpsLicenseOperationComplete);
            op.RunNonBlocking();
        }

        /// <summary>
        /// Both connect and disconnect trigger a refresh; if the queries then fail, the flags end
        /// as No and the lists as empty, with info_is_valid still set to true.
        /// </summary>
        private void my_comms_OnConnectionStateChanged(object sender, ConnectionEventArgs event_args)
        {
            GetLicensesInfo();
        }

        /// <summary>
        /// Sends the license value, token and password with a 2000 ms timeout; whatever the
        /// outcome, completion triggers a full re-read so the cached state follows the device.
        /// </summary>
        public void SetLicenseGps(string license_val, string token, string pwd)
        {
            DeviceOperation op = new DeviceOperation(new CommandSetLicenseGps(license_val, token, pwd, 2000), _comms);
            op.OnOperationComplete += new EventHandler<DeviceOperationEventArgs>(op_OnLicenseChangeOperationComplete);
            op.RunNonBlocking();
        }

        /// <summary>
        /// Follows the same pattern as SetLicenseGps, but for probe types.
        /// </summary>
        public void SetLicenseProbes(string license_val, string token, string pwd)
        {
            DeviceOperation op = new DeviceOperation(new CommandSetLicenseProbes(license_val, token, pwd, 2000), _comms);
            op.OnOperationComplete += new EventHandler<DeviceOperationEventArgs>(op_OnLicenseChangeOperationComplete);
            op.RunNonBlocking();
        }

        public void SetLicenseLanguages(string license_val, string token, string pwd)
        {
            DeviceOperation op = new DeviceOperation(new CommandSetLicenseLangs(license_val, token, pwd, 2000), _comms);
            op.OnOperationComplete += new EventHandler<DeviceOperationEventArgs>(op_OnLicenseChangeOperationComplete);
            op.RunNonBlocking();
        }

        public void SetLicenseLimits(string license_val, string token, string pwd)
        {
            DeviceOperation op = new DeviceOperation(new CommandSetLicenseLimits(license_val, token, pwd, 2000), _comms);
            op.OnOperationComplete += new EventHandler<DeviceOperationEventArgs>(op_OnLicenseChangeOperationComplete);
            op.RunNonBlocking();
        }

        /// <summary>
        /// Drives the second half of a refresh: it records the GPS result, then runs the remaining
        /// three queries in sequence before publishing.
        /// </summary>
        private void op_OnGetGpsLicenseOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            DeviceOperationEventArgs res;
            ReplyGetLicenseGps gps_answer;
            // Only the typed-reply check decides the GPS outcome here; the other three queries
            // also require is_success.
            if (event_args.answer.GetTypedResult(out gps_answer))
            {
                _GPS_can_be_licensed = DataUtils.TriStateBool.Yes;
                if (gps_answer.gps_licensed)
                {
                    _gps_is_licensed = DataUtils.TriStateBool.Yes;
                }
                else
                {
                    _gps_is_licensed = DataUtils.TriStateBool.No;
                }
            }
            else
            {
                // A failed GPS query leaves the licensed state Unknown rather than No, while the
                // can-be-licensed flag becomes No.
                _gps_is_licensed = DataUtils.TriStateBool.Unknown;
                _GPS_can_be_licensed = DataUtils.TriStateBool.No;
            }

            // These blocking calls run inside the completion callback, so each one can hold it for
            // up to its 1000 ms timeout before the next query starts.
            DeviceOperation probes_op;
            probes_op = new DeviceOperation(new CommandGetLicenseProbes(1000), _comms);
            res = probes_op.RunBlocking();
            ReplyGetLicenseLanguages langs_answer;
            ReplyGetLicenseLimits limits_answer;

            ReplyGetLicenseProbes probes_answer;
            if (res.is_success && res.answer.GetTypedResult(out probes_answer))
            {
                _probe_license = probes_answer.license;
                _probe_types_can_be_licensed = DataUtils.TriStateBool.Yes;
            }
            else
            {
                _probe_license = Probes.ProbeLicenseType.Error;
                _probe_types_can_be_licensed = DataUtils.TriStateBool.No;
            }

            DeviceOperation langs_op;
            langs_op = new DeviceOperation(new CommandGetLicenseLanguages(1000), _comms);
            res = langs_op.RunBlocking();
            if (res.is_success && res.answer.GetTypedResult(out langs_answer))
            {
                // On success the cached lists are the reply's own list objects.
                _available_languages = langs_answer.langs_installed;
                _licensed_languages = langs_answer.langs_licensed;
                _all_installed_langs_are_licensed = langs_answer.all_installed_are_licensed;
                _languages_can_be_licensed = DataUtils.TriStateBool.Yes;
            }
            else
            {
                // On failure, fresh empty lists are stored so that consumers never see null.
                _available_languages = new List<string>();
                _licensed_languages = new List<string>();
                _all_installed_langs_are_licensed = false;
                _languages_can_be_licensed = DataUtils.TriStateBool.No;
            }

            DeviceOperation limits_op;
            limits_op = new DeviceOperation(new CommandGetLicenseLimits(1000), _comms);
            res = limits_op.RunBlocking();
            if (res.is_success && res.answer.GetTypedResult(out limits_answer))
            {
                _available_limits = limits_answer.limits_available;
                _licensed_limits = limits_answer.limits_licensed;
                _limits_can_be_licensed = DataUtils.TriStateBool.Yes;
            }
            else
            {
                _available_limits = new List<Limit.Id>();
                _licensed_limits = new List<Limit.Id>();
                _limits_can_be_licensed = DataUtils.TriStateBool.No;
            }
            // This is set even if every query failed; the can-be-licensed flags tell which parts
            // actually loaded.
            _info_is_valid = true;
            RaiseDataUpdatedEvent();
        }

        /// <summary>
        /// Returns every field to its pending state so readers can tell that a refresh is in
        /// progress rather than seeing stale licenses.
        /// </summary>
        private void DiscardLicensesData()
        {
            _info_is_valid = false;
            _gps_is_licensed = DataUtils.TriStateBool.Unknown;
            _probe_license = Probes.ProbeLicenseType.Unknown;
            _licensed_languages = new List<string>();
            _available_languages = new List<string>();
            _all_installed_langs_are_licensed = false;
            _available_limits = new List<Limit.Id>();
            _licensed_limits = new List<Limit.Id>();
            _GPS_can_be_licensed = DataUtils.TriStateBool.Unknown;
            _languages_can_be_licensed = DataUtils.TriStateBool.Unknown;
            _probe_types_can_be_licensed = DataUtils.TriStateBool.Unknown;
            _limits_can_be_licensed = DataUtils.TriStateBool.Unknown;
        }

        /// <summary>
        /// The re-read runs whether or not the set command succeeded.
        /// </summary>
        private void op_OnLicenseChangeOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            GetLicensesInfo();
        }

    }
}
