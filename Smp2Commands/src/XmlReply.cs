/*
 * Validates a received frame as a device reply: its XML must have exactly one root "reply"
 * element, and the MD5 in its md5 node must match a hash of the raw frame text before the "<md5>"
 * label. The constructor runs the format check, then the checksum, storing both results in flags
 * that checksum_matches combines with is_valid_xml. The copy constructor parses the frame bytes
 * again and copies the flags rather than recomputing them.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Security.Cryptography;

namespace Smp2Commands
{
    public class XmlReply : XmlFrame
    {
        /// <summary>
        /// Looked up as raw characters in the frame, not in the parsed document, to find where the
        /// hashed data ends.
        /// </summary>
        protected const string XML_LABEL_MD5 = "<md5>";
        protected const string TAG_MD5 = "md5";
        protected const string TAG_REPLY = "reply";
        protected const string XPATH_REPLY_CONTENT = "/" + TAG_REPLY;
        protected const string XPATH_MD5_NODE = XPATH_REPLY_CONTENT + "/" + TAG_MD5;
        

        private bool my_checksum_matches;
        private bool my_is_well_formatted_reply;

        /// <summary>
        /// True only if the frame parsed, has one reply root and the MD5 matched.
        /// </summary>
        internal bool checksum_matches
        {
            get { return (is_valid_xml && my_is_well_formatted_reply && my_checksum_matches); }
        }

        /// <summary>
        /// The flags are copied, so the copy reports the source's checksum result without hashing
        /// again.
        /// </summary>
        internal XmlReply(XmlReply copy_src): base(copy_src.frame_bytes)
        {
            my_checksum_matches = copy_src.my_checksum_matches;
            my_is_well_formatted_reply = copy_src.my_is_well_formatted_reply;
        }

        /// <summary>
        /// An exception from the checksum leaves my_is_well_formatted_reply true and
        /// my_checksum_matches false.
        /// </summary>
        public XmlReply(char[] answer_bytes) : base(answer_bytes)
        {
            my_is_well_formatted_reply = false;
            my_checksum_matches = false;
            try
            {
                if (is_valid_xml && IsReplyInXmlFormat())
                {
                    my_is_well_formatted_reply = true;
                    my_checksum_matches = ChecksumMatches();
                }
            }
            catch (Exception ex)
            {
                Utils.ExceptionUtils.ReportProblem(ex);
            }
        }

        /// <summary>
        /// Hashes the raw frame from its start up to the position found for "&lt;md5&gt;", converts
        /// the digest to uppercase hex and compares it case-insensitively with the md5 node's text.
        /// The raw characters are used, so the "\n\r" expansion done for parsing does not affect
        /// the hash. Each char is cast to one byte, which keeps only its low 8 bits.
        /// </summary>
        private bool ChecksumMatches()
        {
            string md5_xml_string = string.Empty,
                md5_calculated_string = string.Empty;
            byte[] actual_data_array;
            bool checksum_ok = false;
            // The constructor sets this flag before calling here, so the check passes only on
            // well-formed replies.
            if (my_is_well_formatted_reply)
            {
                XmlNodeList node_list;
                int md5_tag_index;
                node_list = my_xml_doc.SelectNodes(XmlReply.XPATH_MD5_NODE);
                // Zero or several md5 nodes leave the checksum false.
                if (node_list.Count == 1)
                {
                    md5_xml_string = node_list[0].InnerText;
                    md5_tag_index = Utils.Arrays.GetSequencePos<char>(my_frame_bytes, XmlReply.XML_LABEL_MD5.ToArray());
                    if (md5_tag_index >= 0)
                    {
                        actual_data_array = new byte[md5_tag_index];
                        for (int index = 0; index < md5_tag_index; index++)
                        {
                            actual_data_array[index] = (byte)my_frame_bytes[index];
                        }
                        MD5 mp5_checker = MD5.Create();
                        byte[] md5_hash = mp5_checker.ComputeHash(actual_data_array);
                        mp5_checker.Dispose();
                        StringBuilder md5_string = new StringBuilder();
                        for (int index = 0; index < md5_hash.Length; index++)
                        {
                            md5_string.Append(md5_hash[index].ToString("X2"));
                        }
                        if (String.Compare(md5_string.ToString(), md5_xml_string, true) == 0)
                        {
                            checksum_ok = true;
                        }
                    }
                }
            }
            return (checksum_ok);
        }

        private bool IsReplyInXmlFormat()
        {
            bool is_format_ok = false;
            if (is_valid_xml)
            {
                // Exactly one root reply element is required; a document with another root fails.
                is_format_ok = (my_xml_doc.SelectNodes(XmlReply.XPATH_REPLY_CONTENT).Count == 1);
            }
            return (is_format_ok);
        }
    }
}
