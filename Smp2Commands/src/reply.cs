/*
 * Reply is the common base for parsed device replies. It finds the last XML frame in received
 * text, checks it, and dispatches it to a result or error reply type, while subclasses store the
 * children of the data element in a name-to-InnerXml dictionary and read them through the typed
 * ParseTag overloads. It also maps a reply class to its command class by name, to confirm that a
 * result answers the expected instruction, and it can test whether buffered input already ends in
 * a complete reply.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using Utils;

namespace Smp2Commands
{
    public class Reply : XmlReply
    {
        public enum ReplyTypes      { result, error, invalid };

        public const string XML_REPLY_CLOSE = "</reply>";

        /// <summary>
        /// Starts invalid until a constructor assigns another type, as ReplyError does.
        /// </summary>
        public ReplyTypes my_type = ReplyTypes.invalid;
        protected XmlNodeList my_xml_data_nodes;
        /// <summary>
        /// Keys are element names and values are their InnerXml, filled by AddXmlNodesToDictionary.
        /// </summary>
        protected Dictionary<string, string> my_tagged_data;

        public bool is_valid_reply { get { return my_type != ReplyTypes.invalid; } }
        public bool is_error_reply { get { return my_type == ReplyTypes.error; } }
        public bool is_result_reply { get { return my_type == ReplyTypes.result; } }

        public static Reply GetLastReplyFromStream(char[] bytes)
        {
            return Reply.GetLastReplyFromCharArray(new string(bytes));
        }

        /// <summary>
        /// Builds the reply from the last XML frame only. It returns null when the XML is invalid,
        /// the checksum fails, or the frame is neither a result nor a single /reply/error; a result
        /// is tested for first.
        /// </summary>
        public static Reply GetLastReplyFromCharArray(string long_str)
        {
            Reply rply = null;
            XmlReply answer = new XmlReply(GetLastXmlInStream(long_str).ToCharArray());

            if (answer.is_valid_xml && answer.checksum_matches)
            {
                if (ReplyResult.IsResultReply(answer))
                {
                    rply = ReplyResult.FromXmlReply(answer);
                }
                else if (ReplyError.XmlMatches(answer.xml_doc))
                {
                    rply = new ReplyError(answer);
                }
            }
            return rply;
        }

        /// <summary>
        /// Gives an empty frame and an empty document, so ToString and ParseTag work without input.
        /// </summary>
        public Reply(): base(new char[0])
        {
            my_xml_doc = new XmlDocument();
            my_tagged_data = new Dictionary<string, string>();
        }

        public Reply(XmlReply xml_reply): base(xml_reply)
        {
            my_tagged_data = new Dictionary<string, string>();
        }

        /// <summary>
        /// Matches the exact runtime type, not a base type, so a ReplyError requested as Reply
        /// returns false and a null out value.
        /// </summary>
        public bool GetTypedResult<T>(out T out_var) where T: Reply
        {
            bool rc = false;
            
            if (this.GetType() == typeof(T))
            {
                out_var = (T)(object)this;
                rc = true;
            }
            else
            {
                out_var = default(T);
            }

            return rc;
        }

        public bool IsErrorReply(out string error_msg)
        {
            bool rc = false;
            // Both checks are needed because my_type is a public field, while the cast requires
            // the object to be a ReplyError.
            if (is_error_reply && GetType() == typeof(ReplyError))
            {
                error_msg = ((ReplyError)(object)this).error_message;
                rc = true;
            }
            else
            {
                error_msg = string.Empty;
            }
            return rc;
        }

        /// <summary>
        /// Prints the document indented. With no document it falls back to the raw frame
        /// characters, and a write failure is reported and yields an empty string.
        /// </summary>
        public override string ToString()
        {
            string str = string.Empty;

            if (my_xml_doc != null)
            {
                MemoryStream ms = new MemoryStream();
                XmlTextWriter writer = new XmlTextWriter(ms, Encoding.Unicode);
                try
                {
                    writer.Formatting = Formatting.Indented;
                    my_xml_doc.WriteContentTo(writer);

                    writer.Flush();
                    ms.Flush();

                    // Rewinds so the reader starts at the UTF-16 text just written rather than at
                    // the end of the stream.
                    ms.Position = 0;

                    // Read the stream into a string.
                    str = new StreamReader(ms).ReadToEnd();
                }
                catch (Exception ex)
                {
                    ExceptionUtils.ReportProblem(ex);
                }
                ms.Close();
                writer.Close();
            }
            else if (my_frame_bytes != null)
            {
                str = new string(my_frame_bytes);
            }


            return str;
        }


        /// <summary>
        /// Dictionary.Add throws ArgumentException when two nodes share a name, so each tag name
        /// may appear only once per data list.
        /// </summary>
        protected void AddXmlNodesToDictionary(XmlNodeList node_list)
        {
            foreach (XmlNode node in node_list)
            {
                my_tagged_data.Add(node.Name, node.InnerXml);
            }
        }

        /// <summary>
        /// Each numeric overload returns default_value when the tag is absent or fails to parse
        /// with NumberStyles.Number and _number_format; that style rejects exponents, so "1.5e3"
        /// gives the default.
        /// </summary>
        protected float ParseTag(string tag, float default_value)
        {
            float value = default_value;
            if (my_tagged_data.ContainsKey(tag) && !float.TryParse(my_tagged_data[tag], System.Globalization.NumberStyles.Number, _number_format, out value))
            {
                value = default_value;
            }
            return value;
        }
        protected uint ParseTag(string tag, uint default_value)
        {
            uint value = default_value;
            if (my_tagged_data.ContainsKey(tag) && !uint.TryParse(my_tagged_data[tag], System.Globalization.NumberStyles.Number, _number_format, out value))
            {
                value = default_value;
            }
            return value;
        }
        protected int ParseTag(string tag, int default_value)
        {
            int value = default_value;
            if (my_tagged_data.ContainsKey(tag) && !int.TryParse(my_tagged_data[tag], System.Globalization.NumberStyles.Number, _number_format, out value))
            {
                value = default_value;
            }
            return value;
        }

        protected long ParseTag(string tag, long default_value)
        {
            long value = default_value;
            if (my_tagged_data.ContainsKey(tag) && !long.TryParse(my_tagged_data[tag], System.Globalization.NumberStyles.Number, _number_format, out value))
            {
                value = default_value;
            }
            return value;
        }

        /// <summary>
        /// Any text other than exactly "0" is true, so "1" and "false" both give true; only an
        /// absent tag uses the default.
        /// </summary>
        protected bool ParseTag(string tag, bool default_value)
        {
            bool value;
            if (my_tagged_data.ContainsKey(tag))
            {
                value = my_tagged_data[tag].ToString() != "0";
            }
            else
            {
                value = default_value;
            }

            return value;
        }

        /// <summary>
        /// Returns the stored InnerXml unchanged, so markup and entity escapes inside the element
        /// stay as sent.
        /// </summary>
        protected string ParseTag(string tag, string default_value)
        {
            string value;
            if (my_tagged_data.ContainsKey(tag))
            {
                value = my_tagged_data[tag].ToString();
            }
            else
            {
                value = default_value;
            }

            return value;
        }

        /// <summary>
        /// Returns true only when the last frame contains &lt;/reply&gt;, parses as XML and matches
        /// XPATH_REPLY_CONTENT exactly once; null or empty input gives false. A frame that has the
        /// closing tag but does not parse throws instead of returning false.
        /// </summary>
        public static bool EndsInWellFormattedReply(string long_answer)
        {
            bool yes = false;

            if (!string.IsNullOrEmpty(long_answer))
            {
                string last_answer = GetLastXmlInStream(long_answer);

                if (!string.IsNullOrEmpty(last_answer) && last_answer.IndexOf(XML_REPLY_CLOSE, 0) >= 0)
                {
                    XmlDocument xml;

                    if (XmlFrame.GeneratesValidXml(last_answer, out xml))
                    {
                        XmlNodeList node_list = xml.SelectNodes(XPATH_REPLY_CONTENT);

                        if (node_list.Count == 1)
                        {
                            yes = true;
                        }
                    }
                    else
                    {
                        throw (new Exception("Received invalid reply. Most likely malformed XML"));
                    }
                }
            }
            return yes;
        }

        /// <summary>
        /// Wraps the string check for raw buffers, reporting any exception and returning false
        /// instead of throwing.
        /// </summary>
        public static bool EndsInWellFormattedReply(char[] answer_bytes)
        {
            bool rc = false;

            try
            {
                rc = EndsInWellFormattedReply(new string(answer_bytes));
            }
            catch (Exception ex)
            {
                ExceptionUtils.ReportProblem(ex);
            }
            return rc;
        }

        /// <summary>
        /// Succeeds when the reply has exactly one /reply/result/instruction whose text equals,
        /// ignoring case, the public static CMD_STR of the matching command class, so ReplyDiskInfo
        /// is checked against CommandDiskInfo.CMD_STR. Any exception, such as GetField returning
        /// null for a missing CMD_STR field, gives false.
        /// </summary>
        public static bool XmlMatchesReplyType(XmlDocument xml_reply, Type reply_type)
        {
            string template_node;
            string answer_node;
            bool rc = false;

            try
            {
                XmlNodeList command_nodes = xml_reply.SelectNodes("/reply/result/instruction");
                if (command_nodes.Count == 1)
                {
                    template_node = GetCommandClassFromReplyClass(reply_type).GetField("CMD_STR").GetValue(null).ToString();
                    answer_node = command_nodes[0].InnerText; 
                    rc = (string.Compare(answer_node, template_node, true) == 0);
                }
            }
            catch
            {
                rc = false;
            }

            return rc;
        }


        /// <summary>
        /// Extracts all XML frames from a byte[] and returns the LAST XML frame found.
        /// </summary>
        /// <param name="data">xml characters</param>
        private static string GetLastXmlInByteStream(char[] data)
        {
            return GetLastXmlInStream(new string(data));
        }

        /// <summary>
        /// Trims trailing NUL and space characters, splits on XML_START, and keeps the last piece
        /// with XML_START put back, so pieces a, b and c around two XML_START markers yield
        /// XML_START followed by c. Split always returns at least one piece, so text without
        /// XML_START comes back whole with XML_START prefixed.
        /// </summary>
        private static string GetLastXmlInStream(string answer_str)
        {
            string[] xml_strings = null;
            string[] separator = new string[] { XML_START };
            char[] trim_these = new char[] { '\0', ' ' };
            

            string data = string.Empty;

            answer_str = answer_str.TrimEnd(trim_these);

            xml_strings = answer_str.Split(separator, StringSplitOptions.None);

            if (xml_strings.Length > 0)
            {
                data = XML_START + xml_strings[xml_strings.Length - 1];
            }
        

            return data;
        }

        /// <summary>
        /// Replaces a leading "Reply" with "Command" in the same namespace, so
        /// Smp2Commands.ReplyFileRead maps to Smp2Commands.CommandFileRead. A name that does not
        /// start with Reply, or one that Type.GetType cannot resolve, gives the Command base type.
        /// </summary>
        private static Type GetCommandClassFromReplyClass(Type reply_class)
        {
            Type command_class;

            command_class = typeof(Command);

            if (reply_class.Name.IndexOf("Reply") == 0)
            {
                // remove 'reply' from reply class name and append what will be the command class name
                string command_name = "Command" + reply_class.Name.Substring("Reply".Length);

                // Without an assembly-qualified name, Type.GetType searches only the calling
                // assembly and the core library.
                command_class = Type.GetType(reply_class.Namespace + "." + command_name);

                //Type.GetType doesn't always work... so default to any command in case it doesn't.
                if (command_class == null)
                {
                    command_class = typeof(Command);
                }
            }

            return command_class;
        }
    }
}
