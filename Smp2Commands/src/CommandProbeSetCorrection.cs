/*
 * Builds SET_CORRECTION: the frequency bounds f_max and f_min as parameters, followed by one point
 * element per correction factor. Each point holds its frequency, x, y and z values, converted by
 * DataUtils.ToLongString, and a greater_f_valid flag of "1" or "0".
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UtilsNS = Utils;
using SpecsNS = ProbeSpecs;

namespace Smp2Commands
{
	public class CommandProbeSetCorrection : Command
	{
		public		const string	CMD_STR =		"SET_CORRECTION";

		const string 			TAG_POINT =		"point";
		const string 			TAG_FREQUENCY = 	"f";
		const string 			TAG_X =			"x";
		const string 			TAG_Y =			"y";
		const string 			TAG_Z =			"z";

		const string			TAG_FMAX =		"f_max";
		const string			TAG_FMIN =		"f_min";

		const string			TAG_GREATER_F_VALID =	"greater_f_valid";

		public CommandProbeSetCorrection(
			long							f_max,
			long							f_min,
			List<SpecsNS.ProbeCorrectionFactorAtFrequency> 	factors,
			int 							timeout_msec = 30000
			)
			: base(CMD_STR, timeout_msec)
		{
			try
			{
				// These calls must come first, because the first successful one creates the params
				// element that the points are appended to.
				SetParameter(TAG_FMAX, UtilsNS.DataUtils.ToLongString(f_max));
				SetParameter(TAG_FMIN, UtilsNS.DataUtils.ToLongString(f_min));

				// When neither call above created params, nothing is found and no point is added.
				XmlNodeList nodes = _xml_cmd.SelectNodes(XPATH_PARAMS);
				if (nodes.Count == 1)
				{
					foreach (SpecsNS.ProbeCorrectionFactorAtFrequency f in factors)
					{
						// Points keep the list's order and come after f_max and f_min inside
						// params.
						XmlNode node_point = _xml_cmd.CreateElement(TAG_POINT);

						XmlNode node_f = _xml_cmd.CreateElement(TAG_FREQUENCY);
						node_f.AppendChild(_xml_cmd.CreateTextNode(UtilsNS.DataUtils.ToLongString(f.f)));
						XmlNode node_x = _xml_cmd.CreateElement(TAG_X);
						node_x.AppendChild(_xml_cmd.CreateTextNode(UtilsNS.DataUtils.ToLongString(f.x)));
						XmlNode node_y = _xml_cmd.CreateElement(TAG_Y);
						node_y.AppendChild(_xml_cmd.CreateTextNode(UtilsNS.DataUtils.ToLongString(f.y)));
						XmlNode node_z = _xml_cmd.CreateElement(TAG_Z);
						node_z.AppendChild(_xml_cmd.CreateTextNode(UtilsNS.DataUtils.ToLongString(f.z)));

						XmlNode node_f_valid = _xml_cmd.CreateElement(TAG_GREATER_F_VALID);
						node_f_valid.AppendChild(_xml_cmd.CreateTextNode((f.greater_f_are_valid)?("1"):("0")));
						
						node_point.AppendChild(node_f);
						node_point.AppendChild(node_x);
						node_point.AppendChild(node_y);
						node_point.AppendChild(node_z);
						node_point.AppendChild(node_f_valid);
					
						nodes[0].AppendChild(node_point);
					}
				}
			}
			catch (Exception e)
			{
				// A null factor list or a failure partway is reported here; the points already
				// appended stay in the document.
				UtilsNS.ExceptionUtils.ReportProblem(e);
			}
		}
	}
}
