/*
 * Exposes the file_path and file_size tags of a file-info reply, giving an empty name or a size of
 * 0 when a tag is absent or the size is not an integer.
 */
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplyFileInfo : ReplyResultDefaultConstructor<ReplyFileInfo>
    {
        private const string TAG_FILE_SIZE = "file_size";
        private const string TAG_FILE_PATH  = "file_path";

        public string file_name { get { return ParseTag(TAG_FILE_PATH, string.Empty); } }
        public long file_size { get { return ParseTag(TAG_FILE_SIZE, 0L); } }

        internal ReplyFileInfo(XmlReply xml_reply): base(xml_reply)
        {
        }
    }
}
