/*
 * Sends one JSON request to a Moneris terminal over a TCP stream and returns its final JSON reply.
 * Handle prefixes the ASCII request with a big-endian two-byte length, checks that the stream is
 * writable and writes it. It then reads length-prefixed messages one at a time until one
 * deserializes with Completed true. Each read first polls until data is waiting, then reads
 * exactly the prefixed length; Normalize strips the prefix and decodes the rest. The write check
 * honours the application-exit cancellation token, and loop limits bound both the polling and the
 * number of interim replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Quaratro.Common;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Communication
{
    [Dependency]
    public class MonerisCommunicator : IMonerisCommunicator
    {
        /// <summary>
        /// Caps a single Read call; longer messages are collected over several passes of the read
        /// loop.
        /// </summary>
        private const int BufferLength = 10_000;
        private const int MaxResponseLoopCount = 1000;
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IApplicationExitCancellationTokenManager _cancellationTokenManager;

        public MonerisCommunicator(IApplicationExitCancellationTokenManager cancellationTokenManager)
        {
            _cancellationTokenManager = cancellationTokenManager;
        }

        public string Handle(NetworkStream stream, string request)
        {
            var bytes = PrepareRequest(request);

            EnsureStreamCanBeWritten(stream);

            stream.Write(bytes, 0, bytes.Length);

            Logger.Info("Sent: {Data}", request);

            string? response = null;
            var finalResponse = false;
            var loopCount = 0;
            while (!finalResponse)
            {
                // The check runs before each read with loopCount 0..1000, so up to 1001 replies
                // are read before giving up. The last reply is then returned even though it was
                // not completed.
                if (loopCount > MaxResponseLoopCount)
                {
                    Logger.Error("Max response count reached. Last received response: {Response}", response);
                    break;
                }
                
                response = GetResponse(stream);

                Logger.Info("Received: {Data}", response);

                // Each reply is parsed only as the base response to get Completed. Interim
                // messages are logged and dropped, and only the final text goes back to the caller
                // for full parsing.
                finalResponse = JsonConvert.DeserializeObject<MonerisBaseResponse>(response!).Completed;
                loopCount++;
            }

            return response!;
        }

        private byte[] PrepareRequest(string? request)
        {
            var requestBytes = System.Text.Encoding.ASCII.GetBytes(request);
            // The prefix is the ASCII byte count, so a 300-byte request gets the prefix 0x01 0x2C.
            var length = BitConverter.GetBytes((ushort)requestBytes.Length);

            // BitConverter gives host byte order; reversing on little-endian hosts puts the high
            // byte first, matching how GetResponse reads replies.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(length);
            }

            var binaryRequest = new byte[length.Length + requestBytes.Length];
            length.CopyTo(binaryRequest, 0);
            requestBytes.CopyTo(binaryRequest, length.Length);
            
            return binaryRequest;
        }

        private string GetResponse(NetworkStream stream)
        {
            EnsureStreamCanBeRead(stream);

            var totalReadBytes = 0;
            var totalBytes = new List<byte>();

            // Reads the two-byte length, then exactly that many bytes, so one result holds one
            // whole message and any later message stays in the stream.
            do
            {
                var receiveBuffer = new byte[BufferLength];

                // Worked case: once the prefix 0x00 0x0A has arrived, needed is 2 + 10 - 2 = 10.
                // If 4 of those bytes then arrive, the next pass asks for 6.
                var neededBytes = totalBytes.Count < 2
                    ? 2 - totalBytes.Count
                    : 2 + ((totalBytes[0] << 8) | totalBytes[1]) - totalBytes.Count;

                // Never asks for more than the buffer holds, and never past the end of the current
                // message.
                var receivedBytes = stream.Read(receiveBuffer, 0, Math.Min(neededBytes, receiveBuffer.Length));

                if (receivedBytes <= 0)
                {
                    // A zero-byte read means the peer closed before the whole message arrived.
                    throw new System.IO.IOException("Connection closed before the full response was read");
                }

                totalBytes.AddRange(receiveBuffer.Take(receivedBytes));

                totalReadBytes += receivedBytes;
            }
            while (totalBytes.Count < 2 || totalBytes.Count < 2 + ((totalBytes[0] << 8) | totalBytes[1]));

            return Normalize(totalBytes.ToArray());
        }
        
        private string Normalize(byte[] bytes)
        {
            // GetResponse guarantees the array holds at least 2 + responseLength bytes, so this
            // decode stays in range.
            var responseLength = (bytes[0] << 8) | bytes[1];
            return System.Text.Encoding.ASCII.GetString(bytes, 2, responseLength);
        }

        private void EnsureStreamCanBeWritten(NetworkStream stream)
        {
            // Makes up to three checks, 20 ms apart. Each check first throws
            // OperationCanceledException if application exit was requested, and a plain Exception
            // follows the third failed check.
            for (var i = 0; i < 3; i++)
            {
                _cancellationTokenManager.GetCancellationToken().ThrowIfCancellationRequested();
                
                if (stream.CanWrite)
                {
                    return;
                }

                Thread.Sleep(20);
            }
            
            throw new Exception("Cannot write to network stream");
        }
        
        private void EnsureStreamCanBeRead(NetworkStream stream)
        {
            // Waits up to about 125 seconds (6250 × 20 ms) for the first bytes, as the UX301 waits
            // for its purchase reply, since the next message may wait on the cardholder presenting
            // the card. There is no cancellation check here.
            for (var i = 0; i < 6250; i++)
            {
                // Returns as soon as bytes are waiting. Otherwise a plain Exception is thrown
                // after the last poll, and Handle does not catch it.
                if (stream.CanRead && stream.DataAvailable)
                {
                    return;
                }

                Thread.Sleep(20);
            }
            
            throw new Exception("Cannot read network stream");
        }
    }
}
