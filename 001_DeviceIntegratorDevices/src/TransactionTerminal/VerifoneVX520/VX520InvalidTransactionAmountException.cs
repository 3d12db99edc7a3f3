/*
 * Exception for an amount outside the range the VX520 accepts. The decimal constructor builds a
 * message that states the range, above 0 up to 99999.99, and the amount given. The other
 * constructors follow the usual exception pattern, including serialization.
 */
using System;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    [Serializable]
    public class VX520InvalidTransactionAmountException : Exception
    {
        public VX520InvalidTransactionAmountException()
        {
        }

        public VX520InvalidTransactionAmountException(decimal amount) : base($"Amount should be in range from 0 (excluded) to 99999.99 (included) but '${amount}' has been provided")
        {
        }

        public VX520InvalidTransactionAmountException(string message) : base(message)
        {
        }

        public VX520InvalidTransactionAmountException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected VX520InvalidTransactionAmountException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
