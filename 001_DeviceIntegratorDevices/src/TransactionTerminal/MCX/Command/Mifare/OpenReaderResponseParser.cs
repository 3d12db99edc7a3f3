/*
 * Interprets a card reader's reply to an open request. The ASCII-decoded reply counts as Opened
 * only when it starts with the fixed pattern, ignoring case. Anything else is Error, and an
 * exception is Error plus its message.
 */
using System;
using System.Text;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Mifare;

[Dependency]
public sealed class OpenReaderResponseParser : IOpenReaderResponseParser
{
    /// <summary>
    /// Differs from the close pattern only in a digit byte, so a close reply never matches here
    /// even with the case-insensitive compare.
    /// </summary>
    private readonly byte[] OpenReaderResponseSuccessPattern = new byte[]{0x02, 0x45, 0x30, 0x30, 0x31, 0x30, 0x30, 0x31, 0x30, 0x30, 0x03};

    public Result<ModuleState> Parse(byte[] response)
    {
        try
        {
            var patternString = Encoding.ASCII.GetString(OpenReaderResponseSuccessPattern);
            var responseString = Encoding.ASCII.GetString(response);

            return new Result<ModuleState>(new ModuleState(responseString.StartsWith(patternString, StringComparison.InvariantCultureIgnoreCase)
                ? ModuleState.State.Opened
                : ModuleState.State.Error));
        }
        catch (Exception e)
        {
            // Reached when decoding throws, for example on a null response.
            return new Result<ModuleState>(new[]
                {
                    new ErrorMessage(e.Message)
                },
                new ModuleState(ModuleState.State.Error));    
        }
    }
}
