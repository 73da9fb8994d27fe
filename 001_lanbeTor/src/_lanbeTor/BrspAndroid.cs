/*
 * Runs the Android side of a BRSP link, which streams serial data over a BLE GATT service. Connect
 * creates a BrspCallback and opens the GATT connection. The callback then runs a chain of steps:
 * it discovers services, turns on RTS and TX indications, reads the info characteristic and writes
 * data mode, and once the mode write is confirmed it reports the Ready state. Outgoing bytes are
 * queued in the base OutputBuffer, and SendPacket writes them to the RX characteristic one packet
 * at a time. IsSendingPacket and LastRTS gate each write, and every RX write completion starts the
 * next one. Incoming TX changes are decoded as ASCII and passed to OnDataReceived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Reflection;

using Android.Bluetooth;
using Android.Content;
using Android.OS;
using BRSP;
using Java.Lang.Reflect;
using Android.App;
using _123Helpers;
using Java.Util;

namespace _lanbeTor
{
    public class BrspAndroid: Brsp
    {
        /// <summary>
        /// Largest number of bytes SendPacket asks ReadBytes for on each RX write.
        /// </summary>
        private static int _packetSize = 20;
        private BrspCallback _callback;
        private BluetoothManager _manager;
        private Context _context;
        /// <summary>
        /// Chooses where Gatt.Connect, the mode writes and the packet writes run: posted to the UI
        /// SynchronizationContext, on the device's scan scheduler, or inline on the calling thread.
        /// </summary>
        private ConnectionThreadEnum _connectionThread;
        SystemLog _log = new SystemLog(typeof(BrspAndroid));

        public BrspAndroid(BluetoothManager manager, int inputBufferSize = 1024, int outputBufferSize = 1024 )
            : base( inputBufferSize, outputBufferSize )
        {
            _manager = manager;
            _context = Application.Context;
        }

        /// <summary>
        /// Android specific gatt
        /// </summary>
        internal BluetoothGatt Gatt { get; private set; }

        /// <summary>
        /// True from the moment a packet is handed to the GATT write until OnCharacteristicWrite
        /// for the RX characteristic clears it (or WritePacket, when the stack refuses the write);
        /// while set, SendPacket does nothing, so only one packet is ever in flight.
        /// </summary>
        internal bool IsSendingPacket { get; set; }

        /// <summary>
        /// When Gatt is null this reports Disconnected without asking the manager; otherwise it
        /// asks BluetoothManager for the live GATT profile state of Gatt's device.
        /// </summary>
        internal ProfileState ConnectionState
        {
            get { return Gatt == null ? ProfileState.Disconnected : _manager.GetConnectionState( Gatt.Device, ProfileType.Gatt ); }
        }

        /// <summary>
        /// Last value read from the RTS characteristic as a signed byte; any nonzero value makes
        /// SendPacket return without writing until a later RTS change sets it back to 0.
        /// </summary>
        internal int LastRTS { get; set; }
        internal byte[] LastBytes { get; set; }

        /// <summary>
        /// Throws on a null context or device, and returns false only when ConnectGatt gives no
        /// GATT object; otherwise it returns true as soon as the connect request has been
        /// dispatched, before any connection exists.
        /// </summary>
        public bool Connect( DeviceBLEAndroid device, ConnectionThreadEnum connectionThread )
        {
            if (Application.Context == null)
                throw new ArgumentException( "Context can not be null" );

            if ( device == null )
                throw new ArgumentException( "BluetoothDevice can not be null and must be android device");

            // A new callback is made on every Connect, so its init step counter and timing clock
            // start fresh for each connection.
            _callback = new BrspCallback(this, _manager, device.Native);
            _connectionThread = connectionThread;

            // connect to Gatt using BLE!
            Gatt = device.Native.ConnectGatt( _context, false, _callback );

            // Calls the hidden BluetoothGatt "refresh" method by reflection so the stack drops its
            // cached service table and discovery reads the services from the device again.
            RefreshDeviceCache( Gatt );

            // this call is asyncronous on the UI thread, onConnectionStateChanged will be called
            if (Gatt == null)
                return false;

            var cts = new CancellationTokenSource();
            switch (connectionThread)
            {
                case ConnectionThreadEnum.MainThread:
                    // The connect request is only queued on the UI context here, so it runs after
                    // Connect has returned.
                    Application.SynchronizationContext.Post(_ =>
                    {
                        Gatt.Connect();
                    }, null);
                    break;

                case ConnectionThreadEnum.ScanThread:
                    // The scan thread's TaskScheduler comes from the DeviceBLEAndroid instance
                    // that produced this device.
                    Task.Factory.StartNew(() => {
                        return Gatt.Connect();
                    }, cts.Token, TaskCreationOptions.None, device.Scheduler);
                    break;

                case ConnectionThreadEnum.Default:
                default:
                    Gatt.Connect();
                    break;
            }

            // return true always indicating no error while connecting. may
            // need to be refined at some point.
            return true;
        }

        // From http://stackoverflow.com/questions/22396630/android-ble-disconnect
        //
        //
        // need a way to close and reopen the gatt otherwise mDevice is null or no disconnect or connect callback received.
        //
        // This allows control of AutoConnect, currently set to false
        // Used for Android 4.4 and higher as well as Android 5.0 and higher
        //
        private BluetoothGatt ConnectToGattForceBleTransportAPI(BluetoothDevice device, bool autoconnect)
        {
            // Android 4.3 doesn't create a new gatt object for reconnection, limited to Android 4.4
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)        // Android 4.4.X
            {
                return device.ConnectGatt(global::Android.App.Application.Context, autoconnect, _callback);
            }

            // Android 5.0 should use the TRANSPORT_LE to force BLE connection for dual mode BLE/BR
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)         // Android 5.0 (SDK 21), 5.1 (SDK 22)
            {
                Method connectGattMethod = device.Class.GetDeclaredMethod("connectGatt", new Java.Lang.Class[] {
                Java.Lang.Class.FromType(typeof(Android.Content.Context)),
                Java.Lang.Boolean.Type,
                Java.Lang.Class.FromType(typeof(BluetoothGattCallback)),
                Java.Lang.Integer.Type });

                int BLE_TRANSPORT = device.Class.GetDeclaredField("TRANSPORT_LE").GetInt(null);      // sitting explicitly on TRANSPORT_LE to prevent connecting as TRANSPORT_BREDR
                return (BluetoothGatt)connectGattMethod.Invoke(device, new Java.Lang.Object[] {
                Application.Context, false, _callback, BLE_TRANSPORT });
            }

            // Android 6
            return device.ConnectGatt(global::Android.App.Application.Context, autoconnect, _callback, BluetoothTransports.Le);
        }

        private bool RefreshDeviceCache(BluetoothGatt gatt)
        {
            try
            {
                // GetMethod finds only public methods, which includes ones the SDK hides from its
                // public API, so a missing method gives null and the method returns false.
                var localMethod = gatt.Class.GetMethod("refresh");
                if (localMethod != null)
                {
                    return (bool)localMethod.Invoke(gatt);
                }
            }
            catch (Exception localException)
            {
                _log.Error(localException);
            }
            return false;
        }

        /// <summary>
        /// Only requests the disconnect. The GATT object is closed and cleared later in
        /// OnConnectionStateChange when the Disconnected state arrives, but State is set to
        /// NotReady at once.
        /// </summary>
        public void Disconnect()
        {
            if (Gatt != null)
            {
                _log.Trace("Disconnect Gatt");
                Gatt.Disconnect();
            }

            OnStateChanged(BrspStateEnum.NotReady);
        }

        /// <summary>
        /// In MainThread mode the write is posted to the UI context, and true is returned before
        /// the write is even attempted. In any other mode the result of the attempt is passed
        /// straight back.
        /// </summary>
        public override bool SetMode( BrspModeEnum mode )
        {
            if (_connectionThread != ConnectionThreadEnum.MainThread)
            {
               return SetModeImpl(mode);
            }

            // MODE_CHANGED not received when BLE status triggered by mode changed
            // SetMode when mode req from User interaction
            Application.SynchronizationContext.Post(_ =>
            {
                SetModeImpl(mode);
            }, null);

            return true;
        }

        /// <summary>
        /// Writes the mode as a single unsigned byte at offset 0. It returns false when the BRSP
        /// service is not present, for example before discovery. The confirmed value later arrives
        /// in OnCharacteristicWrite.
        /// </summary>
        private bool SetModeImpl(BrspModeEnum mode)
        {
            BluetoothGattService service = Gatt.GetService(Brsp.BrspServiceId.ToUUID());
            if (service == null)
            {
                return false;
            }
                
            BluetoothGattCharacteristic modeCharacteristic = service.GetCharacteristic(Brsp.ModeCharacteristicId.ToUUID());
            modeCharacteristic.SetValue((int)mode, GattFormat.Uint8, 0);
            return Gatt.WriteCharacteristic(modeCharacteristic);
        }

        public bool Write( String value )
        {
            // ASCII encoding turns each character outside 0 to 127 into '?', so one byte is queued
            // per character.
            Byte[] bytes = Encoding.ASCII.GetBytes(value);
            return WriteAsync(bytes);
        }

        /// <summary>
        /// Refuses to queue anything unless State is Ready, so writes made during the init
        /// handshake are rejected, not buffered.
        /// </summary>
        public bool WriteAsync(byte[] bytes)
        {
            if (State != BrspStateEnum.Ready)
            {
                return false;
            }

            // IsSending is read before the bytes are added, so OnSendingStateChanged fires only
            // when the buffer goes from idle to sending, not on every call.
            bool isEmpty = !IsSending;
            AddToBuffer(OutputBuffer, bytes);
            if (isEmpty)
            {
                OnSendingStateChanged(IsSending);
            }

            // Starts a write if none is in flight. If one is already pending, the new bytes wait
            // in OutputBuffer and go out when OnCharacteristicWrite calls SendPacket again.
            SendPacket();
            return true;
        }

        private void SendPacket()
        {
            if (Gatt == null)
            {
                return;
            }
            // One gate allows only one packet in flight; the other holds sending while the
            // peripheral signals a nonzero RTS.
            if (IsSendingPacket || LastRTS != 0)
            {
                return;
            }
            // must always allocate since write characteristic not synchronous
            byte[] bytes = Brsp.ReadBytes(OutputBuffer, _packetSize);
            if (bytes == null)
            {
                return;
            }

            // The flag is set before the write is issued, so a SendPacket call from WriteAsync or
            // an RTS change in the meantime returns early.
            IsSendingPacket = true;

            // Holds the bytes of the most recent packet handed to the RX characteristic.
            LastBytes = bytes;

            BluetoothGattService serviceToWrite = Gatt.GetService(BrspServiceId.ToUUID());
            BluetoothGattCharacteristic brspRx = serviceToWrite.GetCharacteristic(RxCharacteristicId.ToUUID());

            brspRx.SetValue(bytes);

            if ( _connectionThread == ConnectionThreadEnum.MainThread )
            {
                // When already on the UI context the write runs inline; otherwise it is posted
                // there.
                if (Application.SynchronizationContext == SynchronizationContext.Current)
                {
                    WritePacket(brspRx);
                    return;
                }

                Application.SynchronizationContext.Post(_ =>
                {
                    WritePacket(brspRx);
                }, null);
                return;
            }

            WritePacket(brspRx);
        }

        /// <summary>
        /// If the stack refuses the write, for example because another GATT operation is still
        /// pending, it waits 100 ms and tries once more. If that is refused too, no write callback
        /// follows, so the packet is dropped and the pending flag cleared for the next send.
        /// </summary>
        private void WritePacket(BluetoothGattCharacteristic brspRx)
        {
            if (!Gatt.WriteCharacteristic(brspRx))
            {
                _log.Trace("SendPacket write failure");
                // give it a chance to try again
                Thread.Sleep(100);
                if (!Gatt.WriteCharacteristic(brspRx))
                {
                    IsSendingPacket = false;
                }
            }
        }

        /// <summary>
        /// The only receiver of GATT events for one connection. It drives a numbered init sequence
        /// through the completion callbacks: each completed descriptor write, characteristic read
        /// or characteristic change moves one step forward until _initState reaches _initStepCount.
        /// </summary>
        public class BrspCallback : BluetoothGattCallback
        {
            private BluetoothManager _manager;
            private BrspAndroid _brsp;
            private BluetoothDevice _device;

            /// <summary>
            /// Counts init steps already started by NextInitStep: 0 after InitStep1, 1 after the TX
            /// indication setup, 2 after the info read, and 3 once data mode has been requested.
            /// </summary>
            private int _initState;
            private bool _isClosing;
            private bool _firstDisconnect = true;
            
            private int _initStepCount = 3;

            SystemLog _log = new SystemLog(typeof(BrspCallback));
            /// <summary>
            /// Set when Connect creates the callback; the logs report the milliseconds elapsed
            /// since then.
            /// </summary>
            DateTime _startConnecting = DateTime.Now;
            public BrspCallback(BrspAndroid brsp, BluetoothManager manager, BluetoothDevice device)
            {
                _manager = manager;
                _brsp = brsp;
                _device = device;
            }

            // closes or reopens brsp
            public void Close()
            {
                // After this, OnConnectionStateChange and OnCharacteristicChanged find _brsp null
                // and return early.
                _manager = null;
                _brsp = null;
                _device = null;
            }

            public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, Android.Bluetooth.ProfileState profileState)
            {
                try
                {
                    // If the BrspAndroid has been closed, this callback only logs the event and
                    // ignores it.
                    base.OnConnectionStateChange(gatt, status, profileState);

                    if (_brsp == null)
                    {
                        // this gets called after trying to reconnect after someone pressed the physical button while powering up
                        // so our object closed. no big deal, just don't crash. what happens is instead of connecting the second time
                        // callbacks come as if disconnecting. I'm going to let that go for now.
                        _log.Trace("OnConnectionStateChange BRSP null and ProfileState:" + profileState);
                        return;
                    }

                    // The switch below uses the state reported by BluetoothManager, not the
                    // profileState argument passed to this callback.
                    Android.Bluetooth.ProfileState connectionState = _brsp.ConnectionState;

                    // this is due to a bug on android where sometimes a connected state arrives after a disconnect sent.
                    if (_isClosing && connectionState == ProfileState.Connected)
                    {
                        _isClosing = false;

                        String error = "Internal Gatt Connection State changed to BluetoothGatt.STATE_CONNECTED after " +
                            "a disconnect sent. Bluetooth may have become unstable!";
                        _log.Error(error);
                        return;
                    }

                    switch (connectionState)
                    {
                        // Connecting and Disconnecting are only logged; they change no state.
                        case ProfileState.Connecting:
                            _log.Trace("OnConnectionStateChange CONNECTING!");
                            break;

                        case ProfileState.Connected:
                            // delay the service discovery on this thread to give it a chance to clear
                            Thread.Sleep(1200);
                            _log.Trace("OnConnectionStateChange CONNECTED!, time: " + (DateTime.Now - _startConnecting).TotalMilliseconds + "start discovering services");
                            // Service discovery answers in OnServicesDiscovered, which starts the
                            // init chain.
                            _brsp?.Gatt?.DiscoverServices();
                            break;

                        case ProfileState.Disconnecting:
                            _log.Trace("OnConnectionStateChange DISCONNECTING!");
                            break;

                        case ProfileState.Disconnected:
                            try
                            {
                                _log.Trace("OnConnectionStateChange DISCONNECTED!");
                                if (_brsp.Gatt != null && Build.VERSION.SdkInt >= BuildVersionCodes.N)
                                {
                                    _log.Trace("OnConnectionStateChange DISCONNECTED!, disconnect / close Gatt");
                                    // Closing and clearing Gatt makes ConnectionState report
                                    // Disconnected, and the next Connect gets a new GATT object
                                    // from ConnectGatt.
                                    _brsp.Gatt.Close();
                                    _brsp.Gatt = null;
                                }

                                if (_brsp != null && _brsp.Gatt != null)
                                {
                                    _log.Trace("OnConnectionStateChange DISCONNECTED!, disconnect / close Gatt");
                                    _brsp.Gatt.Close();
                                    _brsp.Gatt = null;
                                }

                                // Lets the base Brsp react to the lost link once the GATT object
                                // has been released.
                                _brsp?.OnProfileStateDisconnected();
                            }
                            catch (Exception e)
                            {
                                _log.Warning("Error when disconnecting: ", e);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _log.Error("OnConnectionStateChange EXCEPTION", e);
                }

            }

            public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
            {
                _log.Trace("OnServicesDiscovered status:" + status + " time: " + (DateTime.Now - _startConnecting).TotalMilliseconds);

                base.OnServicesDiscovered(gatt, status);
                // On any other status no init step is started, so the connection never reaches
                // Ready.
                if (status == GattStatus.Success)
                {
                    IList<BluetoothGattService> supportedServices = _brsp?.Gatt.Services;
                    _log.Trace("OnServicesDiscovered: services count: " + supportedServices.Count);
                    foreach(BluetoothGattService service in supportedServices)
                    {
                        _log.Trace("onServicesDiscovered: service uuid " + service.Uuid);
                    }
                    // some of this code is me reverse engineering and trying things. after
                    // doing the first call, next step is get of brsp info and then mode info and
                    // then put it in data mode.
                    InitStep1(gatt);
                }
            }

            public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus gattStatus)
            {
                _log.Trace("OnCharacteristicRead:" + characteristic.Uuid + " status:" + gattStatus);
                // While _initState is 2 this read is the info read from step 2, so advancing here
                // starts step 3, the data mode write.
                if (_initState < _initStepCount )
                {
                    NextInitStep();
                    // if we do anything with the return from this initialization step it must happen before NextInitStep,
                    // since OnCharacteristicWrite with cause a render
                }
                else
                {
                    if (characteristic.Uuid.Equals(InfoCharacteristicId.ToUUID()))
                    {
                        // After init, the byte at offset 1 of the info characteristic is logged as
                        // the security level.
                        int level = characteristic.GetIntValue(GattFormat.Uint8, 1).IntValue();

                        _log.Trace("Current BRSP Security Level set to: " + level );
                    }
                }

                base.OnCharacteristicRead(gatt, characteristic, gattStatus);
            }

            public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
            {
                base.OnCharacteristicWrite(gatt, characteristic, status);
                // The data mode write from step 3 arrives here with _initState already at 3, so it
                // does not advance the chain; it reaches the Mode branch below instead.
                if ( _initState < _initStepCount )
                {
                    NextInitStep();
                }

                // Each completed RX write clears the in-flight flag and calls SendPacket again, so
                // queued output goes out packet by packet without another WriteAsync call.
                if (characteristic.Uuid.Equals(RxCharacteristicId.ToUUID()))
                {
                    // notify if sending state changes
                    if ((status == GattStatus.Success) && _brsp.IsEmpty)
                    {
                        _brsp.OnSendingStateChanged(_brsp.IsEmpty);
                    }
                    _brsp.IsSendingPacket = false;
                    _brsp.SendPacket();
                }
                if (characteristic.Uuid.Equals(ModeCharacteristicId.ToUUID()))
                {
                    // Reads back the mode byte that was written. A confirmed write is what sets
                    // State to Ready, both at the end of init and after a later SetMode.
                    BrspModeEnum mode = (BrspModeEnum)characteristic.GetIntValue(GattFormat.Uint8, 0).IntValue();

                    _log.Trace("Mode changed:" + mode);

                    _brsp.OnModeChanged(mode);

                    if (_brsp.State != BrspStateEnum.Ready)
                    {
                        _brsp.OnStateChanged(BrspStateEnum.Ready);
                    }
                }
            }

            public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
            {
                if (_brsp == null)
                {
                    _log.Trace("OnCharacteristicChanged : BRSP null");
                    return;
                }

                // During init any characteristic change also moves the chain forward, including an
                // RTS indication that arrives while the steps are still running.
                if (_initState < _initStepCount)
                {
                    _log.Trace("OnCharacteristicChanged : initing " + characteristic.Uuid + ", time: " + (DateTime.Now - _startConnecting).TotalMilliseconds);
                    NextInitStep();
                }
                else
                {
                    if (characteristic.Uuid.Equals(TxCharacteristicId.ToUUID()))
                    {
                        // Each TX change carries one chunk of incoming data; it is decoded byte
                        // for byte as ASCII and passed on without waiting for any framing.
                        byte[] bytes = characteristic.GetValue();
                        var str = System.Text.Encoding.ASCII.GetString(bytes);

                        _brsp.OnDataReceived(str);
                    }
                    else if (characteristic.Uuid.Equals(RtsCharacteristicId.ToUUID()))
                    {
                        // Storing the new RTS value and calling SendPacket resumes a paused send
                        // when the value returns to 0; while it stays nonzero, SendPacket returns
                        // without writing.
                        _brsp.LastRTS = characteristic.GetIntValue(GattFormat.Sint8, 0).IntValue();

                        _brsp.SendPacket();
                    }
                }

                base.OnCharacteristicChanged(gatt, characteristic);
            }

            public override void OnDescriptorRead(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
            {
                _log.Trace("OnDescriptorRead : " + descriptor.Uuid + ", time: " + (DateTime.Now - _startConnecting).TotalMilliseconds);
                // Each descriptor read or write finishing moves the chain forward: the RTS
                // descriptor write from InitStep1 leads to step 1, and the TX descriptor write
                // from step 1 leads to step 2.
                NextInitStep();
                base.OnDescriptorRead(gatt, descriptor, status);
            }

            public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
            {
                _log.Trace("OnDescriptorWrite : " + descriptor.Uuid + "status: " + (int)status + ", time: " + (DateTime.Now - _startConnecting).TotalMilliseconds);
                NextInitStep();
                base.OnDescriptorWrite(gatt, descriptor, status);
            }

            public override void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status)
            {
                base.OnReliableWriteCompleted(gatt, status);
            }

            public override void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status)
            {
                // On success the RSSI is passed on and the base call is skipped. Failure raises
                // OnError, and any other status only reaches the base implementation.
                if (status == GattStatus.Success)
                {
                    _brsp.OnRSSIChanged(rssi);
                    return;
                }
                else if (status == GattStatus.Failure)
                {
                    _brsp.OnError("Error occurred trying to retrieve RSSI");
                }
                base.OnReadRemoteRssi(gatt, rssi, status);
            }

            /// <summary>
            /// Sets up RTS first, so flow control is running before TX data can arrive. When the
            /// service is missing, OnConnectFailed is raised. When the RTS characteristic or its
            /// descriptor is missing, no write is issued, so no callback follows and the chain does
            /// not advance.
            /// </summary>
            private void InitStep1(BluetoothGatt gatt)
            {
                BluetoothGattService service = gatt.GetService(BrspServiceId.ToUUID());
                if (service != null)
                {
                    BluetoothGattCharacteristic characteristic = service.GetCharacteristic(RtsCharacteristicId.ToUUID());
                    if (characteristic != null)
                    {
                        _log.Trace("OnServicesDiscovered, enable RTS characteristic notification: " + RtsCharacteristicId.ToUUID()
                            + ", time: " + (DateTime.Now - _startConnecting).TotalMilliseconds);

                        _brsp.Gatt.SetCharacteristicNotification(characteristic, true);

                        BluetoothGattDescriptor notificationDescriptor =
                            characteristic.GetDescriptor(NotificationDescriptorCharacteristicId.ToUUID());

                        if (notificationDescriptor != null)
                        {
                            _log.Trace("OnServicesDiscovered, notificationDescriptor enable indication value , time: " + (DateTime.Now - _startConnecting).TotalMilliseconds);

                            // The client configuration descriptor is given the indication value,
                            // not the notification value, so the peripheral sends acknowledged
                            // indications.
                            notificationDescriptor.SetValue(
                                Android.Bluetooth.BluetoothGattDescriptor.EnableIndicationValue.ToArray());

                            gatt.WriteDescriptor(notificationDescriptor);
                        }
                    }
                }
                else
                {
                    _log.Trace("Can't locate the BRSP service, FAIL connect.");
                    _brsp?.OnConnectFailed();
                }
            }

            private void NextInitStep()
            {
                // Calls that arrive after the link has dropped return here without changing
                // _initState, so a later callback cannot resume an old sequence.
                if (_brsp.ConnectionState == ProfileState.Disconnected)
                {
                    // this happens when someone presses the button on device and we're initializing
                    _log.Trace("NextInitStep : profile state is disconnected.");
                    return;
                }

                if (_initState > _initStepCount)
                {
                    // shouldn't happen currently, could need attention at some point.
                    return;
                }

                // The counter is raised before Gatt and the service are checked, so an early
                // return below still counts as a step taken.
                _initState++;

                BluetoothGatt gatt = _brsp.Gatt;
                if (gatt == null)
                {
                    _log.Trace("NextInitStep " + _initState + " GATT is null!");
                    return;
                }

                BluetoothGattService service = gatt.GetService(BrspServiceId.ToUUID());
                if (service == null)
                {
                    return;
                }

                // Example: after InitStep1 the RTS descriptor write raises _initState from 0 to 1
                // (TX indications). The TX descriptor write raises it to 2 (info read). The info
                // read raises it to 3 (data mode).
                switch (_initState)
                {
                    case 1:
                        _log.Trace("NextInitStep " + _initState + " set TX characteristic notification, time: " + (DateTime.Now - _startConnecting).TotalMilliseconds);

                        BluetoothGattCharacteristic brspTx = service.GetCharacteristic(TxCharacteristicId.ToUUID());
                        if (brspTx == null)
                        {
                            _log.Trace("NextInitStep " + _initState + " TX is null!!!!");
                            return;
                        }

                        gatt.SetCharacteristicNotification(brspTx, true);

                        BluetoothGattDescriptor notificationDescriptor = brspTx.GetDescriptor(NotificationDescriptorCharacteristicId.ToUUID());

                        notificationDescriptor.SetValue(
                            Android.Bluetooth.BluetoothGattDescriptor.EnableIndicationValue.ToArray());

                        _log.Trace("NextInitStep " + _initState + " write TX descriptor, time: " + (DateTime.Now - _startConnecting).TotalMilliseconds);
                        if (!gatt.WriteDescriptor(notificationDescriptor))
                        {
                            _log.Trace("NextInitStep WriteDescriptor tx failed");
                        }
                        break;

                    case 2:
                        _log.Trace("NextInitStep " + _initState + " read info characteristic, time: " + (DateTime.Now - _startConnecting).TotalMilliseconds);
                        BluetoothGattCharacteristic brspInfo = service.GetCharacteristic(InfoCharacteristicId.ToUUID());
                        gatt.ReadCharacteristic(brspInfo);
                        break;

                    case 3:
                        _log.Trace("NextInitStep data mode!, time: " + (DateTime.Now - _startConnecting).TotalMilliseconds);
                        // Goes through SetMode, so in MainThread mode the mode write is posted to
                        // the UI context, like a mode change requested by the user.
                        _brsp.SetMode(BrspModeEnum.Data);
                        break;
                    default:
                        _log.Trace("NextInitStep " + _initState + " UNKNOWN INIT STEP");
                        break;
                }
            }
        }
    }
}
