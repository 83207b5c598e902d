/*
 * Reads a disk-usage reply: the child elements of the first /reply/result/disk element become
 * tags, and the properties parse the sizes and the SD flag from those tags on each access,
 * deriving used space as total minus free.
 */
using System;
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplyDiskInfo : ReplyResult
    {
        private const string TAG_TOTAL_SPACE = "size_bytes";
        private const string TAG_FREE_SPACE = "free_bytes";
        private const string TAG_SD_FOUND = "sd_found";
        private const string XPATH_DISK_NODE = "/reply/result/disk";

        public long total_bytes { get { return ParseTag(TAG_TOTAL_SPACE, 0L); } }
        public long free_bytes { get { return ParseTag(TAG_FREE_SPACE, 0L); } }
        /// <summary>
        /// Derived rather than sent: with size_bytes 1000 and free_bytes 250 this gives 750, and a
        /// missing tag counts as 0.
        /// </summary>
        public long used_bytes { get { return total_bytes - free_bytes; } }
        /// <summary>
        /// Any sd_found text other than exactly "0" reads as true, and an absent tag gives false.
        /// </summary>
        public bool has_sd_card { get { return ParseTag(TAG_SD_FOUND, false); } }

        internal ReplyDiskInfo(XmlReply xml_reply): base(xml_reply)
        {
            if (is_result_reply && XmlMatchesReplyType(my_xml_doc, GetType()))
            {
                this.my_xml_data_nodes = my_xml_doc.SelectNodes(XPATH_DISK_NODE);
                this.my_xml_data_nodes = my_xml_data_nodes[0].ChildNodes;
                AddXmlNodesToDictionary(my_xml_data_nodes);
            }
        }

        public override string ToString()
        {
            return    "Has SD: " + has_sd_card.ToString() + "Disk usage (bytes)" + Environment.NewLine
                    + "Total = " + String.Format("{0:#,0}", total_bytes) + Environment.NewLine
                    + "Used = " + String.Format("{0:#,0}", used_bytes) + Environment.NewLine
                    + "Free = " + String.Format("{0:#,0}", free_bytes) + Environment.NewLine;
        }
    }
}
