/*
 * Exception for a currency code that is not exactly three characters long. The string constructor
 * puts the actual length and the code itself into the message.
 */
using System;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    [Serializable]
    public class VX520InvalidTransactionCurrencyException : Exception
    {
        public VX520InvalidTransactionCurrencyException()
        {
        }

        public VX520InvalidTransactionCurrencyException(string currency) : base($"Currency should be exactly 3 letters long but {currency.Length} letters long has been provided ('{currency}')")
        {
        }

        public VX520InvalidTransactionCurrencyException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected VX520InvalidTransactionCurrencyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
