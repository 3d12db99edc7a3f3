/*
 * Carries one deserialised reply from the connection to its ResponseReceived subscribers, which
 * switch on the reply's runtime type.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure
{
    public sealed class ResponseArgs : EventArgs
    {
        public ResponseBase Response { get; }

        public ResponseArgs(ResponseBase response) => Response = response;
    }
}
