/*
 * Exposes the device_serial tag of a set-serial reply as text, empty when the tag is absent.
 */
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplySetDeviceSerial : ReplyResultDefaultConstructor<ReplySetDeviceSerial>
    {
        private const string TAG_DEVICE_SERIAL = "device_serial";

        public string device_serial { get { return ParseTag(TAG_DEVICE_SERIAL, string.Empty); } }

        internal ReplySetDeviceSerial(XmlReply xml_reply): base(xml_reply)
        {
        }
    }
}
