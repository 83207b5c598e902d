/*
 * Tests formatting, parsing and timing helpers. The custom format providers are hooked in through
 * string.Format with their own format letters and checked against the matching static helpers.
 * Other format strings must fall back to normal formatting. The remaining tests cover invariant
 * parsing, the tri-state enum aliases, Waiter's timeout, and LockLimitedQueue's holder limit and
 * ownership rule.
 */
using System;
using System.Globalization;
using System.Threading;
using FileSystem;
using Utils;
using Xunit;

namespace SMP2reader.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// The values arrive boxed as int, long, float, double and string, so the provider must
        /// scale every numeric type and numeric text alike; for example 1500 becomes 1.5 kHz.
        /// </summary>
        [Theory]
        [InlineData(50, "50 Hz")]
        [InlineData(1500L, "1.5 kHz")]
        [InlineData(400000f, "400 kHz")]
        [InlineData(2.45e9, "2.45 GHz")]
        [InlineData("1000000", "1 MHz")]
        public void FrequencyFormat_ScalesUnit(object hz, string expected)
        {
            Assert.Equal(expected, string.Format(new FrequencyFormatProvider(), "{0:f}", hz));
            // Parsing with the invariant culture keeps the string case from depending on the
            // thread's culture.
            Assert.Equal(expected, StringUtils.FormatFrequency(Convert.ToDouble(hz, CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void FormatProviders_OtherFormatsFallBackToNormalFormatting()
        {
            // The expected strings are built with the same culture as the formatting, so the test
            // holds whatever the decimal separator is.
            Assert.Equal(12.5.ToString("0.00"), string.Format(new FrequencyFormatProvider(), "{0:0.00}", 12.5));
            Assert.Equal(7.ToString("D3"), string.Format(new TimeNumberFormatProvider(), "{0:D3}", 7));
            Assert.Equal(1024L.ToString("N0"), string.Format(new FileSizeFormatProvider(), "{0:N0}", 1024L));
        }

        // Seconds given as int, float, double, or a numeric string (Smp2Reader.DownloadAndPolling passes int.ToString()).
        [Theory]
        [InlineData(0.5f, "0.5sec")]
        [InlineData(60, "60sec")]
        [InlineData("90", "1min 30sec")]
        [InlineData(360.0, "6min")]
        public void TimeNumberFormat_SecondsAsDuration(object seconds, string expected)
        {
            // For example "90" gives 1min 30sec, and 360.0 gives 6min with no zero seconds shown.
            Assert.Equal(expected, string.Format(new TimeNumberFormatProvider(), "{0:t}", seconds));
        }

        /// <summary>
        /// For example 8100000 ms is 8100 s, that is 2h 15min; 273600000 ms is 273600 s, that is 3
        /// days of 86400 s plus 14400 s, giving "3d 4h".
        /// </summary>
        [Theory]
        [InlineData(250, "250ms")]
        [InlineData(60000, "60sec")]
        [InlineData(8100000, "2h 15min")]
        [InlineData(273600000, "3d 4h")]
        public void FormatTimeSpan_Compact(int ms, string expected)
        {
            Assert.Equal(expected, StringUtils.FormatTimeSpan(TimeSpan.FromMilliseconds(ms), 0));
        }

        // ProbeCorrection reads the text back with NumberStyles.Number, which rejects exponents.
        [Theory]
        [InlineData(1e-5f, "0.00001")]
        [InlineData(1.5e10f, "15000000000")]
        [InlineData(-0.000123f, "-0.000123")]
        [InlineData(0.987654f, "0.987654")]
        public void ToLongString_FloatPlainNotationRoundTrips(float value, string expected)
        {
            string s = DataUtils.ToLongString(value);
            Assert.Equal(expected, s);
            float back;
            // NumberStyles.Number accepts a sign and a decimal point but no exponent, so exponent
            // notation would fail here; the next assertion requires the parsed float to equal the
            // original.
            Assert.True(float.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out back));
            Assert.Equal(value, back);
            // The long overload must also give plain digits.
            Assert.Equal("12345678901", DataUtils.ToLongString(12345678901L));
        }

        /// <summary>
        /// 1536 is 1.5 × 1024 and 1572864 is 1.5 × 1024², so the units step by 1024.
        /// </summary>
        [Theory]
        [InlineData(512L, "512 B")]
        [InlineData(1536L, "1.5 KB")]
        [InlineData(1572864L, "1.5 MB")]
        public void FileSizeFormat_ReadableUnits(long bytes, string expected)
        {
            Assert.Equal(expected, string.Format(new FileSizeFormatProvider(), "{0:fs}", bytes));
            Assert.Equal(expected, FileInfoFormatString.GetReadableDiskSpace(bytes));
        }

        [Fact]
        public void GetDoubleInvariant_ParsesTextAndCellsInvariantly()
        {
            double d;
            Assert.True(StringUtils.getDoubleInvariant("1.5", out d));
            Assert.Equal(1.5, d);
            Assert.True(StringUtils.getDoubleInvariant((object)2.25, out d));
            Assert.Equal(2.25, d);
            Assert.False(StringUtils.getDoubleInvariant("abc", out d));
            // DBNull is rejected like text that does not parse, and the out value is then 0.
            Assert.False(StringUtils.getDoubleInvariant(DBNull.Value, out d));
            Assert.Equal(0, d);
        }

        [Fact]
        public void TriStateBool_AliasesShareValueAndUnknownIsDefault()
        {
            Assert.True(DataUtils.TriStateBool.Yes == DataUtils.TriStateBool.True && DataUtils.TriStateBool.TRUE == DataUtils.TriStateBool.True);
            Assert.True(DataUtils.TriStateBool.No == DataUtils.TriStateBool.False && DataUtils.TriStateBool.FALSE == DataUtils.TriStateBool.False);
            // The default of an enum is its zero value, so DontKnow must be 0.
            Assert.Equal(default(DataUtils.TriStateBool), DataUtils.TriStateBool.DontKnow);
            Assert.True(DataUtils.TriStateBool.Undetermined == DataUtils.TriStateBool.UNDEFINED && DataUtils.TriStateBool.Unknown == DataUtils.TriStateBool.DontKnow);
        }

        [Fact]
        public void Waiter_HitsAfterTimeoutAndNeverGoesNegative()
        {
            Waiter w = new Waiter(100);
            Assert.False(w.hit);
            // Just after construction, some but not all of the 100 ms must remain.
            Assert.InRange(w.msecs_left, 1, 100);
            Thread.Sleep(150);
            Assert.True(w.hit);
            // Past the deadline, both remaining-time properties stop at 0 instead of going
            // negative.
            Assert.Equal(0, w.msecs_left);
            Assert.Equal(0, w.msecs_left_int);

            Assert.False(Waiter.WaitForConditionWithTimeout(() => false, 100));
            int calls = 0;
            // The predicate turns true on its third call, so the wait must poll repeatedly and
            // return true well before 5000 ms.
            Assert.True(Waiter.WaitForConditionWithTimeout(() => ++calls == 3, 5000));
        }

        [Fact]
        public void LockLimitedQueue_LimitsHoldersAndExitNeedsOwnership()
        {
            // A limit of 1 means a single holder at a time.
            LockLimitedQueue q = new LockLimitedQueue(1);
            Assert.True(q.TryEnter(0));

            bool other_entered = true;
            Exception other_exit = null;
            Thread t = new Thread(() =>
            {
                // The only slot is held by the main thread, so this attempt must time out after 50
                // ms.
                other_entered = q.TryEnter(50);
                // Exit from a thread that never entered must throw; it is caught here because an
                // exception on this thread would not fail the test.
                try { q.Exit(); } catch (Exception ex) { other_exit = ex; }
            });
            t.Start();
            // Join ensures the thread has finished writing both captured values before they are
            // checked.
            t.Join();
            Assert.False(other_entered);
            Assert.IsType<SynchronizationLockException>(other_exit);

            // The owner's Exit frees the slot, so entering again succeeds.
            q.Exit();
            Assert.True(q.TryEnter(0));
            q.Exit();
        }
    }
}
