/*
 * Checks curve model rules, reader line validation, decoding of live data packets, timing repair
 * and XML round trips without any UI. Small helpers build their inputs: Packet appends the
 * checksum character that TunePlus checks, and Curve inserts points into a fresh IgnitionCurve.
 * Most assertions read a result or an ErrorMessage straight back from the model.
 */
using System.Collections.Generic;
using System.Linq;
using _melnoTia.Model;
using _melnoTia.Service;
using Xunit;

namespace Tests
{
    public class CurveLineTests
    {
        /// <summary>
        /// The valid line is also the base for the broken variants and for the four-line check.
        /// </summary>
        const string Line = "FF FF 0A 00 14 00 1C 23 2E 49 46 75 64 91 A0 91 105B3";

        /// <summary>
        /// Each failing case breaks the valid line in one way: it changes the total, drops a byte,
        /// adds a non-hex token or shortens the total.
        /// </summary>
        [Theory]
        [InlineData(Line, true)]
        [InlineData("FF FF 0A 00 14 00 1C 23 2E 49 46 75 64 91 A0 91 105B4", false)]
        [InlineData("FF FF 0A 00 14 00 1C 23 2E 49 46 75 64 91 A0 105B3", false)]
        [InlineData("FF FF 0A 00 14 00 1C 23 2E 49 46 75 64 91 A0 ZZ 105B3", false)]
        [InlineData("FF FF 0A 00 14 00 1C 23 2E 49 46 75 64 91 A0 91 5B", false)]
        public void LineNeedsSixteenHexBytesAndTheirTotal(string line, bool valid)
        {
            Assert.Equal(valid, IgnitionCurveReaderServiceCommand.ValidateLine(line));
        }

        [Fact]
        public void FourLinesAreNeeded()
        {
            // Three valid lines still fail, because a full read needs four.
            Assert.False(IgnitionCurveReaderServiceCommand.ValidateLine(new List<string> { Line, Line, Line }));
        }
    }

    public class LiveDataTests
    {
        static string Packet(string data)
        {
            // The checksum character is the low six bits of the first three character codes,
            // offset from '0'. For "050": 48+53+48=149, 149&63=21, and 21+48 gives 'E'.
            return data + (char)(((data[0] + data[1] + data[2]) & 0x3f) + '0');
        }

        [Fact]
        public void RunningPacketsAreDecodedWhenTheirChecksumHolds()
        {
            var tune = new TunePlus { State = TunePlusStateEnum.Running };
            tune.ProcessData(Packet("050"));
            // The raw value (4000) and the RPM property (1000) are distinct.
            Assert.Equal(4000, tune.RPMParameter.CurrentRawValue, 6);
            Assert.Equal(1000, tune.RPM);
            tune.ProcessData(Packet("17D"));
            Assert.Equal(25, tune.IgnitionAdvance.CurrentRawValue, 6);
            tune.ProcessData(Packet("413"));
            Assert.Equal(1, tune.ActiveCurve);
            Assert.True(tune.IsTuning);
            Assert.True(tune.ShiftIndicator);
            // '!' is not the checksum of "0A0", so the packet is ignored and the RPM stays at
            // 4000; passing false decodes the same three characters without a checksum character.
            tune.ProcessData("0A0!");
            Assert.Equal(4000, tune.RPMParameter.CurrentRawValue, 6);
            tune.ProcessData("0A0", false);
            Assert.Equal(8000, tune.RPMParameter.CurrentRawValue, 6);
        }

        [Fact]
        public void IdleDecodesOnlyRpm()
        {
            var tune = new TunePlus { State = TunePlusStateEnum.Idle };
            // In the Idle state the advance packet is ignored, while an RPM packet is still
            // decoded.
            tune.ProcessData(Packet("17D"));
            Assert.Equal(0, tune.IgnitionAdvance.CurrentRawValue, 6);
            tune.ProcessData(Packet("014"));
            Assert.Equal(1000, tune.RPM);
        }

        [Fact]
        public void SpeedReportedFromTwoThreadsAtOnceKeepsItsRunningMean()
        {
            // The location watchdog reports 0 on a pool thread while fixes arrive on the main one.
            var tune = new TunePlus();
            // Concurrent reports of 0 and 20 must leave the running mean consistent, so that three
            // later reports of 20 bring Speed to exactly 72.
            var watchdog = System.Threading.Tasks.Task.Run(() => { for (int i = 0; i < 200000; i++) tune.ProcessRawSpeed(0, 0); });
            for (int i = 0; i < 200000; i++)
            {
                tune.ProcessRawSpeed(20, 0);
            }
            watchdog.Wait();
            for (int i = 0; i < 3; i++)
            {
                tune.ProcessRawSpeed(20, 0);
            }
            Assert.Equal(72, tune.Speed);
        }
    }

    public class CurveTests
    {
        /// <summary>
        /// Points are inserted in the given order with false and the curve number 1.
        /// </summary>
        static IgnitionCurve Curve(IgnitionCurveType type, params (int x, double degrees)[] points)
        {
            var curve = new IgnitionCurve(type, 1);
            foreach (var (x, degrees) in points)
            {
                curve.InsertPoint(x, degrees, false);
            }
            return curve;
        }

        [Theory]
        [InlineData(IgnitionCurveType.Advance, "at least 2 points", "8000 10")]
        [InlineData(IgnitionCurveType.Advance, "last point must be at 8000", "500 0 4000 20")]
        [InlineData(IgnitionCurveType.Advance, "degrees of point 2", "500 0 8000 51")]
        [InlineData(IgnitionCurveType.Advance, "point 2 must be higher", "500 0 500 10 8000 20")]
        [InlineData(IgnitionCurveType.Vacuum, "point 3 not within 0 and 200", "0 10 100 0 250 0")]
        [InlineData(IgnitionCurveType.Vacuum, "degrees of point 2 not within -20 and 0", "0 10 150 5 200 0")]
        public void BrokenRulesAreNamed(IgnitionCurveType type, string error, string points)
        {
            // The string holds x and degree pairs, so "500 0 4000 20" becomes (500, 0) and (4000,
            // 20).
            var values = points.Split(' ').Select(double.Parse).ToArray();
            var curve = Curve(type, Enumerable.Range(0, values.Length / 2).Select(i => ((int)values[2 * i], values[2 * i + 1])).ToArray());
            Assert.False(curve.Validate());
            Assert.Contains(error, curve.ErrorMessage);
        }

        [Fact]
        public void ElevenPointsAreTooMany()
        {
            // The eleven points run from 0 to 8000 in steps of 800, so only the point count is
            // wrong; if Validate passes, the empty string makes the assertion fail.
            var curve = Curve(IgnitionCurveType.Advance, Enumerable.Range(0, 11).Select(i => (i * 800, 10.0)).ToArray());
            Assert.Contains("at most 10 points", curve.Validate() ? "" : curve.ErrorMessage);
        }

        [Fact]
        public void UnsetMemoryIsRepairedIntoAValidTiming()
        {
            // These values are all at their ceilings, with duplicate x values and MaxRPM 12750.
            var unset = new IgnitionTiming(1, Curve(IgnitionCurveType.Advance, (12750, 51), (12750, 51)), Curve(IgnitionCurveType.Vacuum, (255, 51)));
            unset.MaxRPM = 12750;
            var fix = CheckFixIgnitionTiming.Execute(unset);
            Assert.True(fix.Validate(), fix.ErrorMessage);
            Assert.Equal(8000, fix.MaxRPM);
            // A timing that needs no repair gives null.
            Assert.Null(CheckFixIgnitionTiming.Execute(fix));
        }

        [Fact]
        public void CurveFileXmlRoundTrips()
        {
            var timing = new IgnitionTiming(1, Curve(IgnitionCurveType.Advance, (500, 0), (2500, 24.4), (8000, 29)), Curve(IgnitionCurveType.Vacuum, (0, 10), (150, -3.2), (200, 0)))
            {
                MaxRPM = 6000,
                StartVacuumRPM = 1500,
                Description = new TunePlusDescription { Author = "A", Brand = "B", Model = "M", Engine = "E", Comments = "C" }
            };
            var read = new TunePlusFileImportExport().FromXml(TunePlusFileImportExport.ToXml(timing));
            Assert.False(read.IsDifferent(timing));
            Assert.False(read.IsDescriptionDifferent(timing));
            // A file with no curves in it reads as null.
            Assert.Null(new TunePlusFileImportExport().FromXml("<Tune><IgnitionCurves /></Tune>"));
        }

        [Fact]
        public void EditingACopysDescriptionLeavesTheOriginal()
        {
            var description = new TunePlusDescription { Author = "A" };
            var timing = new IgnitionTiming(1, Curve(IgnitionCurveType.Advance), Curve(IgnitionCurveType.Vacuum)) { Description = description };
            // Editing the copy's description must touch neither the original's description
            // instance nor its Author.
            timing.Copy().Description.Author = "B";
            Assert.Same(description, timing.Description);
            Assert.Equal("A", description.Author);
        }
    }

    public class InjectionCurveTests
    {
        [Fact]
        public void AnEmptyMapPrints()
        {
            // The test passes if printing a fresh, empty map throws nothing.
            new InjectionCurve(1).PrintCurve();
        }
    }
}
