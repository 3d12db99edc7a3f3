/*
 * Runs one settlement or pre-settlement exchange with the PC-EFTPOS client and blocks the caller
 * until it ends. HandleResponse resets the result, subscribes to the shared connection, sends a
 * settlement request and waits on an AutoResetEvent. Connection_OnResponseReceived handles
 * display, receipt and settlement replies, and only the settlement reply stores the outcome and
 * releases the wait. The result and the wait handle are fields shared by every call, so calls on
 * one instance must not overlap.
 */
using System;
using System.Threading;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers
{
    public abstract class BaseSettlementActionHandler : ISettlementActionHandler
    {
        private const int ONE_SECCOND_IN_MS = 1000;
        private readonly IPCEftPosConnection _connection;
        private readonly IPrintHandler<PrintTextCommand> _printHandler;
        private readonly IPCEftPosSettings _settings;
        /// <summary>
        /// Signalled only by a settlement reply, so the blocking call returns as soon as the
        /// outcome is known rather than after the full timeout.
        /// </summary>
        private readonly AutoResetEvent _autoResetEvent = new AutoResetEvent(false);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Stays the timeout error unless a SettlementResponse arrives, and it is reset at the
        /// start of each call.
        /// </summary>
        private IResult _result = Result.Error<string>("Could not connect to the terminal: Timeout error");
        private const string _PRESETTLEMENT = "P";
        private const string _SETTLEMENT = "S";
        private const string PRINTER_NAME_KEY = "Terminal.PcPosEft.PrinterName";

        public event EventHandler<TerminalStatusEventArgs> SettlementStatusChanged;

        protected BaseSettlementActionHandler(IPCEftPosConnection connection, IPrintHandler<PrintTextCommand> printHandler,
        IPCEftPosSettings settings)
        {
            _connection = connection;
            _printHandler = printHandler;
            _settings = settings;
        }

        /// <summary>
        /// Throws before sending anything if the connection is not open. Subscribing before Send
        /// means a fast reply cannot be missed, and unsubscribing after the wait stops late replies
        /// from changing _result. The return value of WaitOne is ignored; whether a settlement
        /// reply came is read from _result alone. Example: a SettlementTimeout of 90 gives a wait
        /// of 90000 ms.
        /// </summary>
        public IResult HandleResponse(bool isPreSettlement = false)
        {
            if (!_connection.IsConnected)
                throw new Exception("Device integrator should be connected to PC-Eft pos client");

            _result = Result.Error<string>("Could not connect to the terminal: Timeout error");
            _connection.ResponseReceived += Connection_OnResponseReceived;
            // A pre-settlement sends sub-code "P" and an ordinary settlement sends "S"; both use
            // the same request type.
            _connection.Send(isPreSettlement
                ? new Serialization.Messages.Request.SettlementRequest(_PRESETTLEMENT)
                : new Serialization.Messages.Request.SettlementRequest(_SETTLEMENT));
            _autoResetEvent.WaitOne(_settings.SettlementTimeout * ONE_SECCOND_IN_MS);
            _connection.ResponseReceived -= Connection_OnResponseReceived;

            return _result;
        }

        private void Connection_OnResponseReceived(object sender, ResponseArgs e)
        {
            switch (e.Response)
            {
                case DisplayEventResponse response:
                    Logger.Info("Display Event response received");
                    // Display text is trimmed and passed to listeners as a status update; it never
                    // affects the result.
                    SettlementStatusChanged?.Invoke(this, new TerminalStatusEventArgs(response.DisplayText.Trim()));
                    break;

                case ReceiptEventResponse response:
                    Logger.Info("Receipt Event response received {0}", response.Dump());
            
                    if (_settings.IsUsingWindowsPrinter)
                        _printHandler.Handle(new PrintTextCommand(response.ReceiptData, PRINTER_NAME_KEY));

                    // Every receipt event is acknowledged, whether or not it was printed here;
                    // printing happens only when the Windows printer setting is on.
                    _connection.Send(new Serialization.Messages.Request.ReceiptEventRequest());
                    break;

                case SettlementResponse response:
                    Logger.Info("Settlement response received {0}", response.Dump());

                    _result = response.IsValid ? Result.Ok() : Result.Error<string>("An error occurred while DI attempt to Settlement.");

                    // The dialog request goes out before the wait is released, so it is sent
                    // before HandleResponse unsubscribes and returns.
                    _connection.Send(new Serialization.Messages.Request.SetDialogRequest());
                    _autoResetEvent.Set();
                    break;
            }
        }
    }
}
