/*
 * Contract for sending an Adyen request and getting its parsed response, with an event that
 * reports terminal status changes during transactions.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses;
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure;

public interface IAdyenHttpService
{
    IAdyenResponse Execute(IAdyenRequest request);

    event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;
}
