/*
 * A disposable connection that is initialized with an address, exposes activity flags, and raises
 * events when the connection is lost or established.
 */
using DeviceIntegrator.Infrastructure.TcpIp;
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public interface IConnectionProvider : IDisposable
    {
        string Address { get; }
        bool IsActive { get; }
        bool IsUpAndRunning { get; }
        void Initialize(string address);
        event Action ConnectionLost;
        event Action ConnectionEstablished;
    }
}
