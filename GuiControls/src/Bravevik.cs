using System.Collections.Generic;
using System.Drawing;

namespace Corporate.Bravevik
{
    /// <summary>Corporate colours.</summary>
    public static class Colors
    {
        /// <summary>The brand orange (also the main window's background).</summary>
        public static readonly Color CYLAVAN_ORANGE = Color.FromArgb(245, 132, 38);
    }

    /// <summary>Public addresses of the company.</summary>
    public static class Contact
    {
        /// <summary>Base address of the public RF-safety website (its pages carry it as their base href).</summary>
        public const string PUBLIC_WEBSITE_RFSafety = "http://www.bravevik.com/rfsafety/";
    }
}

namespace Corporate.Bravevik.ByProduct
{
    /// <summary>Facts about the SMP2 product.</summary>
    public static class SMP2
    {
        /// <summary>Two-letter languages the product-registration site offers.</summary>
        public static readonly IEnumerable<string> REGISTRATION_VALID_LANGUAGES = new List<string> { "en", "es", "fr" };
    }
}
