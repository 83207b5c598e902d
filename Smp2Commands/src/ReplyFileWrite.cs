/*
 * Exposes the path, offset and bytes_written tags of a write reply; an absent or non-integer
 * offset or count reads as 0.
 */
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplyFileWrite : ReplyResultDefaultConstructor<ReplyFileWrite>
    {
        private const string TAG_PATH = "file_path";
        private const string TAG_BYTES_WRITTEN = "bytes_written";
        private const string TAG_OFFSET = "offset";

        public string file_path { get { return ParseTag(TAG_PATH, string.Empty); } }
        public long offset { get { return ParseTag(TAG_OFFSET, 0L); } }
        public long bytes_written { get { return ParseTag(TAG_BYTES_WRITTEN, 0L); } }

        internal ReplyFileWrite(XmlReply xml_reply): base(xml_reply)
        {
        }
    }
}
