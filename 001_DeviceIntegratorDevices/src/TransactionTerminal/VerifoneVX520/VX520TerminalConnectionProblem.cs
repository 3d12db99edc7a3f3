/*
 * Internal exception for a failure to open the VX520 serial port. The constructor taking a port
 * and an exception keeps both only in private fields and does not pass them to the base Exception,
 * so for that constructor Message and InnerException keep their defaults.
 */
using System;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    [Serializable]
    internal class VX520TerminalConnectionProblem : Exception
    {
        private object _port;
        private Exception _ex;

        public VX520TerminalConnectionProblem()
        {
        }

        public VX520TerminalConnectionProblem(string message) : base(message)
        {
        }

        public VX520TerminalConnectionProblem(object port, Exception ex)
        {
            _port = port;
            _ex = ex;
        }

        public VX520TerminalConnectionProblem(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected VX520TerminalConnectionProblem(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
