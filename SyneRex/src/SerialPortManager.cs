/*
 * Talks to a microcontroller over a 115200-baud serial port using frames made of 55 AA, a type
 * byte, a length byte, a body and a CRC16 sent low byte first. Serial_DataReceived appends
 * incoming bytes to _rxBuffer, and ParseBuffer cuts out checked frames for DispatchFrame.
 * DispatchFrame either completes a pending SendCommandSync (through _waitingCmd, the ACK and
 * RESULT events and the stored result) or raises the public events, each in a plain form and a
 * ChannelID-tagged form. AutoConnect tries every listed port and runs the discovery and claim
 * exchange or a plain 0x01 handshake. It then starts a heartbeat timer whose timeout triggers
 * HandleDisconnect and a background reconnect loop.
 */
using SyneRex.Hardware;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using Timer = System.Threading.Timer;
namespace SyneRex
{
    public class SerialPortManager
    {
        /// <summary>
        /// Marks that no synchronous command is pending; ACK and RESULT frames are matched against
        /// _waitingCmd by plain equality.
        /// </summary>
        private const byte NO_WAITING_CMD = 0xFF;
        /// <summary>
        /// Auto-connect timing: each opened port waits 1200 ms before its buffers are cleared and
        /// probed, a failed handshake waits 350 ms before the next try, and at most 2 plain 0x01
        /// handshakes follow a failed discovery.
        /// </summary>
        private const int AUTO_CONNECT_PORT_STABILIZE_MS = 1200;
        private const int AUTO_CONNECT_RETRY_DELAY_MS = 350;
        private const int AUTO_CONNECT_MAX_HANDSHAKE_ATTEMPTS = 2;
        /// <summary>
        /// Checks applied to the discovery and claim results in TryDiscoverAndClaimPort: the
        /// expected version byte, the exact payload sizes, and the exclusive upper bound for
        /// reported UART indexes (0 to 4).
        /// </summary>
        private const byte PORT_DISCOVERY_VERSION = 1;
        private const int PORT_DISCOVERY_RESPONSE_LENGTH = 22;
        private const int PORT_CLAIM_PARAMETER_LENGTH = 24;
        private const int MCU_UART_PORT_COUNT = 5;

        /// <summary>
        /// The two bytes that open every frame in both directions; ParseBuffer skips input one byte
        /// at a time until it finds this pair.
        /// </summary>
        public const byte HEADER1 = 0x55;
        public const byte HEADER2 = 0xAA;

        private readonly SerialPort _serialPort;
        private SerialLogger _log = new SerialLogger("log.txt");
        /// <summary>
        /// Number of valid bytes at the start of _rxBuffer, which after each parse holds only an
        /// incomplete frame or noise.
        /// </summary>
        private int _rxCount;

        /// <summary>
        /// Created by the first successful AutoConnect and never replaced; ticks keep firing after
        /// a disconnect and simply return while not connected.
        /// </summary>
        private Timer _heartbeatTimer;

        private string _lastSuccessfulPortName;
        /// <summary>
        /// Keeps HandleDisconnect from starting a second reconnect while one is queued or running;
        /// cleared when that attempt ends.
        /// </summary>
        private bool _reconnectInProgress;
        /// <summary>
        /// Int flags flipped with Interlocked.CompareExchange: one stops AutoConnect calls from
        /// overlapping, the other lets only one reconnect loop run.
        /// </summary>
        private int _autoConnectCallActive;
        private int _autoReconnectLoopActive;
        /// <summary>
        /// Set only while TryOpenPortForAutoConnect calls OpenPort, so ports that fail to open
        /// during probing are logged to OnComLog without raising OnError.
        /// </summary>
        private bool _suppressOpenPortErrorEvents;

        public int ChannelID { get; }
        public string Name { get; set; }

        public bool IsConnected { get; private set; }
        public bool IsPortOpen => _serialPort != null && _serialPort.IsOpen;

        public RESULT_STATUS LastResultStatus => _lastResult;

        /// <summary>
        /// Command byte that marks a type 0x04 frame as a heartbeat; it defaults to 0, and other
        /// 0x04 frames go to OnFrameReceived.
        /// </summary>
        public byte HeartbeatCommand { get; set; }
        /// <summary>
        /// How long the link may go without a heartbeat before HeartbeatTick declares it lost.
        /// HeartbeatCheckInterval is read only when the timer is first created.
        /// </summary>
        public TimeSpan HeartbeatTimeout { get; set; } = TimeSpan.FromSeconds(3);
        public TimeSpan HeartbeatCheckInterval { get; set; } = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Reason the latest SendCommandSync failed, or empty after a success;
        /// TryDiscoverAndClaimPort also writes its own validation messages here.
        /// </summary>
        public string LastSyncError { get; private set; } = string.Empty;

        /// <summary>
        /// When false, a heartbeat loss still raises OnDisconnected but no reconnect is queued, and
        /// a failed AutoConnect does not start the retry loop.
        /// </summary>
        public bool AutoReconnectEnabled { get; set; } = true;

        /// <summary>
        /// Each event has a plain form and an Ex form that adds ChannelID, so one handler can serve
        /// several managers; both forms are raised for the same occurrence.
        /// </summary>
        public event Action<byte[]> OnFrameReceived;
        public event Action<int, byte[]> OnFrameReceivedEx;
        public event Action<byte[]> OnHeartbeat;
        public event Action<int, byte[]> OnHeartbeatEx;

        public event Action<byte, RESULT_STATUS, byte[]> OnCommandResult;
        public event Action<int, byte, RESULT_STATUS, byte[]> OnCommandResultEx;
        public event Action<byte, byte[]> OnCommandFromMcu;
        public event Action<int, byte, byte[]> OnCommandFromMcuEx;

        public event Action<string> OnConnected;
        public event Action<int, string> OnConnectedEx;
        public event Action OnDisconnected;
        public event Action<int> OnDisconnectedEx;
        public event Action<string> OnError;
        public event Action<int, string> OnErrorEx;

        public event Action<string> OnComLog;

        public SerialPortManager()
            : this(0, null)
        {
        }

        public SerialPortManager(int channelID, string name = null)
        {
            ChannelID = channelID;
            Name = name;
            // Port settings are fixed at 115200 baud, 8 data bits, no parity and one stop bit;
            // only the port name changes, in OpenPort.
            _serialPort = new SerialPort
            {
                BaudRate = 115200,
                Parity = Parity.None,
                DataBits = 8,
                StopBits = StopBits.One
            };
        }

        /// <summary>
        /// Signaled by DispatchFrame when the ACK (type 0x02) or the RESULT (type 0x03) for
        /// _waitingCmd arrives; SendCommandSyncCore resets both before sending.
        /// </summary>
        private ManualResetEventSlim _ackEvent = new ManualResetEventSlim(false);
        private ManualResetEventSlim _resultEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Status, ACK and payload of the most recent matched reply; written on the receive thread
        /// and read by the waiting sender after its event is signaled.
        /// </summary>
        private RESULT_STATUS _lastResult = RESULT_STATUS.RES_FAIL;
        private ACK_STATUS _lastAckStatus = ACK_STATUS.ACK_INVALID;
        /// <summary>
        /// Command byte that SendCommandSyncCore is waiting on; reset to NO_WAITING_CMD on every
        /// exit path, so later replies are not matched to a finished call.
        /// </summary>
        private byte _waitingCmd = NO_WAITING_CMD;

        private byte[] _lastResultPayload = Array.Empty<byte>();
        /// <summary>
        /// _sync serializes writes with opening and closing the port, _rxSync guards the receive
        /// buffer and parsing, and _syncCommandLock lets only one request/reply exchange run at a
        /// time.
        /// </summary>
        private readonly object _sync = new object();
        private readonly object _rxSync = new object();
        private readonly object _syncCommandLock = new object();
        /// <summary>
        /// Holds received bytes until complete frames can be cut out; at 8192 bytes it is well
        /// above the largest frame of 4 + 255 + 2 = 261 bytes.
        /// </summary>
        private readonly byte[] _rxBuffer = new byte[8192];
        private readonly Queue<byte[]> _frameQueue = new Queue<byte[]>();
        private readonly AutoResetEvent _frameArrived = new AutoResetEvent(false);
        private readonly ManualResetEventSlim _handshakeEvent = new ManualResetEventSlim(false);
        /// <summary>
        /// UTC time of the last heartbeat frame; it is MinValue after a reset until AutoConnectCore
        /// or a heartbeat sets it.
        /// </summary>
        private DateTime _lastHeartbeatUtc = DateTime.MinValue;

        /// <summary>
        /// Sends cmd with param as a type 0x01 frame and blocks until the MCU ACKs it and then
        /// returns an OK RESULT. Each wait lasts up to timeout ms, so the worst case is about twice
        /// timeout. Returns false with LastSyncError set otherwise; after a success the reply body
        /// is available through GetLastResultPayloadSnapshot.
        /// </summary>
        public bool SendCommandSync(byte cmd, byte[] param, int timeout = 1000)
        {
            lock (_syncCommandLock)
            {
                return SendCommandSyncCore(cmd, param, timeout);
            }
        }

        private bool SendCommandSyncCore(byte cmd, byte[] param, int timeout)
        {
            LastSyncError = string.Empty;
            if (_serialPort == null)
            {
                _log.Log("null", "port null");
                LastSyncError = "串口对象为空";
                _waitingCmd = NO_WAITING_CMD;
                return false;
            }

            if (!_serialPort.IsOpen)
            {
                _log.Log("Sync port not open", " ");
                LastSyncError = "串口未打开";
                _waitingCmd = NO_WAITING_CMD;
                return false;
            }

            byte[] data;

            // The body is the command byte followed by the parameters; for example cmd 0x06 with 8
            // parameter bytes gives a 9-byte body and a 15-byte frame.
            if (param == null)
            {
                data = new byte[] { cmd };
            }
            else
            {
                data = new byte[param.Length + 1];
                data[0] = cmd;
                Array.Copy(param, 0, data, 1, param.Length);
            }

            // Set before sending, so an ACK that arrives before Wait starts is already matched and
            // latches the event.
            _waitingCmd = cmd;

            _ackEvent.Reset();
            _resultEvent.Reset();

            // Cleared before sending, so a result left over from an earlier command cannot be read
            // as this one's.
            _lastResult = RESULT_STATUS.RES_FAIL;
            _lastResultPayload = Array.Empty<byte>();

            bool sentOk = SendCommand(0x01, data);

            DateTime start = DateTime.Now;

            if (!sentOk)
            {
                _log.Log("SendCommand return not Ok", "");
                LastSyncError = "发送命令失败";
                _waitingCmd = NO_WAITING_CMD;
                return false;
            }

            // Wait returns false when timeout ms pass without a Set. The ACK must come first, and
            // the RESULT then gets its own full timeout.
            if (!_ackEvent.Wait(timeout))
            {
                DateTime endTime = DateTime.Now;

                _log.Log(
                    "TIME",
                    $"WAIT ACK COST={(endTime - start).TotalMilliseconds}ms"
                );
                LastSyncError = $"等待ACK超时({timeout}ms)";

                _waitingCmd = NO_WAITING_CMD;

                return false;
            }

            // An ACK that arrives but reports anything other than ACK_OK fails the call without
            // waiting for a RESULT.
            if (_lastAckStatus != ACK_STATUS.ACK_OK)
            {
                _log.Log("Ack Not Ok: " + _lastAckStatus.ToString(), "");
                LastSyncError = $"ACK={_lastAckStatus}";

                _waitingCmd = NO_WAITING_CMD;

                return false;
            }
            else
            {
                _log.Log("Ack Ok", "");
            }

            if (!_resultEvent.Wait(timeout))
            {
                _log.Log("Result Time out", "");
                LastSyncError = $"等待RESULT超时({timeout}ms)";

                _waitingCmd = NO_WAITING_CMD;

                return false;
            }

            if (_lastResult != RESULT_STATUS.RES_OK)
            {
                _log.Log("Result Not Ok: " + _lastResult.ToString(), "");
                LastSyncError = $"RESULT={_lastResult}";

                _waitingCmd = NO_WAITING_CMD;

                return false;
            }
            else
            {
                _log.Log("Result Ok", "");
            }

            // After a success the thread sleeps while _waitingCmd still names this command, so
            // late ACK or RESULT frames for it are matched instead of being logged as mismatches;
            // the events are then cleared.
            int drainMs = GetPostCommandDrainDelayMs(cmd);
            if (drainMs > 0)
            {
                Thread.Sleep(drainMs);
                _ackEvent.Reset();
                _resultEvent.Reset();
            }

            _waitingCmd = NO_WAITING_CMD;

            return true;
        }

        /// <summary>
        /// Settle time after a successful synchronous command: 150 ms for 0x01, 80 ms for 0x03, and
        /// 20 ms for every other command.
        /// </summary>
        private static int GetPostCommandDrainDelayMs(byte cmd)
        {
            return cmd switch
            {
                0x01 => 150,
                0x03 => 80,
                _ => 20
            };
        }

        public string[] GetAvailablePorts()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Closes any open port, applies the new name, raises DTR and RTS, clears receive and
        /// connection state, attaches the receive handler once, then opens the port and empties
        /// both driver buffers. Returns false on any exception, and raises OnError unless
        /// auto-connect is probing.
        /// </summary>
        public bool OpenPort(string portName)
        {
            try
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.DataReceived -= Serial_DataReceived;
                    _serialPort.Close();
                }

                lock (_sync)
                {
                    _serialPort.PortName = portName;
                    _serialPort.DtrEnable = true;
                    _serialPort.RtsEnable = true;

                    // Clears partial bytes and sets IsConnected to false, so a newly opened port
                    // stays unconnected until a handshake succeeds.
                    ResetState_NoEvent();

                    // Removing the handler before adding it keeps exactly one subscription when
                    // OpenPort runs repeatedly.
                    _serialPort.DataReceived -= Serial_DataReceived;
                    _serialPort.DataReceived += Serial_DataReceived;

                    _serialPort.Open();
                    // Drops any bytes already sitting in the driver buffers at open.
                    _serialPort.DiscardInBuffer();
                    _serialPort.DiscardOutBuffer();
                }

                RaiseComLog($"OPEN {portName} OK");
                return true;
            }
            catch (Exception ex)
            {
                RaiseComLog($"OPEN {portName} FAIL: {ex.Message}");
                if (!_suppressOpenPortErrorEvents)
                {
                    RaiseError(ex.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Resets state and detaches the handler under _sync, then closes the port after releasing
        /// the lock. OnDisconnected is raised even if the port was not open.
        /// </summary>
        public void ClosePort()
        {
            SerialPort portToClose = null;
            try
            {
                lock (_sync)
                {
                    ResetState_NoEvent();

                    if (_serialPort != null)
                    {
                        _serialPort.DataReceived -= Serial_DataReceived;
                        portToClose = _serialPort;
                    }
                }

                if (portToClose != null && portToClose.IsOpen)
                {
                    portToClose.Close();
                }

                RaiseDisconnected();
            }
            catch (Exception ex)
            {
                RaiseError(ex.Message);
            }
        }

        /// <summary>
        /// Builds and writes one frame: 55 AA, type, body length, body, then the CRC16 of type,
        /// length and body, low byte first. For a 1-byte body the frame is 7 bytes and the CRC
        /// covers frame[2..4]. Returns false without an event when the port is closed, and raises
        /// OnError when the write throws.
        /// </summary>
        public bool SendCommand(byte type, byte[] data)
        {
            if (data == null) data = Array.Empty<byte>();

            try
            {
                lock (_sync)
                {
                    if (!_serialPort.IsOpen) return false;

                    byte[] frame = new byte[4 + data.Length + 2];

                    frame[0] = HEADER1;
                    frame[1] = HEADER2;
                    frame[2] = type;
                    frame[3] = (byte)data.Length;

                    if (data.Length > 0)
                        Array.Copy(data, 0, frame, 4, data.Length);

                    // The CRC starts at offset 2, so the header is excluded; a length of 2 + body
                    // covers the type and length bytes plus the body.
                    ushort crc = CRC16(frame, 2, 2 + data.Length);
                    frame[4 + data.Length] = (byte)(crc & 0xFF);
                    frame[5 + data.Length] = (byte)(crc >> 8);

                    _serialPort.Write(frame, 0, frame.Length);
                    _log.LogHex("TX-", frame);
                    RaiseComLog($"TX type=0x{type:X2} len={data.Length}");

                    return true;
                }
            }
            catch (Exception ex)
            {
                RaiseError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs on the serial port's event thread. It reads what is available, then appends it to
        /// _rxBuffer and parses under _rxSync, so all frame events are raised on this thread while
        /// that lock is held.
        /// </summary>
        private void Serial_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                int n = _serialPort.BytesToRead;

                if (n <= 0) return;

                byte[] temp = new byte[n];
                // Read can return fewer bytes than BytesToRead reported; only those are kept.
                n = _serialPort.Read(temp, 0, n);
                Array.Resize(ref temp, n);
                _log.LogHex("RX-", temp);
                RaiseComLog($"RX bytes={n}");

                lock (_rxSync)
                {
                    // When the new chunk would not fit, the buffered bytes are discarded and the
                    // chunk is stored from the start of the buffer.
                    if (_rxCount + n > _rxBuffer.Length)
                    {
                        _rxCount = 0;
                    }

                    Array.Copy(temp, 0, _rxBuffer, _rxCount, n);
                    _rxCount += n;

                    ParseBuffer();
                }
            }
            catch (Exception ex)
            {
                _log.Log("RX EX", ex.ToString());
                RaiseError(ex.Message);
            }
        }

        /// <summary>
        /// Scans _rxBuffer from the start for 55 AA, skipping one byte at a time otherwise, and
        /// needs at least 6 bytes (header, type, length, CRC) before it checks a frame. A partial
        /// frame stops the scan; a complete one is CRC-checked and then dispatched or dropped. For
        /// example, 3 noise bytes followed by a 7-byte frame end the loop at offset 10, and any
        /// leftover bytes are moved to the front.
        /// </summary>
        private void ParseBuffer()
        {
            int offset = 0;

            while (_rxCount - offset >= 6)
            {
                if (_rxBuffer[offset] != HEADER1 || _rxBuffer[offset + 1] != HEADER2)
                {
                    offset++;
                    continue;
                }

                byte type = _rxBuffer[offset + 2];
                byte len = _rxBuffer[offset + 3];

                int total = 4 + len + 2;

                // The length byte says the frame is longer than what has arrived so far, so it is
                // kept for the next call.
                if (_rxCount - offset < total)
                    break;

                byte[] frame = new byte[total];
                Array.Copy(_rxBuffer, offset, frame, 0, total);

                ushort rcvCrc =
                    (ushort)(frame[total - 2] | (frame[total - 1] << 8));

                ushort calcCrc = CRC16(frame, 2, 2 + len);

                // An exception from a handler is logged with the frame in hex and reported through
                // OnError, and parsing continues with the next frame.
                if (rcvCrc == calcCrc)
                {
                    try
                    {
                        DispatchFrame(type, frame);
                    }
                    catch (Exception ex)
                    {
                        var hex = BitConverter.ToString(frame).Replace("-", " ");
                        var cmd = total > 4 ? frame[4] : (byte)0;

                        _log.Log("FRAME EX",
                            $"type=0x{type:X2}, len={len}, cmd=0x{cmd:X2}, frame={hex}, ex={ex}");
                        RaiseError(ex.Message);
                    }
                }
                else
                {
                    _log.Log("CRC Error",
                        $"Received CRC=0x{rcvCrc:X4}, Calculated CRC=0x{calcCrc:X4}");
                    RaiseError("CRC error frame dropped");
                }
                // Advances past the whole frame whether or not its CRC matched.
                offset += total;
            }
            if(offset>0)
            {
                int remain = _rxCount-offset;
                Array.Copy(_rxBuffer, offset, _rxBuffer, 0, remain);
                _rxCount = remain;
            }
        }
        /// <summary>
        /// Splits the body into a command byte (frame[4]) and a payload made of the remaining
        /// length - 1 bytes, then routes by type. 0x02 ACK and 0x03 RESULT carry a status in
        /// payload[0] and complete a matching SendCommandSync. 0x05 is an MCU-initiated command,
        /// 0x04 with HeartbeatCommand refreshes the heartbeat, and anything else goes to
        /// OnFrameReceived. Frames with an empty body are ignored.
        /// </summary>
        private void DispatchFrame(byte type, byte[] frame)
        {
            byte length = frame[0x03];
            if (length < 1) return;

            byte cmd = frame[0x04];
            int payloadLength = length - 1;

            byte[] payload = payloadLength > 0 ? new byte[payloadLength] : Array.Empty<byte>();
            if (payloadLength > 0)
                Array.Copy(frame, 5, payload, 0, payloadLength);

            if (type == 0x02)
            {
                if (payloadLength < 1) return;

                ACK_STATUS status = (ACK_STATUS)payload[0];

                // An ACK for any other command is only logged, and no event is raised.
                if (cmd == _waitingCmd)
                {
                    _lastAckStatus = status;
                    _ackEvent.Set();
                    return;
                }

                _log.Log("ACK mismatch", $"waiting={_waitingCmd:X2}, recv={cmd:X2}");
                return;
            }

            if (type == 0x03)
            {
                if (payloadLength < 1) return;

                RESULT_STATUS status = (RESULT_STATUS)payload[0];

                // The bytes after the status form the result payload; for example, a length of 4
                // gives cmd, status and a 2-byte result.
                byte[] resultPayload = payloadLength > 1
                    ? payload[1..]
                    : Array.Empty<byte>();

                if (cmd == _waitingCmd)
                {
                    _lastResult = status;
                    _lastResultPayload = resultPayload;
                    _resultEvent.Set();
                }
                else
                {
                    _log.Log("RESULT mismatch", $"waiting={_waitingCmd:X2}, recv={cmd:X2}");
                }

                // Result events are raised whether or not the result matched the pending command.
                OnCommandResult?.Invoke(cmd, status, resultPayload);
                OnCommandResultEx?.Invoke(ChannelID, cmd, status, resultPayload);
                return;
            }

            if (type == 0x05)
            {
                OnCommandFromMcu?.Invoke(cmd, payload);
                OnCommandFromMcuEx?.Invoke(ChannelID, cmd, payload);
                return;
            }

            if (type == 0x04 && cmd == HeartbeatCommand)
            {
                _lastHeartbeatUtc = DateTime.UtcNow;
                OnHeartbeat?.Invoke(payload);
                OnHeartbeatEx?.Invoke(ChannelID, payload);
                return;
            }

            OnFrameReceived?.Invoke(frame);
            OnFrameReceivedEx?.Invoke(ChannelID, frame);
        }


        /// <summary>
        /// Reads the field once, so the length check and the copy use the same array even if a new
        /// RESULT replaces it; the caller gets its own copy.
        /// </summary>
        public byte[] GetLastResultPayloadSnapshot()
        {
            byte[] snapshot = _lastResultPayload;
            if (snapshot.Length == 0)
            {
                return Array.Empty<byte>();
            }

            byte[] copy = new byte[snapshot.Length];

            Array.Copy(snapshot, copy, snapshot.Length);

            return copy;
        }

        /// <summary>
        /// Creates the timer only once; the first tick comes one interval after creation, which is
        /// 500 ms with the default.
        /// </summary>
        private void EnsureHeartbeatTimerStarted()
        {
            if (_heartbeatTimer != null) return;

            int ms = (int)HeartbeatCheckInterval.TotalMilliseconds;
            _heartbeatTimer = new Timer(_ => HeartbeatTick(), null, ms, ms);
        }

        /// <summary>
        /// Runs on a thread-pool timer thread. With the defaults it fires every 500 ms and calls
        /// HandleDisconnect once more than 3 s have passed since the last heartbeat, so a silent
        /// link is noticed within about 3.5 s.
        /// </summary>
        private void HeartbeatTick()
        {
            if (!IsPortOpen || !IsConnected) return;

            if (DateTime.UtcNow - _lastHeartbeatUtc > HeartbeatTimeout) HandleDisconnect();
        }

        /// <summary>
        /// Marks the link down and raises OnDisconnected. If auto-reconnect is on, it then waits 1
        /// s on a pool thread and calls AutoConnect with a 2000 ms timeout, and a failure there
        /// starts the retry loop in QueueAutoReconnect. The port stays open until AutoConnect
        /// reopens or closes it.
        /// </summary>
        private void HandleDisconnect()
        {
            if (_reconnectInProgress) return;

            _reconnectInProgress = true;

            IsConnected = false;

            RaiseDisconnected();

            if (!AutoReconnectEnabled)
            {
                _reconnectInProgress = false;
                return;
            }

            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    Thread.Sleep(1000);

                    AutoConnect(2000);
                }
                finally
                {
                    _reconnectInProgress = false;
                }
            });
        }

        /// <summary>
        /// Returns the current IsConnected instead of probing when another AutoConnect is already
        /// running. On failure it hands off to QueueAutoReconnect, which keeps retrying in the
        /// background while AutoReconnectEnabled is true.
        /// </summary>
        public bool AutoConnect(int timeout = 2000)
        {
            if (Interlocked.CompareExchange(ref _autoConnectCallActive, 1, 0) != 0)
            {
                return IsConnected;
            }

            bool connected;
            try
            {
                connected = AutoConnectCore(timeout);
            }
            finally
            {
                Interlocked.Exchange(ref _autoConnectCallActive, 0);
            }

            if (!connected)
            {
                QueueAutoReconnect();
            }

            return connected;
        }

        /// <summary>
        /// Tries every listed port in order and stops at the first that answers. Each opened port
        /// waits 1200 ms and has its buffers emptied. It is then identified by the discovery and
        /// claim exchange or, if that fails, by up to two 0x01 handshakes; a port that fails is
        /// closed before the next one is tried.
        /// </summary>
        private bool AutoConnectCore(int timeout)
        {
            string[] ports = GetAvailablePorts();

            foreach (string port in ports)
            {
                RaiseComLog("AUTO try " + port);
                if (!TryOpenPortForAutoConnect(port))
                {
                    continue;
                }

                Thread.Sleep(AUTO_CONNECT_PORT_STABILIZE_MS);
                try
                {
                    // Errors while discarding are ignored; the handshake that follows decides
                    // whether the port is usable.
                    if (_serialPort != null && _serialPort.IsOpen)
                    {
                        _serialPort.DiscardInBuffer();
                        _serialPort.DiscardOutBuffer();
                    }
                }
                catch
                {
                }

                bool identified = TryDiscoverAndClaimPort(timeout);
                for (int attempt = 0; !identified && attempt < AUTO_CONNECT_MAX_HANDSHAKE_ATTEMPTS; attempt++)
                {
                    // Handshake timeouts are at least 4000 ms on the first attempt and 3000 ms on
                    // the second; with timeout 2000 they are 4000 and 3000, and with timeout 5000
                    // both are 5000.
                    int sendTimeout = Math.Max(timeout, attempt == 0 ? 4000 : 3000);
                    if (SendCommandSync(0x01, null, sendTimeout))
                    {
                        identified = true;
                        break;
                    }
                    if (attempt + 1 < AUTO_CONNECT_MAX_HANDSHAKE_ATTEMPTS)
                    {
                        _log.Log("HS RETRY", $"port={port}, attempt={attempt + 2}");
                        RaiseComLog($"HS retry {port} attempt={attempt + 2}");
                        Thread.Sleep(AUTO_CONNECT_RETRY_DELAY_MS);
                    }
                }

                // The heartbeat time is set to now, so the first timer check does not see the
                // MinValue left by OpenPort and disconnect at once.
                if (identified)
                {
                    IsConnected = true;
                    _lastSuccessfulPortName = port;
                    _lastHeartbeatUtc = DateTime.UtcNow;

                    EnsureHeartbeatTimerStarted();
                    RaiseComLog("CONNECTED " + port);
                    RaiseConnected(port);
                    return true;
                }
                else
                {
                    RaiseComLog("AUTO close " + port + ": handshake failed");
                    // ClosePort also raises OnDisconnected for each rejected port.
                    ClosePort();
                }
            }

            RaiseComLog("AUTO failed: no machine responded");
            return false;
        }

        /// <summary>
        /// Starts at most one background loop, which retries AutoConnect every second until a
        /// connection is made or AutoReconnectEnabled is turned off. Failures inside that loop call
        /// back here but return at once, because the loop flag is still set.
        /// </summary>
        private void QueueAutoReconnect()
        {
            if (!AutoReconnectEnabled || IsConnected)
            {
                return;
            }

            if (Interlocked.CompareExchange(ref _autoReconnectLoopActive, 1, 0) != 0)
            {
                return;
            }

            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    while (AutoReconnectEnabled && !IsConnected)
                    {
                        Thread.Sleep(1000);
                        if (AutoConnect(2000))
                        {
                            return;
                        }
                    }
                }
                finally
                {
                    Interlocked.Exchange(ref _autoReconnectLoopActive, 0);
                }
            });
        }

        /// <summary>
        /// Two-step exchange that identifies the MCU and assigns its UARTs. Command 0x06 sends a
        /// 4-byte tag and a random nonce, and the 22-byte result must carry version 1, a UART index
        /// below 5 and the same nonce. Command 0x07 then sends another tag, the nonce, the
        /// challenge id from result bytes 6-9 and result bytes 10-21. It expects two different UART
        /// indexes back, the first equal to the one discovery reported.
        /// </summary>
        private bool TryDiscoverAndClaimPort(int timeout)
        {
            // NextInt64's upper bound is exclusive, so the nonce lies between 1 and uint.MaxValue
            // and is never zero.
            uint nonce = (uint)Random.Shared.NextInt64(1, uint.MaxValue + 1L);
            byte[] discoverParam = new byte[8];
            discoverParam[0] = (byte)'M';
            discoverParam[1] = (byte)'T';
            discoverParam[2] = (byte)'G';
            discoverParam[3] = (byte)'D';
            WriteUInt32Be(discoverParam, 4, nonce);

            // Both steps wait at least 2000 ms for the ACK and again for the RESULT.
            int discoveryTimeout = Math.Max(timeout, 2000);
            if (!SendCommandSync(0x06, discoverParam, discoveryTimeout))
            {
                return false;
            }

            byte[] discovery = GetLastResultPayloadSnapshot();
            if (discovery.Length != PORT_DISCOVERY_RESPONSE_LENGTH ||
                discovery[0] != PORT_DISCOVERY_VERSION ||
                discovery[1] >= MCU_UART_PORT_COUNT ||
                ReadUInt32Be(discovery, 2) != nonce)
            {
                LastSyncError = "Invalid MCU port discovery response";
                return false;
            }

            uint challengeId = ReadUInt32Be(discovery, 6);
            byte[] claimParam = new byte[PORT_CLAIM_PARAMETER_LENGTH];
            claimParam[0] = (byte)'M';
            claimParam[1] = (byte)'T';
            claimParam[2] = (byte)'G';
            claimParam[3] = (byte)'C';
            WriteUInt32Be(claimParam, 4, nonce);
            WriteUInt32Be(claimParam, 8, challengeId);
            // Claim layout: bytes 0-3 hold the tag, 4-7 the nonce, 8-11 the challenge id, and
            // 12-23 the 12 bytes copied from discovery offsets 10-21, which fills all 24 bytes.
            Array.Copy(discovery, 10, claimParam, 12, 12);

            if (!SendCommandSync(0x07, claimParam, discoveryTimeout))
            {
                return false;
            }

            byte[] claim = GetLastResultPayloadSnapshot();
            if (claim.Length != 2 ||
                claim[0] != discovery[1] ||
                claim[1] >= MCU_UART_PORT_COUNT ||
                claim[0] == claim[1])
            {
                LastSyncError = "Invalid MCU port claim response";
                return false;
            }

            RaiseComLog($"PORT claim MCU-UART={claim[0]}, trace-UART={claim[1]}");
            return true;
        }

        /// <summary>
        /// Reads four bytes most significant first, so bytes 01 02 03 04 give 0x01020304;
        /// WriteUInt32Be is its inverse.
        /// </summary>
        private static uint ReadUInt32Be(byte[] data, int offset)
        {
            return ((uint)data[offset] << 24) |
                   ((uint)data[offset + 1] << 16) |
                   ((uint)data[offset + 2] << 8) |
                   data[offset + 3];
        }

        private static void WriteUInt32Be(byte[] data, int offset, uint value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        /// <summary>
        /// Suppresses OnError only for this OpenPort call, and clears the flag even if OpenPort
        /// throws.
        /// </summary>
        private bool TryOpenPortForAutoConnect(string portName)
        {
            _suppressOpenPortErrorEvents = true;
            try
            {
                return OpenPort(portName);
            }
            finally
            {
                _suppressOpenPortErrorEvents = false;
            }
        }

        /// <summary>
        /// Clears received bytes and connection state without raising any event; both callers hold
        /// _sync.
        /// </summary>
        private void ResetState_NoEvent()
        {
            _rxCount = 0;
            _frameQueue.Clear();
            _handshakeEvent.Reset();
            IsConnected = false;
            _lastHeartbeatUtc = DateTime.MinValue;
        }

        private void RaiseConnected(string port)
        {
            OnConnected?.Invoke(port);
            OnConnectedEx?.Invoke(ChannelID, port);
        }

        private void RaiseDisconnected()
        {
            OnDisconnected?.Invoke();
            OnDisconnectedEx?.Invoke(ChannelID);
        }

        private void RaiseError(string msg)
        {
            OnError?.Invoke(msg);
            OnErrorEx?.Invoke(ChannelID, msg);
        }

        private void RaiseComLog(string msg)
        {
            OnComLog?.Invoke(msg);
        }

        /// <summary>
        /// CRC-16 with initial value 0xFFFF and the reflected polynomial 0xA001, processing each
        /// byte's bits from the least significant, which matches CRC-16/MODBUS. Senders store the
        /// result low byte first.
        /// </summary>
        private ushort CRC16(byte[] data, int offset, int length)
        {
            ushort crc = 0xFFFF;

            for (int i = 0; i < length; i++)
            {
                crc ^= data[offset + i];

                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 0x0001) != 0)
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    else
                        crc >>= 1;
                }
            }

            return crc;
        }
    }
}
