namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter;

/// <summary>
/// Status of a receipt in the local receipt log: 1 is printed, 2 a failed print (as the Posnet
/// printer records them, and as a repair request checks them).
/// </summary>
public enum ReceiptStatus : short
{
    Correct = 1,
    Error = 2
}
