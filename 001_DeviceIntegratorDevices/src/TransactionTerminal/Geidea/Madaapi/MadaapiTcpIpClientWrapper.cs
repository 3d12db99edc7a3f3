/*
 * Drives a terminal over TCP/IP through MadaapiClient, addressed by the IP address from
 * ITerminalIpSettings and a fixed port. Commands come from the same factories as the serial
 * wrapper and are ASCII-encoded with a one-byte length. The address and port are also passed as
 * ASCII bytes. Purchases and refunds go through ExecuteTransaction, which hands output arrays to
 * the call and returns them in MadaapiOutputBuffers; connection and status checks share
 * CheckStatusWithCommand and return no buffers. IGeideaTcpIpTerminalSettings supplies only the
 * print flag here.
 */
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Commands;
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;

[Dependency(Name = GeideaImplementationType.TcpIp)]
public sealed class MadaapiTcpIpClientWrapper : IMadaapiClientWrapper
{
    /// <summary>
    /// The port is fixed rather than read from settings, and it is sent as the four ASCII bytes of
    /// "6100".
    /// </summary>
    private const int Port = 6100;

    private readonly IPurchaseCommandFactory _purchaseCommandFactory;
    private readonly IRefundCommandFactory _refundCommandFactory;
    private readonly ICheckConnectionCommandFactory _checkConnectionCommandFactory;
    private readonly ICheckStatusCommandFactory _checkStatusCommandFactory;
    private readonly IGeideaTcpIpTerminalSettings _settings;
    private readonly ITerminalIpSettings _ipSettings;

    public MadaapiTcpIpClientWrapper(
        IPurchaseCommandFactory purchaseCommandFactory,
        IRefundCommandFactory refundCommandFactory,
        ICheckConnectionCommandFactory checkConnectionCommandFactory,
        ICheckStatusCommandFactory checkStatusCommandFactory,
        IGeideaTcpIpTerminalSettings settings,
        ITerminalIpSettings ipSettings)
    {
        _purchaseCommandFactory = purchaseCommandFactory;
        _refundCommandFactory = refundCommandFactory;
        _checkConnectionCommandFactory = checkConnectionCommandFactory;
        _checkStatusCommandFactory = checkStatusCommandFactory;
        _settings = settings;
        _ipSettings = ipSettings;
    }

    public MadaapiResponse ExecutePurchase(TransactionDto transactionDto)
    {
        // The print flag is taken from settings for every purchase and refund on this wrapper.
        return ExecuteTransaction(_purchaseCommandFactory.Create(transactionDto, _settings.PrintOnTerminal), TransactionType.Purchase);
    }

    public MadaapiResponse ExecuteRefund(RefundRequest refundDto)
    {
        return ExecuteTransaction(_refundCommandFactory.Create(refundDto, _settings.PrintOnTerminal), TransactionType.Refund);
    }

    public MadaapiResponse CheckConnection()
    {
        return CheckStatusWithCommand(_checkConnectionCommandFactory.Create(), "connection status check");
    }

    public MadaapiResponse CheckStatus()
    {
        return CheckStatusWithCommand(_checkStatusCommandFactory.Create(), "status check");
    }

    /// <summary>
    /// CheckConnection and CheckStatus both use this method; commandName only labels the trace log.
    /// </summary>
    private MadaapiResponse CheckStatusWithCommand(string command, string commandName)
    {
        PrepareInputBuffer(command, out var commandBuffer, out var commandBufferLength);
        // The length outputs are discarded with out _, so the client call receives the address and
        // port arrays without a length byte. An address string becomes one byte per character.
        PrepareInputBuffer(_ipSettings.IPAddress, out var ipAddress, out _);
        PrepareInputBuffer(Port.ToString(), out var port, out _);

        var result = (MadaapiResult) MadaapiClient.api_TCPIPCheckStatus(ipAddress, port, commandBuffer, commandBufferLength);

        Logger.Trace($"Madaapi {commandName} result: {result}.");

        return new MadaapiResponse(result);
    }

    /// <summary>
    /// The input arrays for command, address and port are built first, then the output arrays, and
    /// all of them exist before the client call. The call receives additionalAmount before
    /// ecrReferenceNumber while MadaapiOutputBuffers takes the reverse order, so keep each named
    /// variable in its slot when editing either list.
    /// </summary>
    private MadaapiResponse ExecuteTransaction(string command, TransactionType transactionType)
    {
        PrepareInputBuffer(command, out var commandBuffer, out var commandBufferLength);
        PrepareInputBuffer(_ipSettings.IPAddress, out var ipAddress, out _);
        PrepareInputBuffer(Port.ToString(), out var port, out _);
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

        // The transaction type is sent as its int value, 0 for a purchase and 2 for a refund. The
        // returned int is cast to MadaapiResult without a range check, so values the enum lacks
        // pass through as plain numbers.
        var result = (MadaapiResult) MadaapiClient.api_RequestTCPIPTrxn(
            ipAddress,
            port,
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
        
        // The command text, result and buffer dump are logged at debug level before the result is
        // returned with its buffers.
        Logger.Debug($"Madaapi {transactionType} transaction command ({command}) responded with {result}. Output details: {outputBuffers}");
        return new MadaapiResponse(result, outputBuffers);
    }

    /// <summary>
    /// This uses the same encoding as the serial wrapper: ASCII with '?' for non-ASCII characters
    /// and a single length byte. So "04!" gives a length of [3], and a 300-byte input would wrap to
    /// 44 in the default unchecked context.
    /// </summary>
    private static void PrepareInputBuffer(string command, out byte[] buffer, out byte[] bufferLength)
    {
        buffer = Encoding.ASCII.GetBytes(command);
        bufferLength = [(byte) buffer.Length];
    }
    
    /// <summary>
    /// Fresh zero-filled arrays on every call keep the results of one transaction out of the next.
    /// The sizes match the serial wrapper's and set how much room the client call is given.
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
    /// These enum values are sent as ints to the client call; renumbering them changes the
    /// transaction requested.
    /// </summary>
    private enum TransactionType
    {
        Purchase = 0,
        Refund = 2
    }

    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
}
