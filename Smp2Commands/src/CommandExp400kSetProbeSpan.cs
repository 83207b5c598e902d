/*
 * Builds EXP400K_SPAN, turning the span enum into its numeric value for the span parameter.
 */
using System;
using SpecsNS = ProbeSpecs;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandExp400kSetProbeSpan : Command
	{
		public		const string	CMD_STR =		"EXP400K_SPAN";
		
		public CommandExp400kSetProbeSpan(
			SpecsNS.Probes.Span span, 
			int 		timeout_msec = 4000
			)
			: base(CMD_STR, timeout_msec)
		{
			// Stays -1 for any member other than the five listed, so no span parameter is added;
			// S4000, for example, is sent as "4000".
			int span_value = -1;

                 if (span == SpecsNS.Probes.Span.S40)        span_value =       40; 
            else if (span == SpecsNS.Probes.Span.S400)       span_value =      400; 
            else if (span == SpecsNS.Probes.Span.S4000)      span_value =     4000; 
            else if (span == SpecsNS.Probes.Span.S40000)     span_value =    40000; 
            else if (span == SpecsNS.Probes.Span.S400000)    span_value =   400000;

            if (span_value > 0)
                SetParameter("span", span_value.ToString());
		}
	}
}
