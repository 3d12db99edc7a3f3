/*
 * Receipt kinds with explicit values 0 to 3.
 */
namespace DeviceIntegrator.Devices.FiscalizationControl;

public enum ReceiptType
{
    Normal = 0,
    Copy = 1,
    Training = 2,
    ProForma = 3
}
