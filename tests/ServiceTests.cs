/*
 * Tests the data service and the curve reader and writer on their own, below the app, against a
 * DeviceConnectionEmulatorAndroid. ScriptedUnit records every write and can answer requests for
 * curve lines the way the unit does, while individual tests add their own DataWrittenEvent
 * handlers to echo, ring a bell or answer. Each test gets fresh objects, because xUnit builds a
 * new instance of the test class for every test. Results from callback-style methods are collected
 * through TaskCompletionSource with an eight-second limit, so a test that gets no answer fails
 * rather than hangs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _melnoTia.Model;
using _melnoTia.Service;
using _zenteRo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Plays the unit behind a connected emulator connection: keeps each command written.
    /// </summary>
    class ScriptedUnit
    {
        /// <summary>
        /// The connection starts with a SimulatedDevice as ConnectedDevice, so the services under
        /// test treat it as connected from the start.
        /// </summary>
        public readonly DeviceConnection Connection = new DeviceConnectionEmulatorAndroid();
        public readonly List<string> Written = new List<string>();

        public ScriptedUnit()
        {
            Connection.ConnectedDevice = new SimulatedDevice(Connection);
            Connection.DataWrittenEvent += data =>
            {
                lock (Written)
                {
                    // Writes can arrive from worker threads, so the list is locked while it is
                    // filled.
                    Written.Add(data);
                }
            };
        }

        /// <summary>
        /// Answers each request for line L of curve 1 ("1L@") at once, as the unit does: the echo,
        /// then the line.
        /// </summary>
        public void AnswerCurveLines(Action<string> receive, params string[] lines)
        {
            // Adds a handler next to the recorder, so writes are still recorded. With four lines,
            // the write "12@" is answered by passing "12@\r" + lines[2] + "\r" to receive, while
            // other writes get no answer.
            Connection.DataWrittenEvent += data =>
            {
                if (data.Length == 3 && data[0] == '1' && data[2] == '@' && data[1] - '0' < lines.Length)
                {
                    receive(data + "\r" + lines[data[1] - '0'] + "\r");
                }
            };
        }
    }

    public class DataServiceTests
    {
        readonly ScriptedUnit _unit = new ScriptedUnit();
        readonly TunePlus _tune = new TunePlus();
        readonly DataService _service;

        public DataServiceTests()
        {
            // Service and tune are linked both ways, the service through its constructor and the
            // tune through its Service property, because both sides need the other.
            _service = new DataService(_tune) { Connection = _unit.Connection };
            _tune.Service = _service;
        }

        /// <summary>
        /// Curve 1 as the unit of stubs/Unit holds it.
        /// </summary>
        static readonly string[] Lines =
        {
            "FF FF 0A 00 14 00 1C 23 2E 49 46 75 64 91 A0 91 105B3",
            "FF FF FF FF FF FF 31 32 33 34 AA FF FF FF 1E 78 11B01",
            "FF FF 00 00 1D 00 1E 32 32 32 57 00 64 00 C8 00 12452",
            "FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF 13FF0",
        };

        /// <summary>
        /// Turns a method that reports through a callback into a returned value: the exception
        /// passed, or null on success. TrySetResult ignores any later call, so a second callback
        /// does no harm.
        /// </summary>
        static Exception Wait(Action<Action<Exception>> start)
        {
            var done = new TaskCompletionSource<Exception>();
            start(e => done.TrySetResult(e));
            Assert.True(done.Task.Wait(8000), "timed out");
            return done.Task.Result;
        }

        [Fact]
        public void StoreNewPinRejectsAPinWithALeadingZero()
        {
            // A PIN with a leading zero is refused before anything is sent to the unit.
            Assert.Equal("PIN is invalid", Wait(done => _service.StoreNewPIN("0123", done)).Message);
            Assert.Empty(_unit.Written);
        }

        [Fact]
        public void ABellSendsTheCommandAgain()
        {
            var bells = 1;
            // Each answer runs on its own task, away from the writing thread. The post-decrement
            // answers the first write with a bell (bells goes from 1 to 0) and echoes every write
            // after that.
            _unit.Connection.DataWrittenEvent += data => Task.Run(() =>
            {
                if (bells-- > 0)
                {
                    _unit.Connection.ParseData("\a");
                    return;
                }
                _unit.Connection.InvokeCharacterReceivedEvent(data);
            });
            Assert.Null(Wait(done => _service.Immobilize(false, done)));
            // The bell makes the service send the same command again, and the echo of that second
            // write then finishes it.
            Assert.Equal(new[] { "\rAA>01A\r", "\rAA>01A\r" }, _unit.Written);
        }

        [Fact]
        public void ACommandStartedBeforeTheLastEndedAnswersEach()
        {
            // Only requests for curve lines are answered, and each goes through the connection as
            // if it came from the unit.
            _unit.AnswerCurveLines(_unit.Connection.InvokeCharacterReceivedEvent, Lines);
            var settings = _service.ReadSettings();
            // ReadPIN is started while ReadSettings is still running. Each task must finish with
            // its own result: the PIN read succeeds and the settings read times out.
            var pin = _service.ReadPIN();
            Assert.True(pin.Wait(8000) && settings.Wait(8000), "timed out");
            Assert.True(pin.Result.Item1);
            Assert.IsType<TimeoutException>(settings.Result.Item2);
        }

        [Fact]
        public void AReadStartedAgainAsksForTheFirstLineFirst()
        {
            // The reader is built directly with a 4000 ms timeout, and the answers go straight to
            // its OnDataReceived instead of through the connection.
            var reader = new IgnitionCurveReaderServiceCommand(_tune, _unit.Connection, 4000);
            _unit.AnswerCurveLines(reader.OnDataReceived, Lines);
            Assert.Null(Wait(reader.OnStart));
            _unit.Written.Clear();
            Assert.Null(Wait(reader.OnStart));
            Assert.Equal(new[] { "10@", "11@", "12@", "13@" }, _unit.Written);
        }

        [Fact]
        public void AReadWithAGarbledLineFailsAndKeepsNoCurve()
        {
            _unit.AnswerCurveLines(_unit.Connection.InvokeCharacterReceivedEvent, Lines[0].Replace("105B3", "105B4"), Lines[1], Lines[2], Lines[3]);
            var read = _service.ReadIgnitionTiming();
            Assert.True(read.Wait(8000), "timed out");
            Assert.Equal("No valid data received to parse curve", read.Result.Item2.Message);
            // A failed read leaves the tune without a curve, instead of keeping a partly parsed
            // one.
            Assert.Null(_tune.IgnitionCurve1);
        }

        [Fact]
        public void AnInvalidTimingIsNotWritten()
        {
            var timing = new IgnitionTiming(1, new IgnitionCurve(IgnitionCurveType.Advance, 1), new IgnitionCurve(IgnitionCurveType.Vacuum, 1)) { MaxRPM = 6000 };
            var invalid = timing.Copy();
            // Lowering MaxRPM from 6000 to 2000 on the copy makes the new timing invalid. The old
            // timing is passed first and the new one second.
            invalid.MaxRPM = 2000;
            Assert.Equal("Invalid curve", Wait(done => _service.StoreIgnitionTiming(timing, invalid, done)).Message);
            // The check happens before any write, so the unit is left untouched.
            Assert.Empty(_unit.Written);
        }
    }

    public class InjectionCurveReaderWriterTests
    {
        readonly ScriptedUnit _unit = new ScriptedUnit();
        readonly InjectionCurveReaderWriter _injection;

        public InjectionCurveReaderWriterTests()
        {
            // The reader and writer hears the unit only through OnCharacterReceivedEvent, which
            // the tests call directly.
            _injection = new InjectionCurveReaderWriter(_unit.Connection);
        }

        /// <summary>
        /// A line as the unit sends it: 16 hex bytes (the rest 0) and their total after a mark.
        /// </summary>
        static string Line(params int[] bytes)
        {
            // Pads the given bytes with zeros up to 16. Line(0, 0, 4) gives "00 00 04" followed by
            // thirteen "00" and " =004". The highest possible total, 16 × 255 = 0xFF0, still fits
            // in three hex digits.
            bytes = bytes.Concat(new int[16 - bytes.Length]).ToArray();
            return string.Join(" ", bytes.Select(b => b.ToString("X2"))) + " =" + bytes.Sum().ToString("X3");
        }

        /// <summary>
        /// Reads curve 1 from the given reply after the command's echo.
        /// </summary>
        (InjectionCurve, Exception) Read(string reply)
        {
            var done = new TaskCompletionSource<(InjectionCurve, Exception)>();
            _injection.ReadCurve(1, (curve, e) => done.TrySetResult((curve, e)));
            // The echo of the read command and the whole reply arrive in a single chunk, so the
            // parser must split it into lines itself.
            _injection.OnCharacterReceivedEvent("\r1@\r" + reply);
            Assert.True(done.Task.Wait(8000), "timed out");
            return done.Task.Result;
        }

        [Fact]
        public void AReadCurveHoldsTheUnitsSettings()
        {
            // Lines 9 to 11 hold the D (prime, power-up revolutions high and low), E (cylinders)
            // and F (cold enrichment time at 0 degrees, in tenths) settings.
            var lines = Enumerable.Repeat(Line(), 9).Concat(new[] { Line(0, 0, 15, 0x01, 0x2C), Line(0, 0, 4), Line(0, 0, 0, 0, 0, 0, 0x19) });
            var (curve, _) = Read(string.Join("\r", lines) + "\r");
            Assert.Equal(4, curve.NrCylinders);
            // Bytes 0x01 and 0x2C, taken as high and low, give 0x012C = 300.
            Assert.Equal(300, curve.PowerupRevolutions);
            // 0x19 is 25 tenths, which gives 2.5.
            Assert.Equal(2.5, curve.ColdEnrichmentTime0);
        }

        [Fact]
        public void AGarbledReplyFailsTheRead()
        {
            // A "Z" in every one of the twelve lines makes the reply unreadable as hex.
            var (curve, error) = Read(string.Join("\r", Enumerable.Repeat(Line().Replace("00 00", "00 Z0"), 12)) + "\r");
            Assert.Null(curve);
            Assert.Equal("No valid data received to parse curve", error.Message);
        }

        [Fact]
        public void AStoreWritesEachChangedValueOnceInTheUnitsSteps()
        {
            var original = new InjectionCurve(1);
            original.AddPoint(0, 0, 1000, 30);
            original.AddPoint(0, 1, 1000, 60);
            var changed = original.Copy();
            changed.PowerupRevolutions = 300;
            changed.InjectorDeadTime0_12 = 0.29;
            changed.Points[0].Time = 3.2;
            // The unit echoes each write; a store that keeps writing ends on its timeout.
            var echoes = 10;
            _unit.Connection.DataWrittenEvent += data =>
            {
                if (echoes-- > 0)
                {
                    // The echo is passed back on another task, as the unit's reply would be, not
                    // inside the write call.
                    Task.Run(() => _injection.OnCharacterReceivedEvent(data));
                }
            };
            var done = new TaskCompletionSource<Exception>();
            _injection.StoreInjectionCurve(original, changed, (curve, e) => done.TrySetResult(e));
            Assert.True(done.Task.Wait(8000), "timed out");
            Assert.Null(done.Task.Result);
            // Three changed values give four writes in this order. The 300 powerup revolutions
            // (0x012C) take two writes, 01 and 2C, and values that did not change are not written.
            Assert.Equal(new[] { "\r01>0D3\r", "\r2C>0D4\r", "\r1D>0F1\r", "\r20>0B1\r" }, _unit.Written);
        }
    }
}
