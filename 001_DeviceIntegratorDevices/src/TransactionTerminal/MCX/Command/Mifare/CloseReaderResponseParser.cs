/*
 * Interprets a card reader's reply to a close request. The reply is decoded as ASCII and counts as
 * Closed only if it begins with the fixed pattern, ignoring case. Any other reply gives an Error
 * state, and an exception gives Error plus the exception's message.
 */
using System;
using System.Text;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Mifare;

[Dependency]
public sealed class CloseReaderResponseParser : ICloseReaderResponseParser
{
    /// <summary>
    /// Differs from the open-reply pattern in one byte. Only a prefix is compared, so trailing
    /// bytes after it are ignored.
    /// </summary>
    private readonly byte[] CloseReaderResponseSuccessPattern = new byte[]{0x02, 0x45, 0x30, 0x30, 0x31, 0x30, 0x30, 0x32, 0x30, 0x30, 0x03};

    public Result<ModuleState> Parse(byte[] response)
    {
        try
        {
            var patternString = Encoding.ASCII.GetString(CloseReaderResponseSuccessPattern);
            var responseString = Encoding.ASCII.GetString(response);

            return new Result<ModuleState>(new ModuleState(responseString.StartsWith(patternString, StringComparison.InvariantCultureIgnoreCase)
                ? ModuleState.State.Closed
                : ModuleState.State.Error));
        }
        catch (Exception e)
        {
            // A null response makes GetString throw ArgumentNullException, which ends up here.
            return new Result<ModuleState>(new[]
                {
                    new ErrorMessage(e.Message)
                },
                new ModuleState(ModuleState.State.Error));    
        }
    }
}
