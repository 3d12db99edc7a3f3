/*
 * Extends the connection contract with raw byte sending and a Received event that carries byte
 * arrays.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public interface ISerialPortConnectionProvider : IConnectionProvider
    {
        void Send(byte[] data);
        event EventHandler<byte[]> Received;
    }
}
