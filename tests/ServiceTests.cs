using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _123Helpers;
using _melnoTia.Model;
using _melnoTia.Service;
using _zenteRo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Plays the unit behind a connected emulator connection: echoes each command written and
    /// answers it from a script, on another thread as a device would.
    /// </summary>
    class ScriptedUnit
    {
        public readonly DeviceConnection Connection = new DeviceConnectionEmulatorAndroid();
        public readonly Dictionary<string, string> Replies = new Dictionary<string, string>();
        public readonly List<string> Written = new List<string>();
        public bool Silent;

        public ScriptedUnit()
        {
            Connection.ConnectedDevice = new SimulatedDevice(Connection);
            Connection.DataWrittenEvent += data =>
            {
                lock (Written)
                {
                    Written.Add(data);
                }
                if (Silent)
                {
                    return;
                }
                Replies.TryGetValue(data, out var reply);
                Task.Run(() => Connection.InvokeCharacterReceivedEvent(data + reply));
            };
        }

        public const string Line0 = "FF FF 0A 00 14 00 1C 23 2E 49 46 75 64 91 A0 91 105B3";
        public const string Line1 = "FF FF FF FF FF FF 31 32 33 34 FF FF FF FF 1E 78 11B56";
        public const string Line2 = "FF FF 00 00 1D 00 1E 32 32 32 57 00 64 00 C8 00 12452";
        public const string Line3 = "FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF 13FF0";

        public void AnswerCurve()
        {
            Replies["10@"] = "\r" + Line0 + "\r";
            Replies["11@"] = "\r" + Line1 + "\r";
            Replies["12@"] = "\r" + Line2 + "\r";
            Replies["13@"] = "\r" + Line3 + "\r";
        }
    }

    public class DataServiceTests
    {
        readonly ScriptedUnit _unit = new ScriptedUnit();
        readonly TunePlus _tune = new TunePlus();
        readonly DataService _service;

        public DataServiceTests()
        {
            _service = new DataService(_tune) { Connection = _unit.Connection };
            _tune.Service = _service;
        }

        static T Wait<T>(Task<T> task)
        {
            Assert.True(task.Wait(8000), "timed out");
            return task.Result;
        }

        static Exception Wait(Action<Action<Exception>> start)
        {
            var done = new TaskCompletionSource<Exception>();
            start(e => done.TrySetResult(e));
            return Wait(done.Task);
        }

        IgnitionTiming ReadTiming()
        {
            _unit.AnswerCurve();
            var (success, error) = Wait(_service.ReadIgnitionTiming());
            Assert.True(success, error?.Message);
            return _tune.IgnitionCurve1;
        }

        [Fact]
        public void ReadSettingsFillsTheUnitsVersionLine()
        {
            _unit.Replies["v@"] = "\r3C4F6441023\r";
            var (success, error) = Wait(_service.ReadSettings());
            Assert.True(success, error?.Message);
            Assert.Equal(4, _tune.NoCylinders);
            Assert.Equal(1, _tune.ActiveCurve);
            Assert.Equal("2.3", _tune.Version);
            Assert.Equal("V2.3-4", _tune.FirmwareInfo);
            Assert.Equal(60 * 0.22, _tune.BatteryVoltage12.CurrentRawValue, 3);
        }

        [Fact]
        public void ReadIgnitionTimingParsesTheFourLines()
        {
            var timing = ReadTiming();
            Assert.Equal(new[] { 500, 1000, 1400, 2300, 3500, 5000, 8000 }, timing.AdvanceCurve.Points.Select(p => p.XValue));
            Assert.Equal(new[] { 0, 0, 7, 14.6, 23.4, 29, 29 }, timing.AdvanceCurve.Points.Select(p => Math.Round(p.Degrees, 1)));
            Assert.Equal(new[] { 0, 29, 30, 50, 87, 100, 200 }, timing.VacuumCurve.Points.Select(p => p.XValue));
            Assert.Equal(10, timing.VacuumCurve.Points[2].Degrees, 6);
            Assert.Equal(6000, timing.MaxRPM);
            Assert.Equal(1500, timing.StartVacuumRPM);
            Assert.Equal("1234", _tune.PIN);
            Assert.False(_tune.Immobilized);
            Assert.True(timing.Validate(), timing.ErrorMessage);
            Assert.Equal(new[] { "10@", "11@", "12@", "13@" }, _unit.Written);
        }

        [Fact]
        public void StoreIgnitionTimingWritesOnlyTheChangedValues()
        {
            var original = ReadTiming();
            var edited = original.Copy();
            edited.AdvanceCurve.Points[2].Degrees = 10;
            edited.AdvanceCurve.Points[3].XValue = 2500;
            edited.VacuumCurve.Points[2].Degrees = 12;
            _unit.Written.Clear();

            Assert.Null(Wait(done => _service.StoreIgnitionTiming(original, edited, done)));
            Assert.Equal(new[] { "\r32>007\r", "\r32>008\r", "\r3C>027\r" }, _unit.Written);
            Assert.Equal(TunePlusStateEnum.Idle, _tune.State);

            _unit.Written.Clear();
            Assert.Null(Wait(done => _service.StoreIgnitionTiming(original, original.Copy(), done)));
            Assert.Empty(_unit.Written);
        }

        [Fact]
        public void StoreNewPinWritesFourDigitsAndRejectsABadOne()
        {
            Assert.Null(Wait(done => _service.StoreNewPIN("1357", done)));
            Assert.Equal(new[] { "\r31>016\r", "\r33>017\r", "\r35>018\r", "\r37>019\r" }, _unit.Written);
            Assert.Equal("1357", _tune.PIN);

            _unit.Written.Clear();
            Assert.Equal("PIN is not 4 digits", Wait(done => _service.StoreNewPIN("12a4", done)).Message);
            Assert.Equal("PIN is invalid", Wait(done => _service.StoreNewPIN("0123", done)).Message);
            Assert.Empty(_unit.Written);
        }

        [Fact]
        public void ImmobilizeWritesTheFlagAndKeepsItOnceConfirmed()
        {
            Assert.Null(Wait(done => _service.Immobilize(true, done)));
            Assert.Equal(new[] { "\r55>01A\r" }, _unit.Written);
            Assert.True(_tune.Immobilized);
        }

        [Fact]
        public void ACommandWithoutAnswerTimesOut()
        {
            _unit.Silent = true;
            var (success, error) = Wait(_service.ReadSettings());
            Assert.False(success);
            Assert.IsType<TimeoutException>(error);
        }

        [Fact]
        public void ABellSendsTheCommandAgain()
        {
            var bells = 1;
            _unit.Silent = true;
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
            Assert.Equal(new[] { "\rAA>01A\r", "\rAA>01A\r" }, _unit.Written);
        }
    }
}
