/*
 * Exception the response parser throws for any problem with an incoming frame. The constructor
 * that takes one exception adds a fixed message and keeps the cause as InnerException.
 */
using System;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    [Serializable]
    public class VX520TransactionResponseFrameParseException : Exception
    {
        public VX520TransactionResponseFrameParseException()
        {
        }

        public VX520TransactionResponseFrameParseException(Exception ex) : base("Transaction response parsing problem", ex)
        {
        }

        public VX520TransactionResponseFrameParseException(string message) : base(message)
        {
        }

        public VX520TransactionResponseFrameParseException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected VX520TransactionResponseFrameParseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
