using System;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Xml;

namespace GeoLoc
{
    /// <summary>
    /// A postal address as the geocoding service gives it; absent parts are "".
    /// </summary>
    public class Address
    {
        internal Address(string route, string street_number, string locality)
        {
            this.route = route;
            this.street_number = street_number;
            this.locality = locality;
        }

        public string route { get; private set; }
        public string street_number { get; private set; }
        public string locality { get; private set; }
    }

    public delegate void ReverseGeocoderFinishedHandler(ReverseGeocoder sender);

    /// <summary>
    /// Looks up the address of a position with the Google Geocoding service, on a worker thread.
    /// OnFinished is raised once when the lookup ends, also when it fails (then response_ready
    /// is false); it is raised on that worker thread.
    /// </summary>
    public class ReverseGeocoder
    {
        private const string PATH = "/maps/api/geocode/xml";
        private const int TIMEOUT_MS = 5000;

        private readonly string _api_key;
        private readonly double _longitude;
        private readonly double _latitude;

        public event ReverseGeocoderFinishedHandler OnFinished;

        public ReverseGeocoder(string api_key, double longitude, double latitude)
        {
            _api_key = api_key;
            _longitude = longitude;
            _latitude = latitude;
            address = new Address("", "", "");
        }

        /// <summary>True if the service answered.</summary>
        public bool response_ready { get; private set; }
        /// <summary>True if the answer held an address.</summary>
        public bool address_found { get; private set; }
        public Address address { get; private set; }

        public void Run()
        {
            ThreadPool.QueueUserWorkItem(delegate { Lookup(); });
        }

        private void Lookup()
        {
            try
            {
                string url = string.Format(CultureInfo.InvariantCulture, "{0}?latlng={1},{2}&key={3}",
                    MapsService.BaseUrl + PATH, _latitude, _longitude, Uri.EscapeDataString(_api_key ?? ""));
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = TIMEOUT_MS;
                request.ReadWriteTimeout = TIMEOUT_MS;
                XmlDocument doc = new XmlDocument();
                using (WebResponse response = request.GetResponse())
                {
                    doc.Load(response.GetResponseStream());
                }
                response_ready = true;
                ParseResponse(doc);
            }
            catch (Exception)
            {
                // no answer: response_ready stays false
            }
            ReverseGeocoderFinishedHandler handler = OnFinished;
            if (handler != null)
            {
                handler(this);
            }
        }

        // The first result whose status is OK gives the address.
        private void ParseResponse(XmlDocument doc)
        {
            XmlNode result = doc.SelectSingleNode("/GeocodeResponse[status='OK']/result");
            if (result == null)
            {
                return;
            }
            address = new Address(ComponentOf(result, "route"), ComponentOf(result, "street_number"), ComponentOf(result, "locality"));
            address_found = true;
        }

        private static string ComponentOf(XmlNode result, string type)
        {
            XmlNode name = result.SelectSingleNode("address_component[type='" + type + "']/long_name");
            return name == null ? "" : name.InnerText;
        }
    }
}
