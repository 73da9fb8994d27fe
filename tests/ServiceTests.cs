using System;
using System.Collections.Generic;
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
        public readonly DeviceConnection Connection = new DeviceConnectionEmulatorAndroid();
        public readonly List<string> Written = new List<string>();

        public ScriptedUnit()
        {
            Connection.ConnectedDevice = new SimulatedDevice(Connection);
            Connection.DataWrittenEvent += data =>
            {
                lock (Written)
                {
                    Written.Add(data);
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
            _service = new DataService(_tune) { Connection = _unit.Connection };
            _tune.Service = _service;
        }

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
            Assert.Equal("PIN is invalid", Wait(done => _service.StoreNewPIN("0123", done)).Message);
            Assert.Empty(_unit.Written);
        }

        [Fact]
        public void ABellSendsTheCommandAgain()
        {
            var bells = 1;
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
