/*
 * Asks the terminal on port 5188 for its last transaction and turns the reply into an
 * OutputTransactionData. Execute sends the bytes from GetLastTransactionCommand and pauses. It
 * then polls for an 8-byte header whose first four bytes give the body length, reads that many
 * bytes with ReadContent, and passes them to GetLastTransactionResponse. Any exception after the
 * connection opens is logged and becomes a result with DiagRequestOut = 1.
 */
using System;
using System.IO;
using System.Threading;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Command;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Response;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Executor
{
    public class GetLastTransactionExecutor : BaseElavonCommandExecutor<EmptyExecutorInput, OutputTransactionData>
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public GetLastTransactionExecutor(string ipAddress) : base(ipAddress, 5188)
        {
        }

        public override OutputTransactionData Execute(EmptyExecutorInput input)
        {
            GetLastTransactionCommand command = new GetLastTransactionCommand();
            byte[] commandData = command.GetCommand();
            
            // Connect sits outside the try, so a refused or unreachable connection throws to the
            // caller instead of producing the DiagRequestOut = 1 result.
            using (var client = Connect())
            using (var stream = client.GetStream())
            {
                stream.ReadTimeout = 5000; // Ustawienie timeout na 5000 ms

                try
                {
                    // Send the command
                    stream.Write(commandData, 0, commandData.Length);
                    Thread.Sleep(200);
                    
                    // Receive the response
                    byte[] responseHeader = new byte[8];
                    // Polls up to 10 times, 100 ms apart. A zero content length counts as "no reply
                    // yet". After the tenth try, parsing goes on with whatever header was last
                    // read.
                    int ite = 0;
                    while (true)
                    {
                        if (ite == 10)
                        {
                            break;
                        }
                        stream.Read(responseHeader, 0, 8);
                        //Length of content
                        if (BitConverter.ToInt32(responseHeader, 0) != 0)
                        {
                            break;
                        }
                        ite++;
                        Thread.Sleep(100);
                    }

                    // Only the first four header bytes hold the body length; this method never
                    // looks at the other four.
                    byte[] lengthBytes = new byte[] { responseHeader[0], responseHeader[1], responseHeader[2], responseHeader[3] };

                    // BitConverter uses the machine's byte order, so on a little-endian host the
                    // header bytes 2C 01 00 00 give 300.
                    int contentLength = BitConverter.ToInt32(lengthBytes, 0);
                    // Odczyt właściwej odpowiedzi
                    byte[] content = ReadContent(stream, contentLength);
                    
                    return new GetLastTransactionResponse().ParseResponse(content);
                    
                }
                catch (Exception e)
                {
                    
                    Logger.Error(e, "Elavon");

                }

                // Reached only after the catch has logged an error; DiagRequestOut = 1 is the only
                // field set, and every other field keeps its default.
                return new OutputTransactionData()
                {
                    DiagRequestOut = 1
                };
            }
        }

        /// <summary>
        /// Reads until contentLength bytes have arrived or the peer closes the stream, and returns
        /// a shorter array in the second case. For example, 20000 bytes are read in chunks of at
        /// most 8192, 8192 and 3616. A length of 0 returns an empty array without reading, and a
        /// negative length makes the chunk allocation throw.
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
