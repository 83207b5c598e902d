/*
 * Drives the Smp2Controls widgets and the measurement validator against a live SMP2 connection
 * from the shared Wp15MeterStandIn fixture. Controls update on their own, so each test triggers an
 * action and then polls with WaitFor until the expected colour, state or text appears. The
 * validator test logs a real measurement, checks that it passes, then edits its rows with SQL and
 * checks the flags it raises.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ProbeSpecs;
using Smp;
using Smp2Commands;
using Smp2Controls;
using Xunit;

namespace SMP2reader.Tests
{
    /// <summary>The Smp2Controls controls and the measurement validator (Smp) against the meter stand-in.</summary>
    public class ControlsTests : IClassFixture<Wp15MeterStandIn>
    {
        private readonly SMP2 smp;

        public ControlsTests(Wp15MeterStandIn meter) { smp = meter.smp; }

        /// <summary>
        /// Polls the condition every 100 ms and fails with the message once the timeout has passed.
        /// A condition that is already true returns at once, without sleeping.
        /// </summary>
        internal static void WaitFor(Func<bool> condition, int timeout_msec, string what)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(sw.ElapsedMilliseconds < timeout_msec, what);
                Thread.Sleep(100);
            }
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches every nested child, not just direct children. Single throws when no
            // control, or more than one, carries the name, so a renamed designer field fails
            // loudly here.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Exposes the protected OnClick so the test can press the button without a form or message
        /// loop.
        /// </summary>
        private class ZeroButton : ButtonAutozeroWphDc
        {
            public ZeroButton(SMP2 smp) : base(smp) { }
            public void UserClick() { OnClick(EventArgs.Empty); }
        }

        [Fact]
        public void ZeroButton_ColourAndStateFollowOffsetStatus_ThroughAZeroRun()
        {
            var button = new ZeroButton(smp);
            var seen = new System.Collections.Concurrent.ConcurrentQueue<WP15.OffsetStatus>();
            // A concurrent queue lets the handler append statuses while the test thread reads them
            // at the end.
            button.OnNewOffsetStatus += seen.Enqueue;
            // Not zeroed yet: the probe reports PENDING, shown yellow and clickable.
            WaitFor(() => button.zero_status == WP15.OffsetStatus.Unknown && button.BackColor == Color.LightYellow, 10000, "no PENDING status");
            Assert.True(button.Visible && button.Enabled);

            button.UserClick();
            WaitFor(() => button.BackColor == Color.Orange, 5000, "no running colour");
            Assert.False(button.Enabled);
            WaitFor(() => button.zero_status == WP15.OffsetStatus.Valid && button.BackColor == Color.LightGreen, 15000, "zero did not end");
            Assert.True(button.Enabled);
            // Distinct folds repeated reports of a status, so only the sequence of distinct
            // statuses is compared: Unknown, then Busy, then Valid.
            Assert.Equal(new[] { WP15.OffsetStatus.Unknown, WP15.OffsetStatus.Busy, WP15.OffsetStatus.Valid }, seen.Distinct().ToArray());
        }

        [Fact]
        public void ProbeControls_FollowDeviceAndProbeFeatures()
        {
            // Without a device the offset control offers nothing.
            Assert.False(Find<Button>(new ControlProbeOffset(), "buttonProbeOffsetRead").Enabled);

            var offset = new ControlProbeOffset();
            // German culture uses a comma as its decimal separator, which the later assertions on
            // the offset text rely on.
            offset.SetCulture(new CultureInfo("de-DE"));
            offset.SetDevice(smp);
            Assert.True(Find<Button>(offset, "buttonProbeOffsetRead").Enabled);
            // Requesting the read only starts it; the text box fills later, hence the wait.
            smp.probe.OffsetRead();
            TextBox text = Find<TextBox>(offset, "textBoxProbeOffset");
            WaitFor(() => text.Text.Length > 0, 10000, "no offset shown");
            // Decimal points from the probe are shown with the user's separator.
            Assert.Contains(",", text.Text);
            Assert.DoesNotContain(".", text.Text);

            // A WP15 has no broadband autozero.
            var broadband = new ButtonAutozeroBroadband(smp);
            WaitFor(() => broadband.BackColor == Color.LightGray, 5000, "autozero offered");
            Assert.False(broadband.Enabled);

            // The max/min reset shows only while the meter is in its max/min view (keypad F4).
            var reset = new ButtonResetMaxHold(smp);
            WaitFor(() => !reset.Visible, 5000, "reset shown outside max/min mode");
            try
            {
                // The callback asks for the measurement status after the key press, and the reset
                // button's visibility follows that status.
                smp.keyboard.SendKey(Keyboard.Key.F4, (s, e) => smp.probe.GetMeasurementStatus());
                WaitFor(() => reset.Visible, 5000, "reset hidden in max/min mode");
            }
            finally
            {
                // The fixture is shared across this class, so the data type is set back to TIME
                // even if the assertion fails.
                smp.probe.SetDataTypeBlocking(Probes.DataType.TIME);
            }
        }

        [Fact]
        public void SensorInput_ShowsTheInputTheProbeAccepted()
        {
            var input = new ControlProbeInput(smp);
            RadioButton connected = Find<RadioButton>(input, "radioButtonConnected");
            RadioButton not_connected = Find<RadioButton>(input, "radioButtonNotConnected");
            Assert.False(connected.Checked || not_connected.Checked);          // unknown until set
            Probes.SensorState changed = Probes.SensorState.UNDEFINED;
            input.OnSensorInputChanged += s => changed = s;

            // The assertion right after PerformClick expects the event to be raised within the
            // click itself, before any device round trip.
            not_connected.PerformClick();
            Assert.Equal(Probes.SensorState.NOT_CONNECTED, changed);
            // The probe's periodic data update also sets the buttons, and one read before the change may land first.
            WaitFor(() => not_connected.Checked && !connected.Checked, 5000, "the buttons do not show the input");
        }

        private bool Query(string sql)
        {
            // Runs raw SQL with a 5000 ms timeout and reports only whether it succeeded.
            return new QueryOp(sql, 5000, smp.comms).RunBlocking().is_success;
        }

        [Fact]
        public void Validator_PassesACoherentMeasurement_AndFlagsInconsistentSamples()
        {
            Assert.True(new DeviceOperation(new CommandMeasureStart(10000, "coherence"), smp.comms).RunBlocking().is_success);
            // The pause between start and stop gives the measurement several logged samples for
            // the validator to check.
            Thread.Sleep(4500);
            Assert.True(new DeviceOperation(new CommandMeasureStop(3000), smp.comms).RunBlocking().is_success);
            long id;
            Assert.True(smp.user_data.measures.GetLastMeasureIdBlocking(out id));

            var good = new MeasureValidator(id, smp);
            good.CheckMeasureDataValidy();
            Assert.True(good.report_ready);
            // The report's text becomes the failure message, listing any flags that were raised.
            Assert.True(good.report.error_flags.Count == 0, good.report.ToString());

            // First sample: total no longer the length of its axes. Last sample: linked to a GPS
            // fix although the statistics count none.
            const string samples = "FROM Samples WHERE meas_id = (SELECT MAX(id) FROM Measures))";
            // The constant carries both closing parentheses, giving "(SELECT MIN(id) FROM Samples
            // WHERE meas_id = (SELECT MAX(id) FROM Measures))": the first sample of the newest
            // measurement.
            Assert.True(Query("UPDATE Samples SET x = x * 2 WHERE id = (SELECT MIN(id) " + samples));
            Assert.True(Query("UPDATE Samples SET gps_id = 1 WHERE id = (SELECT MAX(id) " + samples));
            // A new validator on the same id rereads the edited rows rather than reusing the first
            // report.
            var bad = new MeasureValidator(id, smp);
            bad.CheckMeasureDataValidy();
            // Only the first sample was altered, so exactly one inconsistent sample is expected.
            Assert.Equal(1, bad.report.CountItem(MeasureCoherenceReport.Flags.SampleInconsistentRmsDataDetected));
            Assert.True(bad.report.ItemReported(MeasureCoherenceReport.Flags.SampleWithGpsWhenStatsSayNoGpsAvailable), bad.report.ToString());
        }
    }
}
