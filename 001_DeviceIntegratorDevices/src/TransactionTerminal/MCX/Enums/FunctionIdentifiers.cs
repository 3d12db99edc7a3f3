/*
 * Request function codes, contiguous from 0x14 to 0x1C, passed to the request builder factory.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums
{
    public enum FunctionIdentifiers
    {
        TrStatus = 0x14,
        TrBegin = 0x15,
        TrEnd = 0x16,
        TrData = 0x17,
        TrReconData = 0x18,
        TrReconInfo = 0x19,
        TermInfo = 0x1A,
        TrLast = 0x1B,
        TrDetails = 0x1C
    }
}
