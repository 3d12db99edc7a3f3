/*
 * Reads Benefit card frames from a serial port at 9600 baud, 8 data bits, no parity and one stop
 * bit, and broadcasts each valid card number as "sendBenefitCardScanResult". On DataReceived the
 * handler waits, looks for the start byte 0x02 and hands off to ReadData. ReadData checks the
 * "BEN" header and reads a four-digit length, the frame body and its trailing control byte.
 * GetString pulls out the ';'-separated fields. The frame is answered with 0x06 when
 * ComputeControlSum2 matches the control byte and with 0x15 otherwise, and read errors are also
 * answered with 0x15.
 */
using System;
using System.IO.Ports;
using System.Threading;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.SerialPort;
using Microsoft.AspNetCore.SignalR;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Benefit
{
    [Device(DeviceKind.BenefitCardReader, "BenefitReader", "Benefit reader", typeof(IBenefitCardReaderSettings))]
    public class BenefitReader : IPushDevice, IBenefitCardReader
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBenefitCardReaderSettings _settings;
        private readonly IHubContext _hubContext;
        private readonly IComPortInfoProvider _comPortInfoProvider;
        private readonly IDeviceMetadataProvider _deviceMetadataProvider;
        private readonly ISerialPortFactory _portFactory;
        private readonly ISerialPortMonitor _serialPortMonitor;
        private ISerialPort _serialPort;

        public BenefitReader(
            IBenefitCardReaderSettings settings,
            IHubContext hubContext,
            IComPortInfoProvider comPortInfoProvider,
            IDeviceMetadataProvider deviceMetadataProvider,
            ISerialPortFactory portFactory,
            ISerialPortMonitor serialPortMonitor)
        {
            _settings = settings;
            _hubContext = hubContext;
            _comPortInfoProvider = comPortInfoProvider;
            _deviceMetadataProvider = deviceMetadataProvider;
            _portFactory = portFactory;
            _serialPortMonitor = serialPortMonitor;
        }

        public void DoOnCardScan(bool isSuccess)
        {
        }

        /// <summary>
        /// Weights applied cyclically to frame bytes by ComputeControlSum2: byte 0 gets 1, byte 4
        /// gets 9, and byte 5 starts again at 1.
        /// </summary>
        private static readonly int[] ControlSumW = new[] { 1, 3, 5, 7, 9 };

        public bool Initialize()
        {
            Logger.Info("Benefit reader initialization.");
            var information = _comPortInfoProvider.GetInfoForDevice(_deviceMetadataProvider.GetMetadataFor(GetType()), _settings.ComPort, _settings.UseFixedPort);
            if (information == null)
            {
                Logger.Info("COMPortInfo is null. Cannot initialize BenefitReader");
                return false;
            }
            var port = _comPortInfoProvider.GetSerialPortFromName(information);
            try
            {
                Logger.Info("Opening port {0}", port);
                _serialPort = _portFactory.CreatePort(port, 9600, Parity.None, 8, StopBits.One);
                _serialPort.DataReceived += OnDataReceived;
                _serialPort.ErrorReceived += OnErrorReceived;
                _serialPort.Open();
                _serialPortMonitor.StartMonitoring(_serialPort);
                Logger.Info("Port {0} opened", port);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Cannot communicate with Benefit reader on port: {0}", port);
                // A port created before the failure is unhooked and disposed; if CreatePort itself
                // throws, there is nothing new to release.
                if (_serialPort != null)
                {
                    _serialPort.DataReceived -= OnDataReceived;
                    _serialPort.ErrorReceived -= OnErrorReceived;
                    _serialPort.Dispose();
                }
                return false;
            }
        }

        public void Dispose()
        {
            _serialPortMonitor?.Dispose();

            if (_serialPort != null)
            {
                _serialPort.DataReceived -= OnDataReceived;
                _serialPort.ErrorReceived -= OnErrorReceived;
            }
            _serialPort?.TryClose();
            _serialPort = null;
        }

        public void Push(object data)
        {
            using (LoggingManager.SetActionScope("Broadcast"))
            {
                // data must be a string or null, since any other type makes the cast throw.
                var result = new { CardNumber = (string)data };
                _hubContext.Clients.All.SendAsync("sendBenefitCardScanResult", result);
                Logger.Info("Wysłano skan karty benefit {0} do zarejestrowanych klientów", result.CardNumber);
            }
        }
        private void OnErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            using (LoggingManager.SetActionScope("ErrorReceived"))
            {
                Logger.Error("Error received: {0}", e.EventType);
            }
        }
        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            using (LoggingManager.SetActionScope("DataReceived"))
            {
                // Waits 200 ms so more of the frame is buffered for the byte reads that follow.
                // When the first byte is not 0x02, only that byte is consumed and the rest waits
                // for the next event.
                Thread.Sleep(200);
                try
                {
                    if (_serialPort.ReadByte() == 0x02)
                    {
                        ReadData();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to read data");
                    try
                    {
                        // Send NAK to reset the state of the device
                        _serialPort?.Write(new byte[] { 0x15 }, 0, 1);
                    }
                    catch (Exception ex2)
                    {
                        Logger.Error(ex2, "Failed to handle serial port read error");
                    }
                }
            }
        }
        private void ReadData()
        {
            var client = new BenefitClientData();
            // If the three bytes after 0x02 are not 'B', 'E', 'N', the method returns without
            // sending 0x06 or 0x15 and leaves the rest of the frame unread.
            var b0 = _serialPort.ReadByte();
            var b1 = _serialPort.ReadByte();
            var b = _serialPort.ReadByte();

            //verify format
            if (b0 != 'B' || b1 != 'E' || b != 'N')
                return;

            //datagram length
            var length = new System.Text.StringBuilder();
            length.Append((char)_serialPort.ReadByte()); //0
            length.Append((char)_serialPort.ReadByte()); //1
            length.Append((char)_serialPort.ReadByte()); //2
            length.Append((char)_serialPort.ReadByte()); //3

            // The length is four ASCII digits, so "0042" gives a 42-byte body; non-digits make
            // int.Parse throw, and the caller answers that with 0x15.
            var datagramLength = int.Parse(length.ToString());
            Logger.Info($"Dlugosc ramki danych: {datagramLength}");
            var buffer = new byte[datagramLength];

            // Datagram read
            _serialPort.Read(buffer, 0, datagramLength);

            Logger.Info("Odebrana ramka: " + System.Text.Encoding.GetEncoding(28592).GetString(buffer));

            // Fields come in this order: card number, name, date, service, TID and terminal serial
            // number; each GetString call starts just past the previous ';'.
            var current = GetString(buffer, 0);
            client.CardNumber = current.Item1;
            Logger.Info("CardNumber: " + current.Item1);

            current = GetString(buffer, current.Item2);
            // The last space-separated word becomes Name and the rest LastName; "AAA BB CC" gives
            // Name "CC" and LastName "AAA BB". Replace removes every " CC" occurrence, not only
            // the last.
            var temp = current.Item1.Split(' ');
            client.Name = temp[temp.Length - 1];
            client.LastName = current.Item1.Replace(" " + client.Name, string.Empty);
            Logger.Info("Name: " + current.Item1);

            current = GetString(buffer, current.Item2);
            Logger.Info("Date: " + current.Item1);

            current = GetString(buffer, current.Item2);
            Logger.Info("Service: " + current.Item1);

            current = GetString(buffer, current.Item2);
            Logger.Info("TID: " + current.Item1);

            // The last field is bounded by position instead of ';': it runs up to index
            // datagramLength - 2, leaving out the final two bytes.
            current = GetString(buffer, current.Item2, datagramLength - 2);
            Logger.Info("Terminal serial number: " + current.Item1);

            // The final body byte is the transmitted control value, compared as a number with the
            // computed sum.
            var csChecksum = buffer[buffer.Length - 1];
            Logger.Info($"Suma kontrolna: {csChecksum}");

            var csChecksumComputed = ComputeControlSum2(buffer);
            Logger.Info($"Wyliczona suma kontrolna: {csChecksumComputed}");

            // send ACK or NAK
            if (csChecksumComputed == csChecksum)
            {
                _serialPort.Write(new byte[] { 0x06 }, 0, 1);
                // An all-zero card number is acknowledged with 0x06 but not broadcast.
                if (!string.Equals(client.CardNumber, "00000000000", StringComparison.OrdinalIgnoreCase))
                {
                    Push(client.CardNumber);
                }
            }
            else
            {
                _serialPort.Write(new byte[] { 0x15 }, 0, 1);
            }
        }

        /// <summary>
        /// Returns the text from start up to the next ';' (or up to max, exclusive), decoded with
        /// code page 28592, and the index just past the stop position. For body "12;AB;", a start
        /// of 0 gives ("12", 3) and then a start of 3 gives ("AB", 6). With no ';' before the end,
        /// indexing past the buffer throws.
        /// </summary>
        private static Tuple<string, int> GetString(byte[] buffer, int start, int? max = null)
        {
            var i = 0;
            var count = 0;

            for (i = start; buffer[i] != ';' && !max.HasValue || max.HasValue && i < max; i++)
            {
                count++;
            }

            return new Tuple<string, int>(System.Text.Encoding.GetEncoding(28592).GetString(buffer, start, count), ++i);
        }

        /// <summary>
        /// Multiplies each byte except the last by its cyclic weight, keeping the running total
        /// modulo 97, then returns 98 minus it, so results lie in 2..98; a null or one-byte buffer
        /// gives -1. For body {1, 2, x}: step = 1*1 = 1, then (1 + 3*2) % 97 = 7, so the result is
        /// 98 - 7 = 91.
        /// </summary>
        private static int ComputeControlSum2(byte[] buffer)
        {
            var result = 0;
            var step = 0;
            var i = 0;

            if (buffer != null && buffer.Length > 1)
            {
                for (var j = 0; j < buffer.Length - 1; j++, i++)
                {
                    step = (step + (ControlSumW[i] * buffer[j])) % 97;

                    // Resets the index after the fifth weight so the next byte uses weight 1
                    // again.
                    if (4 == i)
                        i = -1;
                }

                result = 98 - (step % 97);
            }
            else
            {
                result = -1;
            }

            return result;
        }
    }
}
