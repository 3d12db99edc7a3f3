/*
 * Connects to an ip and port; Send returns nothing for any RequestBase request, so replies arrive
 * through the ResponseReceived event.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure;

public interface IPCEftPosConnection
{
    event EventHandler<ResponseArgs> ResponseReceived;

    bool IsConnected { get; }

    void Connect(string ip, int port);

    void Disconnect();

    void Send<T>(T request) where T : RequestBase;
}
