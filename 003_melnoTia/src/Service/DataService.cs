using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using _zenteRo;
using _123Helpers;
using _melnoTia.Model;

namespace _melnoTia.Service
{
    /// <summary>
    /// Service that is connected to the serial device connection
    /// Handles data received from the melnoTiaTuner and actions performed on the tuneplus
    /// </summary>
    public class DataService
    {
        /// <summary>
        /// Routes serial input either to the running service command or to live-data parsing, and
        /// owns the single current command slot.
        /// </summary>
        private readonly SystemLog _log = new SystemLog(typeof(DataService));

        private TunePlus _tune;
        private StringBuilder _receivedData = new StringBuilder();
        private DateTime _lastTimeDataReceived;
        /// <summary>
        /// Milliseconds without any received data before a non-idle tune falls back to Idle.
        /// </summary>
        private int _noDataTimeOut = 2000;

        private Timer _checkNoDataReceivedTimer;
        private TuneServiceCommand _currentCommand;
        private Timer _timeOutCommand;
        private TaskCompletionSource<bool> _tcs;
        private TaskCompletionSource<Tuple<bool, Exception>> _tcs2;
        private StringBuilder _dataSinceLastEnter = new StringBuilder();

        public DataService(TunePlus tunePlus)
        {
            _tune = tunePlus;
            _timeOutCommand = new Timer(CheckTimeOutCommand);
            // Polls every 250 ms from the start.
            _timeOutCommand.Change(250, 250);

            _checkNoDataReceivedTimer = new Timer(CheckNoDataReceived);
            // Created stopped; it is armed only once a device connects, so no idle check runs
            // before there is a data timestamp.
            _checkNoDataReceivedTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private DeviceConnection _connection;

        /// <summary>
        /// Serial port that is used to communicate with the melnoTiaTuner
        /// </summary>
        public DeviceConnection Connection
        {
            get { return _connection; }
            set
            {
                // Reassigning the same connection returns early so handlers are not subscribed
                // twice.
                if (_connection == value)
                    return;
                if (_connection != null)
                {
                    // Unhook from the old connection first so its events no longer reach this
                    // service.
                    _connection.CharacterReceivedEvent -= OnCharacterReceivedEvent;
                    _connection.BellEvent -= OnBellReceivedEvent;
                }

                _connection = value;
                if (_connection != null)
                {
                    _connection.CharacterReceivedEvent += OnCharacterReceivedEvent;
                    _connection.BellEvent += OnBellReceivedEvent;
                }
            }
        }

        private void OnCharacterReceivedEvent(string data)
        {
            if (_connection.ConnectedDevice == null)
                return;
            
            // While a service command is active, every character goes to that command and none
            // reaches live-data parsing.
            if ((_tune.State == TunePlusStateEnum.ServiceCommand) && (_currentCommand != null))
            {
                _currentCommand.OnDataReceived(data);
                return;
            }
            
            ProcessData(data);
        }

        /// <summary>
        /// Bell message means command could not be received and 
        /// command should be retried
        /// </summary>
        private void OnBellReceivedEvent(Device device)
        {
            if (_connection.ConnectedDevice == null)
                return;
            
            // A bell only matters while a command runs; otherwise it is dropped here and handled
            // as a character in ProcessData.
            if ((_tune.State == TunePlusStateEnum.ServiceCommand) && (_currentCommand != null))
            {
                _currentCommand.OnConnectionBellEvent();
            }
        }

        public void OnDeviceConnectedEvent(Device device)
        {
            _log.Trace("OnDeviceConnectedEvent: " + device);
            // Fresh buffers so a partial token from an earlier session is not joined to new data.
            _receivedData = new StringBuilder();
            _dataSinceLastEnter = new StringBuilder();
            // Starts the no-data clock now, so the 2000 ms timeout counts from connection rather
            // than from an old timestamp.
            _lastTimeDataReceived = DateTime.Now;
            Connection.Ping();
            Connection.Write("\r");
            // Checks every 100 ms whether data has stopped.
            _checkNoDataReceivedTimer.Change(100, 100);
        }

        public void OnDeviceDisconnectedEvent(Device device)
        {
            _checkNoDataReceivedTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void CheckTimeOutCommand(object state)
        {
            // Only reads the current command; no timeout action is taken here.
            var command = _currentCommand;
        }

        public void CancelCommand()
        {
            if (_currentCommand != null)
            {
                _currentCommand.OnCancel();
                _currentCommand = null;
            }

            // Only the ServiceCommand state is reset, so Running or Error stay as they are.
            if (_tune.State == TunePlusStateEnum.ServiceCommand)
                _tune.State = TunePlusStateEnum.Idle;
        }

        /// <summary>
        /// Reads the PIN of the TunePlus
        /// </summary>
        /// <returns>True if read was successful., False otherwise</returns>
        public Task<Tuple<bool, Exception>> ReadPIN()
        {
            return RunCommand(new PINReadServiceCommand(_tune, Connection, 1500));
        }

        /// <summary>
        /// Stores a new PIN on the TunePlus
        /// </summary>
        public void StoreNewPIN(string pin, Action<Exception> callback)
        {
            // A second PIN store while any command is pending is silently ignored and its callback
            // never runs.
            if (_currentCommand != null)
                return;

            _currentCommand = new PINServiceCommand(_tune, Connection, 2500);
            _currentCommand.OnStart(pin, (exception) =>
            {
                // The slot is cleared before the callback so the callback can start another
                // command.
                _currentCommand = null;
                _tune.State = TunePlusStateEnum.Idle;
                callback.Invoke(exception);
            });
        }

        /// <summary>
        /// Immobilizes the device
        /// </summary>
        /// <param name="immobilize">Boolean value indicating if the device is to be immobilized or not</param>
        /// <param name="callback">called when completed with an exception if there is a problem</param>
        public void Immobilize(bool immobilize, Action<Exception> callback)
        {
            // Unlike StoreNewPIN, this replaces any command already in progress.
            var cmd = new ImmobilizeServiceCommand(_tune, Connection, immobilize, 1500);
            _currentCommand = cmd;
            cmd.OnStart((e) =>
            {
                _currentCommand = null;
                _tune.State = TunePlusStateEnum.Idle;
                // The immobilizer flag is only updated after the device confirmed it.
                if (e == null)
                    _tune.Immobilized = immobilize;

                callback.Invoke(e);
            });
        }

        public void SwitchTuning()
        {
            // Only allowed while live data is flowing and no other command runs.
            if ((_currentCommand != null) || (_tune.State != TunePlusStateEnum.Running))
                return;

            var cmd = new SwitchTuningServiceCommand(_tune, Connection, 1500);
            _currentCommand = cmd;
            // Completion leaves the tune state untouched.
            cmd.OnStart((e) => { _currentCommand = null; });
        }

        /// <summary>
        /// Reads the current ignition tunings from the TunePlus
        /// </summary>
        public void ReadIgnitionTiming(Action<List<IgnitionTiming>, Exception> callback)
        {
            var ignReaderCommand = new IgnitionCurveReaderServiceCommand(_tune, Connection, 4000);
            _currentCommand = ignReaderCommand;
            ignReaderCommand.OnStart((e) =>
            {
                _currentCommand = null;
                _tune.State = TunePlusStateEnum.Idle;
                callback.Invoke(ignReaderCommand.IgnitionTiming, e);
            });
        }

        /// <summary>
        /// Stores the ignition timing
        /// </summary>
        /// <param name="callback">called with null if command was successful, an exception if not</param>
        public void StoreIgnitionTiming(IgnitionTiming originalTiming, IgnitionTiming newTiming, Action<Exception> callback)
        {
            IgnitionTimingWriterServiceCommand cmd = new IgnitionTimingWriterServiceCommand(_tune, Connection, originalTiming, newTiming, 4000);
            _currentCommand = cmd;

            cmd.Store(originalTiming, newTiming, exception =>
            {
                if (exception != null) _log.Error(exception);
                _currentCommand = null;
                // A failed write leaves the tune in Error rather than Idle.
                _tune.State = exception != null ? TunePlusStateEnum.Error : TunePlusStateEnum.Idle;
                callback.Invoke(exception);
            });
        }

        public void ReadInjectionCurve(int nr, Action<InjectionCurve, Exception> callback)
        {
        }

        public void StoreInjectionCurve(InjectionCurve originalCurve, InjectionCurve newCurve, Action<InjectionCurve, Exception> callback)
        {
        }

        /// <summary>
        /// Sends advance / a command to the TunePlus
        /// </summary>
        public void Advance()
        {
            Connection.Write("a");
        }

        /// <summary>
        /// Sends retard / r command to the TunePlus
        /// </summary>
        public void Retard()
        {
            Connection.Write("r");
        }

        /// <summary>
        /// Returns true of the settings of the TunePlus are read.
        /// Returns false otherweise
        /// </summary>
        public Task<Tuple<bool, Exception>> ReadSettings()
        {
            return RunCommand(new SettingsReaderServiceCommand(_tune, Connection, 1500));
        }

        /// <summary>
        /// Gets the ignition timings
        /// </summary>
        public Task<Tuple<bool, Exception>> ReadIgnitionTiming()
        {
            return RunCommand(new IgnitionCurveReaderServiceCommand(_tune, Connection, 6000));
        }

        /// <summary>
        /// Sets the ignition timingdata
        /// </summary>
        public Task<Tuple<bool, Exception>> StoreIgnitionTiming(IgnitionTiming originalTiming, IgnitionTiming newTiming)
        {
            return RunCommand(new IgnitionTimingWriterServiceCommand(_tune, Connection, originalTiming, newTiming,  3000));
        }

        public Task<Tuple<bool, Exception>> Immobilize(bool immobilize)
        {
            return RunCommand(new ImmobilizeServiceCommand(_tune, Connection, immobilize, 1500));
        }

        /// <summary>
        /// Run the command and wait for it to finish
        /// </summary>
        private Task<Tuple<bool, Exception>> RunCommand(TuneServiceCommand command)
        {
            // Each call gets its own completion source, so a command started before the last one
            // ends answers only its own task.
            var tcs = _tcs2 = new TaskCompletionSource<Tuple<bool, Exception>>();
            _tune.State = TunePlusStateEnum.ServiceCommand;
            _currentCommand = command;
            // The state set above stays ServiceCommand after completion; only live data or
            // CancelCommand changes it back.
            _currentCommand.OnStart((e) =>
            {
                _currentCommand = null;
                // Completes with (true, null) on success or (false, exception) on failure.
                tcs.TrySetResult(new Tuple<bool, Exception>(e == null, e));
            });

            return tcs.Task;
        }

        /// <summary>
        /// Some controller seem to be sending no data when switching to running state..
        /// </summary>
        private void CheckNoDataReceived(object sender)
        {
            // A command may wait for a response without any data, so no timeout applies then.
            if (_tune.State == TunePlusStateEnum.ServiceCommand)
                return;
            
            if (_tune.State != TunePlusStateEnum.Idle)
            {
                // Example: last data 2100 ms ago exceeds the 2000 ms limit and the tune goes Idle.
                if ((DateTime.Now - _lastTimeDataReceived).TotalMilliseconds > _noDataTimeOut)
                {
                    _tune.State = TunePlusStateEnum.Idle;
                    _log.Debug("CheckNoDataReceived: status is: " + _tune.State);
                }
            }
        }

        /// <summary>
        /// Processes data received from the melnoTiaTuner
        /// </summary>
        /// <param name="data">the data received via com port</param>
        private void ProcessData(string data)
        {
            if (string.IsNullOrEmpty(data))
                return;

            // A lone carriage return does not count as live data and does not leave Idle or Error.
            if (data != "\r")
            {
                if (_tune.State == TunePlusStateEnum.Idle || _tune.State == TunePlusStateEnum.Error || _tune.State == TunePlusStateEnum.ServiceCommand)
                {
                    _log.Trace("Going to running state from " + _tune.State + "  data ' " + data + "'");
                    _tune.State = TunePlusStateEnum.Running;
                }
            }

            // Any non-empty data, even a lone carriage return, refreshes the no-data timestamp.
            _lastTimeDataReceived = DateTime.Now;
            foreach (var c in data)
            {
                switch (c)
                {
                    case '\a': // we need to beep for bell commands from the tuneplus
                        Console.WriteLine('\a');
                        break;
                    case '\b':
                    case '\f':
                        break;
                    case ' ':
                    case '\r':
                        // Space and carriage return end a token; one of three or more characters
                        // is parsed, a shorter one keeps the separator and keeps collecting.
                        if (_receivedData.Length >= 3)
                        {
                            if (_tune.ShallowAuthorized)
                                _tune.ProcessData(_receivedData.ToString(), true);
                            _receivedData = new StringBuilder();
                        }
                        else
                        {
                           // Example: "ab" then a space becomes "ab " and stays buffered, so it is
                           // joined with what follows.
                           _receivedData.Append(c);
                        }
                        _dataSinceLastEnter.Append(c);
                        // Each carriage return while Running closes one full data line, which is
                        // logged and pinged for.
                        if (_tune.State == TunePlusStateEnum.Running && c == '\r')
                        {
                            Connection.Ping();
                            if (_tune.ShallowAuthorized)
                                _tune.FileLogger.LogDataUpdate(_tune, _dataSinceLastEnter.ToString());
                            _dataSinceLastEnter = new StringBuilder();
                        }
                        break;                    
                    default:
                        _receivedData.Append(c);
                        _dataSinceLastEnter.Append(c);
                        break;
                }
            }
        }
    }
}
