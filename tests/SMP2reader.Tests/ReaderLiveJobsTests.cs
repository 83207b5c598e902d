/*
 * Drives the main form's private live-tab handlers through reflection on a form that is never
 * shown, against the SMP2 that the MeterStandIn fixture shares with every test. LiveForm fills the
 * private fields a shown form would get. The tests then call handlers by name and check the
 * meter's own state by sending CommandMeasureStatus or CommandFftGet requests, polling until a
 * reply matches. Because all tests use one SMP2, the meter keeps whatever settings an earlier test
 * left. The last two tests check the MaxHoldColumn labels and the Spectrogram colour scale without
 * the meter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Firmware;
using Physics;
using ProbeSpecs;
using Smp;
using Smp2Commands;
using Smp2Controls;
using SMP2_reader;
using Xunit;

namespace SMP2reader.Tests
{
    /// <summary>
    /// The Live tab (issue 11, jobs 3 and 4): the main form's live handlers, run on a form that is
    /// not shown, against the meter stand-in with its WP10 probe, and the SMP2_reader rules the live view rests on.
    /// </summary>
    public class ReaderLiveJobsTests : IClassFixture<MeterStandIn>
    {
        /// <summary>
        /// The one connection from the fixture, reused by every test in the class.
        /// </summary>
        private readonly SMP2 smp;

        public ReaderLiveJobsTests(MeterStandIn meter)
        {
            smp = meter.smp;
            // xUnit builds a new instance for each test, so this wait runs before every test:
            // nothing starts until the meter has reported both system and probe info, up to 20 s.
            ControlsTests.WaitFor(() => smp.system.info_is_valid && smp.probe.info_is_valid, 20000, "no probe info");
        }

        private static object Field(object o, string name, object value = null)
        {
            // Reads a private instance field of Smp2Reader by name and writes it first when value
            // is non-null, so passing null only reads. A misspelt name gives a null FieldInfo, and
            // the call then throws NullReferenceException.
            FieldInfo f = typeof(Smp2Reader).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            if (value != null) f.SetValue(o, value);
            return f.GetValue(o);
        }

        private static void Handler(Smp2Reader form, string name, params object[] args)
        {
            // The params array becomes the handler's argument list, so Handler(form, name, null,
            // EventArgs.Empty) calls name(null, EventArgs.Empty); reflection wraps any exception
            // thrown by the handler in TargetInvocationException.
            typeof(Smp2Reader).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
        }

        /// <summary>What Main_Shown gives the live tab; the live timer stops at its first tick, the tests
        /// call the handlers themselves.</summary>
        private Smp2Reader LiveForm()
        {
            // The form is built but never shown; only the three fields set below are filled.
            var form = new Smp2Reader();
            Field(form, "_smp", smp);
            Field(form, "_tab_probe", new ProbeController(smp));
            Field(form, "_closing_form", true);
            return form;
        }

        /// <summary>Asked directly: the probe keeps one status request in flight and drops others.</summary>
        private DeviceOperationEventArgs Status()
        {
            // Blocks up to 3000 ms; callers parse the answer with GetTypedResult, which returns
            // false when no typed reply came back.
            return new DeviceOperation(new CommandMeasureStatus(3000), smp.comms).RunBlocking();
        }

        private ReplyMeasureStatus StatusWhen(Func<ReplyMeasureStatus, bool> condition)
        {
            ReplyMeasureStatus status = null;
            // Each poll sends a fresh status request, and the wait ends only when a reply parses
            // and meets the condition, otherwise failing after 10 s.
            ControlsTests.WaitFor(() => Status().answer.GetTypedResult(out status) && condition(status), 10000, "the meter did not take the setting");
            return status;
        }

        private ReplyFftGet Fft()
        {
            ReplyFftGet fft;
            // The spectrum of the total axis; the test fails here at once if the reply does not
            // parse.
            Assert.True(new DeviceOperation(new CommandFftGet(Geometry.Axis.TOTAL, 3000), smp.comms).RunBlocking().answer.GetTypedResult(out fft));
            return fft;
        }

        private List<double> Bins(ReplyFftGet fft)
        {
            Dictionary<double, double> pairs;
            Assert.True(fft.spectrum.GetFreqValuePairs(out pairs));
            // Only the frequencies are kept. Tests index into this list, taking bins[10] and
            // bins[11] as neighbouring cursor positions.
            return pairs.Keys.ToList();
        }

        [Fact]
        public void LiveSettings_ReachTheMeter_AndTheTabShowsThem()
        {
            Smp2Reader form = LiveForm();
            // Each handler is run as a click would run it, with a null sender.
            Handler(form, "buttonLiveFrequencial_Click", null, EventArgs.Empty);
            Handler(form, "buttonExpansionFieldE_Click", null, EventArgs.Empty);
            Handler(form, "buttonExpansionFilter1Hz_Click", null, EventArgs.Empty);
            Handler(form, "buttonLiveStaticField_Click", null, EventArgs.Empty);
            Handler(form, "buttonLiveMaxhold_Click", null, EventArgs.Empty);
            var span = (ComboBox)Field(form, "comboBoxExpBoardSpan");
            span.Items.Add(Probes.Span.S40);
            // Index 0 must be the S40 just added for the span check below to pass.
            span.SelectedIndex = 0;
            Handler(form, "comboBoxExpBoardSpan_SelectedIndexChanged", null, EventArgs.Empty);
            var units = (ListBox)Field(form, "listBoxUnits");
            units.SelectedIndex = 0;
            Rectangle item = units.GetItemRectangle(0);
            // The point is one pixel inside item 0's rectangle, so the press lands on that item
            // and not on its edge.
            Handler(form, "listBoxUnits_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, item.X + 1, item.Y + 1, 0));
            // One poll checks every setting sent above, so the test fails if any one of them is
            // not on the meter within 10 s.
            ReplyMeasureStatus status = StatusWhen(s => s.data_type == Probes.DataType.FFT && s.field == EmData.Field.E
                && s.probe_filter == WP10_common.Filter.OneHz && s.filtering == EmData.Filtering.Static
                && s.FFTavg == WP10_common.FFTAvg.MaxHold && s.probe_span == Probes.Span.S40 && s.display_units == FieldUnits.Units.V_m);

            // The status lights the field the meter shows: E for V/m, H once the field is H.
            Handler(form, "op_GetMeasurementstatusComplete", null, Status());
            // A button drawn in plain ControlText is not lit.
            Color plain = Color.FromKnownColor(KnownColor.ControlText);
            Assert.NotEqual(plain, ((Button)Field(form, "buttonExpansionFieldE")).ForeColor);
            Assert.Equal(plain, ((Button)Field(form, "buttonExpansionFieldH")).ForeColor);
            Handler(form, "buttonExpansionFieldH_Click", null, EventArgs.Empty);
            // The meter must report H before the next status is handed to the form, or the form
            // would still light E.
            StatusWhen(s => s.field == EmData.Field.H);
            Handler(form, "op_GetMeasurementstatusComplete", null, Status());
            Assert.NotEqual(plain, ((Button)Field(form, "buttonExpansionFieldH")).ForeColor);
            Assert.Equal(plain, ((Button)Field(form, "buttonExpansionFieldE")).ForeColor);

            // The second unit of the list is the unit the meter then shows.
            Handler(form, "buttonExpansionFieldE_Click", null, EventArgs.Empty);
            // The unit is picked while the field is E again. The wait below excludes V/m, so it
            // ends only once the new unit is applied.
            units.SelectedIndex = 1;
            item = units.GetItemRectangle(1);
            Handler(form, "listBoxUnits_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, item.X + 1, item.Y + 1, 0));
            status = StatusWhen(s => s.field == EmData.Field.E && s.display_units != FieldUnits.Units.V_m);
            // The list shows the meter's unit strings, so item 1's text must equal the string of
            // the reported unit.
            Assert.Equal(units.Items[1], FieldUnits.GetUnitString(status.display_units));
        }

        [Fact]
        public void FftCursor_SetAndCtrlKeys_MoveTheMetersCursor_AndCtrlCCopies()
        {
            Smp2Reader form = LiveForm();
            Handler(form, "buttonLiveFrequencial_Click", null, EventArgs.Empty);
            // The cursor the meter reports is one of the spectrum's bins, so the chart can place it.
            List<double> bins = Bins(Fft());
            Assert.Contains((double)Fft().f_cursor_hz, bins);
            // Moves the cursor to bin index 10; the wait compares against bins[10]'s frequency.
            smp.lcd.SetCursorInFFT(10, null, 500);
            ControlsTests.WaitFor(() => Fft().f_cursor_hz == bins[10], 10000, "cursor not moved");

            // Main_KeyDown gets a last status taken while the meter is in FFT mode, with the Live
            // tab selected below.
            Field(form, "_answerLastStatus", StatusWhen(s => s.data_type == Probes.DataType.FFT));
            var tabs = (TabControl)Field(form, "tabControlMain");
            tabs.SelectedTab = (TabPage)Field(form, "tabPageLive");
            Assert.Equal("tabPageLive", tabs.SelectedTab.Name);
            // Ctrl+Right moves the cursor one bin up, from bins[10] to bins[11]; Ctrl+Left moves
            // it back.
            Handler(form, "Main_KeyDown", form, new KeyEventArgs(Keys.Control | Keys.Right));
            ControlsTests.WaitFor(() => Fft().f_cursor_hz == bins[11], 10000, "Ctrl+Right not sent");
            Handler(form, "Main_KeyDown", form, new KeyEventArgs(Keys.Control | Keys.Left));
            ControlsTests.WaitFor(() => Fft().f_cursor_hz == bins[10], 10000, "Ctrl+Left not sent");

            // Cleared first, so ContainsImage can only be true if Ctrl+C put the image there.
            Clipboard.Clear();
            Handler(form, "Main_KeyDown", form, new KeyEventArgs(Keys.Control | Keys.C));
            Assert.True(Clipboard.ContainsImage());

            // "Log": the next frames draw the spectrum on a logarithmic frequency axis (each frame sets its minimum to 0).
            Func<DeviceOperationEventArgs> frame = () => new DeviceOperation(new CommandFftGet(Geometry.Axis.TOTAL, 3000), smp.comms).RunBlocking();
            object viewer = Field(form, "spectrumAveragerViewerControl_Live");                  // its chart is made when it first shows
            viewer.GetType().GetMethod("GUI_CreateGraph", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(viewer, null);
            // One frame is drawn before the switch to the log axis and one after, so the second
            // frame is the one drawn on that axis.
            Handler(form, "Live_ProcessNewCmdProbeFftGet", frame());
            Handler(form, "buttonLiveLogAxis_Click", null, EventArgs.Empty);
            Handler(form, "Live_ProcessNewCmdProbeFftGet", frame());
            var live = (Chart)Field(form, "chartLive");
            // Rendering to a discarded stream makes the chart lay out its axes before Minimum is
            // read.
            live.SaveImage(new MemoryStream(), ChartImageFormat.Bmp);
            ChartAxis x = live.ChartAreas[0].AxisX;
            Assert.True(x.IsLogarithmic);
            Assert.InRange(x.Minimum, double.Epsilon, live.Series["FFT"].Points[0].XValue);        // drawn from above 0 to the first bin
        }

        private class ResetButton : ButtonResetMaxHold
        {
            public ResetButton(SMP2 smp) : base(smp) { }
            /// <summary>
            /// OnClick is protected, so this subclass lets the test click a button that is never
            /// shown.
            /// </summary>
            public void UserClick() { OnClick(EventArgs.Empty); }
        }

        [Fact]
        public void ResetMaxMin_ShowsInTheMetersMaxMinView_AndRestartsItsHold()
        {
            // The zero button's run is ControlsTests.ZeroButton_ColourAndStateFollowOffsetStatus_ThroughAZeroRun.
            var reset = new ResetButton(smp);
            smp.probe.SetExp400kFFTAvg(WP10_common.FFTAvg.LINEAR);
            smp.keyboard.SendKey(Keyboard.Key.F4);                      // the meter's own max/min view
            StatusWhen(s => s.data_type == Probes.DataType.MAX_MIN && s.FFTavg == WP10_common.FFTAvg.AVERAGE_OFF);
            // The button follows the statuses the live timer asks for.
            ControlsTests.WaitFor(() => { smp.probe.GetMeasurementStatus(); return reset.Visible; }, 10000, "reset not shown");
            // The hold must first run for 2 s or more, so that a value under 1 s after the click
            // shows it restarted.
            StatusWhen(s => s.max_hold_sec >= 2);
            reset.UserClick();
            StatusWhen(s => s.max_hold_sec < 1);

            // Leaving the max/min view must hide the button again.
            smp.probe.SetDataTypeBlocking(Probes.DataType.TEMPORAL);
            ControlsTests.WaitFor(() => { smp.probe.GetMeasurementStatus(); return !reset.Visible; }, 10000, "reset shown outside max/min view");
        }

        [Theory]
        [InlineData(false, 90, "1.73.0", "no")]
        [InlineData(true, 90, "1.40.0", "yes")]             // firmware without the hold length
        [InlineData(true, 1, "1.73.0", "yes")]              // a hold of 1 s or less has no length to show
        [InlineData(true, 90, "1.73.0", "1min 30sec")]
        public void MaxHoldColumn_ShowsTheHoldLength_OnlyWhereTheFirmwareKeepsIt(bool max_hold, float log_interval_s, string fw, string shown)
        {
            // For the last row, a 90 s hold on firmware 1.73.0 reads 1 min and 30 s. Without a
            // hold the "no" label is shown, and the older firmware and the 1 s hold fall back to
            // "yes".
            var column = new MaxHoldColumn(max_hold, log_interval_s, new FwVersionNumber(fw));
            Assert.Equal(shown, column.ToStringCustomLabels("yes", "no"));
        }

        [Fact]
        public void Spectrogram_ColoursOnALogScale_WidenedBelowAndAbove_NewestRowOnTop()
        {
            var spectrogram = new Spectrogram();
            var box = new PictureBox { Width = 2, Height = 2 };
            spectrogram.Process(new double[] { 5, 5 });                // dropped: one row is kept until the first render
            // With the row 100 and 1, the scale is widened to 0.9 = 0.9 × 1 below and 115 = 1.15 ×
            // 100 above.
            spectrogram.Process(new double[] { 100, 1 });
            spectrogram.RenderSpectrogram(ref box);
            Assert.Equal(0.9, spectrogram._min, 9);
            Assert.Equal(115, spectrogram._max, 9);
            var image = (Bitmap)box.Image;
            Assert.Equal(Color.FromArgb(255, 36, 0).ToArgb(), image.GetPixel(0, 0).ToArgb());   // log(100/0.9)/log(115/0.9) = 0.97: red
            Assert.Equal(Color.FromArgb(0, 0, 28).ToArgb(), image.GetPixel(1, 0).ToArgb());     // 0.02: dark blue

            // The new row 1, 100 is drawn on top, pushing the earlier row 100, 1 down: pixel (0,0)
            // is now dark blue for 1, and pixel (0,1) is red for the 100 of the earlier row.
            spectrogram.Process(new double[] { 1, 100 });
            spectrogram.RenderSpectrogram(ref box);
            Assert.Equal(Color.FromArgb(0, 0, 28).ToArgb(), image.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(255, 36, 0).ToArgb(), image.GetPixel(0, 1).ToArgb());

            // A 1 px wide legend with 10 rows, whose top row must be the maximum's colour.
            var legend = new PictureBox { Width = 1, Height = 10 };
            spectrogram.RenderSpectrogramLegend(ref legend);
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)legend.Image).GetPixel(0, 0).ToArgb());   // linear: the top row is the maximum
        }
    }
}
