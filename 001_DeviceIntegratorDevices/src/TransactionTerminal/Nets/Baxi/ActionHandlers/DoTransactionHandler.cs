/*
 * Runs one purchase on the Baxi terminal and blocks until it ends. Handle checks the connection,
 * attaches event handlers, starts a transfer for the amount and waits on an AutoResetEvent that
 * the local-mode callback sets after storing the result. Display text and signature-verification
 * requests are raised as TransactionStatusChanged, and printer text is printed chunk by chunk. The
 * handlers are detached in a finally block however Handle ends.
 */
using System;
using System.Threading;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers
{

	[Dependency]
	public sealed class DoTransactionHandler : IDoTransactionHandler
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Unsignalled at first, so the wait lasts until the terminal reports local mode.
		/// </summary>
		private readonly AutoResetEvent _autoResetEvent = new(false);
		private readonly IBaxiClient _baxiClient;
		private readonly IBaxiNetsTerminalSettings _baxiNetsTerminalSettings;
		private readonly IPrintHandler<PrintTextCommand> _printerHandler;
		/// <summary>
		/// Holds the result from the most recent OnLocalMode and is returned by Handle.
		/// </summary>
		private TransactionResult _result;


		public DoTransactionHandler(IBaxiClient baxiClient, IBaxiNetsTerminalSettings baxiNetsTerminalSettings,
			IPrintHandler<PrintTextCommand> printerHandler)
		{
			_baxiClient = baxiClient;
			_baxiNetsTerminalSettings = baxiNetsTerminalSettings;
			_printerHandler = printerHandler;
		}
		
		public event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

        public ITransactionResult Handle(TransactionDto dto)
        {
	        try
	        {
		        // A disconnected client throws here, before any handler is attached.
		        ContractValidation.Validate(()=> _baxiClient.IsConnected, "Terminal Not Connected");
		        Logger.Info($"{nameof(DoTransactionHandler)}.{nameof(Handle)}:: Start Transaction");
		        _baxiClient.OnLocalMode += BaxiClient_OnLocalMode;
		        _baxiClient.OnDisplayText += BaxiClient_OnDisplayText;
		        _baxiClient.OnPrinterText += BaxiClient_OnPrinterText;
		        _baxiClient.OnError += BaxiClient_OnError;
		        _baxiClient.OnJsonMessage += BaxiClient_OnJsonMessage;
		        // Handlers are already attached, so events raised right after the transfer starts
		        // are caught.
		        _baxiClient.StartTransfer(new StartTransactionRequest(dto.Amount));
		        // There is no timeout: without OnLocalMode this call never returns.
		        _autoResetEvent.WaitOne();
		        Logger.Info($"{nameof(DoTransactionHandler)}.{nameof(Handle)}:: End Transaction");
		        return _result;
	        }
	        finally
	        {
		        // Removing the handlers keeps the shared client from calling into this instance
		        // after the transaction.
		        _baxiClient.OnLocalMode -= BaxiClient_OnLocalMode;
		        _baxiClient.OnDisplayText -= BaxiClient_OnDisplayText;
		        _baxiClient.OnPrinterText -= BaxiClient_OnPrinterText;
		        _baxiClient.OnError -= BaxiClient_OnError;
		        _baxiClient.OnJsonMessage -= BaxiClient_OnJsonMessage;
	        }
        }

        private void BaxiClient_OnJsonMessage(object sender, JsonArgs e)
        {
	        var json = e.As<ClientWrapper.JsonMessages.SignatureVerification.SignatureVerificationRequest>();
	        // Fails validation when the content is not a SignatureVerificationRequest; otherwise
	        // the fixed codes 144 and 0 are raised to listeners.
	        ContractValidation.Validate(()=>json != null, $"{nameof(DoTransactionHandler)}{nameof(BaxiClient_OnJsonMessage)}:: Cannot propery parse message " + e.Content);
	        TransactionStatusChanged?.Invoke(this, new TerminalStatusEventArgs(144, 00));
        }

        private void BaxiClient_OnError(object sender, ClientWrapper.EventArgs.ErrorArgs e)
        {
	        Logger.Error($"{nameof(DoTransactionHandler)}.{nameof(BaxiClient_OnError)}:: Terminal Error Event: [Code = {e.ErrorCode}][Message = {e.Message}]");
        }

        private void BaxiClient_OnPrinterText(object sender, TextArgs e)
        {
	        Logger.Info($"{nameof(DoTransactionHandler)}.{nameof(BaxiClient_OnPrinterText)}:: Text to print: {e.Content}");
	        // Each chunk is printed at once, so a receipt may reach the printer in several parts.
	        _printerHandler.Handle(new PrintTextCommand(e.Content, "Terminal.Nets.Baxi.PrinterName"));
        }

        private void BaxiClient_OnDisplayText(object sender, TextArgs e)
        {
	        Logger.Info($"{nameof(DoTransactionHandler)}.{nameof(BaxiClient_OnDisplayText)}:: Transaction status changed: {e.Content}");
	        // Status text is passed on unchanged to any TransactionStatusChanged listener.
	        TransactionStatusChanged?.Invoke(this, new TerminalStatusEventArgs(e.Content));
        }

        private void BaxiClient_OnLocalMode(object sender, LocalModeArgs e)
        {
	        Logger.Info($"{nameof(DoTransactionHandler)}.{nameof(BaxiClient_OnLocalMode)}:: Transaction finished with result: {e.Result}");
	        // Set after the result is stored, so Handle never returns a stale value from this run.
	        _result = new TransactionResult(e);
	        _autoResetEvent.Set();
        }
    }
}
