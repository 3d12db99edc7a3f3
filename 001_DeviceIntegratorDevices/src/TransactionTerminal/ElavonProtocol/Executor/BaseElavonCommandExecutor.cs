/*
 * Holds the terminal's address and port for a concrete command executor and opens a fresh TCP
 * connection whenever Connect is called; subclasses fix the port and implement Execute.
 */
using System.Net.Sockets;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Response;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Executor
{
    public abstract class BaseElavonCommandExecutor<TInput, TOutput>
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string _ipAddress;
        private readonly int _port;

        protected BaseElavonCommandExecutor(string ipAddress, int port)
        {
            _ipAddress = ipAddress;
            _port = port;
        }

        /// <summary>
        /// Each call returns a new client that is already connected; the caller owns it and must
        /// dispose it.
        /// </summary>
        protected TcpClient Connect()
        {
            return new TcpClient(_ipAddress, _port);
        }


        public abstract TOutput Execute(TInput input);
    }
}
