using System;
using System.Globalization;
using System.IO;
using System.Net;

namespace GeoLoc
{
    /// <summary>
    /// Google Static Maps: an image of the map around a point.
    /// </summary>
    public static class GoogleMapsStatic
    {
        private const string PATH = "/maps/api/staticmap";
        private const int TIMEOUT_MS = 5000;

        /// <summary>Map style; the name is the URL's maptype value.</summary>
        public enum maptype
        {
            hybrid,
        }

        /// <summary>
        /// Downloads the map centred on the point and saves it at png_path. False (and no file
        /// written) when the service cannot be reached or does not answer with an image.
        /// </summary>
        public static bool SaveStaticMap(string png_path, double longitude, double latitude, int zoom, maptype type,
                                         int height, int width, string api_key)
        {
            string url = string.Format(CultureInfo.InvariantCulture,
                "{0}?center={1},{2}&zoom={3}&size={4}x{5}&maptype={6}&markers={1},{2}&key={7}",
                MapsService.BaseUrl + PATH, latitude, longitude, zoom, width, height, type, Uri.EscapeDataString(api_key ?? ""));
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = TIMEOUT_MS;
                request.ReadWriteTimeout = TIMEOUT_MS;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode != HttpStatusCode.OK || response.ContentType == null ||
                        !response.ContentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                    using (Stream input = response.GetResponseStream())
                    using (MemoryStream image = new MemoryStream())
                    {
                        input.CopyTo(image);
                        File.WriteAllBytes(png_path, image.ToArray());
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
