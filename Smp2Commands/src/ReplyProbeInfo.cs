/*
 * Reads a probe description: the children of /reply/result/probe become tags, and each property
 * parses its tag on access into a string, a version, a class, a calibration adjustment or a list
 * of limit ids.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using ProbeSpecs;

namespace Smp2Commands
{
    public class ReplyProbeInfo : ReplyResult
    {
        private const string TAG_SERIAL = "serial";
        private const string TAG_TYPE = "type";
        private const string TAG_DATE = "date";
        private const string TAG_VERSION = "version";
        private const string TAG_CLASS = "class";
        private const string TAG_ADJUSTMENT = "calibration";
        private const string TAG_LIMITS = "limits";
        private const string XPATH_PROBE_DATA = "/reply/result/probe";

        public string serial { get { return ParseTag(TAG_SERIAL, string.Empty); } }

        public string type_str { get { return ParseTag(TAG_TYPE, string.Empty); } }

        public string date { get { return ParseTag(TAG_DATE, string.Empty); } }

        /// <summary>
        /// An absent tag reaches ParseFromString as an empty string.
        /// </summary>
        public ProbeVersion version
        {
            get { return ProbeVersion.ParseFromString(ParseTag(TAG_VERSION, string.Empty)); }
        }
        public ProbeClass probe_class
        {
            get { return ProbeClass.ParseFromString(ParseTag(TAG_CLASS, string.Empty)); }
        }

        public ProbeAdjustment adjustment
        {
            get 
            {
                ProbeAdjustment adj = null;

                // When Parse reports failure, an adjustment built from an empty coefficient list
                // is returned instead of null.
                if (!ProbeAdjustment.Parse(ParseTag(TAG_ADJUSTMENT, string.Empty), out adj))
                {
                    adj = new ProbeAdjustment(new List<double>());
                }

                return adj; 
            }
        }

        public List<Limit.Id> limits
        {
            get
            {
                // Splits the limits text on ';', trims each part and keeps whole numbers only, so
                // "1; 2;x;5" gives ids 1, 2 and 5; an absent tag gives an empty list.
                List<Limit.Id> limps = new List<Limit.Id>();
                int limit_int;
                char[] delims = new char[] { ';' };

                if (my_tagged_data.ContainsKey(TAG_LIMITS))
                {
                    foreach (string str in my_tagged_data[TAG_LIMITS].Split(delims))
                    {
                        if (int.TryParse(str.Trim(), out limit_int))
                        {
                            // The cast does not check that the number is a defined Limit.Id
                            // member.
                            limps.Add((Limit.Id)limit_int);
                        }
                    }
                }

                return limps;
            }
        }

        internal ReplyProbeInfo(XmlReply xml_reply):base(xml_reply)
        {
            if (is_result_reply && XmlMatchesReplyType(my_xml_doc, GetType()))
            {
                // Only the first probe element is read.
                this.my_xml_data_nodes = xml_doc.SelectNodes(XPATH_PROBE_DATA);

                this.my_xml_data_nodes = my_xml_data_nodes[0].ChildNodes;
                AddXmlNodesToDictionary(my_xml_data_nodes);
            }
        }

    }
}
