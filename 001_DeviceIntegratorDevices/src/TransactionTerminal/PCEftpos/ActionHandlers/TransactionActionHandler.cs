/*
 * Runs one PC-EFTPOS transaction: Handle sends the request and blocks up to the timeout while the
 * response handler reacts to the messages the connection raises. Display messages become status
 * events. Receipt messages are printed when enabled and are always acknowledged. The transaction
 * response becomes the result and ends the wait. Handle always returns a value, either the
 * transaction's result or an error result saying the wait timed out.
 */
using System;
using System.Threading;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using Quaratro.Common.Logs;
using ReceiptEventRequest = DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request.ReceiptEventRequest;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers
{
    [Dependency]
    public sealed class TransactionActionHandler : ITransactionActionHandler
    {
        private const int TRANSACTION_TIMEOUT = 10 * 1000 * 60; //10 min
        
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IPCEftPosConnection _connection;
        private readonly IPrintHandler<PrintTextCommand> _printHandler;
        private readonly IPCEftPosSettings _settings;

        public event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

        private readonly AutoResetEvent _autoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Starts as None and is cleared at the start of each Handle, so a result from an earlier
        /// call is never returned.
        /// </summary>
        private IOptional<ITransactionResult> _result = Optional<ITransactionResult>.None();

        public TransactionActionHandler(IPCEftPosConnection connection, IPrintHandler<PrintTextCommand> printHandler,
            IPCEftPosSettings settings)
        {
            _connection = connection;
            _printHandler = printHandler;
            _settings = settings;
        }

        public IOptional<ITransactionResult> Handle(TransactionRequest request)
        {
            // Requires a live connection; without one, Handle throws before subscribing or
            // sending.
            if (!_connection.IsConnected)
                throw new Exception("Device integrator should be connected to PC-Eft pos client");

            if (_result.HasValue)
                _result = Optional<ITransactionResult>.None();

            _connection.ResponseReceived += Connection_OnResponseReceived;
            _connection.Send(request);
            // Blocks for up to 600000 ms. Display and receipt messages do not end the wait; only a
            // TransactionResponse does.
            _autoResetEvent.WaitOne(TRANSACTION_TIMEOUT);
            _connection.ResponseReceived -= Connection_OnResponseReceived;

            // A None here means no TransactionResponse arrived in time, so an error result is
            // returned instead.
            if (!_result.HasValue)
                _result =
                    Optional<ITransactionResult>.Some(new ErrorTransactionResult("Timeout error"));

            return _result;
        }

        private void Connection_OnResponseReceived(object sender, ResponseArgs e)
        {
            switch (e.Response)
            {
                case DisplayEventResponse response:
                    Logger.Info("Display Event response received");
                    TransactionStatusChanged?.Invoke(this,
                        new TerminalStatusEventArgs(response.DisplayText.Trim(), null));

                    break;
                case ReceiptEventResponse response:
                    Logger.Info("Receipt Event response received {0}", response.Dump());
                    // Printing to the Windows printer happens only when the setting is on, but the
                    // acknowledgement below is sent either way.
                    if (_settings.IsUsingWindowsPrinter)
                        _printHandler.Handle(new PrintTextCommand(response.ReceiptData,
                            "Terminal.PcPosEft.PrinterName"));

                    // Each receipt event is answered with a receipt request that carries a single
                    // space.
                    _connection.Send(new ReceiptEventRequest(" "));
                    break;
                case TransactionResponse response:
                    Logger.Info("Transaction response received {0}", response.Dump());
                    _result = Optional<ITransactionResult>.Some(new TransactionResult(response));
                    _autoResetEvent.Set();
                    break;
            }
        }
    }
}
