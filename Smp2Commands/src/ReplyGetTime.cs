/*
 * Exposes the local_time tag of a get-time reply as raw text and prints it as "Device time: "
 * followed by that text.
 */
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplyGetTime : ReplyResultDefaultConstructor<ReplyGetTime>
    {
        private const string TAG_TIME = "local_time";

        public string local_time 
        {
            get 
            {
                string rc = string.Empty;
                // Reads the dictionary directly, which gives the same result as ParseTag with an
                // empty default.
                if (my_tagged_data.ContainsKey(TAG_TIME))
                {
                    rc = my_tagged_data[TAG_TIME];
                }
                return rc;
            }
        }

        internal ReplyGetTime(XmlReply xml_reply): base(xml_reply)
        {
        }

        public override string ToString()
        {
            return    "Device time: " + local_time;
        }
    }
}
