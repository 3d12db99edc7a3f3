/*
 * Turns the terminal's reply to a close-display request into a ModuleState. The reply and the
 * fixed success pattern are both decoded as ASCII. A reply that starts with the pattern, ignoring
 * case, gives Closed, and anything else gives Failed. An exception gives the Error state with its
 * message attached, for example a null reply, which makes GetString throw.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System;
using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Display
{
    [Dependency]
    public sealed class CloseDisplayResponseParser : ICloseDisplayResponseParser
    {
        private readonly byte[] CloseDisplayResponseSuccessPattern = new byte[]
        {
            0x02, 0x45, 0x30, 0x30, 0x31, 0x33, 0x30, 0x32, 0x30, 0x30, 0x03
        };
        public Result<ModuleState> Parse(byte[] response)
        {
            try
            {
                var successText = Encoding.ASCII.GetString(CloseDisplayResponseSuccessPattern);

                // Only the prefix is compared, so extra bytes after the pattern do not affect the
                // result.
                return new Result<ModuleState>(new ModuleState(Encoding.ASCII.GetString(response).StartsWith(successText, StringComparison.InvariantCultureIgnoreCase)
                    ? ModuleState.State.Closed
                    : ModuleState.State.Failed));
            }
            catch (Exception exception)
            {
                return new Result<ModuleState>(new[] { new ErrorMessage(exception.Message) }, new ModuleState(ModuleState.State.Error));
            }
        }
    }
}
