// Stand-in for the maps web service that GeoLoc calls (ReverseGeocoder for "Find address" on the Control
// center tab, GoogleMapsStatic for the map of an Excel export). GeoLoc is pointed here by the environment
// variable MAPS_SERVICE_URL=http://127.0.0.1:PORT. Serves on 127.0.0.1 only, and only these two requests:
//   GET /maps/api/geocode/xml?latlng=LAT,LNG&key=K
//       -> the GeocodeResponse XML: status OK and one result whose route, street_number and locality are
//          made from the position itself (no gazetteer); ZERO_RESULTS for a position out of range.
//   GET /maps/api/staticmap?center=LAT,LNG&zoom=Z&size=WxH&maptype=T&markers=LAT,LNG&key=K
//       -> an image/png of W x H pixels drawn from the request: a background, a grid of round degree
//          steps in the map's projection at that zoom, and the marker at the centre. Nothing is fetched
//          or stored.
// Usage: Maps [--port 5090]
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;
using BigGustave;

namespace Maps
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 5090;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("maps service on http://127.0.0.1:" + port + "/");
            while (true)
            {
                var ctx = listener.GetContext();
                var q = ctx.Request.QueryString;
                byte[] body;
                string type = "text/plain; charset=utf-8";
                int status = 200;
                try
                {
                    switch (ctx.Request.Url.AbsolutePath)
                    {
                        case "/maps/api/geocode/xml":
                            body = Encoding.UTF8.GetBytes(Geocode(q["latlng"]));
                            type = "application/xml; charset=UTF-8";
                            break;
                        case "/maps/api/staticmap":
                            body = StaticMap(q["center"], q["zoom"], q["size"]);
                            type = "image/png";
                            break;
                        default:
                            status = 404;
                            body = Encoding.UTF8.GetBytes("NOT FOUND");
                            break;
                    }
                }
                catch (FormatException ex) { status = 400; body = Encoding.UTF8.GetBytes("INVALID REQUEST " + ex.Message); }
                Console.WriteLine("GET " + ctx.Request.Url.PathAndQuery + " -> " + status + " " + type + " " + body.Length);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        static double[] LatLng(string s)
        {
            var parts = (s ?? "").Split(',');
            double lat, lng;
            if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lng)
                || !double.IsFinite(lat) || !double.IsFinite(lng))
                throw new FormatException("position '" + s + "'");
            return new[] { lat, lng };
        }

        // The address of a plain grid: the locality is the whole-degree cell, the route the hundredth of a
        // degree of latitude in it, the street number the thousandth of a degree of longitude.
        static string Geocode(string latlng)
        {
            double[] p = LatLng(latlng);
            double lat = p[0], lng = p[1];
            if (Math.Abs(lat) > 90 || Math.Abs(lng) > 180)
                return new XDocument(new XElement("GeocodeResponse", new XElement("status", "ZERO_RESULTS"))).ToString();
            string locality = string.Format(CultureInfo.InvariantCulture, "Cell {0}{1} {2:000}{3}",
                (int)Math.Floor(Math.Abs(lat)), lat < 0 ? "S" : "N", (int)Math.Floor(Math.Abs(lng)), lng < 0 ? "W" : "E");
            string route = "Street " + ((int)Math.Floor(Math.Abs(lat) * 100) % 100 + 1).ToString(CultureInfo.InvariantCulture);
            string number = ((int)Math.Floor(Math.Abs(lng) * 1000) % 1000 + 1).ToString(CultureInfo.InvariantCulture);
            return new XDocument(new XElement("GeocodeResponse",
                new XElement("status", "OK"),
                new XElement("result",
                    new XElement("type", "street_address"),
                    new XElement("formatted_address", route + ", " + number + ", " + locality),
                    Component(number, "street_number"), Component(route, "route"), Component(locality, "locality")))).ToString();
        }

        static XElement Component(string name, string type)
        {
            return new XElement("address_component", new XElement("long_name", name), new XElement("short_name", name), new XElement("type", type));
        }

        static byte[] StaticMap(string center, string zoomText, string size)
        {
            double[] c = LatLng(center);
            int zoom, w, h;
            string[] wh = (size ?? "").Split('x');
            if (Math.Abs(c[0]) > 85 || Math.Abs(c[1]) > 180 || !int.TryParse(zoomText, out zoom) || zoom < 0 || zoom > 21
                || wh.Length != 2 || !int.TryParse(wh[0], out w) || !int.TryParse(wh[1], out h) || w < 1 || h < 1 || w > 2048 || h > 2048)
                throw new FormatException("center, zoom or size");
            var rgb = new byte[w * h * 3];
            for (int i = 0; i < rgb.Length; i += 3) { rgb[i] = 214; rgb[i + 1] = 226; rgb[i + 2] = 200; }

            // Web Mercator: the world is 256 * 2^zoom pixels wide; grid lines every round step of degrees
            // (1, 2 or 5 times a power of ten) at least 40 pixels apart.
            double world = 256 * Math.Pow(2, zoom), perDegree = world / 360;
            double step = Math.Pow(10, Math.Ceiling(Math.Log10(40 / perDegree)));
            if (step / 5 * perDegree >= 40) step /= 5; else if (step / 2 * perDegree >= 40) step /= 2;
            Func<double, double> mercY = lat => Math.Log(Math.Tan(Math.PI / 4 + lat * Math.PI / 360)) * world / (2 * Math.PI);
            for (double lng = Math.Ceiling((c[1] - w / 2.0 / perDegree) / step) * step; lng <= c[1] + w / 2.0 / perDegree; lng += step)
            {
                int x = (int)Math.Round(w / 2.0 + (lng - c[1]) * perDegree);
                for (int y = 0; y < h; y++) Set(rgb, w, h, x, y, 150, 160, 150);
            }
            double top = c[0] + h / 2.0 / perDegree, bottom = c[0] - h / 2.0 / perDegree;   // wider than the image: Mercator stretches
            for (double lat = Math.Ceiling(Math.Max(bottom, -85) / step) * step; lat <= Math.Min(top, 85); lat += step)
            {
                int y = (int)Math.Round(h / 2.0 - (mercY(lat) - mercY(c[0])));
                for (int x = 0; x < w; x++) Set(rgb, w, h, x, y, 150, 160, 150);
            }
            for (int dy = -7; dy <= 7; dy++)
                for (int dx = -7; dx <= 7; dx++)
                {
                    int r2 = dx * dx + dy * dy;
                    if (r2 <= 49) Set(rgb, w, h, w / 2 + dx, h / 2 + dy, r2 <= 25 ? (byte)220 : (byte)90, r2 <= 25 ? (byte)40 : (byte)10, r2 <= 25 ? (byte)40 : (byte)10);
                }
            return Png(rgb, w, h);
        }

        static void Set(byte[] rgb, int w, int h, int x, int y, byte r, byte g, byte b)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            int i = (y * w + x) * 3;
            rgb[i] = r; rgb[i + 1] = g; rgb[i + 2] = b;
        }

        static byte[] Png(byte[] rgb, int w, int h)
        {
            var png = PngBuilder.Create(w, h, false);
            for (int i = 0; i < rgb.Length; i += 3)
                png.SetPixel(rgb[i], rgb[i + 1], rgb[i + 2], i / 3 % w, i / 3 / w);
            var file = new MemoryStream();
            png.Save(file);
            return file.ToArray();
        }
    }
}
