/*
 * Exposes the path, MD5 text and size tags of an MD5 reply; the hash is returned exactly as sent,
 * and missing tags give an empty string or 0.
 */
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplyFileMd5 : ReplyResultDefaultConstructor<ReplyFileMd5>
    {
        private const string TAG_FILE_SIZE = "file_size";
        private const string TAG_FILE_MD5  = "file_md5";
        private const string TAG_FILE_PATH  = "file_path";

        public string file_name { get { return ParseTag(TAG_FILE_PATH, string.Empty); } }
        public string file_md5 { get { return ParseTag(TAG_FILE_MD5, string.Empty); } }
        public long file_size { get { return ParseTag(TAG_FILE_SIZE, 0L); } }

        internal ReplyFileMd5(XmlReply xml_reply): base(xml_reply)
        {
        }
    }
}
