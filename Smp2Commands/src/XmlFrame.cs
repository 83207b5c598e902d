/*
 * Turns a received character frame into an XmlDocument and offers typed parsing of its nodes to
 * subclasses. The constructor keeps the raw characters, cleans a copy (cut at the first NUL,
 * newline expansion) and parses that; on any failure the document stays null, which is_valid_xml
 * reports. The ParseNode overloads convert one node's text; the ParsePath overloads select a path
 * on the stored document and parse it only when exactly one node matches. The static
 * GeneratesValidXml checks arbitrary text for XML independently of any instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Utils;
using System.Globalization;

namespace Smp2Commands
{
    public class XmlFrame
    {
        /// <summary>
        /// Searched from the end by GeneratesValidXml to find where the XML starts.
        /// </summary>
        public const string XML_START = "<?xml";

        /// <summary>
        /// The raw frame as received, never cleaned; ToString and subclasses such as XmlReply's
        /// checksum read it.
        /// </summary>
        protected char[] my_frame_bytes;
        protected XmlDocument my_xml_doc;
        /// <summary>
        /// A fixed format object, so numeric parsing does not follow the machine's culture.
        /// </summary>
        protected NumberFormatInfo _number_format = new NumberFormatInfo { NumberGroupSeparator = "." };

        public bool is_valid_xml
        {
            get { return (my_xml_doc != null); }
        }

        public XmlDocument xml_doc
        {
            get { return my_xml_doc; }
        }
        internal char[] frame_bytes
        {
            get { return my_frame_bytes; }
        }

        /// <summary>
        /// Any exception while cleaning or loading is swallowed and leaves my_xml_doc null.
        /// </summary>
        internal XmlFrame(char[] answer)
        {
            my_frame_bytes = answer;
            my_xml_doc = null;
            try
            {
                if ((answer != null) && (answer.Length > 0))
                {
                    string frame_string;
                    frame_string = new string(clean_received_array(answer));
                    if (!String.IsNullOrEmpty(frame_string))
                    {
                        my_xml_doc = new XmlDocument();
                        my_xml_doc.LoadXml(frame_string);
                    }
                }
            }
            catch
            {
                my_xml_doc = null;
            }
        }

        /// <summary>
        /// Copies characters up to the first NUL; if the whole array has '\n' but no '\r', each
        /// '\n' becomes "\n\r". Example: "a\nb\0x" gives "a\n\rb". Null or empty input gives an
        /// empty array.
        /// </summary>
        protected static char[] clean_received_array(char[] received_array)
        {
            bool contains_valid_char;
            List<char> chars_list = new List<char>();
            int index = 0;
            if ((received_array != null) && (received_array.Length > 0))
            {
                // Decided once over the whole array, including characters after a NUL.
                contains_valid_char = ((received_array.Contains('\n')) && !(received_array.Contains('\r')));
                while (index < received_array.Length)
                {
                    if (received_array[index] == 0)
                    {
                        //end of the string is reached
                        index = received_array.Length;
                    }
                    else if ((received_array[index] == '\n') && contains_valid_char)
                    {
                        chars_list.Add('\n');
                        chars_list.Add('\r');
                        index++;
                    }
                    else
                    {
                        chars_list.Add(received_array[index]);
                        index++;
                    }
                }
            }
            return (chars_list.ToArray());
        }

        /// <summary>
        /// Returns the raw frame, not the cleaned text that was parsed.
        /// </summary>
        public override string ToString()
        {
            if (my_frame_bytes != null)
            {
                return new string(my_frame_bytes);
            }
            return string.Empty;
        }

        /// <summary>
        /// Throws if bytes is null, because new string(null) is not accepted here.
        /// </summary>
        public static bool GeneratesValidXml(char[] bytes, out XmlDocument xml_doc)
        {
            return GeneratesValidXml(new string(bytes), out xml_doc);
        }
        /// <summary>
        /// Parses from the last "&lt;?xml", dropping anything before it; e.g. "junk&lt;?xml
        /// ...?&gt;&lt;a/&gt;" loads from index 4. Without "&lt;?xml" it returns false with a null
        /// document; on a load error it reports the exception and returns false, but xml_doc is
        /// then a new document, not null.
        /// </summary>
        public static bool GeneratesValidXml(string reply, out XmlDocument xml_doc)
        {
            bool is_valid_xml = false;
            xml_doc = null;
            if (!String.IsNullOrEmpty(reply))
            {
                int xml_growth_start = reply.LastIndexOf(XmlFrame.XML_START);
                if (xml_growth_start >= 0)
                {
                    xml_doc = new XmlDocument();
                    try
                    {
                        if (xml_growth_start > 0)
                        {
                            reply = reply.Substring(xml_growth_start);
                        }
                        xml_doc.LoadXml(reply);
                        is_valid_xml = true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionUtils.ReportProblem(ex);
                    }
                }
            }
            return (is_valid_xml);
        }

        /// <summary>
        /// Any text other than exactly "0" is true, including empty text; this overload always
        /// returns true.
        /// </summary>
        protected bool ParseNode(XmlNode node, out bool result)
        {
            result = (node.InnerText != "0");
            return (true);
        }
        /// <summary>
        /// result is only meaningful when true is returned; callers should check the return value.
        /// </summary>
        protected bool ParseNode(XmlNode node, out float result)
        {
            result = float.NaN;
            return (Single.TryParse(node.InnerText, NumberStyles.Number, _number_format, out result));
        }
        protected bool ParseNode(XmlNode node, out long result)
        {
            result = long.MinValue;
            return (Int64.TryParse(node.InnerText, NumberStyles.Number, _number_format, out result));
        }
        protected bool ParseNode(XmlNode node, out int result)
        {
            result = int.MinValue;
            return (int.TryParse(node.InnerText, NumberStyles.Number, _number_format, out result));
        }

        /// <summary>
        /// Requires is_valid_xml, since my_xml_doc is used directly. Zero or several matches return
        /// false and leave int.MinValue.
        /// </summary>
        protected bool ParsePath(string path, out int result)
        {
            XmlNodeList node_list = my_xml_doc.SelectNodes(path);
            bool node_found = false;

            result = int.MinValue;
            if (node_list.Count == 1)
            {
                node_found = ParseNode(node_list[0], out result);
            }
            return (node_found);
        }
        protected bool ParsePath(string path, out float result)
        {
            XmlNodeList node_list = my_xml_doc.SelectNodes(path);
            bool node_found = false;

            result = float.NaN;
            if (node_list.Count == 1)
            {
                node_found = ParseNode(node_list[0], out result);
            }
            return (node_found);
        }
        protected bool ParsePath(string path, out long result)
        {
            XmlNodeList node_list = my_xml_doc.SelectNodes(path);
            bool node_found = false;

            result = Int64.MinValue;
            if (node_list.Count == 1)
            {
                node_found = ParseNode(node_list[0], out result);
            }
            return (node_found);
        }
        /// <summary>
        /// A missing or ambiguous path reads as false, the same as a "0" node, so only the return
        /// value tells them apart.
        /// </summary>
        protected bool ParsePath(string path, out bool result)
        {
            XmlNodeList node_list = my_xml_doc.SelectNodes(path);
            bool node_found = false;

            result = false;
            if (node_list.Count == 1)
            {
                node_found = ParseNode(node_list[0], out result);
            }
            return (node_found);
        }
    }
}
