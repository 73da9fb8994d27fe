using System;
using System.Threading;
using _123Helpers;

namespace _zenteRo
{
    /// <summary>
    /// One command to a unit over the serial link. The unit echoes each command it reads; the
    /// echo calls OnReceivedCommandEcho, and the lines that follow it gather in _receivedData and
    /// call OnCurrentDataChanged. A bell from the unit sends the command again while Retry is set.
    /// The command ends once, through OnSuccess, OnFailure or OnTimeOut, which call the callback
    /// with null or an exception. The timeout counts from the last command written, so data that
    /// keeps coming without the answer (a running engine's) does not hold it off.
    /// </summary>
    public class BaseServiceCommand
    {
        private readonly SystemLog _log = new SystemLog(typeof(BaseServiceCommand));
        private readonly object _lock = new object();
        private readonly int _timeOut;
        private readonly Timer _timeOutTimer;

        private string _commandText = string.Empty;
        private string _echoData = string.Empty;
        private bool _echoReceived;
        private bool _finished;

        protected readonly bool _isBlocking;
        protected readonly DeviceConnection _deviceConnection;
        protected string _receivedData = string.Empty;
        protected DateTime _lastTimeDataReceived;
        protected Action<Exception> _callback;

        public BaseServiceCommand(DeviceConnection connection, int timeOut, bool isBlocking)
        {
            _deviceConnection = connection;
            _timeOut = timeOut;
            _isBlocking = isBlocking;
            _timeOutTimer = new Timer(state => OnTimeOut("Timeout executing command"), null, Timeout.Infinite, Timeout.Infinite);
        }

        public bool Retry { get; set; }

        /// <summary>
        /// A write command: CR, the value, '>', the address, CR; the unit stores the value byte at
        /// the address.
        /// </summary>
        public static string GetCommand(string address, string value)
        {
            return "\r" + value + ">" + address + "\r";
        }

        /// <summary>
        /// The character's code as two hex digits, so '1' gives "31".
        /// </summary>
        public static string GetHexInt(char value)
        {
            return ((int)value).ToString("X2");
        }

        public virtual void OnStart(Action<Exception> callback)
        {
            lock (_lock)
            {
                _callback = callback;
                _finished = false;
                _receivedData = string.Empty;
                _lastTimeDataReceived = DateTime.Now;
                _timeOutTimer.Change(_timeOut, Timeout.Infinite);
            }
        }

        public virtual void OnStart(string commandText, Action<Exception> callback)
        {
            OnStart(callback);
            WriteCommand(commandText);
        }

        public virtual void OnCurrentDataChanged(string data)
        {
        }

        public virtual void OnReceivedCommandEcho()
        {
        }

        public virtual void OnSuccess()
        {
            Finish(null);
        }

        public virtual void OnFailure(string message)
        {
            Finish(new Exception(message));
        }

        public virtual void OnTimeOut(string message)
        {
            Finish(new TimeoutException(message));
        }

        /// <summary>
        /// Ends the command without calling back.
        /// </summary>
        public void OnCancel()
        {
            lock (_lock)
            {
                _finished = true;
                _timeOutTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void OnConnectionBellEvent()
        {
            lock (_lock)
            {
                if (_finished)
                {
                    return;
                }
                if (!Retry)
                {
                    OnFailure("The unit could not read the command");
                    return;
                }
                _log.Trace("Bell, sending again: " + _commandText);
                WriteCommand(_commandText);
            }
        }

        public void OnDataReceived(string data)
        {
            lock (_lock)
            {
                if (_finished)
                {
                    return;
                }
                _lastTimeDataReceived = DateTime.Now;

                if (!_echoReceived)
                {
                    _echoData += data;
                    var index = _echoData.IndexOf(_commandText, StringComparison.Ordinal);
                    if (index < 0)
                    {
                        return;
                    }
                    data = _echoData.Substring(index + _commandText.Length);
                    _echoData = string.Empty;
                    _echoReceived = true;
                    OnReceivedCommandEcho();
                    // The echo may have sent the next command, whose echo comes first.
                    if (_finished || !_echoReceived)
                    {
                        return;
                    }
                }

                _receivedData += data;
                var line = _receivedData.Trim('\r', ' ');
                if (data.Contains('\r') && line.Length > 0)
                {
                    OnCurrentDataChanged(line);
                }
            }
        }

        public void WriteCommand(string commandText)
        {
            lock (_lock)
            {
                _commandText = commandText;
                _echoData = string.Empty;
                _echoReceived = false;
                _timeOutTimer.Change(_timeOut, Timeout.Infinite);
            }
            if (!_deviceConnection.WriteCommand(commandText))
            {
                OnFailure("Could not write to the unit");
            }
        }

        public void Write(char data)
        {
            _deviceConnection.Write(data.ToString());
        }

        private void Finish(Exception exception)
        {
            Action<Exception> callback;
            lock (_lock)
            {
                if (_finished)
                {
                    return;
                }
                _finished = true;
                _timeOutTimer.Change(Timeout.Infinite, Timeout.Infinite);
                callback = _callback;
            }
            callback?.Invoke(exception);
        }
    }
}
