/*
 * Drives a terminal over a serial port through MadaapiClient, using the port and baud rate from
 * IGeideaComTerminalSettings. Each operation takes a command string from its factory, encodes it
 * as ASCII with a one-byte length, makes one client call and casts the returned int to
 * MadaapiResult. Purchases and refunds share ExecuteTransaction, which also hands fresh output
 * arrays to the call and wraps them in MadaapiOutputBuffers afterwards. The two checks return a
 * response without buffers. The Dependency attribute names this class
 * GeideaImplementationType.Com, while the TCP/IP wrapper carries the TcpIp name.
 */
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Commands;
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;

[Dependency(Name = GeideaImplementationType.Com)]
public sealed class MadaapiComClientWrapper : IMadaapiClientWrapper
{
    private readonly IPurchaseCommandFactory _purchaseCommandFactory;
    private readonly IRefundCommandFactory _refundCommandFactory;
    private readonly ICheckConnectionCommandFactory _checkConnectionCommandFactory;
    private readonly ICheckStatusCommandFactory _checkStatusCommandFactory;
    private readonly IGeideaComTerminalSettings _settings;

    public MadaapiComClientWrapper(
        IPurchaseCommandFactory purchaseCommandFactory,
        IRefundCommandFactory refundCommandFactory,
        ICheckConnectionCommandFactory checkConnectionCommandFactory,
        ICheckStatusCommandFactory checkStatusCommandFactory,
        IGeideaComTerminalSettings settings)
    {
        _purchaseCommandFactory = purchaseCommandFactory;
        _refundCommandFactory = refundCommandFactory;
        _checkConnectionCommandFactory = checkConnectionCommandFactory;
        _checkStatusCommandFactory = checkStatusCommandFactory;
        _settings = settings;
    }

    public MadaapiResponse ExecutePurchase(TransactionDto transactionDto)
    {
        // The print flag comes from settings, not from the transaction, so every purchase and
        // refund on this wrapper uses the same setting.
        return ExecuteTransaction(_purchaseCommandFactory.Create(transactionDto, _settings.PrintOnTerminal), TransactionType.Purchase);
    }

    public MadaapiResponse ExecuteRefund(RefundRequest refundDto)
    {
        return ExecuteTransaction(_refundCommandFactory.Create(refundDto, _settings.PrintOnTerminal), TransactionType.Refund);
    }

    /// <summary>
    /// This uses the same api_CheckStatus entry point as CheckStatus; the two differ only in the
    /// command string and the log text.
    /// </summary>
    public MadaapiResponse CheckConnection()
    {
        PrepareInputBuffer(_checkConnectionCommandFactory.Create(), out var commandBuffer, out var commandBufferLength);

        var result = (MadaapiResult) MadaapiClient.api_CheckStatus(
            _settings.Port,
            _settings.BaudRate,
            0,
            8,
            0,
            commandBuffer,
            commandBufferLength);

        Logger.Trace($"Madaapi connection status check result: {result}.");

        return new MadaapiResponse(result);
    }

    public MadaapiResponse CheckStatus()
    {
        PrepareInputBuffer(_checkStatusCommandFactory.Create(), out var commandBuffer, out var commandBufferLength);

        var result = (MadaapiResult) MadaapiClient.api_CheckStatus(
            _settings.Port,
            _settings.BaudRate,
            0,
            8,
            0,
            commandBuffer,
            commandBufferLength);

        Logger.Trace($"Madaapi status check result: {result}.");

        return new MadaapiResponse(result);
    }

    /// <summary>
    /// The output arrays are created before the call, handed to it and read back only after it
    /// returns. The client call receives additionalAmount before ecrReferenceNumber, while the
    /// MadaapiOutputBuffers constructor takes ecrReferenceNumber first. The named variables keep
    /// each value in its slot, so rearranging either list must keep the names aligned.
    /// </summary>
    private MadaapiResponse ExecuteTransaction(string command, TransactionType transactionType)
    {
        PrepareInputBuffer(command, out var commandBuffer, out var commandBufferLength);
        PrepareOutputBuffer(
            out var panNumber,
            out var purchaseAmount,
            out var stanNumber,
            out var transactionDateTime,
            out var cardExpiryDate,
            out var transactionRrn,
            out var authorizationCode,
            out var responseCode,
            out var terminalId,
            out var schemeId,
            out var merchantId,
            out var additionalAmount,
            out var ecrReferenceNumber,
            out var version,
            out var outRespLen);
        
        // The transaction type is sent as its int value: 0 for a purchase and 2 for a refund.
        var result = (MadaapiResult) MadaapiClient.api_RequestCOMTrxn(
            _settings.Port,
            _settings.BaudRate,
            0,
            8,
            0,
            commandBuffer,
            commandBufferLength,
            (int) transactionType,
            panNumber,
            purchaseAmount,
            stanNumber,
            transactionDateTime,
            cardExpiryDate,
            transactionRrn,
            authorizationCode,
            responseCode,
            terminalId,
            schemeId,
            merchantId,
            additionalAmount,
            ecrReferenceNumber,
            version,
            new StringBuilder(15000),
            outRespLen);

        var outputBuffers = new MadaapiOutputBuffers(
            panNumber,
            purchaseAmount,
            stanNumber,
            transactionDateTime,
            cardExpiryDate,
            transactionRrn,
            authorizationCode,
            responseCode,
            terminalId,
            schemeId,
            merchantId,
            ecrReferenceNumber,
            additionalAmount,
            version,
            outRespLen);
        
        // The debug entry includes the raw command text, the result and the buffer dump from
        // MadaapiOutputBuffers.ToString.
        Logger.Debug($"Madaapi {transactionType} transaction command ({command}) responded with {result}. Output details: {outputBuffers}");
        return new MadaapiResponse(result, outputBuffers);
    }

    /// <summary>
    /// Encoding.ASCII turns non-ASCII characters into '?', and the byte count is stored in a single
    /// byte, so "04!" gives three bytes and a length of [3]. The cast is unchecked by default, so a
    /// command over 255 bytes wraps; for example, 300 becomes 44.
    /// </summary>
    private static void PrepareInputBuffer(string command, out byte[] buffer, out byte[] bufferLength)
    {
        buffer = Encoding.ASCII.GetBytes(command);
        bufferLength = [(byte) buffer.Length];
    }
    
    /// <summary>
    /// Each call allocates new zero-filled arrays, so nothing from an earlier transaction remains
    /// in them. The sizes set how much room the client call is given.
    /// </summary>
    private static void PrepareOutputBuffer(
        out byte[] panNumber,
        out byte[] purchaseAmount,
        out byte[] stanNumber,
        out byte[] transactionDateTime,
        out byte[] cardExpiryDate,
        out byte[] transactionRrn,
        out byte[] authorizationCode,
        out byte[] responseCode,
        out byte[] terminalId,
        out byte[] schemeId,
        out byte[] merchantId,
        out byte[] additionalAmount,
        out byte[] ecrReferenceNumber,
        out byte[] version,
        out byte[] outRespLen)
    {
        panNumber = new byte[23];
        purchaseAmount = new byte[13];
        stanNumber = new byte[07];
        transactionDateTime = new byte[13];
        cardExpiryDate = new byte[05];
        transactionRrn = new byte[13];
        authorizationCode = new byte[07];
        responseCode = new byte[04];
        terminalId = new byte[17];
        schemeId = new byte[03];
        merchantId = new byte[16];
        ecrReferenceNumber = new byte[17];
        additionalAmount = new byte[13];
        version = new byte[10];
        outRespLen = new byte[01];
    }

    /// <summary>
    /// These numeric values are what the client call receives; renumbering them changes the
    /// transaction requested.
    /// </summary>
    private enum TransactionType
    {
        Purchase = 0,
        Refund = 2
    }

    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
}
