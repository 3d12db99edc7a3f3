/*
 * Maps the reader's reply to a signal request to a SignalResult. The reply is decoded as ASCII and
 * counts as Success when it starts with the fixed success pattern, ignoring case, and as Failed
 * otherwise. Any exception, such as GetString throwing on a null reply, also gives Failed but
 * attaches the exception message as an error.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System;
using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Mifare;

[Dependency]
public sealed class SignalReaderResponseParser : IResponseParser<SignalResult>
{
    private readonly byte[] SignalReaderResponseSuccessPattern = new byte[]
    {
        0x02, 0x45, 0x30, 0x30, 0x31, 0x30, 0x30, 0x37, 0x30, 0x30, 0x03
    };

    public Result<SignalResult> Parse(byte[] response)
    {
        try
        {
            var successText = Encoding.ASCII.GetString(SignalReaderResponseSuccessPattern);

            return new Result<SignalResult>(Encoding.ASCII.GetString(response).StartsWith(successText, StringComparison.InvariantCultureIgnoreCase)
                ? SignalResult.Success
                : SignalResult.Failed);
        }
        catch (Exception exception)
        {
            return new Result<SignalResult>(new[] { new ErrorMessage(exception.Message) }, SignalResult.Failed);
        }
    }
}
