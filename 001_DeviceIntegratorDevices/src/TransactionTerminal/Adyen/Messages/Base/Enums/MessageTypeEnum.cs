/*
 * Marks an Adyen message as either a request or a response.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Enums;

public enum MessageTypeEnum
{
    Request,
    Response
}
