/*
 * Drives the terminal over the TCP stream that the base class keeps in _client. Each operation
 * gets a command from the builder and hands it to the communicator together with the parser type
 * that reads the reply. Initialize runs TMS init, then host init, then shows the default display
 * text. ExecuteTransaction sends a purchase and then a get-receipt command, attaches the receipt
 * to the purchase result, and starts a background task that restores the display text about ten
 * seconds later unless another transaction has begun. _streamLock stops the status check, the
 * transaction and the delayed display from interleaving on the stream, and the state storage flag
 * tells the delayed task whether a transaction is running.
 */
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using LifetimeScope = DeviceIntegrator.Infrastructure.DependencyInjection.Attributes.LifetimeScope;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;

[Dependency]
public class MonerisUxConnectionProvider : TcpIpConnectionProviderWithMonitor, IMonerisUxConnectionProvider
{
    /// <summary>
    /// Markup sent as the screen text after initialization and after the wait that follows each
    /// transaction.
    /// </summary>
    private const string DefaultDisplayText =
        "<br><center>Powered by <h2>NORTHWIND STUDIO</h2></center></br>";

    private readonly IMonerisUxSettings _monerisSettings;
    private readonly IMonerisCommandBuilder _commandBuilder;
    private readonly IMonerisUxCommunicator _communicator;
    private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
    private readonly IMonerixUxStateStorage _monerixUxStateStorage;
    /// <summary>
    /// Serializes use of the shared network stream between callers and the background display task.
    /// </summary>
    private readonly object _streamLock = new();

    public MonerisUxConnectionProvider(IMonerisUxSettings monerisSettings,
        IMonerisCommandBuilder commandBuilder,
        IMonerisUxCommunicator communicator,
        IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager,
        IMonerixUxStateStorage monerixUxStateStorage) : base(applicationExitCancellationTokenManager)
    {
        _monerisSettings = monerisSettings;
        _commandBuilder = commandBuilder;
        _communicator = communicator;
        _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
        _monerixUxStateStorage = monerixUxStateStorage;
    }

    protected override int DefaultPort => 1180;

    public bool IsTerminalConnected()
    {
        Logger.Info("Sending LAN status command");

        // Held for the whole command and reply, so the status exchange cannot interleave with a
        // transaction or the delayed display command.
        lock (_streamLock)
        {
            var networkStream = _client.GetStream();
            var command = _commandBuilder.CreatePosStatus();
            var response = _communicator.Execute<MonerisStatusParser>(networkStream, command);

            Logger.Info("Received LAN status command response: {Data}", response.Dump());

            return response.IsSuccess;
        }
    }

    public MonerisUxResponseWithError Initialize()
    {
        var networkStream = _client.GetStream();

        var merchantId = _monerisSettings.MerchantId;
        Logger.Info("Sending TMS Init command with data: {Data}", merchantId.Dump());
        var command = _commandBuilder.CreateTmsInit(merchantId);
        var responseTmsInit = _communicator.Execute<MonerisTmsParser>(networkStream, command) as MonerisUxResponseWithError;

        Logger.Info("Received TMS Init command response: {Data}", responseTmsInit.Dump());

        // Only a failed TMS init throws. The host init result is returned whatever its IsSuccess,
        // so callers must check it, and the display text is sent in either case.
        if (responseTmsInit!.IsSuccess)
        {
            Logger.Info("Sending Host Init command");
            var hostInitCommand = _commandBuilder.CreateHostInit();
            var responseHostInit =
                _communicator.Execute<MonerisHostInitParser>(networkStream, hostInitCommand) as MonerisUxResponseWithError;

            Logger.Info("Received Host Init command response {Data}", responseHostInit.Dump());
            ExecuteDisplayCommand();

            return responseHostInit;
        }

        // Carries the error code and description that the TMS parser took from a NAK reply.
        throw new Exception("Failed to initialize device UX301. Error: " + responseTmsInit.ErrorCode + " - " + responseTmsInit.ErrorMessage);

    }

    public MonerisTransactionResponse ExecuteTransaction(decimal amount)
    {
        MonerisTransactionResponse transactionResponse;
        // The using scope marks a transaction active until the block ends. The lock is released
        // just before Dispose clears the flag, so the delayed display task sees the flag for the
        // whole purchase and receipt exchange.
        using (_monerixUxStateStorage.SetTransactionScope())
        lock (_streamLock)
        {
            var networkStream = _client.GetStream();

            Logger.Info("Executing Purchase Transaction command for amount: {Data}", amount);
            var command = _commandBuilder.CreatePurchaseTransaction(amount);
            transactionResponse = _communicator.Execute<MonerisTransactionParser>(networkStream, command) as MonerisTransactionResponse;

            Logger.Info("Received Purchase Transaction command response: {Data}", transactionResponse.Dump());

            Logger.Info("Executing Get Receipt command");
            var getReceiptCommand = _commandBuilder.CreateGetReceipt();
            var getReceiptResponse = _communicator.Execute<MonerisReceiptParser>(networkStream, getReceiptCommand) as MonerisReceiptResponse;

            Logger.Info("Received Get Receipt command response: {Data}", getReceiptResponse.Dump());
            // The receipt comes from a second command, so the purchase result is incomplete until
            // this call.
            transactionResponse!.SetReceipt(getReceiptResponse!.Receipt);
        }

        // Not awaited: the response returns at once. The task logs its own failures because
        // nothing observes it.
        Task.Run(DelayAndExecuteDisplayCommand);

        return transactionResponse;
    }


    private async Task DelayAndExecuteDisplayCommand()
    {
        Logger.Info("Display command will execute in 10 seconds...");

        try
        {
            var loopCounter = 0;

            var monerisQuitTokenSource = _applicationExitCancellationTokenManager.GetCancellationToken();
            // Polls at most 51 times at 200 ms each, about 10.2 s in total. It stops early as soon
            // as a transaction is marked active.
            while (!_monerixUxStateStorage.IsTransactionActive() && loopCounter <= 50)
            {
                // Application exit cancels this delay, and the catch below treats that as
                // cancellation rather than an error.
                await Task.Delay(200, monerisQuitTokenSource);
                loopCounter++;
            }

            lock (_streamLock)
            {
                // Rechecked under the lock: if a transaction started during the wait, this task
                // skips the display and leaves it to that transaction's own delayed task.
                if (_monerixUxStateStorage.IsTransactionActive())
                {
                    return;
                }

                ExecuteDisplayCommand();
            }
        }
        catch (Exception ex)
        {
            if (ex.IsTaskCancelledException())
            {
                Logger.Debug("Display command cancelled...");
                return;
            }

            Logger.Error(ex, "Unhandled error occured trying to execute display command");
        }
    }

    /// <summary>
    /// Takes no lock itself; the delayed path calls it inside _streamLock. The reply is only
    /// logged, never checked.
    /// </summary>
    private void ExecuteDisplayCommand()
    {
        Logger.Info("Executing Display Text command");

        var networkStream = _client.GetStream();

        var command = _commandBuilder.CreateDisplayText(DefaultDisplayText);
        var response = _communicator.Execute<DisplayParser>(networkStream, command);

        Logger.Info("Received Display Text command response: {Data}", response.Dump());
    }
}
