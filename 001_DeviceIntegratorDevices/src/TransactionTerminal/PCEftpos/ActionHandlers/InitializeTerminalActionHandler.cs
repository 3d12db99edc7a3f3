/*
 * Brings the terminal to a logged-on state through a short chain of messages and blocks the caller
 * until the chain ends. Handle sends a set-dialog request and waits; each reply handled in
 * Connection_OnResponseReceived sends the next request. Only a logon reply, or a failed
 * display-control-panel reply, releases the wait. The per-call result and wait handle live in
 * fields, so calls on one instance must not overlap.
 */
using System;
using System.Threading;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers
{
    [Dependency]
    public sealed class InitializeTerminalActionHandler : IInitializeTerminalActionHandler
    {
        private const int ONE_SECCOND_IN_MS = 1000;
        private readonly IPCEftPosConnection _connection;
        private readonly IPCEftPosSettings _settings;
        private readonly AutoResetEvent _autoResetEvent = new AutoResetEvent(false);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Receipt flag sent with logon when receipts are printed through the Windows printer;
        /// POS_PRINTER_VALUE is sent otherwise.
        /// </summary>
        private const string WINDOWS_PRINTER_VALUE = "1";
        private const string POS_PRINTER_VALUE = "9";
        /// <summary>
        /// Set to the timeout error at the start of each call; stays so unless a reply sets it.
        /// </summary>
        private IResult _result = Result.Error<string>("Could not connect to the terminal: Timeout error");

        public InitializeTerminalActionHandler(IPCEftPosConnection connection, IPCEftPosSettings settings)
        {
            _connection = connection;
            _settings = settings;
        }

        /// <summary>
        /// Throws if the connection is not open. Subscribing before Send keeps a fast reply from
        /// being missed, and unsubscribing after the wait keeps late replies from changing the
        /// result. Example: an InitializationTimeout of 30 waits at most 30000 ms.
        /// </summary>
        public IResult Handle()
        {
            if (!_connection.IsConnected)
                throw new Exception("Device integrator should be connected to PC-Eft pos client");

            _result = Result.Error<string>("Could not connect to the terminal: Timeout error");
            _connection.ResponseReceived += Connection_OnResponseReceived;
            _connection.Send(new Serialization.Messages.Request.SetDialogRequest());
            _autoResetEvent.WaitOne(_settings.InitializationTimeout * ONE_SECCOND_IN_MS);
            _connection.ResponseReceived -= Connection_OnResponseReceived;
            return _result;
        }
        
        private void Connection_OnResponseReceived(object sender, ResponseArgs e)
        {
            switch (e.Response)
            {
                case SetDialogResponse response:
                    Logger.Info("Set dialog response received");
                    // A failed set-dialog reply records an error but does not stop the chain:
                    // logon is still requested, and a logon reply that arrives before the timeout
                    // replaces this error.
                    if (!response.IsValid)
                    {
                        _result = Result.Error<string>("An error occurred while DI attempt to Set dialog.");
                    }
                    _connection.Send(new Serialization.Messages.Request.LogonRequest(printReceiptFlag: _settings.IsUsingWindowsPrinter ? WINDOWS_PRINTER_VALUE : POS_PRINTER_VALUE));
                    break;

                case DisplayControlPanelResponse response:
                    Logger.Info("Display controll panel response received");
                    if (!response.IsValid)
                    {
                        _result = Result.Error<string>("An error occurred while DI attempt to Display control panel.");
                        // Failure here ends the wait at once, without attempting logon.
                        _autoResetEvent.Set();
                        break;
                    }
                    _connection.Send(new Serialization.Messages.Request.LogonRequest(printReceiptFlag: _settings.IsUsingWindowsPrinter ? WINDOWS_PRINTER_VALUE : POS_PRINTER_VALUE));
                    break;

                case LogonResponse response:
                    Logger.Info("Logon response received {0}", response.Dump());
                    // The logon reply decides the final outcome and overrides any earlier
                    // set-dialog error.
                    _result = response.IsValid ? Result.Ok() : Result.Error<string>("An error occurred while DI attempt to Logon.");
                    _autoResetEvent.Set();
                    break;
            }
        }
    }
}
