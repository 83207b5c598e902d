/*
 * Reads one chunk of a file from the device: the children of /reply/result/file become tags, and
 * the base-64 payload is decoded on first use, either to bytes or to text read as UTF-16
 * little-endian (Encoding.Unicode). full_file_retrieved compares the chunk size with the whole
 * file size.
 */
using System;
using System.Xml.XPath;
using Utils;

namespace Smp2Commands
{
    public class ReplyFileRead : ReplyResult
    {
        private const string TAG_NAME = "name";
        private const string TAG_FILE_SIZE_BYTES = "file_size_bytes";
        private const string TAG_DATA_B64 = "data_b64";
        private const string TAG_DATA_OFFSET = "data_start_ptr";
        private const string TAG_DATA_SIZE = "data_size_bytes";
        private const string XPATH_FILE_DATA = "/reply/result/file";

        private string my_data_as_text = string.Empty;
        private byte[] my_data_as_bytes;


        public string file_name { get { return ParseTag(TAG_NAME, string.Empty); } }
        /// <summary>
        /// True when data_size_bytes equals file_size_bytes, as with 4096 of 4096; 512 of 4096 is
        /// false, and two absent tags (0 and 0) also give true.
        /// </summary>
        public bool full_file_retrieved { get { return this.file_size_bytes == this.data_size_bytes; } }
        public long file_size_bytes { get { return ParseTag(TAG_FILE_SIZE_BYTES, 0L); } }
        public long data_start_ptr { get { return ParseTag(TAG_DATA_OFFSET, 0L); } }
        public long data_size_bytes { get { return ParseTag(TAG_DATA_SIZE, 0L); } }
        
        public string data_as_text
        { 
            get
            {
                // An empty cached string triggers decoding, so a payload that decodes to nothing,
                // or fails to decode, is decoded again on every read.
                if (string.Compare(my_data_as_text, string.Empty) == 0)
                {
                    DecodeB64DataAsText();
                }
                
                return my_data_as_text;
            }
        }

        public byte[] data_as_bytes
        {
            get
            {
                // Follows the same lazy rule as the text form: a null or zero-length cache
                // triggers another decode.
                if (my_data_as_bytes == null || my_data_as_bytes.Length == 0)
                {
                    DecodeB64DataAsBytes();
                }

                return my_data_as_bytes;
            }
        }

        protected string b64_content { get { return ParseTag(TAG_DATA_B64, string.Empty); } }

        internal ReplyFileRead(XmlReply xml_reply): base(xml_reply)
        {
            if (is_result_reply  && XmlMatchesReplyType(my_xml_doc, GetType()))
            {
                this.my_xml_data_nodes = xml_doc.SelectNodes(XPATH_FILE_DATA);
                
                this.my_xml_data_nodes = my_xml_data_nodes[0].ChildNodes;
                AddXmlNodesToDictionary(my_xml_data_nodes);
            }
        }

        private void DecodeB64DataAsText()
        {
            // Any failure, such as invalid base-64, leaves the text empty rather than throwing.
            try
            {
                byte[] dataArray = Convert.FromBase64String(b64_content);
                my_data_as_text = System.Text.Encoding.Unicode.GetString(dataArray);
            }
            catch
            {
                my_data_as_text = string.Empty;
            }
        }

        private void DecodeB64DataAsBytes()
        {
            try
            {
                my_data_as_bytes = Convert.FromBase64String(b64_content);
            }
            catch
            {
                DebugUtils.Trace("ERROR - The device has sent incorrect base-64 data while uploading a file");
                // An empty array is stored instead of null, so callers can always read Length.
                my_data_as_bytes = new byte[0];
            }
        }

    }
}
