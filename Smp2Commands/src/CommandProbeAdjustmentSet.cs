/*
 * Builds SET_CALIB from an adjustment object, via its ToString, or from a ready string; both paths
 * share SetAdjustmentString and a 15000 ms default timeout.
 */
using System;
using SpecsNS = ProbeSpecs;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandProbeAdjustmentSet : Command
	{
        public		const string	CMD_STR =		"SET_CALIB";

        private const int DEFAULT_TIMEOUT_MSEC = 15000; 
		
        public CommandProbeAdjustmentSet(
            SpecsNS.ProbeAdjustment     adjustment,
            int 	            timeout_msec = DEFAULT_TIMEOUT_MSEC
            )
            : base(CMD_STR, timeout_msec)
        {
            SetAdjustmentString(adjustment.ToString()); 
        }

        public CommandProbeAdjustmentSet(
            string     adjustment,
            int 	            timeout_msec = DEFAULT_TIMEOUT_MSEC
            )
            : base(CMD_STR, timeout_msec)
        {
            SetAdjustmentString(adjustment);
        }

        protected bool SetAdjustmentString(string adjustment)
        {
            // Strips every leading and trailing ';' but keeps inner ones, so ";a;b;;" becomes
            // "a;b"; a null string throws here.
            adjustment = adjustment.Trim(new Char[]{';'});
            return SetParameter ("calib", adjustment); 
        }
	}
}
