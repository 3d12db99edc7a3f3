/*
 * Serializable exception with the usual four constructors and a settable PrinterStatusDto, so a
 * thrown error can carry the printer's status.
 */
using System;
using System.Runtime.Serialization;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Exceptions
{
    [Serializable]
    public class PrinterException : Exception
    {
        public PrinterException()
        {
        }

        public PrinterException(string message)
            : base(message)
        {
        }

        public PrinterException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected PrinterException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// No constructor sets this property; it stays null until a caller assigns it.
        /// </summary>
        public PrinterStatusDto PrinterStatusDto { get; set; }
    }
}
