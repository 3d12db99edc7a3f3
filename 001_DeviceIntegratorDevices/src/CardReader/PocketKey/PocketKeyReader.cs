/*
 * Drives a networked card reader over one TCP connection: it broadcasts each card scan to all hub
 * clients and runs fingerprint enroll and clear requests on the card. Initialize connects, sends a
 * fixed opening frame, creates the action queue and starts RunReader on a pool thread. That loop
 * is the only code that reads the stream: it runs a queued action through DoEnrollFingerPrint or
 * DoClearFingerPrint, then reads frames through ReadByte and ReadMessage and hands them to the
 * message parser. EnrollFingerPrint and ClearFingerPrint only queue work for the loop, and
 * Initialize must have run first. On a lost connection the loop calls Initialize again, which
 * replaces the client, stream and queue and starts a fresh loop, while Dispose sets _disposed so
 * the loop stops instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Quaratro.Common;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Microsoft.AspNetCore.SignalR;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.PocketKey
{
    [Device(DeviceKind.CardReader, "PocketKeyReader", "PocketKey", typeof(ICardReaderSettings), typeof(IPocketKeyReaderSettings))]
    public class PocketKeyReader : BaseCardReader, IPocketKeyReader
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IPocketKeyReaderSettings _pocketKeyReaderSettings;
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;

        private TcpClient _tcpClient;
        private NetworkStream _networkStream;
        /// <summary>
        /// Created by Initialize and replaced on every reconnect, which drops any action still
        /// waiting. The public methods write it and RunReader reads it.
        /// </summary>
        private Queue<PocketKeyAction> _queue;
        /// <summary>
        /// Marked volatile so the loop's thread sees the flag Dispose sets; it decides between
        /// stopping and reconnecting.
        /// </summary>
        private volatile bool _disposed;

        public PocketKeyReader(
            IPocketKeyReaderSettings pocketKeyReaderSettings,
            IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager,
            IHubContext hubContext) : base(hubContext)
        {
            _pocketKeyReaderSettings = pocketKeyReaderSettings;
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
        }

        /// <summary>
        /// Queues an enroll request only when nothing is waiting, so at most one action is pending.
        /// A second call before the loop takes the first is logged and dropped. The result reaches
        /// clients later, from the loop.
        /// </summary>
        public void EnrollFingerPrint()
        {
            using (LoggingManager.SetActionScope(nameof(EnrollFingerPrint)))
            {
                if (_queue.Any())
                {
                    Logger.Warn("sa nieprzetworzone akcje w kolejce");
                    return;
                }

                _queue.Enqueue(PocketKeyAction.EnrollFingerprint);
                Logger.Info($"dodano do kolejki akcje {nameof(PocketKeyAction.EnrollFingerprint)}");
            }
        }

        /// <summary>
        /// Same one-pending-action rule as EnrollFingerPrint; DoClearFingerPrint later sends the
        /// result to clients.
        /// </summary>
        public void ClearFingerPrint()
        {
            using (LoggingManager.SetActionScope(nameof(ClearFingerPrint)))
            {
                if (_queue.Any())
                {
                    Logger.Warn(" sa nieprzetworzone akcje w kolejce");
                    return;
                }

                _queue.Enqueue(PocketKeyAction.ClearFingerprint);
                Logger.Info($"dodano do kolejki akcje {nameof(PocketKeyAction.ClearFingerprint)}");
            }
	    }

        /// <summary>
        /// Also called by RunReader to reconnect, and each successful call starts one more loop. A
        /// failed connect or write returns false with the error logged. The one-second read timeout
        /// set here bounds each ReadByte in the loop.
        /// </summary>
        public override bool Initialize()
        {
            Logger.Info("initialization.");
            try
            {
                Logger.Info("ip " + _pocketKeyReaderSettings.IPAddress);
                Logger.Info("port " + _pocketKeyReaderSettings.Port);
                // The constructor connects synchronously; a refused or unreachable address throws
                // and is caught below.
                _tcpClient = new TcpClient(_pocketKeyReaderSettings.IPAddress, _pocketKeyReaderSettings.Port);
                _networkStream = _tcpClient.GetStream();
                _networkStream.ReadTimeout = 1000;
                _queue = new Queue<PocketKeyAction>();

                // Fixed opening frame, sent once per connection before the loop starts reading.
                byte[] msg = {
                    0x2a, 0x17, 0x1b, 0x00, 0x00, 0x00, 0xd0, 0x20, 0x03, 0x09, 0x63, 0x6f, 0x6e, 0x6e, 0x65, 0x63, 0x74, 0x65, 0x64, 0x01, 0x06, 0x00, 0xa0, 0x0f, 0x64, 0x00, 0x00, 0x00, 0x02, 0x32, 0x00, 0x04, 0x02, 0xf4, 0x01
                };
                _networkStream.Write(msg, 0, msg.Length);
                // The loop runs on a thread-pool thread, and Initialize returns without waiting
                // for it.
                ThreadPool.QueueUserWorkItem(x => RunReader());
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, $"Cannot connect to: {_pocketKeyReaderSettings.IPAddress}:{_pocketKeyReaderSettings.Port}");
                return false;
            }
        }

        /// <summary>
        /// Main loop. Each pass checks for exit, runs at most one queued action, then tries to read
        /// one frame. Any exception is logged and the loop continues. Cancellation or disposal ends
        /// it, and a lost connection hands over to a new loop after reconnecting.
        /// </summary>
        private void RunReader()
        {
            using (LoggingManager.SetActionScope("Reader"))
            {
                while (true)
                {
                    try
                    {
                        // The token is checked once per pass, so exit can lag by a whole pass,
                        // including an action that may wait up to 300 s.
                        if (_applicationExitCancellationTokenManager.GetCancellationToken().IsCancellationRequested)
                        {
                            return;
                        }

                        // At most one action runs per pass, and while it runs no scan frames are
                        // read. The two-second sleep after each action holds the loop before it
                        // reads frames again.
                        if (_queue.Any())
                        {
                            Logger.Info("przetwarzanie akcji z kolejki");
                            PocketKeyAction action = _queue.Dequeue();

                            if (action == PocketKeyAction.EnrollFingerprint)
                            {
                                Logger.Info($"{nameof(DoEnrollFingerPrint)}");
                                DoEnrollFingerPrint(_networkStream);
                                Thread.Sleep(2000);
                            }

                            if (action == PocketKeyAction.ClearFingerprint)
                            {
                                Logger.Info($"{nameof(DoClearFingerPrint)}");
                                DoClearFingerPrint(_networkStream);
                                Thread.Sleep(2000);
                            }
                        }

                        var messageIncludedParts = new List<byte>();
                        // ReadByte maps both a read timeout and a closed stream to -1, so -1 alone
                        // does not mean the connection dropped; IsConnectionLost decides. Example:
                        // an idle second with the socket still up gives -1 and is not lost, so the
                        // start-byte test below skips to the next pass.
                        int initByte = ReadByte(_networkStream);

                        if (initByte == -1 && IsConnectionLost())
                        {
                            // After Dispose the loop ends here rather than reconnecting.
                            if (_disposed)
                            {
                                return;
                            }

                            Logger.Warn("connection lost, reconnecting");
                            _networkStream?.Dispose();
                            _tcpClient?.Close();
                            Thread.Sleep(1000);
                            // A successful Initialize starts a new loop, so this one returns and a
                            // single reader remains. On failure this loop goes round again, finds
                            // the closed client lost and retries after another one-second sleep.
                            if (Initialize())
                            {
                                return;
                            }

                            continue;
                        }

                        // Bytes before the start byte are dropped one per pass, which
                        // resynchronises on the next frame after a partial or unknown one.
                        if (initByte != 0x2a)
                        {
                            continue;
                        }

                        messageIncludedParts.Add((byte) initByte);

                        // Reads the rest of the frame; a timeout part-way through throws and is
                        // caught below, so that frame is lost.
                        ReadMessage(messageIncludedParts, _networkStream);
                        var messageParser = new PocketKeyMessageParser();
                        byte[] receivedBytes = messageIncludedParts.ToArray();
                        // The casts below rely on the parser returning the subtype that matches
                        // the command; otherwise the cast throws and the pass is logged as a
                        // failed read.
                        PocketKeyMessage message = messageParser.ParseMessage(receivedBytes);
                        if (message.Cmd == 0x03)
                            // ReadTag
                        {
                            var readTagExtendedMessage = (ReadTagExtendedMessage)message;
                            Logger.Info($"Odebrano ramkę o zeskanowaniu karty");
                            LogInput(readTagExtendedMessage);

                            try
                            {
                                // Acknowledgement frame, written before the scan is broadcast; a
                                // failed write is logged and the scan is still pushed.
                                byte[] msgCard = { 0x2a, 0x17, 0x08, 0x00, 0x00, 0x00, 0x8D, 0x2A, 0x01, 0x06, 0x00, 0xa0, 0x0f, 0x96, 0x00, 0x00 };
                                _networkStream.Write(msgCard, 0, msgCard.Length);
                                Logger.Info($"wysłano potwierdzenie po skanie karty");
                            }
                            catch (Exception e)
                            {
                                Logger.Error(e, $"Failed to write to network stream");
                            }

                            Push(readTagExtendedMessage);
                        }

                        if (message.Cmd == 0x01)
                            // RemoveTag
                        {
                            var removeTagMessage = (RemoveTagMessage)message;
                            // A removal is only logged, not broadcast.
                            Logger.Info("User remove card from reader, cardNumber: {0}", removeTagMessage.CardNumber);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any error ends just this pass; the loop carries on with the next one.
                        Logger.Error(e, "Failed to read card");
                    }
                }
            }
        }

        /// <summary>
        /// Treats the connection as lost when the socket is gone or disconnected, or when it polls
        /// readable with nothing to read, which is how a socket reports that the peer closed it.
        /// Any exception, such as on a disposed client, also counts as lost.
        /// </summary>
        private bool IsConnectionLost()
        {
            try
            {
                Socket socket = _tcpClient.Client;
                return socket == null || !socket.Connected || (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0);
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Each locker part appears only when its number is non-null; every property read here
        /// parses the payload again.
        /// </summary>
        private static void LogInput(ReadTagExtendedMessage readTagExtendedMessage)
        {
            var builder = new StringBuilder();
            builder.AppendFormat("cardNumber: {0}", readTagExtendedMessage.CardNumber);
            if (readTagExtendedMessage.LockerOneNumber != null)
            {
                builder.AppendFormat(", locker one: {0} is {1}", readTagExtendedMessage.LockerOneNumber, readTagExtendedMessage.IsLockerOneClosed ? "closed" : "open");
            }

            if (readTagExtendedMessage.LockerTwoNumber != null)
            {
                builder.AppendFormat(", locker two: {0} is {1}", readTagExtendedMessage.LockerTwoNumber, readTagExtendedMessage.IsLockerTwoClosed ? "closed" : "open");
            }

            Logger.Info(builder.ToString());

        }

        /// <summary>
        /// Sends the enroll request, then waits through up to ten frames or timeouts for the reply,
        /// about 300 s at most, and sends the result to clients under its own hub method. Frames
        /// with other commands count as attempts and are discarded, card scans included. RunReader
        /// passes _networkStream, so the start byte and the rest of each frame come from the same
        /// stream.
        /// </summary>
        private void DoEnrollFingerPrint(System.IO.Stream stm)
        {
            var bytesArray = new List<byte>
            {
                0x2a, 0x11, 0x00, 0x00, 0x00, 0x00,
            };
            // The CRC covers only the six header bytes and is placed at the CRC position that
            // ReadMessage reads, followed by a zero trailing byte.
            byte crc = Crc8.ComputeChecksum(bytesArray.ToArray());
            bytesArray.Add(crc);
            bytesArray.Add(0x00);
            byte[] requestMessage = bytesArray.ToArray();

            stm.Write(requestMessage, 0, requestMessage.Length);

            var bytes = new List<byte>();
            int numberOfAttempts = 0;

            do
            {
                // The longer timeout gives the user time at the reader. It is restored to 1 s on
                // success or after the last attempt.
                _networkStream.ReadTimeout = 30 * 1000; // 30sek
                int initByte = ReadByte(_networkStream);

                if (initByte == 0x2a)
                {
                    bytes.Clear();
                    bytes.Add((byte) initByte);
                    ReadMessage(bytes, stm);
                    byte[] receivedBytes = bytes.ToArray();
                    var messageParser = new PocketKeyMessageParser();
                    PocketKeyMessage message = messageParser.ParseMessage(receivedBytes);
                    // Either command value is accepted as the enroll reply; the card number and
                    // fingerprint are sent only on success and are null otherwise.
                    if (message.Cmd == 0x91 || message.Cmd == 24)
                        // EnrollFingerPrint
                    {
                        var enrollFingerprintMessage = (EnrollFingerprintMessage)message;
                        Logger.Info($"Odebrano ramkę o zapisaniu odcisku palca");

                        LogInput(enrollFingerprintMessage);

                        PocketKeyReaderResultDto dto = new PocketKeyReaderResultDto
                        {
                            IsSuccess = enrollFingerprintMessage.IsSuccess,
                            CardNumber = enrollFingerprintMessage.IsSuccess ? enrollFingerprintMessage.CardNumber : null,
                            Fingerprint = enrollFingerprintMessage.IsSuccess ? enrollFingerprintMessage.Payload : null
                        };
                        _hubContext.Clients.All.SendAsync("sendSaveFingerprintOnCardResult", dto);
                        _networkStream.ReadTimeout = 1 * 1000; // 1sek
                        return;
                    }
                }

                // A timed-out read returns -1 and, like an unrelated frame, uses up one attempt.
                ++numberOfAttempts;

            } while (numberOfAttempts != 10);

            _networkStream.ReadTimeout = 1 * 1000; // 1sek
            Logger.Info("10 krotna proba odczytu DoEnrollFingerPrint nie powiadla sie");
        }

        private static void LogInput(EnrollFingerprintMessage enrollFingerprintMessage)
        {
            var builder = new StringBuilder();

            if (enrollFingerprintMessage.IsSuccess)
            {
                builder.AppendFormat("zapisano odcisk na karcie: {0}", enrollFingerprintMessage.CardNumber);
            }
            else
            {
                builder.AppendFormat("zapisano odcisku na karcie nie powiódł się");
            }

            Logger.Info(builder.ToString());
        }

        /// <summary>
        /// Mirrors DoEnrollFingerPrint with a different request command, different accepted reply
        /// commands and its own hub method; the fingerprint field is always null.
        /// </summary>
        private void DoClearFingerPrint(System.IO.Stream stm)
        {
            var bytesArray = new List<byte>
            {
                0x2a, 0x12, 0x00, 0x00, 0x00, 0x00
            };
            byte crc = Crc8.ComputeChecksum(bytesArray.ToArray());
            bytesArray.Add(crc);
            bytesArray.Add(0x00);
            byte[] requestMessage = bytesArray.ToArray();

            stm.Write(requestMessage, 0, requestMessage.Length);

            var bytes = new List<byte>();
            int numberOfAttempts = 0;

            do
            {
                _networkStream.ReadTimeout = 30 * 1000; // 30sek
                int initByte = ReadByte(_networkStream);

                if (initByte == 0x2a)
                {
                    bytes.Clear();
                    bytes.Add((byte) initByte);
                    ReadMessage(bytes, stm);
                    byte[] receivedBytes = bytes.ToArray();
                    var messageParser = new PocketKeyMessageParser();
                    PocketKeyMessage message = messageParser.ParseMessage(receivedBytes);
                    if (message.Cmd == 0x92 || message.Cmd == 25)
                        // ClearFingerPrint
                    {
                        var enrollFingerprintMessage = (ClearFingerprintMessage)message;
                        Logger.Info($"Odebrano ramkę o wyczyszczeniu odcisku palca");
                        LogInput(enrollFingerprintMessage);
                        PocketKeyReaderResultDto dto = new PocketKeyReaderResultDto
                        {
                            IsSuccess = enrollFingerprintMessage.IsSuccess,
                            CardNumber = enrollFingerprintMessage.IsSuccess ? enrollFingerprintMessage.CardNumber : null,
                            Fingerprint = null
                        };
                        _hubContext.Clients.All.SendAsync("sendClearFingerprintOnCardResult", dto);
                        _networkStream.ReadTimeout = 1 * 1000; // 1sek
                        return;
                    }
                }

                ++numberOfAttempts;

            } while (numberOfAttempts != 10);

            _networkStream.ReadTimeout = 1 * 1000; // 1sek
            Logger.Info("10 krotna proba odczytu DoEnrollFingerPrint nie powiadla sie");
        }

        /// <summary>
        /// Adds the card number to the log only when the clear succeeded.
        /// </summary>
        private static void LogInput(ClearFingerprintMessage enrollFingerprintMessage)
        {
            var builder = new StringBuilder();

            if (enrollFingerprintMessage.IsSuccess)
            {
                builder.AppendFormat("wyczyszcono odcisk z karty: {0}", enrollFingerprintMessage.CardNumber);
            }
            else
            {
                builder.AppendFormat("czyszczenie odcisku na karcie nie powiodło się");
            }

            Logger.Info(builder.ToString());
        }

        /// <summary>
        /// Turns any read exception, such as a timeout or a disposed stream, into -1, the same
        /// value the stream gives at end of data.
        /// </summary>
        private static int ReadByte(NetworkStream stream)
        {
            try
            {
                return stream.ReadByte();
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Sets _disposed before closing, so a loop that then sees the connection drop stops
        /// instead of reconnecting.
        /// </summary>
        public override void Dispose()
        {
            _disposed = true;
            _networkStream?.Dispose();
            if (_tcpClient != null && _tcpClient.Connected)
            {
                _tcpClient.Close();
            }
        }

        /// <summary>
        /// Expects a ReadTagExtendedMessage. LockerNumber carries locker one's number only while
        /// that locker is closed, and an absent number also gives an empty string, since a null
        /// int? formats as empty. The send is not awaited, so the catch covers only errors raised
        /// before SendAsync returns.
        /// </summary>
        public override void Push(object data)
        {
            using (LoggingManager.SetActionScope("Broadcast"))
            {
                try
                {
                    var readTagExtendedMessage = (ReadTagExtendedMessage) data;
                    var dataTransferObject = new
                    {
                        CardNumber = readTagExtendedMessage.CardNumber,
                        LockerNumber = readTagExtendedMessage.IsLockerOneClosed ? readTagExtendedMessage.LockerOneNumber.ToString() : string.Empty
                    };
                    _hubContext.Clients.All.SendAsync(SendCardScanResultHubMethod, dataTransferObject);
                    Logger.Info("Broadcasted card scan to all subscribed consumers: {0}", dataTransferObject.Dump());
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, "Failed to broadcast {0}", data?.Dump());
                }
            }
        }

        /// <summary>
        /// Reads one frame after the start byte. Seven fixed bytes are followed by the payload, whose
        /// 16-bit length is the low byte plus 256 × the high byte (as PocketKeyMessageParser reads
        /// it). End of stream (-1) is stored as 0xFF and not detected.
        /// </summary>
        private static void ReadMessage(List<byte> message, System.IO.Stream stm)
        {
            // These are the stream's own reads, not the ReadByte wrapper, so a timeout here throws
            // to the caller instead of returning -1.
            message.Add((byte)stm.ReadByte()); /* HEADER */
            byte lengthLow = (byte)stm.ReadByte(); /* LENGTH */
            byte lengthHigh = (byte)stm.ReadByte(); /* NUMBER OF PARAMETERS */
            message.Add(lengthLow);
            message.Add(lengthHigh);
            message.Add((byte)stm.ReadByte()); /* COMMAND */
            message.Add((byte)stm.ReadByte()); /* STATUS #1 */
            message.Add((byte)stm.ReadByte()); /* STATUS #2 */
            message.Add((byte)stm.ReadByte()); /* CRC */
            // Example: length bytes 0x05 and 0x01 give 5 + 256 = 261 payload bytes, so the whole
            // frame holds 1 + 7 + 261 = 269 bytes.
            for (var i = 0; i < (lengthLow + (256 * lengthHigh)); i++)
            {
                message.Add((byte)stm.ReadByte());
            }
        }
    }
}
