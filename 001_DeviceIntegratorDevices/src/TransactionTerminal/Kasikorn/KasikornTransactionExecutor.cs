/*
 * Drives sale, refund and settle operations over the terminal connection. Each public operation
 * takes a lock shared by all instances, enters a state scope from the state manager, sends a built
 * frame and blocks on OperationWaiter for up to ten minutes. The reply arrives on the connection's
 * Received event. There ResponseReceived decomposes it by the current state into
 * _cardOperationResult or _settleResult and sets the waiter; a dropped connection sets an error
 * result and the waiter instead. Initialize must run before any operation so that the handler is
 * attached.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn;

using System;
using DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Command;
using DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

/// <summary>
/// This is a Kasikorn transaction executor.
/// </summary>
[Dependency]
public sealed class KasikornTransactionExecutor : TransactionExecutor<IKasikornConnectionProvider>, IKasikornTransactionExecutor
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Static, so operations are serialized across every executor instance, not just this one.
    /// </summary>
    private static readonly object TransactionLockObject = new();
    private readonly IFrameBuilder _frameBuilder;
    private readonly IFrameDecomposer _frameDecomposer;
    private readonly IKasikornStateManager _stateManager;
    /// <summary>
    /// Written by the receive and connection handlers and read by the waiting operation thread
    /// after the waiter is set; reset to null before each send.
    /// </summary>
    private Result<CardOperationDecomposedResponse> _cardOperationResult;
    private Result<SettleDecomposedResponse> _settleResult;

    /// <summary>
    /// Multiplier that converts the amount to gross format.
    /// </summary>
    private const int AmountGrossMultiplier = 100;

    /// <inheritdoc />
    public RefundType SupportedRefunds => RefundType.Amount;

    public KasikornTransactionExecutor(
        IKasikornConnectionProvider connectionProvider,
        IFrameBuilder frameBuilder,
        IFrameDecomposer frameDecomposer,
        IKasikornStateManager stateManager) : base(connectionProvider)
    {
        _frameBuilder = frameBuilder;
        _frameDecomposer = frameDecomposer;
        _stateManager = stateManager;
    }

    /// <inheritdoc />
    public override ITransactionResult PerformTransaction(TransactionDto transactionDto)
    {
        lock (TransactionLockObject)
        {
            using (_stateManager.Sale())
            {
                // Converts to minor units; the cast to long drops any remaining fraction, so
                // 12.345 becomes 1234. Expects a KasikornTransactionDto such as
                // KasikornTransactionTerminal.GetSpecificTransactionDto returns.
                SaleCommand command = new((long)(transactionDto.Amount * AmountGrossMultiplier),
                    (transactionDto as KasikornTransactionDto).MerchantId);
                return PerfomCardOperation(command, _frameBuilder.BuildSaleFrame(command));
            }
        }
    }

    /// <inheritdoc />
    public ITransactionResult Refund(RefundRequest request)
    {
        lock (TransactionLockObject)
        {
            using (_stateManager.Refund())
            {
                // A refund carries no merchant id, only the amount in minor units.
                RefundCommand command = new((long)(request.Amount * AmountGrossMultiplier));
                return PerfomCardOperation(command, _frameBuilder.BuildRefundFrame(command));
            }
        }
    }

    private ITransactionResult PerfomCardOperation<TCommand>(TCommand command, byte[] frame)
        where TCommand : CardOperationCommand

    {
        string operation = _stateManager.CurrentState.ToString().ToLower();
        OnTerminalStatusChanged(new TerminalStatusEventArgs() { DiagRequestOut = 0, StateOut = 0x10 });

        // Clearing the previous result keeps a stale reply from being reported if this wait times
        // out.
        _cardOperationResult = null;

        Logger.Info($"{nameof(KasikornTransactionExecutor)}.{nameof(PerformTransaction)}:: Starting a new {operation} operation for amount = {command.Amount / 100}.");
        Logger.Trace($"{nameof(KasikornTransactionExecutor)}.{nameof(PerformTransaction)}:: Sending 'TCommand' command.");

        _connectionProvider.Send(frame);

        Logger.Trace($"{nameof(KasikornTransactionExecutor)}.{nameof(PerformTransaction)}:: Waiting for the {operation} operation result.");

        // The WaitOne return value is ignored: on timeout the result is still null and the failure
        // path below runs.
        _stateManager.OperationWaiter.WaitOne(TimeSpan.FromMinutes(10));
        OnTerminalStatusChanged(new TerminalStatusEventArgs() { DiagRequestOut = 0, StateOut = 0xA });

        if (_cardOperationResult?.Outcome?.ResponseCode.MapToTransactionStatus() == TransactionStatusOut.Authorised)
        {
            // The amount is converted back to major units, so 1234 becomes 12.34.
            return new TransactionResultDto(_cardOperationResult.Outcome, command.Amount / 100m);
        }

        Logger.Error($"{nameof(KasikornTransactionExecutor)}.{nameof(PerformTransaction)}:: The transaction has failed => {_cardOperationResult?.Outcome?.ResponseCode.ToString() ?? _cardOperationResult?.ToString()}");

        // Failures report a zero amount; Outcome may be null when no reply was decoded.
        return new TransactionResultDto(_cardOperationResult?.Outcome, decimal.Zero);
    }

    /// <inheritdoc />
    public bool Settle(SelfSettleDto settleDto)
    {
        lock (TransactionLockObject)
        {
            using (_stateManager.Settle())
            {
                _settleResult = null;

                Logger.Info($"{nameof(KasikornTransactionExecutor)}.{nameof(Settle)}:: Starting a new settle operation.");

                SettleCommand command = new SettleCommand((settleDto as KasikornSettleDto).MerchantId);
                byte[] frame = _frameBuilder.BuildSettleFrame(command);

                Logger.Trace($"{nameof(KasikornTransactionExecutor)}.{nameof(Settle)}:: Sending 'SettleCommand' command.");

                _connectionProvider.Send(frame);

                Logger.Trace($"{nameof(KasikornTransactionExecutor)}.{nameof(Settle)}:: Waiting for the settle result.");

                _stateManager.OperationWaiter.WaitOne(TimeSpan.FromMinutes(10));

                // A null result means a timeout or an unrecognized reply; otherwise IsValid
                // decides success.
                if (_settleResult is null || !_settleResult.IsValid)
                {
                    Logger.Error($"{nameof(KasikornTransactionExecutor)}.{nameof(Settle)}:: The settle has failed => {_settleResult?.Outcome?.ResponseCode.ToString() ?? _settleResult?.ToString()}");
                    return false;
                }

                return true;
            }
        }
    }

    /// <inheritdoc />
    public override void Initialize(string address)
    {
        base.Initialize(address);
        // Subscribed after base initialization; without this handler no reply ever sets the
        // waiter.
        _connectionProvider.Received += ResponseReceived;
    }

    /// <inheritdoc />
    public override void Dispose()
    {
        // Detached in the reverse order of Initialize.
        _connectionProvider.Received -= ResponseReceived;
        base.Dispose();
    }

    /// <inheritdoc />
    protected override void OnConnectionStateChanged()
    {
        base.OnConnectionStateChanged();

        // Only a lost connection is handled here; while connected, replies go through
        // ResponseReceived.
        if (_connectionProvider.IsUpAndRunning)
        {
            return;
        }

        // Other states fall through with no action.
        switch (_stateManager.CurrentState)
        {
            case State.Sale:
            case State.Refund:
                Logger.Warn($"{nameof(KasikornTransactionExecutor)}::{nameof(OnConnectionStateChanged)}: Connection has been lost, terminating sale operation...");
                // Setting an error result and the waiter ends the pending wait at once instead of
                // after ten minutes.
                _cardOperationResult = new(new ErrorMessage("Connection has been lost"));
                _stateManager.OperationWaiter.Set();
                break;
            case State.Settle:
                Logger.Warn($"{nameof(KasikornTransactionExecutor)}::{nameof(OnConnectionStateChanged)}: Connection has been lost, terminating settle operation...");
                _settleResult = new(new ErrorMessage("Connection has been lost"));
                _stateManager.OperationWaiter.Set();
                break;
        }
    }

    /// <summary>
    /// Handler for the connection's Received event. Control frames are skipped before the state
    /// switch, since decomposing one would set the waiter with a null result.
    /// </summary>
    private void ResponseReceived(object sender, byte[] e)
    {
        // Skip empty, ACK and NACK frames.
        if (_frameDecomposer.CanSkipFrame(e))
        {
            return;
        }

        Logger.Trace($"{nameof(KasikornTransactionExecutor)}.{nameof(ResponseReceived)}:: Received response.");

        // Frames that arrive in any other state are dropped without decoding.
        switch (_stateManager.CurrentState)
        {
            case State.Sale:
            case State.Refund:
                Logger.Info($"{nameof(KasikornTransactionExecutor)}.{nameof(ResponseReceived)}:: Trying to decompose the {_stateManager.CurrentState.ToString().ToLower()} response.");
                DecomposeCardOperationResponse(e);
                break;
            case State.Settle:
                Logger.Info($"{nameof(KasikornTransactionExecutor)}.{nameof(ResponseReceived)}:: Trying to decompose the settle response.");
                DecomposeSettleResponse(e);
                break;
        }
    }

    private void DecomposeCardOperationResponse(byte[] frame)
    {
        try
        {
            _cardOperationResult = _frameDecomposer.Decompose<CardOperationDecomposedResponse>(frame);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"{nameof(KasikornTransactionExecutor)}.{nameof(DecomposeCardOperationResponse)}:: Decomposition has failed => {ex.Message}");
            _cardOperationResult = new(new ErrorMessage(ex.Message));
        }
        finally
        {
            // Set in finally so the waiting operation is released even when decomposition throws;
            // the exception becomes an error result.
            _stateManager.OperationWaiter.Set();
        }
    }

    private void DecomposeSettleResponse(byte[] frame)
    {
        try
        {
            _settleResult = _frameDecomposer.Decompose<SettleDecomposedResponse>(frame);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"{nameof(KasikornTransactionExecutor)}.{nameof(DecomposeSettleResponse)}:: Decomposition has failed => {ex.Message}");
            _settleResult = new(new ErrorMessage(ex.Message));
        }
        finally
        {
            // The same release rule as the card operation handler applies here.
            _stateManager.OperationWaiter.Set();
        }
    }
}
