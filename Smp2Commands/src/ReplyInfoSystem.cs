/*
 * Exposes a device-information result reply as typed properties, each read from the reply by tag
 * name through ParseTag whenever it is accessed. ToString joins them all into a multi-line report.
 */
using System;

namespace Smp2Commands
{
    public class ReplyInfoSystem : ReplyResultDefaultConstructor<ReplyInfoSystem>
    {
        /// <summary>
        /// Tag names as they appear in the reply; each property below reads exactly one of them.
        /// </summary>
        const string TAG_DEVICE = "device";
        const string TAG_IN_BUFFER = "comm_buffer_size";
        const string TAG_SERIAL = "serial_micro";
        const string TAG_VERSION = "firmware_version";
        const string TAG_EEPROM_DATA_V = "eeprom_data_struct_version";
        const string TAG_SERIAL_DEVICE = "serial_device";
        const string TAG_EEPROM_CREATION = "eeprom_reset_date";
        const string TAG_HARDWARE_V = "hardware_version";

        public string eeprom_creation_date
        {
            get { return ParseTag(TAG_EEPROM_CREATION, string.Empty); }
        }
        public string device_serial
        {
            get { return ParseTag(TAG_SERIAL_DEVICE, string.Empty); }
        }
        public string device_model
        {
            get { return ParseTag(TAG_DEVICE, string.Empty); }
        }
        public string ucontroller_serial
        {
            get { return ParseTag(TAG_SERIAL, string.Empty); }
        }
        public string firmware_version
        {
            get { return ParseTag(TAG_VERSION, string.Empty); }
        }
        public int comm_buffer_size
        {
            // Integer properties pass -1 where the string properties pass string.Empty.
            get { return ParseTag(TAG_IN_BUFFER, -1); }
        }
        public int eeprom_data_version
        {
            get { return ParseTag(TAG_EEPROM_DATA_V, -1); }
        }
        public int hw_version
        {
            get { return ParseTag(TAG_HARDWARE_V, -1); }
        }

        /// <summary>
        /// Has the internal (XmlReply) constructor signature that ReplyResult.FromXmlReply looks up
        /// by reflection.
        /// </summary>
        internal ReplyInfoSystem(XmlReply xml_reply): base(xml_reply)
        { }

        public override string ToString()
        {
            // Every property is parsed again here, once per line; hardware version is shown as
            // tenths, so a hw_version of 23 prints as 2.3 (decimal mark per current culture).
            return "DEVICE INFO: " + Environment.NewLine +
                "Model: " + device_model + Environment.NewLine +
                "Serial: " + device_serial + Environment.NewLine +
                "uSerial: " + ucontroller_serial + Environment.NewLine +
                "Hardware version: " + (((double)hw_version / 10).ToString()) + Environment.NewLine +
                "Firmware version: " + firmware_version + Environment.NewLine + 
                "EEPROM data version: " + eeprom_data_version + Environment.NewLine +
                "Comm buffer size: " + comm_buffer_size + Environment.NewLine +
                "Last factory reset: " + eeprom_creation_date;
        }

    }
}
