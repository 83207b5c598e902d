/*
 * Builds SET_DATA_TYPE, mapping the data type to a text value in the data parameter.
 */
using PhysicsNS = Physics;
using UtilsNS = Utils;
using SpecsNS = ProbeSpecs;

namespace Smp2Commands
{
	public class CommandSetDataType : Command
	{
		public		const string	CMD_STR =		"SET_DATA_TYPE";

		
		public CommandSetDataType(SpecsNS.Probes.DataType data_type, int timeout_msec)
			: base(CMD_STR, timeout_msec)
		{
			if (data_type == SpecsNS.Probes.DataType.TIME)
			{
				SetParameter("data", "time");
			}
			else if (data_type == SpecsNS.Probes.DataType.FREQ_LOG)
			{
				SetParameter("data", "freqlog");
			}
			else
			{
				// TIME and FREQ_LOG have their own values; every other data type falls through to
				// "freq".
				SetParameter("data", "freq");
			}
		}
	}
}
