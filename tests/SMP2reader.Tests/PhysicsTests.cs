/*
 * Checks the Physics and GeoLoc value types by direct calls, with no device involved. Field units
 * are converted out of their family default and back, and their strings, families and rounding are
 * checked. Voltages are converted and compared across units, and spectra are built, averaged over
 * a fixed window and turned into envelopes. GPS coordinates are formatted as degrees with minutes
 * or as decimal degrees.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GeoLoc;
using Physics;
using Xunit;
using Units = Physics.FieldUnits.Units;

namespace SMP2reader.Tests
{
    public class PhysicsTests
    {
        // value in the family's default unit (V/m or µT) -> value in unit
        [Theory]
        [InlineData(Units.V_per_m, 61.4, 61.4)]
        [InlineData(Units.W_m2, 61.4, 10.00705)]
        [InlineData(Units.uT, 2.5, 2.5)]
        [InlineData(Units.A_m, 1.0, 0.795775)]
        [InlineData(Units.uA, 1.0, 795774.7)]
        [InlineData(Units.nano_Tesla, 2.5, 2500)]
        [InlineData(Units.pico_Tesla, 2.5, 2500000)]
        [InlineData(Units.Gauss, 250, 2.5)]
        [InlineData(Units.mili_Gauss, 2.5, 25)]
        [InlineData(Units.nat, 7.25, 7.25)]
        public void FieldUnits_ConvertFromDefaultAndBack(Units unit, double default_value, double expected)
        {
            double converted = FieldUnits.convertFieldFromDefaultUnit(default_value, unit);
            // The tolerance is relative to the expected value. The W_m2 row matches power density
            // from E squared over about 376.73 Ω: 61.4² = 3769.96, and 3769.96 / 376.73 ≈ 10.007.
            // The A_m row is 1 µT divided by 4π·10⁻⁷: 0.7958.
            Assert.Equal(expected, converted, expected * 1e-5);
            // The round trip back to the default unit must be much tighter than the forward
            // conversion.
            Assert.Equal(default_value, FieldUnits.convertFieldToVmorUt(converted, unit), default_value * 1e-9);
        }

        [Fact]
        public void FieldUnits_StringsFamiliesAndRounding()
        {
            // Each unit must survive the round trip through its display string and count as
            // absolute.
            foreach (Units u in new[] { Units.V_m, Units.W_m2, Units.uT, Units.A_m, Units.uA, Units.nano_Tesla, Units.pico_Tesla, Units.Gauss, Units.mili_Gauss })
            {
                Units back;
                Assert.True(FieldUnits.GetUnitByString(FieldUnits.GetUnitString(u), out back));
                Assert.Equal(u, back);
                Assert.True(FieldUnits.IsAbsoluteUnit(u));
            }
            Units none;
            Assert.False(FieldUnits.GetUnitByString("furlong", out none));
            Assert.False(FieldUnits.IsAbsoluteUnit(Units.default_dou_field));

            EmData.Field field;
            Assert.True(FieldUnits.GetFieldByUnit(Units.W_m2, out field) && field == EmData.Field.E);
            Assert.True(FieldUnits.GetFieldByUnit(Units.mili_Gauss, out field) && field == EmData.Field.H);

            Units unit;
            Assert.True(FieldUnits.GetDefaultUnit(EmData.Field.E, EmData.Magnitude.High, out unit) && unit == Units.V_m);
            Assert.True(FieldUnits.GetDefaultUnit(EmData.Field.E, EmData.Magnitude.Decimal, out unit) && unit == Units.W_m2);
            Assert.True(FieldUnits.GetDefaultUnit(EmData.Field.H, EmData.Magnitude.Low, out unit) && unit == Units.uT);
            // E has no default unit for the Peak magnitude, so the lookup fails rather than
            // guessing one.
            Assert.False(FieldUnits.GetDefaultUnit(EmData.Field.E, EmData.Magnitude.Peak, out unit));

            // How many decimals are kept depends on the magnitude: 1234.56 keeps none, 61.37 keeps
            // one and 0.012345 keeps four.
            Assert.Equal(1235, FieldUnits.RoundDecimalsGivenValue(1234.56));
            Assert.Equal(61.4, FieldUnits.RoundDecimalsGivenValue(61.37));
            Assert.Equal(0.0123, FieldUnits.RoundDecimalsGivenValue(0.012345));
        }

        [Fact]
        public void Voltage_ConvertsAndComparesAcrossUnits()
        {
            Voltage v = new Voltage(5, Voltage.Unit.V);
            Assert.True(v.ConvertToUnit(Voltage.Unit.MilliVolt));
            Assert.Equal(5000, v.value);
            Assert.EndsWith(" mV", v.ToString());
            Assert.True(v.ConvertToUnit(Voltage.Unit.V));
            Assert.Equal(5, v.value);

            // Comparison converts across units: 0.004 V is 4 mV, which is below 5 milli, and 1 V
            // is not below 999 mV.
            Assert.True(new Voltage(4, Voltage.Unit.mV) < new Voltage(5, Voltage.Unit.mV));
            Assert.True(new Voltage(0.004, Voltage.Unit.V) < new Voltage(5, Voltage.Unit.milli));
            Assert.True(new Voltage(-4.9, Voltage.Unit.V) > new Voltage(-5, Voltage.Unit.V));
            Assert.False(new Voltage(1, Voltage.Unit.V) < new Voltage(999, Voltage.Unit.mV));
        }

        private static Spectrum Sp(params double[] bins)
        {
            return new Spectrum(EmData.Field.E, Units.V_m, 0, 1000, bins.ToList(), Geometry.Axis.T);
        }

        private static double[] Values(Spectrum s)
        {
            Dictionary<double, double> pairs;
            Assert.True(s.GetFreqValuePairs(out pairs));
            // The result is read in the pairs' enumeration order, which the assertions take to
            // match bin order.
            return pairs.Values.ToArray();
        }

        [Fact]
        public void Spectrum_ValidityPairsAndEquality()
        {
            Assert.False(new Spectrum(EmData.Field.E, Units.V_m, -1, -1, null, Geometry.Axis.ALL).is_valid);
            Dictionary<double, double> pairs;
            Assert.False(new Spectrum(EmData.Field.E, Units.V_m, 0, 1000, new List<double>(), Geometry.Axis.T).GetFreqValuePairs(out pairs));

            // bins spread evenly from start to end, ascending; keys hit a float cursor frequency
            Spectrum s = new Spectrum(EmData.Field.H, Units.uT, 0f, 100f, new List<double> { 1, 2, 3, 4 }, Geometry.Axis.X);
            Assert.True(s.GetFreqValuePairs(out pairs));
            // Four bins over 0 to 100 give steps of 100/3. The middle keys are float quotients
            // widened to double, so a float cursor converted to double finds them exactly.
            Assert.Equal(new double[] { 0, 100f / 3, 200f / 3, 100 }, pairs.Keys.ToArray());
            // This float is the float nearest 200/3, and the lookup matches the third bin, value
            // 3.
            float cursor = float.Parse("66.666664", CultureInfo.InvariantCulture);
            double v;
            Assert.True(pairs.TryGetValue(cursor, out v) && v == 3);

            // Equality compares the bins, so separately built spectra with the same values are
            // equal.
            Assert.True(Sp(1, 2, 3) == Sp(1, 2, 3));
            Assert.True(Sp(1, 2, 3) != Sp(1, 2, 4));
        }

        [Fact]
        public void SpectrumAverager_AverageAndEnvelopesOverWindow()
        {
            SpectrumAverager avg = new SpectrumAverager(3);
            int raised = 0;
            avg.OnnewSpectrumAdded += s => raised++;
            Spectrum result;
            // An empty averager has no average to give.
            Assert.False(avg.GetQuadraticAvg(out result));

            avg.AddSpectrum(Sp(9, 9, 9));   // dropped: beyond the window of 3
            avg.AddSpectrum(Sp(1, 4, 1));
            avg.AddSpectrum(Sp(7, 4, 5));
            avg.AddSpectrum(Sp(5, 4, 1));
            // The event fires for every added spectrum, including the one later pushed out of the
            // window.
            Assert.Equal(4, raised);
            Assert.Equal(3, avg.spectrum_count);

            Assert.True(avg.GetQuadraticAvg(out result));
            // Per bin: sqrt((16+16+16)/3) = 4 and sqrt((1+25+1)/3) = 3.
            Assert.Equal(new[] { 5.0, 4.0, 3.0 }, Values(result));  // sqrt((1+49+25)/3) = 5
            Assert.True(avg.GetEnvelopeMax(out result));
            Assert.Equal(new[] { 7.0, 4.0, 5.0 }, Values(result));
            Assert.True(avg.GetEnvelopeMin(out result));
            Assert.Equal(new[] { 1.0, 4.0, 1.0 }, Values(result));
            Assert.True(avg.GetLastSpectrum(out result) && result == Sp(5, 4, 1));

            avg.SetAvgCount(1);
            Assert.Equal(1, avg.spectrum_count);
            Assert.True(avg.DataIsCompatible(Sp(0, 0, 0)));
            Assert.False(avg.DataIsCompatible(Sp(0, 0)));
            // A spectrum is compatible only with the same bin count and the same axis: Y differs
            // from the T used by Sp.
            Assert.False(avg.DataIsCompatible(new Spectrum(EmData.Field.E, Units.V_m, 0, 1000, new List<double> { 0, 0, 0 }, Geometry.Axis.Y)));
            avg.Clear();
            Assert.False(avg.GetLastSpectrum(out result));
        }

        [Theory]
        [InlineData("gla0", 49.0242433, "4901.4546N")]
        [InlineData("gla0", -33.5, "3330.0000S")]
        [InlineData("glo0", -2.12891667, "00207.7350W")]
        [InlineData("glo0", 151.99999999, "15200.0000E")]
        public void GPSFormatProvider_DegreesMinutesWithHemisphere(string format, double degrees, string expected)
        {
            Assert.Equal(expected, string.Format(new GPSFormatProvider(), "{0:" + format + "}", degrees));
        }

        [Fact]
        public void Coordinate_DecimalFormatsAndFallback()
        {
            string text = string.Format(new GPSFormatProvider(), "{0:glo1}", -2.128917);
            // glo1 writes plain signed decimal degrees, parsed back here with the current culture.
            Assert.Equal(-2.128917m, decimal.Parse(text));
            // Format strings the provider does not claim fall back to ordinary numeric formatting.
            Assert.Equal(12.5.ToString("0.0"), string.Format(new GPSFormatProvider(), "{0:0.0}", 12.5));

            GpsData fix = new GpsData(41.3850639, 2.1734035, Coordinate.InputFormat.DecDouble, float.MaxValue);
            // Latitude is rounded to six decimals and given a degree sign.
            Assert.Equal(41.385064.ToString("0.000000") + "°", fix.latitude.ToString(Coordinate.StringFormat.DD_dddddd_degrees));
            Assert.Equal(2.1734035, fix.longitude.DD_dddddd_degrees, 6);
            // A fix built with the other constructor overload is expected to compare equal.
            Assert.True(fix == new GpsData(41.3850639, 2.1734035, 0, default(Coordinate.InputFormat), float.MaxValue));
        }
    }
}
