// Stand-in for the SMP2 meter (no real meter exists here): the wire codec. Command frames are
// <?xml ...?><cmd><instruction/><timeout_msec/>[<params/>]<md5/></cmd> in UTF-8 with the MD5 (lower-case
// hex) of the bytes before "<md5>"; replies are 7-bit ASCII <reply> frames with the MD5 last.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Smp2Device
{
    class Cmd
    {
        public string Name = "";
        public readonly List<KeyValuePair<string, string>> Params = new List<KeyValuePair<string, string>>();

        public bool Has(string key) { return Get(key) != null; }

        public string Get(string key)
        {
            foreach (var p in Params) if (p.Key == key) return p.Value;
            return null;
        }

        public long Long(string key, long def)
        {
            long v;
            return long.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
        }
    }

    static class Frame
    {
        static readonly byte[] CmdEnd = Encoding.ASCII.GetBytes("</cmd>");
        static readonly byte[] XmlStart = Encoding.ASCII.GetBytes("<?xml");
        static readonly byte[] Md5Tag = Encoding.ASCII.GetBytes("<md5>");
        static readonly Regex RxInstr = new Regex("<instruction>(.*?)</instruction>", RegexOptions.Singleline);
        static readonly Regex RxMd5 = new Regex("<md5>([0-9A-Fa-f]{32})</md5></cmd>$");
        static readonly Regex RxParams = new Regex("<params>(.*)</params>", RegexOptions.Singleline);
        static readonly Regex RxChild = new Regex("<([A-Za-z_][A-Za-z0-9_.-]*)\\s*/>|<([A-Za-z_][A-Za-z0-9_.-]*)>(.*?)</\\2>", RegexOptions.Singleline);

        public static int IndexOf(List<byte> buf, byte[] pat, int from)
        {
            for (int i = Math.Max(0, from); i <= buf.Count - pat.Length; i++)
            {
                int j = 0;
                while (j < pat.Length && buf[i + j] == pat[j]) j++;
                if (j == pat.Length) return i;
            }
            return -1;
        }

        /// <summary>Takes the first complete command frame out of the buffer (text before its last
        /// "&lt;?xml" is noise and dropped).</summary>
        public static byte[] TryExtract(List<byte> buf)
        {
            int end = IndexOf(buf, CmdEnd, 0);
            if (end < 0) return null;
            end += CmdEnd.Length;
            int start = -1;
            for (int s = IndexOf(buf, XmlStart, 0); s >= 0 && s < end; s = IndexOf(buf, XmlStart, s + 1)) start = s;
            byte[] frame = start < 0 ? null : buf.GetRange(start, end - start).ToArray();
            buf.RemoveRange(0, end);
            return frame ?? new byte[0];
        }

        /// <summary>Parses a frame; null with an error text when it is malformed or its MD5 is wrong.</summary>
        public static Cmd Parse(byte[] frame, out string error)
        {
            error = null;
            var list = new List<byte>(frame);
            int md5At = IndexOf(list, Md5Tag, 0);
            string text = Encoding.UTF8.GetString(frame);
            Match mm = RxMd5.Match(text);
            if (md5At < 0 || !mm.Success) { error = "Frame without md5"; return null; }
            string digest;
            using (MD5 md5 = MD5.Create()) digest = Hex(md5.ComputeHash(frame, 0, md5At));
            if (!string.Equals(digest, mm.Groups[1].Value, StringComparison.OrdinalIgnoreCase)) { error = "MD5 mismatch"; return null; }
            Match mi = RxInstr.Match(text);
            if (!text.StartsWith("<?xml") || !mi.Success) { error = "Malformed command"; return null; }
            var cmd = new Cmd { Name = Decode(mi.Groups[1].Value).Trim().ToUpperInvariant() };
            Match mp = RxParams.Match(text);
            if (mp.Success)
                foreach (Match c in RxChild.Matches(mp.Groups[1].Value))
                    cmd.Params.Add(c.Groups[1].Success
                        ? new KeyValuePair<string, string>(c.Groups[1].Value, "")
                        : new KeyValuePair<string, string>(c.Groups[2].Value, Decode(c.Groups[3].Value)));
            return cmd;
        }

        // Entity decoding only: CR and LF are kept as sent (bytes_ascii must arrive verbatim).
        static string Decode(string s) { return s.IndexOf('&') < 0 ? s : WebUtility.HtmlDecode(s); }

        public static string Hex(byte[] b)
        {
            var sb = new StringBuilder(b.Length * 2);
            foreach (byte x in b) sb.Append(x.ToString("x2"));
            return sb.ToString();
        }
    }

    /// <summary>Builds one reply frame; every value is written as 7-bit ASCII, numbers in fixed point.</summary>
    class Reply
    {
        readonly StringBuilder _sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><reply>");
        bool _result;

        public static Reply Ok(string instruction)
        {
            var r = new Reply { _result = true };
            r._sb.Append("<result><instruction>").Append(instruction).Append("</instruction>");
            return r;
        }

        public static string Error(int code, string msg)
        {
            var r = new Reply();
            r._sb.Append("<error><code>").Append(code).Append("</code><msg>").Append(Esc(msg)).Append("</msg></error>");
            return r.Done();
        }

        public Reply T(string tag, object value)
        {
            _sb.Append('<').Append(tag).Append('>').Append(Esc(Fmt(value))).Append("</").Append(tag).Append('>');
            return this;
        }

        public Reply Open(string tag) { _sb.Append('<').Append(tag).Append('>'); return this; }
        public Reply Close(string tag) { _sb.Append("</").Append(tag).Append('>'); return this; }

        public string Done()
        {
            if (_result) _sb.Append("</result>");
            _result = false;
            string body = _sb.ToString();
            string digest;
            using (MD5 md5 = MD5.Create()) digest = Frame.Hex(md5.ComputeHash(Encoding.ASCII.GetBytes(body)));
            return body + "<md5>" + digest + "</md5></reply>";
        }

        public static string Fmt(object v)
        {
            if (v == null) return "";
            if (v is bool) return (bool)v ? "1" : "0";
            if (v is double) return Fx((double)v);
            if (v is float) return Fx((float)v);
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            var f = v as IFormattable;
            return f != null ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString();
        }

        /// <summary>Fixed-point text: the PC parses with NumberStyles.Number, which rejects exponents.</summary>
        public static string Fx(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d)) return "0";
            if (Math.Abs(d) >= 7.9e27) return Math.Round(d).ToString("F0", CultureInfo.InvariantCulture);
            return ((decimal)d).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>XML-escapes and keeps the frame ASCII: other characters become character references.</summary>
        public static string Esc(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (char.IsHighSurrogate(c) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
                    sb.Append("&#").Append(char.ConvertToUtf32(c, s[++i])).Append(';');
                else if (char.IsSurrogate(c)) sb.Append('?');
                else if (c == '&') sb.Append("&amp;");
                else if (c == '<') sb.Append("&lt;");
                else if (c == '>') sb.Append("&gt;");
                else if (c < 0x20 && c != '\t' && c != '\n' && c != '\r') sb.Append(' ');
                else if (c > 0x7E) sb.Append("&#").Append((int)c).Append(';');
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
