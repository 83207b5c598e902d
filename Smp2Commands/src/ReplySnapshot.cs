/*
 * Carries a band of screen rows from the device: start_row and num_rows read as -1 when absent,
 * and the base-64 pixel text is decoded once, on the first read of pixel_bytes.
 */
using System;
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplySnapshot : ReplyResultDefaultConstructor<ReplySnapshot>
    {
        private const string TAG_PIXELS = "screen_pixels_b64";
        private const string TAG_START_ROW = "start_row";
        private const string TAG_NUM_ROWS = "num_rows";

        protected byte[] my_pixels_as_bytes = null;

        public byte[] pixel_bytes
        {
            get
            {
                // Only null triggers decoding, so after a failure the cached empty array is
                // returned without retrying.
                if (my_pixels_as_bytes == null)
                {
                    DecodeB64DataAsBytes();
                }

                return my_pixels_as_bytes;
            }
        }

        /// <summary>
        /// -1 distinguishes a missing or non-integer value from a real row 0.
        /// </summary>
        public int start_row { get { return ParseTag(TAG_START_ROW, -1); } }
        public int num_rows { get { return ParseTag(TAG_NUM_ROWS, -1); } }
        protected string base64_pixels { get { return ParseTag(TAG_PIXELS, string.Empty); } }

        internal ReplySnapshot(XmlReply xml_reply): base(xml_reply)
        {
        }

        private void DecodeB64DataAsBytes()
        {
            try
            {
                my_pixels_as_bytes = Convert.FromBase64String(base64_pixels);
            }
            catch
            {
                my_pixels_as_bytes = new byte[0];
            }
        }
    }
}
