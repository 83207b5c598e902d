/*
 * Wraps the probe of an SMP2 device as a set of editable string fields, together with pass-through
 * accessors for its capabilities and gain. The constructor subscribes to the probe's data-updated
 * event and takes a first snapshot. Each probe update then copies serial, date, version, class,
 * offset and adjustment into local strings, clears the edit flags and raises OnDataUpdated. The
 * protected setters store a new value and mark the field edited when it differs from the probe's
 * current value, so has_edited_data shows whether any local value has drifted from the device.
 */
using Smp;
using ProbeSpecs;
using Utils;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SMP2_reader
{
    public class ProbeController
    {
        /// <summary>
        /// Raised at the end of every RefreshLocalData call, that is, at construction and after
        /// each probe update, always with an empty EventArgs.
        /// </summary>
        public delegate void DataUpdated(object sender, EventArgs event_args);
        public event DataUpdated OnDataUpdated;

        const float PROBE_RELOAD_INTERVAL_SECS = 1.731F;

        private Smp.SMP2 _smp;

        private string _serial = string.Empty;
        public string serial 
        { 
            get { return _serial; } 
            protected set {
                _serial = value;
                // The flag comes from comparing against the probe's serial at the moment of the
                // set, so writing back the device's own value clears it again.
                _serial_changed = string.Compare(_smp.probe.serial, _serial) != 0;
            }
        }
        public bool serial_is_valid
        {
            get
            {
                bool is_valid = true;

                // An empty serial counts as valid, and only a non-empty one is checked against the
                // probe spec rules.
                if (serial.Length > 0 && !ProbeSpecs.Probes.serialIsValid(serial))
                {
                    is_valid = false;
                }

                return is_valid;
            }
        }

        private string _date = string.Empty;
        public string date 
        { 
            get { return _date; }
            protected set
            {
                _date = value;
                _date_changed = (string.Compare(_date, _smp.probe.date) != 0);
            }
        }

        private string _version = string.Empty;
        public string version
        {
            get { return _version; }
            protected set
            {
                _version = value;
                _version_changed = (string.Compare(_version, _smp.probe.definition.p_version.ToString()) != 0);
            }
        }

        private string _class = string.Empty;
        public string probe_class
        {
            get { return _class; }
            protected set
            {
                _class = value;
                // The class is held as the unsigned numeric value of the definition's class, in
                // the same string form RefreshLocalData produces, so an unchanged class compares
                // equal.
                _class_changed = (_class != ((ProbeNumbering)_smp.probe.definition.p_class).value_uint.ToString());
            }
        }

        private string _adjustment = string.Empty;
        public string adjustment
        {
            get { return _adjustment; }
            protected set
            {
                _adjustment = value;
                _adjustment_changed = (_adjustment != _smp.probe.adjustment.ToString());
            }
        }

        private string _description = string.Empty;
        public string description { get { return _description; } }

        private string _offset = string.Empty;
        public string offset { get { return _offset; } }

        public bool serial_edited { get { return _serial_changed; } }
        public bool date_edited { get { return _date_changed; } }
        public bool version_edited { get { return _version_changed; } }
        public bool class_edited { get { return _class_changed; } }
        public bool adjustment_edited { get { return _adjustment_changed; } }
        /// <summary>
        /// True when at least one of the five editable fields differed from the probe's value when
        /// it was last set.
        /// </summary>
        public bool has_edited_data { get { return serial_edited || date_edited || 
                                                   version_edited || class_edited ||
                                                   adjustment_edited; } }

        public string name { get { return _smp.probe.definition.p_type_str; } }
        public DataUtils.TriStateBool has_gain { get { return _smp.probe.has_gain; } }
        public DataUtils.TriStateBool has_limits { get { return _smp.probe.has_limits; } }
        public DataUtils.TriStateBool has_limit_none { get { return _smp.probe.has_limit_none; } }
        public List<ProbeSpecs.Probes.GainMode> accepted_gain_modes { get { return _smp.probe.accepted_gain_modes; } }
        public ProbeGain gain { get { return _smp.probe.gain; } }

        private bool _serial_changed = false;
        private bool _date_changed = false;
        private bool _version_changed = false;
        private bool _class_changed = false;
        private bool _adjustment_changed = false;

        public ProbeController(SMP2 smp)
        {
            _smp = smp;
            // From here on, every data update from the probe rebuilds the local copy through
            // RefreshLocalData.
            _smp.probe.OnDataUpdated += new Action<object>(probe_OnDataUpdated);

            // No handler can be attached to OnDataUpdated yet, so the event raised inside this
            // first refresh has no subscribers.
            RefreshLocalData();
        }

        public void ReloadProbeInfo()
        {
            // No completion handler is passed, so the local fields change only when the probe
            // raises its data-updated event.
            _smp.probe.UpdateInfo(null);
        }
        
        public void SetGain(ProbeSpecs.Probes.GainMode gainMode, int value)
        {
            // Forwards to the probe with a null third argument and 2000 as the last one, and
            // leaves the local fields untouched.
            _smp.probe.SetGain(gainMode, value, null, 2000);
        }

        private void onWriteProbeInfoComplete(object sender, DeviceOperationEventArgs event_args)
        {
            // Give some time to the probe to reset to be
            // sure we read informative values.
            Thread.Sleep(1200);

            ReloadProbeInfo();
        }

        void probe_OnDataUpdated(object sender)
        {
            RefreshLocalData();
        }

        private void RefreshLocalData()
        {
            // In the end the data is almost the same as the SMP2.Probe client, but
            // we keep separated now as we want to deal generically with fields like "serial has been edited".

            _serial_changed = false;
            // Fresh values equal the probe's by definition, so nothing counts as edited after a
            // refresh. The fields below are assigned directly rather than through the setters,
            // which would recompute these flags.
            _date_changed = false;
            _version_changed = false;
            _class_changed = false;
            _adjustment_changed = false;

            _serial = _smp.probe.serial;
            _date = _smp.probe.date;
            _version = _smp.probe.definition.p_version.ToString();
            _class = ((ProbeNumbering)_smp.probe.definition.p_class).value_uint.ToString();
            _offset = _smp.probe.offset;
            _adjustment = _smp.probe.adjustment.ToString();
            
            // With no serial the description stays empty. Otherwise it reads "commercial name:
            // description", for example name "A" and description "B" give "A: B", and with no
            // commercial name the result is just "B".
            if (_serial == string.Empty)
            {
                _description = string.Empty;
            }
            else
            {
                _description = string.Empty;

                if (!string.IsNullOrEmpty(_smp.probe.definition.commercial_name))
                    _description = _smp.probe.definition.commercial_name + ": ";

                _description += _smp.probe.definition.description;
            }

            RaiseDataUpdatedEvent();
        }
        //
        // OnDataUpdated event infrastructure code.
        //
        private void RaiseDataUpdatedEvent()
        {
            // Subscribers are checked for first because invoking an event with no handlers throws.
            if (OnDataUpdated != null)
                OnDataUpdated(this, new EventArgs());
        }
    }
}
