// Stand-in for the SMP2 meter (no real meter exists here): its SD card (the data folder), firmware
// update, expansion-board updater frames (gaps/protocol.md §4) and the 480x272 LCD with screenshots.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Smp2Device
{
    static class Screen { public const int Width = 480, Height = 272; }

    partial class Device
    {
        const long DiskSize = 3965190144L;
        const string FwTag = "__BRAVEVIK'S__";

        /// <summary>Remote path (relative to the card root, '/' or '\' separated, any case) to a local path; null if it leaves the card.</summary>
        string Map(string remote)
        {
            string path = _dir;
            foreach (string part in (remote ?? "").Replace('\\', '/').Split('/'))
            {
                if (part.Length == 0 || part == ".") continue;
                if (part == ".." || part.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;
                string found = Directory.Exists(path)
                    ? Directory.EnumerateFileSystemEntries(path).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase))
                    : null;
                path = found ?? Path.Combine(path, part);
            }
            return path;
        }

        static bool Is83(string name)
        {
            string ext = Path.GetExtension(name), stem = Path.GetFileNameWithoutExtension(name);
            return stem.Length >= 1 && stem.Length <= 8 && ext.Length <= 4;
        }

        string FileCommand(Cmd c, Reply r)
        {
            string remote = c.Get(c.Name == "FILE_LIST" ? "path" : "file_path") ?? "";
            string local = Map(remote);
            if (c.Name != "DISK_INFO" && local == null) return Bad("path");
            bool isDb = local != null && string.Equals(Path.GetFullPath(local), Path.GetFullPath(Path.Combine(_dir, Db.FileName)), StringComparison.Ordinal);
            switch (c.Name)
            {
                case "DISK_INFO":
                    {
                        long used = new DirectoryInfo(_dir).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
                        return r.Open("disk").T("size_bytes", DiskSize).T("free_bytes", DiskSize - used).T("sd_found", true).Close("disk").Done();
                    }
                case "FILE_LIST":
                    {
                        if (!Directory.Exists(local)) return Reply.Error(4, "Folder not found");
                        string rel = Path.GetRelativePath(_dir, local).Replace('\\', '/');
                        r.T("path", rel == "." ? "/" : "/" + rel);
                        foreach (var d in new DirectoryInfo(local).GetDirectories().OrderBy(d => d.Name)) r.T("folder", d.Name);
                        foreach (var f in new DirectoryInfo(local).GetFiles().OrderBy(f => f.Name))
                            r.Open("file").T("name", f.Name).T("size", f.Length).T("date", f.LastWriteTime).Close("file");
                        return r.Done();
                    }
                case "FILE_INFO":
                    if (!File.Exists(local)) return Reply.Error(4, "File not found");
                    return r.T("file_path", remote).T("file_size", new FileInfo(local).Length).Done();
                case "FILE_MD5":
                    {
                        if (!File.Exists(local)) return Reply.Error(4, "File not found");
                        byte[] data = ReadShared(local);
                        string md5;
                        using (MD5 h = MD5.Create()) md5 = Frame.Hex(h.ComputeHash(data));
                        return r.T("file_path", remote).T("file_md5", md5).T("file_size", data.LongLength).Done();
                    }
                case "FILE_READ":
                    {
                        if (!File.Exists(local)) return Reply.Error(4, "File not found");
                        long start = c.Long("start_pointer", -1), max = c.Long("max_bytes", -1);
                        byte[] data = ReadShared(local);
                        if (start < 0 || start > data.LongLength || max < 1) return Bad("start_pointer/max_bytes");
                        int n = (int)Math.Min(Math.Min(max, 48000), data.LongLength - start);
                        return r.Open("file").T("name", remote).T("file_size_bytes", data.LongLength).T("data_start_ptr", start).T("data_size_bytes", n)
                            .T("data_b64", Convert.ToBase64String(data, (int)start, n)).Close("file").Done();
                    }
                case "FILE_WRITE":
                    {
                        long offset = c.Long("offset", -1), num = c.Long("num_bytes", -1);
                        byte[] data;
                        if (c.Has("bytes_b64"))
                        {
                            try { data = Convert.FromBase64String(c.Get("bytes_b64")); }
                            catch (FormatException) { return Bad("bytes_b64"); }
                        }
                        else if (c.Has("bytes_ascii")) data = Encoding.Latin1.GetBytes(c.Get("bytes_ascii"));
                        else return Bad("bytes");
                        if (isDb) return Reply.Error(5, "File in use");
                        if (!Is83(Path.GetFileName(local))) return Reply.Error(5, "Name is not 8.3");
                        long size = File.Exists(local) ? new FileInfo(local).Length : 0;
                        if (num != data.Length || offset < 0 || offset > size) return Bad("offset/num_bytes");
                        Directory.CreateDirectory(Path.GetDirectoryName(local));
                        using (var fs = new FileStream(local, FileMode.OpenOrCreate, FileAccess.Write))
                        {
                            fs.Position = offset;
                            fs.Write(data, 0, data.Length);
                        }
                        return r.T("file_path", remote).T("offset", offset).T("bytes_written", data.LongLength).Done();
                    }
                case "FILE_DEL":
                    if (isDb) return Reply.Error(5, "File in use");
                    if (!File.Exists(local)) return Reply.Error(4, "File not found");
                    File.Delete(local);
                    return r.T("file_path", remote).Done();
                case "UPDATE_FIRMWARE":
                    {
                        if (!File.Exists(local)) return Reply.Error(4, "File not found");
                        string v = FindVersion(ReadShared(local));
                        if (v == null) return Reply.Error(12, "Not a firmware file");
                        _pendingFirmware = v;
                        OfflineSeconds = BurnSeconds;
                        RebootAfterOffline = true;
                        Log("burning firmware " + v + " from " + remote);
                        return r.T("file_path", remote).T("version", v).Done();
                    }
            }
            return Reply.Error(2, "Unknown instruction");
        }

        static byte[] ReadShared(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var ms = new MemoryStream())
            {
                fs.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>Version from the "__BRAVEVIK'S__ product version date" tag, in the raw bytes or in the data of an Intel HEX file.</summary>
        static string FindVersion(byte[] file)
        {
            string raw = Encoding.Latin1.GetString(file);
            var data = new MemoryStream();
            foreach (string line in raw.Split('\n'))
            {
                string l = line.Trim();
                if (l.Length < 11 || l[0] != ':' || l.Substring(7, 2) != "00") continue;
                int n = Convert.ToInt32(l.Substring(1, 2), 16);
                for (int i = 0; i < n && 9 + 2 * i + 2 <= l.Length; i++) data.WriteByte(Convert.ToByte(l.Substring(9 + 2 * i, 2), 16));
            }
            foreach (string text in new[] { raw, Encoding.Latin1.GetString(data.ToArray()) })
            {
                int at = text.IndexOf(FwTag, StringComparison.Ordinal);
                if (at < 0) continue;
                string info = new string(text.Substring(at, Math.Min(100, text.Length - at)).TakeWhile(ch => ch >= ' ' && ch < 0x7F).ToArray());
                string[] parts = info.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 3 && Regex.IsMatch(parts[2], "^[0-9]+\\.[0-9]+(\\.[0-9]+)?$")) return parts[2];
            }
            return null;
        }

        // ---------------- expansion board (Exp400k) updater ----------------

        const uint FlashBase = 0x14000000;
        readonly byte[] _expFlash = Enumerable.Repeat((byte)0xFF, 0x80000).ToArray();
        bool _expDirty;
        string _expVersion = "2v90";

        string ExpVersion()
        {
            if (_expDirty)
            {
                _expDirty = false;
                string v = FindVersion(_expFlash);
                if (v != null) { _expVersion = v.Replace('.', 'v'); Log("expansion board firmware " + v); }
            }
            return _expVersion;
        }

        /// <summary>One updater frame ('C', id, length BE, payload, sum) answered with an 'R' frame; null when not hex.
        /// WRITE payload: address u32 BE + data, answered with address + bytes written (u32 BE each);
        /// READ payload: address u32 BE + length (u16 or u32 BE), answered with the bytes; errors: id 1 + text.</summary>
        string ExpBoardFrame(string hex)
        {
            if (hex.Length == 0 || hex.Length % 2 != 0 || !Regex.IsMatch(hex, "^[0-9A-Fa-f]+$")) return null;
            byte[] b = Convert.FromHexString(hex);
            if (b.Length < 5 || b[0] != 'C' || 5 + (b[2] << 8 | b[3]) != b.Length) return UpdaterReply(1, Encoding.ASCII.GetBytes("BAD FRAME"));
            if ((byte)b.Take(b.Length - 1).Sum(x => x) != b[b.Length - 1]) return UpdaterReply(1, Encoding.ASCII.GetBytes("BAD CHECKSUM"));
            byte[] p = b.Skip(4).Take(b.Length - 5).ToArray();
            switch (b[1])
            {
                case 2:
                    return UpdaterReply(2, p);
                case 3:
                case 4:
                    {
                        if (p.Length < 4) return UpdaterReply(1, Encoding.ASCII.GetBytes("BAD PAYLOAD"));
                        uint addr = Be(p, 0, 4);
                        long len = b[1] == 3 ? p.Length - 4 : p.Length == 6 ? Be(p, 4, 2) : p.Length == 8 ? Be(p, 4, 4) : -1;
                        if (len < 0 || addr < FlashBase || addr - FlashBase + len > _expFlash.Length)
                            return UpdaterReply(1, Encoding.ASCII.GetBytes("ADDRESS OUT OF RANGE"));
                        int at = (int)(addr - FlashBase);
                        if (b[1] == 4) return UpdaterReply(4, _expFlash.Skip(at).Take((int)len).ToArray());
                        Array.Copy(p, 4, _expFlash, at, len);
                        _expDirty = true;
                        return UpdaterReply(3, p.Take(4).Concat(ToBe((uint)len)).ToArray());
                    }
            }
            return UpdaterReply(1, Encoding.ASCII.GetBytes("UNKNOWN COMMAND"));
        }

        static uint Be(byte[] p, int at, int n) { uint v = 0; for (int i = 0; i < n; i++) v = v << 8 | p[at + i]; return v; }
        static byte[] ToBe(uint v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        static string UpdaterReply(byte id, byte[] payload)
        {
            byte[] f = new byte[] { (byte)'R', id, (byte)(payload.Length >> 8), (byte)payload.Length }.Concat(payload).ToArray();
            return Convert.ToHexString(f.Concat(new[] { (byte)f.Sum(x => x) }).ToArray());
        }

        // ---------------- LCD ----------------

        ushort[] _frame;
        DateTime _frameAt;

        /// <summary>Rows of the 480x272 framebuffer, 16-bit BGR555 little endian (bit 15 set = opaque); a snapshot
        /// read in chunks is served from one rendering started at row 0.</summary>
        byte[] ScreenRows(int row, int rows)
        {
            if (_frame == null || row == 0 || (DateTime.Now - _frameAt).TotalSeconds > 5) { _frame = Render(); _frameAt = DateTime.Now; }
            var bytes = new byte[rows * Screen.Width * 2];
            Buffer.BlockCopy(_frame, row * Screen.Width * 2, bytes, 0, bytes.Length);
            return bytes;
        }

        static ushort Rgb(int r, int g, int b) { return (ushort)(0x8000 | (b >> 3) << 10 | (g >> 3) << 5 | (r >> 3)); }

        // The meter is held upright: portrait (x 0..271, y 0..479) is the framebuffer turned a quarter.
        static void Fill(ushort[] fb, int x, int y, int w, int h, ushort c)
        {
            for (int py = Math.Max(0, y); py < Math.Min(480, y + h); py++)
                for (int px = Math.Max(0, x); px < Math.Min(272, x + w); px++)
                    fb[py + (271 - px) * Screen.Width] = c;
        }

        static readonly int[] Seg = { 0x3F, 0x06, 0x5B, 0x4F, 0x66, 0x6D, 0x7D, 0x07, 0x7F, 0x6F };

        /// <summary>Seven-segment text: digits, '-', '.', ':' and spaces; s is the stroke width.</summary>
        static void Text(ushort[] fb, string text, int x, int y, int s, ushort c)
        {
            int w = 4 * s, h = 7 * s;
            foreach (char ch in text)
            {
                if (ch == '.' || ch == ':')
                {
                    Fill(fb, x, y + h - s, s, s, c);
                    if (ch == ':') Fill(fb, x, y + 2 * s, s, s, c);
                    x += 2 * s;
                    continue;
                }
                int m = ch >= '0' && ch <= '9' ? Seg[ch - '0'] : ch == '-' ? 0x40 : 0;
                if ((m & 1) != 0) Fill(fb, x, y, w, s, c);
                if ((m & 2) != 0) Fill(fb, x + w - s, y, s, h / 2 + 1, c);
                if ((m & 4) != 0) Fill(fb, x + w - s, y + h / 2, s, h / 2, c);
                if ((m & 8) != 0) Fill(fb, x, y + h - s, w, s, c);
                if ((m & 16) != 0) Fill(fb, x, y + h / 2, s, h / 2, c);
                if ((m & 32) != 0) Fill(fb, x, y, s, h / 2 + 1, c);
                if ((m & 64) != 0) Fill(fb, x, y + h / 2 - s / 2, w, s, c);
                x += w + 2 * s;
            }
        }

        /// <summary>The meter's screen from its state: clock, battery, field value and bar, trend or spectrum with
        /// cursor, and the F1..F4 menu with the selection.</summary>
        ushort[] Render()
        {
            var fb = new ushort[Screen.Width * Screen.Height];
            ushort bg = Rgb(10, 20, 48), fg = Rgb(240, 240, 240), dim = Rgb(90, 100, 130), accent = Rgb(255, 140, 0);
            Fill(fb, 0, 0, 272, 480, bg);
            DateTime now = Now;
            Fill(fb, 0, 0, 272, 32, _logging ? Rgb(200, 30, 30) : accent);
            Text(fb, now.ToString("HH:mm:ss"), 8, 5, 3, fg);
            Fill(fb, 206, 8, 54, 17, fg);
            Fill(fb, 208, 10, 50, 13, bg);
            Fill(fb, 208, 10, (int)(50 * _chargeMah / CapacityMah), 13, Rgb(60, 220, 80));
            if (_locked) Fill(fb, 190, 10, 10, 13, fg);
            if (!_probe)
            {
                Text(fb, "----", 40, 60, 8, dim);
                return fb;
            }
            var m = Model(now);
            Text(fb, Reply.Fx(Math.Round(m.Total, m.Total < 10 ? 3 : 1)), 10, 48, 6, fg);
            Fill(fb, 240, 48, 24, 42, _field == FIELD_E ? Rgb(250, 220, 40) : Rgb(40, 220, 250));
            Fill(fb, 10, 108, 252, 20, dim);
            Fill(fb, 12, 110, (int)(248 * Math.Min(1, m.Total / FullScale(m.Level))), 16, m.Overrange ? Rgb(240, 40, 40) : Rgb(60, 220, 80));
            Fill(fb, 10, 395, 252, 1, dim);
            Fill(fb, 10, 145, 1, 250, dim);
            if (_dataType != DT_TIME || _page == 1)
            {
                double[] bins = Spectrum(m, -1, LiveBins);
                double top = Math.Log10(Math.Max(1e-9, bins.Max())), span = 5;
                for (int i = 0; i < 251; i++)
                {
                    int k = i * LiveBins / 251;
                    double v = bins.Skip(k).Take(Math.Max(1, LiveBins / 251)).Max();
                    int h = (int)(248 * Math.Max(0, 1 - (top - Math.Log10(Math.Max(1e-12, v))) / span));
                    Fill(fb, 11 + i, 395 - h, 1, h, Rgb(80, 200, 255));
                }
                Fill(fb, 11 + _cursorBin * 251 / LiveBins, 145, 1, 250, accent);
            }
            else
            {
                var trend = Enumerable.Range(0, 251).Select(i => Model(now.AddSeconds(i - 250)).Total).ToArray();
                double max = trend.Max() * 1.1;
                for (int i = 0; i < 251; i++)
                {
                    int h = (int)(248 * trend[i] / max);
                    Fill(fb, 11 + i, 395 - h, 1, 3, Rgb(80, 255, 120));
                }
            }
            for (int i = 0; i < 4; i++)
            {
                Fill(fb, 6 + i * 66, 410, 62, 62, i == _menu ? accent : dim);
                Text(fb, (i + 1).ToString(), 28 + i * 66, 424, 4, i == _page ? fg : bg);
            }
            return fb;
        }

        /// <summary>PRINTSCREEN: the screen as CAPTURES/Snnnnnnn.BMP with its Snapshots row: 24-bit, stored as the
        /// meter does (the reader swaps BGR to RGB and turns it upright with Rotate90FlipX, a transpose).</summary>
        void SaveScreenshot()
        {
            ushort[] fb = Render();
            long id = _db.Insert("INSERT INTO Snapshots (sample_id, date_taken, file_name) VALUES (@p0, @p1, '')", _logging ? _lastSampleId : 0, Now);
            string name = "CAPTURES/S" + id.ToString("0000000") + ".BMP";
            _db.Exec("UPDATE Snapshots SET file_name = @p1 WHERE id = @p0", id, name);
            const int w = 480, h = 272, rowBytes = w * 3;
            var bmp = new byte[54 + rowBytes * h];
            Encoding.ASCII.GetBytes("BM").CopyTo(bmp, 0);
            BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
            BitConverter.GetBytes(54).CopyTo(bmp, 10);
            BitConverter.GetBytes(40).CopyTo(bmp, 14);
            BitConverter.GetBytes(w).CopyTo(bmp, 18);
            BitConverter.GetBytes(h).CopyTo(bmp, 22);
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)24).CopyTo(bmp, 28);
            BitConverter.GetBytes(rowBytes * h).CopyTo(bmp, 34);
            for (int py = 0; py < h; py++)
                for (int px = 0; px < w; px++)
                {
                    ushort c = fb[px + (271 - py) * Screen.Width];
                    int at = 54 + (h - 1 - py) * rowBytes + px * 3;
                    bmp[at] = (byte)((c & 31) << 3);
                    bmp[at + 1] = (byte)((c >> 5 & 31) << 3);
                    bmp[at + 2] = (byte)((c >> 10 & 31) << 3);
                }
            string local = Map(name);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllBytes(local, bmp);
            Log("screenshot " + name);
        }
    }
}
