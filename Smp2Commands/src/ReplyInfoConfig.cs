/*
 * Exposes the local_time tag of a config reply, empty when absent, and prints it on two lines
 * under a DEVICE CONFIG heading.
 */
using System;
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplyInfoConfig : ReplyResultDefaultConstructor<ReplyInfoConfig>
    {
        private const string TAG_TIME = "local_time";

        public string local_time { get { return ParseTag(TAG_TIME, string.Empty); } }

        internal ReplyInfoConfig(XmlReply xml_reply): base(xml_reply)
        {
        }

        public override string ToString()
        {
            return    "DEVICE CONFIG: " + Environment.NewLine
                    + "Local time: " + local_time;
        }
    }
}
