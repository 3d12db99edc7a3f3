using System.Runtime.InteropServices;
using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;

/// <summary>
/// The Geidea terminal's native API (madaapi.dll, installed with the terminal's driver). Every call
/// returns a MadaapiResult code; output fields are written into the byte arrays passed in.
/// </summary>
internal static class MadaapiClient
{
    /// <summary>
    /// The DLL is resolved on first call, so a missing library only surfaces then as
    /// DllNotFoundException.
    /// </summary>
    private const string Library = "madaapi.dll";

    /// <summary>
    /// This is the serial variant. api_TCPIPCheckStatus does the same over the network, taking
    /// address and port as byte arrays.
    /// </summary>
    [DllImport(Library)]
    public static extern int api_CheckStatus(int port, int baudRate, int parity, int dataBits, int stopBits,
        byte[] command, byte[] commandLength);

    [DllImport(Library)]
    public static extern int api_TCPIPCheckStatus(byte[] ipAddress, byte[] port, byte[] command, byte[] commandLength);

    /// <summary>
    /// Every output array must be sized before the call, because the native side writes into it and
    /// cannot grow it. outResponse likewise needs its capacity set beforehand.
    /// </summary>
    [DllImport(Library)]
    public static extern int api_RequestCOMTrxn(int port, int baudRate, int parity, int dataBits, int stopBits,
        byte[] command, byte[] commandLength, int transactionType,
        byte[] panNumber, byte[] purchaseAmount, byte[] stanNumber, byte[] transactionDateTime,
        byte[] cardExpiryDate, byte[] transactionRrn, byte[] authorizationCode, byte[] responseCode,
        byte[] terminalId, byte[] schemeId, byte[] merchantId, byte[] additionalAmount,
        byte[] ecrReferenceNumber, byte[] version, StringBuilder outResponse, byte[] outResponseLength);

    [DllImport(Library)]
    public static extern int api_RequestTCPIPTrxn(byte[] ipAddress, byte[] port,
        byte[] command, byte[] commandLength, int transactionType,
        byte[] panNumber, byte[] purchaseAmount, byte[] stanNumber, byte[] transactionDateTime,
        byte[] cardExpiryDate, byte[] transactionRrn, byte[] authorizationCode, byte[] responseCode,
        byte[] terminalId, byte[] schemeId, byte[] merchantId, byte[] additionalAmount,
        byte[] ecrReferenceNumber, byte[] version, StringBuilder outResponse, byte[] outResponseLength);
}
