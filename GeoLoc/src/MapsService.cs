using System;

namespace GeoLoc
{
    /// <summary>
    /// Where the maps web service is: the environment variable MAPS_SERVICE_URL (a base address such
    /// as "http://127.0.0.1:5090") when set, else the real service.
    /// </summary>
    internal static class MapsService
    {
        public static string BaseUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("MAPS_SERVICE_URL");
                return string.IsNullOrEmpty(url) ? "https://maps.googleapis.com" : url.TrimEnd('/');
            }
        }
    }
}
