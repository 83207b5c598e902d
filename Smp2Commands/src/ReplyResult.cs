/*
 * Builds result replies from a parsed XmlReply. FromXmlReply picks a matching subclass by
 * reflection and falls back to the plain ReplyResult. The constructor narrows the data nodes to
 * the children of the single /reply/result node, or marks the reply invalid.
 */
using System;
using System.Reflection;

namespace Smp2Commands
{
    public class ReplyResult : Reply
    {
        public const string XPATH_RESULT_NODE = "/reply/result";
        public const string XPATH_REPLY_INSTRUCTION = "/reply/result/instruction";

        /// <summary>
        /// Scans this assembly's types; the first ReplyResult subclass accepted by
        /// XmlMatchesReplyType that has an (XmlReply) constructor wins, in GetTypes order.
        /// </summary>
        internal static ReplyResult FromXmlReply(XmlReply xml_reply)
        {
            ConstructorInfo reply_constr;
            foreach (Type reply_type in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (reply_type.IsSubclassOf(typeof(ReplyResult)) && XmlMatchesReplyType(xml_reply.xml_doc, reply_type))
                {
                    // Non-public constructors are included, so subclasses can keep their
                    // constructor internal.
                    reply_constr = reply_type.GetConstructor(
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                        null, new Type[] { typeof(XmlReply) }, null);
                    if (reply_constr != null)
                    {
                        return (ReplyResult)reply_constr.Invoke(new object[] { xml_reply });
                    }
                }
            }
            // No subclass matched or none had a usable constructor.
            return new ReplyResult(xml_reply);
        }

        internal ReplyResult(XmlReply xml_reply) : base(xml_reply)
        {
            my_type = ReplyTypes.result;
            my_xml_data_nodes = my_xml_doc.SelectNodes(ReplyResult.XPATH_RESULT_NODE);
            // Zero or several result nodes make the reply invalid and leave the data nodes as the
            // raw selection.
            if (my_xml_data_nodes.Count == 1)
            {
                my_xml_data_nodes = my_xml_data_nodes[0].ChildNodes;
            }
            else
            {
                my_type = ReplyTypes.invalid;
            }
        }

        internal static bool IsResultReply(XmlReply xml_reply)
        {
            // A reply counts as a result only with exactly one instruction node under
            // /reply/result.
            return (xml_reply.xml_doc.SelectNodes(ReplyResult.XPATH_REPLY_INSTRUCTION).Count == 1);
        }
    }
}
