/*
 * Exposes the file_path tag of a delete reply as file_name, empty when absent; the constructor
 * adds nothing to its base.
 */
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplyFileDelete : ReplyResultDefaultConstructor<ReplyFileDelete>
    {
        private const string TAG_FILE_PATH = "file_path";

        public string file_name { get { return ParseTag(TAG_FILE_PATH, string.Empty); } }

        internal ReplyFileDelete(XmlReply xml_reply): base(xml_reply)
        {
        }
    }
}
