/*
 * Exposes the local_time tag of a set-time reply as raw text, or an empty string when the tag is
 * absent.
 */
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplySetTime : ReplyResultDefaultConstructor<ReplySetTime>
    {
        private const string TAG_TIME = "local_time";

        public string local_time { get { return ParseTag(TAG_TIME, string.Empty); } }

        internal ReplySetTime(XmlReply xml_reply): base(xml_reply)
        {
        }
    }
}
