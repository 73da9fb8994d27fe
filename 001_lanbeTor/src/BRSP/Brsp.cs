/*
 * Defines the platform-independent core of a BRSP connection object: the service and
 * characteristic GUIDs a platform subclass looks up, a pair of byte queues for incoming and
 * outgoing data, and a set of events. Subclasses implement SetMode and call the protected On*
 * methods when the platform reports a change. Each of those methods first stores the new value
 * where it has one (Mode, State, RSSI) and then raises the matching event. Data moves through the
 * queues via AddToBuffer and the static ReadBytes, which can be used on either queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using _zenteRo;
using _123Helpers;

namespace BRSP
{
    /// <summary>
    /// This class should be sub-classed every time there is a platform implementation.
    /// Then the platform specific methods should be overridden to make them work for that
    /// platform
    /// </summary>
    public abstract class Brsp
    {
        /// <summary>
        /// Handler signatures for the events declared in the Events region; each is raised by the
        /// matching On* method.
        /// </summary>
        public delegate void ModeChanged(BrspModeEnum mode);

        public delegate void StateChanged(BrspStateEnum state);

        public delegate void SendingStateChanged(bool isSending);

        public delegate void DataReceived(string data);

        public delegate void RSSIChanged(int rssi);

        public delegate void Error(string message);

        public delegate void DeviceDiscovered(Device device);

        public delegate void ConnectFailed();

        public delegate void ProfileStateDisconnected();

        // Connection specific characteristics.
        public static Guid BrspServiceId = Guid.Parse("DA2B84F1-6279-48DE-BDC0-AFBEA0226079");
        /// <summary>
        /// Bluetooth SIG 16-bit UUID 0x180F (Battery Service) expanded onto the SIG base UUID; the
        /// other IDs here are full 128-bit values.
        /// </summary>
        public static Guid BatteryServiceId = Guid.Parse("0000180f-0000-1000-8000-00805f9b34fb");
        public static Guid InfoCharacteristicId = Guid.Parse("99564A02-DC01-4D3C-B04E-3BB1EF0571B2");
        public static Guid ModeCharacteristicId = Guid.Parse("A87988B9-694C-479C-900E-95DFA6C00A24");
        // Data Characteristics
        public static Guid RxCharacteristicId = Guid.Parse("BF03260C-7205-4C25-AF43-93B1C299D159");
        public static Guid TxCharacteristicId = Guid.Parse("18CDA784-4BD3-4370-85BB-BFED91EC86AF");
        // - Modem Modes Characteristics
        public static Guid CtsCharacteristicId = Guid.Parse("0A1934F5-24B8-4F13-9842-37BB167C6AFF");
        public static Guid RtsCharacteristicId = Guid.Parse("FDD6B4D3-046D-4330-BDEC-1FD0C90CB43B");

        /// <summary>
        /// Bluetooth SIG 0x2902, the Client Characteristic Configuration descriptor, which is
        /// written to turn on notifications for a characteristic.
        /// </summary>
        public static Guid NotificationDescriptorCharacteristicId = Guid.Parse("00002902-0000-1000-8000-00805f9b34fb");


        protected SystemLog _log = new SystemLog(typeof(Brsp));

        /// <summary>
        /// To reduce code duplication and eliminated risk for bugs in future platforms,
        /// only the initial code that needs to be platform specific should be overridden, so
        /// therefore all the sending and recieving logic will be porable
        /// </summary>
        /// <param name="inputBufferSize"></param>
        /// <param name="outputBufferSize"></param>
        public Brsp(int inputBufferSize = 1024, int outputBufferSize = 1024)
        {
            if (inputBufferSize < 0 || OutputBufferSize < 0)
            {
                throw new ArgumentException("buffer sizes must be positive");
            }

            Devices = new ObservableCollection<Device>();
            // A size of 0 or less falls back to the default 1024, so the stored sizes are always
            // positive.
            inputBufferSize = inputBufferSize <= 0 ? 1024 : inputBufferSize;
            outputBufferSize = (outputBufferSize <= 0) ? 1024 : outputBufferSize;
            // Clear stores the sizes and creates both empty queues; the count properties below
            // dereference the queues, so this has to run before any of them is read.
            Clear(inputBufferSize, outputBufferSize);
        }

        public ObservableCollection<Device> Devices { get; set; }

        public BrspStateEnum State { get; set; }
        public BrspModeEnum Mode { get; protected set; }
        /// <summary>
        /// Nominal capacities: AddToBuffer does not check them, and they only feed the
        /// *AvailableBytes properties.
        /// </summary>
        public int InputBufferSize { get; private set; }
        public int OutputBufferSize { get; private set; }

        public ConcurrentQueue<byte> InputBuffer { get; private set; }
        public ConcurrentQueue<byte> OutputBuffer { get; private set; }

        public bool IsEmpty
        {
            get { return OutputBufferCount == 0; }
        }

        /// <summary>
        /// True while the outgoing queue still holds bytes, which is the same condition IsEmpty
        /// negates.
        /// </summary>
        public bool IsSending
        {
            get { return OutputBuffer.Count > 0; }
        }

        public int RSSI { get; private set; }

        private void Clear(int inputBufferSize, int outputBufferSize)
        {
            InputBufferSize = inputBufferSize;
            OutputBufferSize = outputBufferSize;

            InputBuffer = new ConcurrentQueue<byte>();
            OutputBuffer = new ConcurrentQueue<byte>();
        }


        public int SecurityLevel { get; set; }

        public int InputBufferCount
        {
            get { return InputBuffer.Count; }
        }

        public int OutputBufferCount
        {
            get { return OutputBuffer.Count; }
        }

        /// <summary>
        /// Remaining room is capacity minus queued count; for example, size 1024 with 1000 bytes
        /// queued gives 24.
        /// </summary>
        public int InputBufferAvailableBytes
        {
            get { return InputBufferSize - InputBuffer.Count; }
        }

        public int OutputBufferAvailableBytes
        {
            get { return OutputBufferSize - OutputBuffer.Count; }
        }

        /// <summary>
        /// Replaces the queue with a new empty instance rather than draining it, so a caller that
        /// kept a reference to the old queue keeps its bytes.
        /// </summary>
        public void ClearInputBuffer()
        {
            this.InputBuffer = new ConcurrentQueue<byte>();
        }

        public void ClearOutputBuffer()
        {
            this.OutputBuffer = new ConcurrentQueue<byte>();
        }

        /// <summary>
        /// Passes the current queued count as the request to the instance overload below.
        /// </summary>
        public byte[] ReadBytes()
        {
            int max = InputBuffer.Count();
            return ReadBytes(max);
        }

        public byte[] ReadBytes(int nrBytes)
        {
            return null;
        }

        /// <summary>
        /// Reads <code>nrToRead</code> btyes from the queue.
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="nrToRead"></param>
        /// <returns></returns>
        public static byte[] ReadBytes(ConcurrentQueue<byte> queue, int nrToRead)
        {
            // The request is clamped to what is queued, so with 3 bytes queued a request for 5
            // returns those 3 bytes in FIFO order. An empty queue, or a request of 0 or less,
            // returns null rather than an empty array.
            var available = queue.Count();
            nrToRead = available >= nrToRead ? nrToRead : available;
            if (nrToRead <= 0)
            {
                return null;
            }

            byte[] readBytes = new byte[nrToRead];
            for (var i = 0; i < nrToRead; i++)
            {
                byte nextByte;
                // The TryDequeue result is not checked; if another reader empties the queue
                // between the count and this call, the slot keeps its default value of 0.
                queue.TryDequeue(out nextByte);
                readBytes[i] = nextByte;
            }

            return readBytes;
        }

        /// <summary>
        /// Enqueues the bytes one at a time in array order. A failure is logged and the loop moves
        /// on, so the rest of the array is still queued.
        /// </summary>
        public void AddToBuffer(ConcurrentQueue<byte> queue, byte[] bytes)
        {
            for (var i = 0; i < bytes.Length; i++)
            {
                try
                {
                    queue.Enqueue(bytes[i]);
                }
                catch (Exception e)
                {
                    // The queue is compared with the current InputBuffer by reference. Any other
                    // queue, including one already replaced by ClearInputBuffer, is logged as the
                    // output buffer.
                    _log.Error((queue.Equals(InputBuffer) ? "Input Buffer" : "Output Buffer") +
                                 " could not be written. " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Override
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public abstract bool SetMode(BrspModeEnum mode);

        /// <summary>
        /// To read new RSSI value
        /// </summary>
        public void ReadRssi()
        {
        }


        #region Events

        public event ModeChanged ModeChangedEvent;

        /// <summary>
        /// Stores the mode before raising the event, so handlers that read Mode see the new value;
        /// with no subscribers only the store happens.
        /// </summary>
        protected internal void OnModeChanged(BrspModeEnum mode)
        {
            Mode = mode;
            if (ModeChangedEvent != null)
            {
                ModeChangedEvent(mode);
            }
        }

        public event StateChanged StateChangedEvent;

        /// <summary>
        /// Same order as OnModeChanged: State is updated first, then subscribers are told.
        /// </summary>
        protected internal void OnStateChanged(BrspStateEnum state)
        {
            State = state;
            if (StateChangedEvent != null)
            {
                StateChangedEvent(state);
            }
        }

        public event SendingStateChanged SendingStateChangedEvent;

        /// <summary>
        /// Only notifies and stores nothing; IsSending is computed from the output queue instead.
        /// </summary>
        protected internal void OnSendingStateChanged(bool isSending)
        {
            if (SendingStateChangedEvent != null)
            {
                SendingStateChangedEvent(isSending);
            }
        }

        public event DataReceived DataReceivedEvent;

        protected internal void OnDataReceived(string data)
        {
            if (DataReceivedEvent != null)
            {
                DataReceivedEvent(data);
            }
        }

        public event RSSIChanged RSSIChangedEvent;

        protected internal void OnRSSIChanged(int rssi)
        {
            // Cached so the RSSI property reflects the last reported value.
            this.RSSI = rssi;
            if (RSSIChangedEvent != null)
            {
                RSSIChangedEvent(rssi);
            }
        }

        public event Error ErrorEvent;

        protected internal void OnError(string message)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(message);
            }
        }

        public event DeviceDiscovered DeviceDiscoveredEvent;

        /// <summary>
        /// Public, unlike the other raisers, so code outside the class hierarchy can report a
        /// discovered device; it does not add the device to Devices.
        /// </summary>
        public void OnDeviceDiscovered(Device device)
        {
            if (DeviceDiscoveredEvent != null)
            {
                DeviceDiscoveredEvent(device);
            }
        }

        public event ConnectFailed ConnectFailedEvent;

        protected internal void OnConnectFailed()
        {
            if (ConnectFailedEvent != null)
            {
                ConnectFailedEvent();
            }
        }

        public event ProfileStateDisconnected ProfileStateDisconnectedEvent;

        protected internal void OnProfileStateDisconnected()
        {
            if (ProfileStateDisconnectedEvent != null)
            {
                ProfileStateDisconnectedEvent();
            }
        }

        #endregion
    }
}
