/*
 * Builds GET_SAMPLE, either bare or with FFT enabled and an optional axis letter.
 */
using GeometryNS = Physics.Geometry;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandProbeSampleGet : Command
	{
		public		const string	CMD_STR =		"GET_SAMPLE";

		public CommandProbeSampleGet(
			int 				timeout_msec = 1500
			)
			: base(CMD_STR, timeout_msec)
		{
		}

		public CommandProbeSampleGet(
			GeometryNS.Axis 		fft_axis,
			int 				timeout_msec = 1500
			)
			: base(CMD_STR, timeout_msec)
		{
			// fft_on is sent even when no axis letter follows.
			SetParameter("fft_on", "1");

			switch (fft_axis)
			{
				// UNDEFINED and any unlisted axis add no fft_axis, leaving the device to choose;
				// TIME, X, Y and Z map to "t", "x", "y" and "z".
				case (GeometryNS.Axis.UNDEFINED):
				default:
					break;
				case GeometryNS.Axis.TIME:
					SetParameter("fft_axis", "t");
					break;
				case GeometryNS.Axis.X:
					SetParameter("fft_axis", "x");
					break;
				case GeometryNS.Axis.Y:
					SetParameter("fft_axis", "y");
					break;
				case GeometryNS.Axis.Z:
					SetParameter("fft_axis", "z");
					break;
			}
		}
	}
}
