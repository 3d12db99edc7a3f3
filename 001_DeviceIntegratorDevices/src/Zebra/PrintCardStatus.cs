/*
 * Card print results, in which OK and SuccessPrintedCard are separate members.
 */
namespace DeviceIntegrator.Devices.Zebra;

public enum PrintCardStatus
{
    OK = 0,
    Error = 1,
    PrinterNotSelected = 2,
    SuccessPrintedCard = 3
}
