/*
 * Builds device command requests as small XML documents and turns them into the text that is sent.
 * The constructor creates a cmd root holding an upper-cased instruction and a timeout_msec
 * element. Subclass constructors then add parameters through SetParameter, which creates one
 * params element on first use and appends one child element per call. ToString writes the document
 * without formatting and inserts an md5 element holding the MD5 of the text before the closing cmd
 * tag. The static GetInstructionString reads the instruction back out of received text without
 * building a command object.
 */
using System;	// String
using System.Collections.Generic; // List
using System.Text; // StringBuilder
using System.Xml;
using System.IO; // memory stream
using PhysicsNS = Physics;
using GeometryNS = Physics.Geometry;
using UtilsNS = Utils;
using SpecsNS = ProbeSpecs;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Smp2Commands
{
	public class Command
	{
        public const string				CMD_STR_VAR = "CMD_STR";
        public const string				CMD_STR =		"CMD";
        public const string				XML_CMD_CLOSE =	"</" + CMD_STR + ">";

		/// <summary>
		/// Element names of the request document; XPATH_CMD and XPATH_PARAMS select the root and
		/// its params child by these names, so a renamed tag must be matched in the paths.
		/// </summary>
		const string					TAG_CMD =		"cmd";
		const string					TAG_PARAMS =	"params";
		const string					TAG_INSTRUCTION =	"instruction";
		const string					TAG_TIMEOUT_MS =	"timeout_msec";
		
		const string					XPATH_CMD =			"cmd";
		protected const string			XPATH_PARAMS =		"cmd/params";
		/// <summary>
		/// Request document built by the constructor and extended by SetParameter; ToString
		/// serializes it anew on every call.
		/// </summary>
		protected XmlDocument			_xml_cmd;
		protected int					_read_timeout_ms;

		/// <summary>
		/// Set once by the constructor to the same value that is written into timeout_msec.
		/// </summary>
		public int 		read_timeout_ms {		// waiting time for command response in milliseconds
			get { return _read_timeout_ms; }
		}

		/// <summary>
		/// instruction must not be null, since ToUpper is called on it; for example "get_time" is
		/// stored as "GET_TIME". Children come in the order instruction, timeout_msec, then params
		/// if a parameter is added later.
		/// </summary>
		public Command(string instruction, int timeout_msecs)
		{
			_xml_cmd = new XmlDocument();
			_read_timeout_ms = timeout_msecs;

			// xml definition
			XmlNode decl = _xml_cmd.CreateXmlDeclaration("1.0", "UTF-8", null);
			_xml_cmd.AppendChild(decl);

			// master node
            XmlNode masterNode = _xml_cmd.CreateElement(TAG_CMD);
			_xml_cmd.AppendChild(masterNode);

			// command instruction
            XmlNode node_instr = _xml_cmd.CreateElement(TAG_INSTRUCTION);
            node_instr.AppendChild(_xml_cmd.CreateTextNode(instruction.ToUpper()));
			masterNode.AppendChild(node_instr);

			// command timeout
            XmlNode node_instr_timeout = _xml_cmd.CreateElement(TAG_TIMEOUT_MS);
            node_instr_timeout.AppendChild(_xml_cmd.CreateTextNode(timeout_msecs.ToString()));
			masterNode.AppendChild(node_instr_timeout);
		}

        /// <summary>
        /// 
        /// XML serialization
        /// 
        /// The format: 
        /// 
        /// <cmd>
        ///     <instruction></instruction>
        ///     <timeout_msec></timeout_msec>
        ///     <params>
        ///         ..
        ///     </params>
        ///     <md5></md5>
        /// </cmd>
        /// 
        /// </summary>
        public override string ToString()
        {
            // Stays empty when the document is null, when serialization throws, or when the
            // closing cmd tag is not found exactly once.
            string retval = string.Empty;

			if (_xml_cmd != null)
			{
                // (1) serialize xml
                //
                MemoryStream stream = new MemoryStream();
				XmlTextWriter xml_writer = new System.Xml.XmlTextWriter(stream, Encoding.Unicode);
				try
				{
					// No indentation or line breaks are added, so the hashed text is exactly the
					// text returned.
					xml_writer.Formatting = System.Xml.Formatting.None;
					_xml_cmd.WriteContentTo(xml_writer);
					// The writer is flushed before rewinding, or buffered output would be missing
					// from the read; position 0 reads from the start.
					xml_writer.Flush(); stream.Flush(); stream.Position = 0;

					string sOutput = new StreamReader(stream).ReadToEnd();
					// A count of 3 lets the check below see a second closing tag. One closing tag
					// gives two parts, the whole text before it and an empty string. The hash
					// covers that first part, declaration included, as UTF-8 bytes and is written
					// as 32 lowercase hex digits without dashes; then <md5>…</md5> and a new
					// closing tag are appended.
					string[] split_string = sOutput.Split(new string[]{"</" + TAG_CMD + ">"}, 3, StringSplitOptions.None);

                    // (2) append md5
                    //
                    if (split_string.Length == 2)
                    {
                        // with md5 ---------------------------
                        // 
                        using (MD5 md5Hash = MD5.Create())
                        {
                            // Convert the input string to a byte array and compute the hash.
                            string md5_string = BitConverter.ToString(md5Hash.ComputeHash(Encoding.UTF8.GetBytes(split_string[0]))).Replace("-", "").ToLower();

                            // Return the hexadecimal string.
                            retval = split_string[0] + "<md5>" + md5_string + "</md5></cmd>";
                        }
                    }

				} catch (Exception ex) {
					// The failure is reported and an empty string is returned.
					UtilsNS.ExceptionUtils.ReportProblem(ex);
                }

                // (3) close objects
                //
                xml_writer.Close();
                // The writer and stream are closed after the try whether or not it threw.
                stream.Close();
				stream.Dispose();
			}
			return retval;
		}

		/// <summary>
		/// Returns false and adds nothing when key or value is null, so a subclass passing a null
		/// string just leaves out that parameter. A key that is not a valid element name throws
		/// inside and is reported. A repeated key adds a second element; parameters keep call
		/// order.
		/// </summary>
		protected bool SetParameter(string key, string value)
		{
			bool retval = false;
			if (key != null && value != null)
			try {
				XmlNode newNode;
				
				// check/create parameters node ----
				if (ParamsNodeExistsInXML() == false)
					CreateParamsNodeInXml();
				// ---------------------------------
				
				// create param node and content node
				newNode = _xml_cmd.CreateElement(key);
				newNode.AppendChild(_xml_cmd.CreateTextNode(value));

				// append parameter to parameters node
				XmlNodeList nodes = _xml_cmd.SelectNodes(XPATH_PARAMS);
				if (nodes.Count == 1)
				{
					nodes[0].AppendChild(newNode);
					retval = true;
				}
			} catch (Exception ex) {
				UtilsNS.ExceptionUtils.ReportProblem(ex);
			}
			return retval;
		}

		protected bool ParamsNodeExistsInXML()
		{
			bool retval = false;
			
            XmlNodeList nodes = _xml_cmd.SelectNodes(XPATH_PARAMS);
			// Exactly one match is required; zero or several both count as missing.
			if (nodes.Count == 1)
				retval = true;
			
			return retval;
		}

		/// <summary>
		/// Returns false when params already exists or the cmd root is not found; returns true only
		/// when it appended a new params element.
		/// </summary>
		protected bool CreateParamsNodeInXml()
		{
			bool retval = false;
			
			if (ParamsNodeExistsInXML() == false)
			{
				XmlNodeList parent_nodes = _xml_cmd.SelectNodes(XPATH_CMD);
				if (parent_nodes.Count == 1)
				{
	                XmlNode parent_node = parent_nodes[0];
					XmlNode params_node = _xml_cmd.CreateElement(TAG_PARAMS);
					parent_node.AppendChild(params_node);
					retval = true; 
				}
			}
			return retval;
		}

        /// <summary>
        /// 
        /// 
        /// Parsing function: retrieves the sent instruction string of the 
        /// command without having to create a new command object
        /// 
        /// 
        /// </summary>
		public static bool GetInstructionString(string data, out string sent_instruction)
		{
            // Non-greedy and case-insensitive; \S* allows no whitespace between the tags.
            string pattern="<instruction>\\S*?</instruction>";

            bool retval = false;
            sent_instruction = string.Empty;

            // extract instruction name from pattern
            Match m = Regex.Match(data, pattern, RegexOptions.IgnoreCase);
            if (m.Success)
            {
                // Only the first match is used; "<instruction>GET_TIME</instruction>" yields
                // "GET_TIME", and an empty element yields true with an empty string. The Replace
                // calls strip only the lowercase tag spellings.
                sent_instruction = m.Value;
                sent_instruction = sent_instruction.Replace("<instruction>", string.Empty);
                sent_instruction = sent_instruction.Replace("</instruction>", string.Empty);
                retval = true;
            }

            return retval;
		}
		
	}
}
