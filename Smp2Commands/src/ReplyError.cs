/*
 * Wraps a reply whose XML holds a single /reply/error element, taking its code and msg children as
 * strings; Reply uses the static XmlMatches test to decide when to build one.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplyError : Reply
    {
        protected const string TAG_ERROR_NODE = "error";
        protected const string TAG_CODE = "code";
        protected const string TAG_MSG = "msg";
        protected const string XPATH_ERROR_TREE = "/reply/error";

        protected string my_message = string.Empty;
        protected string my_error_code = string.Empty;

        public string error_message { get { return my_message; } }
        public string error_code { get { return my_error_code; } }

        internal ReplyError(XmlReply xml_reply): base(xml_reply)
        {
            my_type = ReplyTypes.error;
            my_xml_data_nodes = my_xml_doc.SelectNodes(XPATH_ERROR_TREE);

            // Zero or several error elements mark the reply invalid and leave the code and message
            // empty.
            if (my_xml_data_nodes.Count != 1)
            {
                my_type = ReplyTypes.invalid;
                return;
            }

            my_xml_data_nodes = my_xml_data_nodes[0].ChildNodes;

            // Children other than code and msg are ignored, and if one of them repeats, the last
            // one wins.
            foreach (XmlNode node in my_xml_data_nodes)
            {
                switch (node.Name)
                {
                    case TAG_CODE:
                        my_error_code = node.InnerText;
                        break;
                    case TAG_MSG:
                        my_message = node.InnerText;
                        break;
                }
            }
        }

        public override string ToString()
        {
            // For code 12 and msg "bad arg" this yields ERROR 12: 'bad arg'.
            return String.Format("ERROR {0}: '{1}'", this.error_code, this.error_message);
        }


        internal static bool XmlMatches(XmlDocument xmlDocument)
        {
            return (xmlDocument.SelectNodes(XPATH_ERROR_TREE).Count == 1);
        }
    }
}
