/*
 * Unit tests for the probe specification and firmware libraries. They cover how serials map to
 * probe types, feature flags gated by probe model and version, probe definitions and limits, the
 * ordering of firmware versions, and whether firmware file readers accept bytes written to disk.
 * xUnit builds a new instance for each test, so every test gets its own temporary folder from the
 * constructor. Dispose deletes that folder recursively afterwards, so files made by Write never
 * outlive one test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Firmware;
using ProbeSpecs;
using Xunit;

namespace SMP2reader.Tests
{
    public class ProbeSpecsFirmwareTests : IDisposable
    {
        /// <summary>
        /// Serials reused across the tests; they differ only in the characters after "WP", and the
        /// theory below shows WP30 resolving to the same type as WP15.
        /// </summary>
        private const string WP10 = "20WP100123", WP15 = "20WP150123", WP30 = "20WP300123", RF = "20WP400123";
        /// <summary>
        /// The "N" GUID format gives 32 hex digits with no hyphens, so each instance's folder name
        /// is unique even when test classes run in parallel.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "psfw_" + Guid.NewGuid().ToString("N"));

        public ProbeSpecsFirmwareTests() { Directory.CreateDirectory(_dir); }
        public void Dispose() { Directory.Delete(_dir, true); }

        /// <summary>
        /// Writes the bytes under the per-test folder, replacing any file of that name, and returns
        /// the full path the file readers are then built on.
        /// </summary>
        private string Write(string name, byte[] bytes)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        // ---- probe models and features ----

        [Theory]
        [InlineData(WP10, true, (Probes.ProbeType)10)]
        [InlineData(WP30, true, Probes.ProbeType.SCD_WPH_DC_POL)]   // WP30 is the WP15 type
        [InlineData("20WP1O0123", false, Probes.ProbeType.Undefined)]
        [InlineData("", false, Probes.ProbeType.Undefined)]
        public void Serial_gives_validity_and_type(string serial, bool valid, Probes.ProbeType type)
        {
            // "1O" uses a letter O where a digit belongs; like the empty string, it must fail
            // validation and map to Undefined rather than throw.
            Assert.Equal(valid, Probes.serialIsValid(serial));
            Assert.Equal(type, Probes.getTypeFromSerial(serial));
        }

        [Fact]
        public void Features_follow_the_probe_model()
        {
            Assert.True(ProbeFeatures.hasFeatureSpan(WP10));
            Assert.False(ProbeFeatures.hasFeatureSpan(WP15));
            Assert.True(ProbeFeatures.hasFeatureFieldType(WP30));
            Assert.True(ProbeFeatures.hasFeatureFieldSelect(WP10));
            Assert.False(ProbeFeatures.hasFeatureFarField(Probes.ProbeType.SCD_WPH_DC_POL));
            Assert.True(ProbeFeatures.hasFeatureFarField(Probes.getTypeFromSerial(RF)));
            // The same version and device ids give opposite answers for RF and WP10, so the limit
            // feature depends on the model and not only on the version.
            Assert.True(ProbeFeatures.hasFeatureLimit(RF, ProbeNumbering.Id.PROBE_VERSION_1, ProbeNumbering.Id.SMP2));
            Assert.False(ProbeFeatures.hasFeatureLimit(WP10, ProbeNumbering.Id.PROBE_VERSION_1, ProbeNumbering.Id.SMP2));
            Assert.True(ProbeFeatures.hasFeatureArithmeticMean(Probes.ProbeType.Tri, ProbeNumbering.Id.F1, ProbeNumbering.Id.F1));
            // Assert.Equal on lists compares order too, so WP10's spans must come back as S40 then
            // S400; the two trailing nulls are passed as-is.
            Assert.Equal(new List<Probes.Span> { Probes.Span.S40, Probes.Span.S400 },
                         Probes.GetSpansAvailable(Probes.getTypeFromSerial(WP10), null, null));
        }

        [Theory]
        [InlineData(1, false)]
        [InlineData(2, true)]
        [InlineData((int)ProbeNumbering.Id.PROBE_VERSION_LAST, true)]
        public void Version_gates_features(int version, bool expected)
        {
            // The cast turns the plain int into an enum value whether or not a member is defined
            // for it; 1 has no features, while 2 and the last version have them.
            ProbeNumbering.Id v = (ProbeNumbering.Id)version;
            Assert.Equal(expected, ProbeFeatures.hasFeatureLimitNone(RF, v, ProbeNumbering.Id.SMP2));
            Assert.Equal(expected, ProbeFeatures.hasFeatureMaxFastRMS(Probes.ProbeType.PBP5, v, ProbeNumbering.Id.UNKNOWN));
            // This ProbeDefinition overload takes the version as an int and class 0, and its
            // features report a TriStateBool that follows the same version gate.
            Assert.Equal(expected ? Utils.DataUtils.TriStateBool.True : Utils.DataUtils.TriStateBool.False,
                         new ProbeDefinition(Probes.ProbeType.PBP5, version, 0).features.HasFeature(ProbeFeatures.Features.field_mode_change_support));
        }

        [Fact]
        public void Definition_knows_specs_and_compares_by_value()
        {
            // Version letter "B" and class "2" are parsed from text; the asserts below show "B"
            // holding both the number 11 and the character 'B'.
            ProbeDefinition wp15 = new ProbeDefinition(WP15, ProbeVersion.ParseFromString("B"), ProbeClass.ParseFromString("2"));
            Assert.Equal(typeof(WP15), wp15.specs_type);
            Assert.NotEqual(string.Empty, wp15.commercial_name);
            Assert.Equal(11u, wp15.p_version.value_uint);
            Assert.Equal('B', wp15.p_version.value_char);
            // == compares by value: a definition built from the type, version number 11 and class
            // 2 equals the one built from the WP15 serial and parsed strings.
            Assert.True(wp15 == new ProbeDefinition(Probes.ProbeType.SCD_WPH_DC_POL, 11, 2));
            // A default-constructed definition has an empty description and answers Unknown for
            // any feature, not False.
            Assert.Equal(string.Empty, new ProbeDefinition().description);
            Assert.Equal(Utils.DataUtils.TriStateBool.Unknown, new ProbeDefinition().features.HasFeature(ProbeFeatures.Features.field_mode_change_support));
        }

        // ---- limits ----

        [Theory]
        [InlineData("PUBLIC", Limit.Id.AccessPublic)]
        [InlineData("LOW", Limit.Id.PUBLIC)]
        [InlineData("59", Limit.Id.ProbeMax)]
        [InlineData("StandardGB", Limit.Id.GuideLines_gb8702)]
        public void Limit_names_and_codes_parse_to_one_id(string text, Limit.Id expected)
        {
            // Enum.TryParse accepts member names and decimal strings; "PUBLIC" parsing to
            // AccessPublic and "LOW" to PUBLIC means those members share underlying values, and
            // "59" yields ProbeMax's value.
            Limit.Id id;
            Assert.True(Enum.TryParse(text, out id));
            Assert.Equal(expected, id);
        }

        [Fact]
        public void Limit_names_and_curves()
        {
            Assert.Equal("GB 8702 - GB/T 37130", Limit.getName(Limit.Id.StandardGB));
            // An id with no name falls back to its decimal text.
            Assert.Equal("42", Limit.getName((Limit.Id)42));

            Dictionary<double, double> values;
            // Over 0 to 400000 in steps of 400, both 1200 and 400000 (3 and 1000 steps) are keys;
            // at 1200 the curve gives 200 / 1.2 ≈ 166.667, and at 400000 it gives 40.
            Assert.True(LimitDefinition.GetValues(Limit.Id.GuideLines_gb8702, Physics.FieldUnits.Units.V_per_m, 0, 400000, 400, out values));
            Assert.False(values.ContainsKey(0));                   // no value below 1 Hz
            Assert.Equal(200.0 / 1.2, values[1200], 6);             // 200/f (kHz)
            Assert.Equal(40.0, values[400000], 6);
            // StandardPSA1 has no curve in these units, so GetValues reports false.
            Assert.False(LimitDefinition.GetValues(Limit.Id.StandardPSA1, Physics.FieldUnits.Units.V_per_m, 0, 1000, 1, out values));
        }

        // ---- firmware versions ----

        [Theory]
        [InlineData("1.0.0", "0.21.2")]
        [InlineData("0.20.10", "0.20.9")]
        [InlineData("2.90", "2.9.5")]
        [InlineData("1.2.3b", "1.2.3")]
        public void Versions_order_by_major_minor_build(string greater, string lesser)
        {
            // Each part compares numerically, not as text: minor 90 beats 9, build 10 beats 9, and
            // a trailing letter ranks above no letter at the same numbers.
            FwVersionNumber g = new FwVersionNumber(greater), l = new FwVersionNumber(lesser);
            // All five operators are checked on each pair, so a missing or inconsistent overload
            // fails here.
            Assert.True(g > l && l < g && g >= l && l <= g && g != l);
        }

        [Fact]
        public void Version_text_and_null_equality()
        {
            // A missing build number is filled with 0 when the version is written back out.
            Assert.Equal("1.23.0", new FwVersionNumber("1.23").ToString());
            // The four-part constructor with a space as the suffix equals the same numbers parsed
            // without a suffix.
            Assert.True(new FwVersionNumber(0, 17, 1, ' ') == new FwVersionNumber("0.17.1"));
            // The inequality operator must cope with a null operand and report the two as
            // different.
            Assert.True(new FwVersionNumber(0, 0, 0) != null);
            Assert.Throws<FormatException>(() => new FwVersionNumber("1v2"));
        }

        // ---- firmware file formats ----

        private static byte[] Pic24(string text)
        {
            // Text in the first two bytes of each 24-bit instruction word, high byte 0x00.
            List<byte> b = new List<byte>();
            byte[] ascii = Encoding.ASCII.GetBytes(text);
            // Each pair of ASCII bytes fills one 4-byte word; an odd final byte is padded with 0,
            // so "abcd" becomes 61 62 00 00 63 64 00 00.
            for (int i = 0; i < ascii.Length; i += 2)
                b.AddRange(new byte[] { ascii[i], i + 1 < ascii.Length ? ascii[i + 1] : (byte)0, 0x00, 0x00 });
            // Two all-zero words end the image after the text.
            b.AddRange(new byte[8]);
            return b.ToArray();
        }

        [Fact]
        public void Bin_and_text_formats_recognise_their_files()
        {
            // Pic24 packs the tag two bytes per word; the reader parses version 1.43.0 and a
            // bin_date with no time of day from it.
            string tagged = Write("fw.bin", Pic24("abcd__BRAVEVIK'S__ SMP2 1.43.0 Aug 15 2018 09:45:04"));
            ExecutableBinPic24Cylavan cylavan = new ExecutableBinPic24Cylavan(tagged);
            Assert.True(cylavan.bin_info_parsed);
            Assert.True(cylavan.fw_version == new FwVersionNumber(1, 43, 0));
            Assert.Equal(new DateTime(2018, 8, 15), cylavan.bin_date);
            // The same packing without the tag is refused by this reader.
            Assert.False(new ExecutableBinPic24Cylavan(Write("plain.bin", Pic24("no tag here"))).IsWellFormatted());

            byte[] not_pic = Pic24("abcd");
            // Byte 3 is the fourth byte of the first word, which Pic24 always leaves 0; a non-zero
            // value there makes the plain PIC24 reader refuse the file.
            not_pic[3] = 0x12;
            Assert.False(new ExecutableBinPic24(Write("x.bin", not_pic)).IsWellFormatted());
            Assert.False(new ExecutableBinUnknownPlatform(Write("empty.bin", new byte[0])).IsWellFormatted());
            // Three bytes (a colon, 0x01 and a newline) are refused as a hex file.
            Assert.False(new ExecutableHexUnknownPlatform(Write("g.hex", new byte[] { 0x3A, 0x01, 0x0A })).IsWellFormatted());

            byte[] enc = new byte[40];
            enc[0] = (byte)'W';
            enc[26] = 40;                                            // big endian length at 23..26
            Assert.True(new ExecutableBinEncoded(Write("a.enc", enc)).IsWellFormatted());
            // The big-endian length field now reads 41 while the file holds 40 bytes, so the same
            // header is refused.
            enc[26] = 41;
            Assert.False(new ExecutableBinEncoded(Write("b.enc", enc)).IsWellFormatted());
        }

        [Theory]
        [InlineData(":0400000001020304F2\n:0400000305000000F4\n:00000001FF\n", true)]   // start address record tolerated
        [InlineData(":0400000001020304F3\n:00000001FF\n", false)]                      // checksum
        [InlineData(":04000000010203\n", false)]                                        // length
        public void Hex_format_checks_every_record(string content, bool correct)
        {
            // IsWellFormatted only recognises the shape, true in every case, while
            // HexFormatIsCorrect checks each record. In the first case, 04+00+00+00+01+02+03+04 =
            // 0x0E, whose two's complement is 0xF2, and the type-03 record sums to 0x0C, giving
            // 0xF4. F3 breaks the checksum, and the last case declares 4 data bytes but holds 3
            // with no checksum.
            ExecutableHexUnknownPlatform hex = new ExecutableHexUnknownPlatform(Write("f.hex", Encoding.ASCII.GetBytes(content)));
            Assert.True(hex.IsWellFormatted());
            Assert.Equal(correct, hex.HexFormatIsCorrect());
        }

        private static byte[] ElfHeader(bool is64, ushort machine)
        {
            // ELF headers are 52 bytes for the 32-bit class and 64 bytes for the 64-bit class; all
            // other fields stay zero.
            byte[] h = new byte[is64 ? 64 : 52];
            // The ELF magic, then EI_CLASS (1 for 32-bit, 2 for 64-bit), EI_DATA 1 for
            // little-endian and EI_VERSION 1.
            new byte[] { 0x7F, 0x45, 0x4C, 0x46, (byte)(is64 ? 2 : 1), 1, 1 }.CopyTo(h, 0);
            h[16] = 2;                                               // e_type EXEC
            // e_machine sits at offset 18; BitConverter writes it in host order, which matches
            // EI_DATA on a little-endian host. 40 is EM_ARM and 183 is EM_AARCH64.
            BitConverter.GetBytes(machine).CopyTo(h, 18);
            h[20] = 1;                                               // e_version
            // e_ehsize lies at offset 40 in the 32-bit layout and 52 in the 64-bit one; one byte
            // is enough since both sizes are below 256.
            h[is64 ? 52 : 40] = (byte)h.Length;                      // e_ehsize
            return h;
        }

        [Fact]
        public void Axf_formats_check_class_and_machine()
        {
            string arm32 = Write("a.axf", ElfHeader(false, 40));
            string arm64 = Write("b.axf", ElfHeader(true, 183));
            Assert.True(new ExecutableArmAxf32bit(arm32).IsWellFormatted());
            // A valid 32-bit ARM header is still refused by the 64-bit reader, so the class byte
            // is checked and not just the magic.
            Assert.False(new ExecutableArmAxf64bit(arm32).IsWellFormatted());
            Assert.True(new ExecutableArmAxf64bit(arm64).IsWellFormatted());
            // Machine 3 is EM_386, refused by the ARM reader.
            Assert.False(new ExecutableArmAxf32bit(Write("c.axf", ElfHeader(false, 3))).IsWellFormatted());
            Assert.False(new ExecutableArmAxf32bit(Write("d.axf", Encoding.ASCII.GetBytes("not an elf file at all"))).IsWellFormatted());
        }
    }
}
