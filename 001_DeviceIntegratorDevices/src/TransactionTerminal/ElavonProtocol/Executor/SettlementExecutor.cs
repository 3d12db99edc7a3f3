/*
 * Starts a settlement on the terminal through port 5191 and turns the reply into a
 * SettlementOutput. Execute sends the DoSettlementCommand bytes, then keeps polling for an 8-byte
 * header with a nonzero body length. It reads the body with ReadContent and passes it to
 * DoSettlementResponse. Failures after the connection opens are logged and return a result with
 * only DiagRequestOut = 1 set.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Command;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Response;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Executor
{
    public class SettlementExecutor : BaseElavonCommandExecutor<EmptyExecutorInput, SettlementOutput>
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        
        public SettlementExecutor(string ipAddress) : base(ipAddress, 5191)
        {
        }

        public override SettlementOutput Execute(EmptyExecutorInput input)
        {
            DoSettlementCommand command = new DoSettlementCommand();
            byte[] commandData = command.GetCommand();

            // Connect is outside the try, so a connection failure propagates to the caller instead
            // of becoming the DiagRequestOut fallback.
            using (var client = Connect())
            using (var stream = client.GetStream())
            {
                // The timeout applies to each blocking Read, so each poll iteration may wait up to
                // six minutes; it does not bound the whole wait.
                stream.ReadTimeout = 360000; // Ustawienie timeout na 360000 ms

                try
                {
                    // Send the command
                    stream.Write(commandData, 0, commandData.Length);
                    Thread.Sleep(200);
                    // Receive the response
                    byte[] responseHeader = new byte[8];

                    // There is no retry limit. The loop ends only on a nonzero content length in the
                    // header, when the connection closes, or when a read throws, for example on timeout.
                    while (true)
                    {
                        int headerRead = stream.Read(responseHeader, 0, 8);
                        // A Read that returns 0 means the peer closed the connection; throwing
                        // here sends control to the catch instead of polling a closed stream
                        // forever.
                        if (headerRead == 0)
                        {
                            throw new IOException("Connection closed before response header");
                        }
                        //Length of content
                        if (BitConverter.ToInt32(responseHeader, 0) != 0)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }

                    byte[] lengthBytes = new byte[]
                        { responseHeader[0], responseHeader[1], responseHeader[2], responseHeader[3] };

                    // Example: header bytes 10 00 00 00 on a little-endian host give 16, so
                    // ReadContent then asks for 16 bytes.
                    int contentLength = BitConverter.ToInt32(lengthBytes, 0);
                    byte[] content = ReadContent(stream, contentLength);

                    return new DoSettlementResponse().ParseResponse(content);
                }
                catch (Exception e)
                {

                    Logger.Error(e, "Elavon");
                    // Only DiagRequestOut is set; every other SettlementOutput field keeps its
                    // default.
                    return new SettlementOutput()
                    {
                        DiagRequestOut = 1 // Nieznany status
                    };
                }

            }
        }

        /// <summary>
        /// Works like the chunked read in GetLastTransactionExecutor: it stops at contentLength
        /// bytes or when the peer closes, and returns whatever it gathered, possibly fewer bytes.
        /// </summary>
        private static byte[] ReadContent(Stream stream, int contentLength)
        {
            using var content = new MemoryStream();
            byte[] chunk = new byte[Math.Min(contentLength, 8192)];
            while (content.Length < contentLength)
            {
                int read = stream.Read(chunk, 0, (int)Math.Min(chunk.Length, contentLength - content.Length));
                if (read == 0)
                {
                    break;
                }
                content.Write(chunk, 0, read);
            }
            return content.ToArray();
        }
        }
}
