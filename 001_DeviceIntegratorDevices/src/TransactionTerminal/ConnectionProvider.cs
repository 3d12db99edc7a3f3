/*
 * Abstract base for connections that keeps an Address and raises ConnectionLost and
 * ConnectionEstablished. Subclasses implement the state checks, Initialize and Dispose, and call
 * the protected raisers.
 */
using System;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public abstract class ConnectionProvider : IConnectionProvider
    {
        protected static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        public string Address { get; protected set; }
        public abstract bool IsActive { get; }
        public abstract bool IsUpAndRunning { get; }
        public event Action ConnectionLost;
        public event Action ConnectionEstablished;

        /// <summary>
        /// Virtual, so a subclass can add its own handling when the connection drops; with no
        /// subscribers, raising does nothing.
        /// </summary>
        protected virtual void OnConnectionLost()
        {
            if (ConnectionLost != null)
                ConnectionLost.Invoke();
        }

        protected void OnConnectionEstablished()
        {
            if (ConnectionEstablished != null)
                ConnectionEstablished.Invoke();
        }

        public abstract void Dispose();

        public abstract void Initialize(string address);
    }
}
