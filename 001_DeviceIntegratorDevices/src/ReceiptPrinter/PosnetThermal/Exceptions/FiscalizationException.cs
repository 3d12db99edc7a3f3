/*
 * Exception type that carries only a message and adds no members of its own.
 */
using System;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Exceptions
{
    public class FiscalizationException : Exception
    {
        public FiscalizationException(string message)
            : base(message)
        {
        }
    }
}
