/*
 * Class of an Adyen message; Service is the only value declared here.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Enums;

public enum MessageClassEnum
{
    Service
}
