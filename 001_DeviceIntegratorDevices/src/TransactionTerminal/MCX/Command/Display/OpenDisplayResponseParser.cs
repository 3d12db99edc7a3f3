/*
 * Turns the terminal's reply to an open-display request into a ModuleState. The reply and the
 * fixed success pattern are both decoded as ASCII. A reply starting with the pattern, ignoring
 * case, means Opened, and any other reply means Failed. An exception, such as a null reply, gives
 * the Error state with the exception message as an error.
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
    public sealed class OpenDisplayResponseParser : IOpenDisplayResponseParser
    {
        private readonly byte[] OpenDisplayResponseSuccessPattern = new byte[]
        {
            0x02, 0x45, 0x30, 0x30, 0x31, 0x33, 0x30, 0x31, 0x30, 0x30, 0x03
        };
        public Result<ModuleState> Parse(byte[] response)
        {
            try
            {
                var successText = Encoding.ASCII.GetString(OpenDisplayResponseSuccessPattern);

                return new Result<ModuleState>(new ModuleState(Encoding.ASCII.GetString(response).StartsWith(successText, StringComparison.InvariantCultureIgnoreCase)
                    ? ModuleState.State.Opened
                    : ModuleState.State.Failed));
            }
            catch (Exception exception)
            {
                // SetDisplayCommand.Open treats Error like Failed, because it returns true only
                // for Opened.
                return new Result<ModuleState>(new[] { new ErrorMessage(exception.Message) }, new ModuleState(ModuleState.State.Error));
            }
        }
    }
}
