/*
 * Runs the daily settlement on the Baxi terminal and blocks until it ends. Handle attaches event
 * handlers, starts a fresh DailySettlementResult, sends the settlement request and waits on an
 * AutoResetEvent. Printer text is gathered into that result and printed in one piece after the
 * terminal reports local mode. The summary is then logged, and the handlers are detached in a
 * finally block.
 */
using System;
using System.Threading;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper;
using DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers
{

	[Dependency]
	public sealed class DoSettlementHandler : IDoSettlementHandler
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly AutoResetEvent _autoResetEvent = new AutoResetEvent(false);
		private readonly IBaxiClient _baxiClinet;
		private readonly IBaxiNetsTerminalSettings _baxiNetsTerminalSettings;
		private readonly IPrintHandler<PrintTextCommand> _printerHandler;
		/// <summary>
		/// Shared by the callbacks and Handle; each Handle call replaces it.
		/// </summary>
		private DailySettlementResult _dailySettlementResult;


		public DoSettlementHandler(IBaxiClient baxiClinet, IBaxiNetsTerminalSettings  baxiNetsTerminalSettings, IPrintHandler<PrintTextCommand> printerHandler)
		{
			_baxiClinet = baxiClinet;
			_baxiNetsTerminalSettings = baxiNetsTerminalSettings;
			_printerHandler = printerHandler;
		}


        public void Handle()
        {
	        try
	        {
		        Logger.Info($"{nameof(DoSettlementHandler)}.{nameof(Handle)}:: Daily process start");
		        
		        // Attached before SendDailySettlement so early events reach this instance.
		        _baxiClinet.OnLocalMode += BaxiClinet_OnLocalMode;
		        _baxiClinet.OnDisplayText += BaxiClinet_OnDisplayText;
		        _baxiClinet.OnPrinterText += BaxiClinet_OnPrinterText;
		        _baxiClinet.OnError += BaxiClinet_OnError;
		        // A new result before each request keeps text from an earlier settlement out of
		        // this one.
		        _dailySettlementResult = new DailySettlementResult();
		        _baxiClinet.SendDailySettlement();
		        // Blocks with no timeout until OnLocalMode sets the event.
		        _autoResetEvent.WaitOne();
		        // Printing happens once, after all text chunks for the settlement have been
		        // appended.
		        _printerHandler.Handle(new PrintTextCommand(_dailySettlementResult.PrintText, "Terminal.Nets.Baxi.PrinterName"));
		        Logger.Info($"{nameof(DoSettlementHandler)}.{nameof(Handle)}:: Daily process end");
		        Logger.Info($"{nameof(DoSettlementHandler)}.{nameof(Handle)}:: Daily settlement result");
		        Logger.Info(_dailySettlementResult.ToString());
	        }
	        finally
	        {
		        _baxiClinet.OnDisplayText -= BaxiClinet_OnDisplayText;
		        _baxiClinet.OnPrinterText -= BaxiClinet_OnPrinterText;
		        _baxiClinet.OnError -= BaxiClinet_OnError;
		        _baxiClinet.OnLocalMode -= BaxiClinet_OnLocalMode;
	        }
        }

        private void BaxiClinet_OnError(object sender, ClientWrapper.EventArgs.ErrorArgs e)
        {
	        Logger.Error($"{nameof(DoTransactionHandler)}.{nameof(BaxiClinet_OnError)}:: Terminal Error Event: [Code = {e.ErrorCode}][Message = {e.Message}]");
        }

        private void BaxiClinet_OnPrinterText(object sender, ClientWrapper.EventArgs.TextArgs e)
        {
	        // Only appends; nothing is printed until Handle resumes.
	        _dailySettlementResult.AppendPrintText(e.Content);
        }

        private void BaxiClinet_OnDisplayText(object sender, ClientWrapper.EventArgs.TextArgs e)
        {
	        Logger.Info($"{nameof(DoTransactionHandler)}.{nameof(BaxiClinet_OnDisplayText)}:: Transaction status changed: {e.Content}");
        }

        private void BaxiClinet_OnLocalMode(object sender, ClientWrapper.EventArgs.LocalModeArgs e)
        {
	        // The local-mode data is recorded before Set, so Handle sees it when it wakes.
	        _dailySettlementResult.AppendLocalMode(e);
	        _autoResetEvent.Set();
        }
    }
}
