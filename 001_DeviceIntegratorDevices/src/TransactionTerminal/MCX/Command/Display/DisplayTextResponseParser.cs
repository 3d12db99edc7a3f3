/*
 * Maps the reply to a display-text request to a DisplayResult. It does this by decoding the reply
 * as ASCII and comparing it, ignoring case, with the fixed success pattern. Unlike the open and
 * close display parsers, an exception gets no separate state. A null reply, or any other failure,
 * returns Failed with the exception message attached, so only the error list tells it apart from a
 * plain mismatch.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System;
using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Display
{
    /// <summary>
    /// Parses responses coming from the <see cref="SetDisplayCommand"/>.
    /// </summary>
    [Dependency]
    public sealed class DisplayTextResponseParser : IResponseParser<DisplayResult>
    {
        private readonly byte[] DisplayTextResponseSuccessPattern = new byte[]
        {
            0x02, 0x45, 0x30, 0x30, 0x31, 0x33, 0x30, 0x33, 0x30, 0x30, 0x03
        };
        public Result<DisplayResult> Parse(byte[] response)
        {
            try
            {
                var successText = Encoding.ASCII.GetString(DisplayTextResponseSuccessPattern);

                // A prefix match yields Success, and any other decodable reply yields Failed
                // with no error attached.
                return new Result<DisplayResult>(Encoding.ASCII.GetString(response).StartsWith(successText, StringComparison.InvariantCultureIgnoreCase)
                    ? DisplayResult.Success
                    : DisplayResult.Failed);
            }
            catch (Exception exception)
            {
                // GetString throws on a null reply, so that case ends here rather than in the
                // comparison above.
                return new Result<DisplayResult>(new[] { new ErrorMessage(exception.Message) }, DisplayResult.Failed);
            }
        }
    }
}
