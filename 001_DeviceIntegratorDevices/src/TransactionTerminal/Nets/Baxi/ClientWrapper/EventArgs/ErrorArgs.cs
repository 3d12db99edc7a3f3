/*
 * Carries one error to event handlers as an immutable pair of an ErrorCodes value and a message
 * string, both fixed by the constructor; a null message is stored unchanged.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.StatusCodes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs
{
    using System;

    public sealed class ErrorArgs : System.EventArgs
    {
        public ErrorCodes ErrorCode { get; }
        public string Message { get; }
        public ErrorArgs(ErrorCodes errorCode, string message)
        {
            ErrorCode = errorCode;
            Message = message;
        }
    }
}
