// Stand-in for the control-centre web server (remote monitoring) that the SMP2 reader's "Send to
// control center" talks to (Smp2Reader.ControlCenter checkControlCenterVersion/signature_generator, Smp2Reader.SendAndExport
// buttonCCSendControlCenter_Click). Serves http://127.0.0.1:PORT/comm/smp/ only:
//   GET  -> "NO DATA RECEIVED" (protocol 2, default) or "User validation error" (--protocol 1);
//           the reader picks its upload format from that text.
//   POST -> the v1 (NumSerieSMP=...) or v2 (SERIAL=...) form: user/password, fields, and for v2 the
//           CONTROL signature are checked; an unknown device serial answers "DEVICE NOT EXIST"; an
//           accepted upload is appended to DATA/uploads.jsonl, its base64 picture stored as a file,
//           and answered "OK".
// Usage: ControlCenter [--port 5080] [--data DIR] [--protocol 1|2] [--user U] [--password P]
//                      [--device SERIAL]... [--devices FILE (one serial a line, read at each upload)]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace ControlCenter
{
    static class Program
    {
        static int port = 5080, protocol = 2;
        static string dataDir = Path.Combine(Path.GetTempPath(), "smp2-controlcenter"), user = "", password = "", devicesFile;
        static readonly HashSet<string> devices = new HashSet<string>();

        static readonly string[] V1Fields = { "NumSerieSMP", "DataHora", "Mesura", "Latitud", "Longitud", "NumSerieSonda", "AlturaMesura" };
        static readonly string[] V2Fields = { "SERIAL", "FW", "PROBE", "DATE", "DATA", "LAT", "LNG", "HEIGHT", "CONTROL" };

        static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--port": port = int.Parse(v); break;
                    case "--data": dataDir = v; break;
                    case "--protocol": protocol = int.Parse(v); break;
                    case "--user": user = v; break;
                    case "--password": password = v; break;
                    case "--device": devices.Add(v); break;
                    case "--devices": devicesFile = v; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            Directory.CreateDirectory(dataDir);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("control centre on http://127.0.0.1:" + port + "/comm/smp/ (protocol " + protocol + ", data " + dataDir + ")");
            while (true)
            {
                var ctx = listener.GetContext();
                string reply;
                int status = 200;
                try
                {
                    if (ctx.Request.Url.AbsolutePath.TrimEnd('/') != "/comm/smp") { status = 404; reply = "NOT FOUND"; }
                    else if (ctx.Request.HttpMethod == "POST")
                    {
                        string body;
                        using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                        reply = Upload(ParseForm(body));
                    }
                    else reply = Greeting();
                }
                catch (Exception ex) { status = 500; reply = "SERVER ERROR " + ex.Message; }
                Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " -> " + status + " " + reply);
                var bytes = Encoding.UTF8.GetBytes(reply);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        // What a request without an upload gets: the v1 server checks the user first, the v2 server the data.
        static string Greeting() { return protocol == 1 ? "User validation error" : "NO DATA RECEIVED"; }

        // The reader percent-encodes the address, the city and the picture.
        static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) form[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return form;
        }

        static string Upload(Dictionary<string, string> f)
        {
            bool v2 = f.ContainsKey("SERIAL");
            if (!v2 && !f.ContainsKey("NumSerieSMP")) return Greeting();
            if (Get(f, v2 ? "USER" : "User") != user || Get(f, v2 ? "PASSWORD" : "Password") != password) return "User validation error";
            if ((v2 ? V2Fields : V1Fields).Any(k => string.IsNullOrEmpty(Get(f, k))) || !FieldsParse(f, v2)) return "DATA ERROR";
            if (v2 && f["CONTROL"] != Signature(f["SERIAL"], f["DATE"])) return "CONTROL ERROR";
            string serial = v2 ? f["SERIAL"] : f["NumSerieSMP"];
            if (devicesFile != null && File.Exists(devicesFile))
                foreach (var line in File.ReadAllLines(devicesFile)) if (line.Trim() != "") devices.Add(line.Trim());
            if (!devices.Contains(serial)) return "DEVICE NOT EXIST";

            var record = f.Where(kv => kv.Key != "IMAGE" && kv.Key != "Imatge").ToDictionary(kv => kv.Key, kv => kv.Value);
            record["protocol"] = v2 ? "2" : "1";
            record["received"] = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
            string image = Get(f, v2 ? "IMAGE" : "Imatge");
            if (!string.IsNullOrEmpty(image))
            {
                byte[] png;
                try { png = Convert.FromBase64String(image); } catch (FormatException) { return "IMAGE ERROR"; }
                string name = serial + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + ".png";
                File.WriteAllBytes(Path.Combine(dataDir, name), png);
                record["image_file"] = name;
            }
            File.AppendAllText(Path.Combine(dataDir, "uploads.jsonl"), JsonSerializer.Serialize(record) + "\n");
            return "OK";
        }

        static string Get(Dictionary<string, string> f, string key) { string v; return f.TryGetValue(key, out v) ? v : null; }

        static bool Num(string s) { double d; return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d); }

        static bool Date(string s, string format) { DateTime d; return DateTime.TryParseExact(s, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out d); }

        // v1: DataHora "yyyy/MM/dd HH:mm:ss"; v2: DATE "yyyy/MM/dd,HH:mm:ss", DATA "yyyy/MM/dd,HH:mm:ss,value".
        static bool FieldsParse(Dictionary<string, string> f, bool v2)
        {
            if (!v2) return Date(f["DataHora"], "yyyy/MM/dd HH:mm:ss") && Num(f["Mesura"]) && Num(f["Latitud"]) && Num(f["Longitud"]) && Num(f["AlturaMesura"]);
            int cut = f["DATA"].LastIndexOf(',');
            return Date(f["DATE"], "yyyy/MM/dd,HH:mm:ss") && cut > 0 && Date(f["DATA"].Substring(0, cut), "yyyy/MM/dd,HH:mm:ss")
                && Num(f["DATA"].Substring(cut + 1)) && Num(f["LAT"]) && Num(f["LNG"]) && Num(f["HEIGHT"]);
        }

        // The reader's signature_generator rule: two 16-bit weighted sums mixed into 32 bits, lower-case hex.
        static string Signature(string str1, string str2)
        {
            ulong h1 = Hash(str1), h2 = Hash(str2);
            uint final_hash = (uint)((h1 ^ 0xC4C9 | ~(h2 ^ 0x9A1D) << 16) ^ (~(h2 ^ 0x10E7 | ~(h1 ^ 0xDCF2) << 16)));
            return final_hash.ToString("X").ToLower();
        }

        static ulong Hash(string s)
        {
            ulong h = 0;
            uint seed = 0x6F1;
            foreach (char c in s) { h += (ulong)c * seed; seed += 379; }
            return h & 0xFFFF;
        }
    }
}
