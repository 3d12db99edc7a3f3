/*
 * Runs one request and reply exchange on a terminal's network stream. The request bytes are
 * written and logged as ASCII. The reply is read by BaseCommand.ReadMessage, trimmed by Normalize
 * to a single frame, logged, checked by the response validator and then split into tokens by the
 * parser. Validation runs on the trimmed frame, so bytes around the frame do not affect the
 * checksum.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication
{
    [Dependency]
    public sealed class TerminalCommunicator : ITerminalCommunicator
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IResponseParser _parser;
        private readonly IResponseValidator _responseValidator;

        public TerminalCommunicator(IResponseParser parser, IResponseValidator responseValidator)
        {
            _parser = parser;
            _responseValidator = responseValidator;
        }

        /// <summary>
        /// Reads until the frame is complete (ETX and the checksum byte after it have arrived) or the
        /// peer closes the connection, so a frame split across slow packets is still read whole.
        /// </summary>
        public IEnumerable<Token> MakeRequestAndGetResponse(NetworkStream stream, byte[] requestBytes)
        {
            stream.Write(requestBytes, 0, requestBytes.Length);

            Logger.Info("Send: " + Encoding.ASCII.GetString(requestBytes, 0, requestBytes.Length));

            while (!stream.CanRead && stream.DataAvailable)
            {
                Thread.Sleep(20);
            }

            var data = BaseCommand.ReadMessage(stream).ToList();

            // The validator and parser both expect STX first and the checksum last, which
            // Normalize provides when the frame is complete.
            var normalizedResponse = Normalize(data);

            Logger.Info("Received: " + System.Text.Encoding.ASCII.GetString(normalizedResponse, 0, normalizedResponse.Length));

            ContractValidation.Validate(
                () => _responseValidator.Validate(normalizedResponse),
                $"TerminalCommunicator.MakeRequestAndGetResponse:: Checksum not match");

            return _parser.Parse(normalizedResponse);
        }

        /// <summary>
        /// Drops everything before the first STX and keeps bytes through the first ETX plus one
        /// byte after it, e.g. 00 STX 41 ETX cs 00 becomes STX 41 ETX cs. With no STX the result is
        /// empty, and with ETX as the last byte no checksum byte is kept.
        /// </summary>
        private byte[] Normalize(List<byte> buffer)
        {
            var content = buffer
                .SkipWhile(x => x != Enums.ControlMarks.STX.ToInt())
                .ToArray();

            var normalize = new List<byte>();

            for (var i = 0; i < content.Length; i++)
            {
                normalize.Add(content[i]);

                if (content[i] == Enums.ControlMarks.ETX.ToInt())
                {
                    if (i + 1 < content.Length)
                    {
                        normalize.Add(content[i + 1]);
                    }
                    break;
                }
            }

            return normalize.ToArray();
        }
    }
}
