/*
 * Runs one refund on the Baxi terminal and blocks until the terminal reports its end. Handle
 * checks the connection, subscribes to the client's events, starts a return-of-goods transfer and
 * waits on an AutoResetEvent. The local-mode callback stores the result and releases the wait.
 * Display text and signature-verification messages are raised through TransactionStatusChanged,
 * and printer text is printed as it arrives. The handlers are detached in a finally block however
 * Handle ends.
 */
using System;
using System.Threading;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs;
using DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers
{
    [Dependency]
    public class DoRefundHandler : IDoRefundHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Starts unsignalled, so WaitOne blocks until OnLocalMode calls Set.
        /// </summary>
        private readonly AutoResetEvent _autoResetEvent = new(false);
        private readonly IBaxiClient _baxiClient;
        private readonly IBaxiNetsTerminalSettings _baxiNetsTerminalSettings;
        private readonly IPrintHandler<PrintTextCommand> _printerHandler;
        /// <summary>
        /// Written by the local-mode callback before Set, then read by Handle after the wait.
        /// </summary>
        private TransactionResult _result;

        public DoRefundHandler(IBaxiClient baxiClient, IBaxiNetsTerminalSettings baxiNetsTerminalSettings,
            IPrintHandler<PrintTextCommand> printerHandler)
        {
            _baxiClient = baxiClient;
            _baxiNetsTerminalSettings = baxiNetsTerminalSettings;
            _printerHandler = printerHandler;
        }

        public event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

        public ITransactionResult Handle(Refunds.RefundRequest dto)
        {
            try
            {
                // Throws before any handler is attached when the client is not connected.
                ContractValidation.Validate(()=> _baxiClient.IsConnected, "Terminal Not Connected");
                Logger.Info($"{nameof(DoRefundHandler)}.{nameof(Handle)}:: Start Refund");
                // Handlers are attached before StartTransfer so no event raised during the
                // transfer is missed.
                _baxiClient.OnLocalMode += BaxiClient_OnLocalMode;
                _baxiClient.OnDisplayText += BaxiClient_OnDisplayText;
                _baxiClient.OnPrinterText += BaxiClient_OnPrinterText;
                _baxiClient.OnError += BaxiClient_OnError;
                _baxiClient.OnJsonMessage += BaxiClient_OnJsonMessage;
                _baxiClient.StartTransfer(new ClientWrapper.Requests.ReturnOfGoodsRequest(dto.Amount));
                // There is no timeout, so Handle returns only after OnLocalMode fires.
                _autoResetEvent.WaitOne();
                Logger.Info($"{nameof(DoRefundHandler)}.{nameof(Handle)}:: End Refund");
                return _result;
            }
            finally
            {
                // Detaching keeps the shared client from calling this handler during later
                // operations.
                _baxiClient.OnLocalMode -= BaxiClient_OnLocalMode;
                _baxiClient.OnDisplayText -= BaxiClient_OnDisplayText;
                _baxiClient.OnPrinterText -= BaxiClient_OnPrinterText;
                _baxiClient.OnError -= BaxiClient_OnError;
                _baxiClient.OnJsonMessage -= BaxiClient_OnJsonMessage;
            }
        }

        /// <summary>
        /// A message that does not deserialize as a SignatureVerificationRequest fails validation;
        /// otherwise status codes 144 and 0 are raised.
        /// </summary>
        private void BaxiClient_OnJsonMessage(object sender, JsonArgs e)
        {
            var json = e.As<ClientWrapper.JsonMessages.SignatureVerification.SignatureVerificationRequest>();
            ContractValidation.Validate(()=>json != null, $"{nameof(DoRefundHandler)}{nameof(BaxiClient_OnJsonMessage)}:: Cannot propery parse message " + e.Content);
            TransactionStatusChanged?.Invoke(this, new TerminalStatusEventArgs(144, 00));
        }

        private void BaxiClient_OnError(object sender, ErrorArgs e)
        {
            Logger.Error($"{nameof(DoRefundHandler)}.{nameof(BaxiClient_OnError)}:: Terminal Error Event: [Code = {e.ErrorCode}][Message = {e.Message}]");
        }

        private void BaxiClient_OnPrinterText(object sender, TextArgs e)
        {
            Logger.Info($"{nameof(DoRefundHandler)}.{nameof(BaxiClient_OnPrinterText)}:: Text to print: {e.Content}");
            // Each printer text chunk is printed as it arrives rather than collected.
            _printerHandler.Handle(new PrintTextCommand(e.Content, "Terminal.Nets.Baxi.PrinterName"));
        }

        private void BaxiClient_OnDisplayText(object sender, TextArgs e)
        {
            Logger.Info($"{nameof(DoRefundHandler)}.{nameof(BaxiClient_OnDisplayText)}:: Refund status changed: {e.Content}");
            TransactionStatusChanged?.Invoke(this, new TerminalStatusEventArgs(e.Content));
        }

        private void BaxiClient_OnLocalMode(object sender, LocalModeArgs e)
        {
            Logger.Info($"{nameof(DoRefundHandler)}.{nameof(BaxiClient_OnLocalMode)}:: Refund finished with result: {e.Result}");
            _result = new TransactionResult(e);
            _autoResetEvent.Set();
        }
    }
}
