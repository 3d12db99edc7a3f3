/*
 * An Adyen response is also an IAdyenNotification, with a settable Response body added on top.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Common;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.EventNotification;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses;

public interface IAdyenResponse : IAdyenNotification
{
    Response Response { get; set; }
}
