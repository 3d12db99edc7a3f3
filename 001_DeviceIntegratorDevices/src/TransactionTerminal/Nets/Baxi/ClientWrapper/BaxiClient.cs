/*
 * Adapts a BAXI terminal control, created once by the factory, to the application's own event and
 * request types. Connect hooks six control events to private relays and then opens the terminal.
 * Disconnect unhooks them and closes it, so relayed events flow only between the two calls. Each
 * relay rebuilds the library's event data as a local args type and raises it with this client as
 * sender. Commands (transfer, Z report, JSON signature reply) are pushed to the same control, and
 * the first three pass a non-zero-result condition to contract validation.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests;
using BBS.BAXI;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.JsonMessages.SignatureVerification;
using BaxiEcrGui;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Wrapper;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using Newtonsoft.Json;
#nullable enable
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper
{
    [Dependency]
    public class BaxiClient : IBaxiClient
    {
        /// <summary>
        /// The single control made in the constructor; every command, IsConnected and every
        /// subscription go through it.
        /// </summary>
        private readonly Wrapper.IBaxi _ctrl;
        public event EventHandler<LocalModeArgs>? OnLocalMode;
        public event EventHandler<TextArgs>? OnPrinterText;
        public event EventHandler<TextArgs>? OnDisplayText;
        public event EventHandler<ErrorArgs>? OnError;
        public event EventHandler<JsonArgs>? OnJsonMessage;
        public event EventHandler? OnTerminalReady;
        /// <summary>
        /// Reads the control's open state directly instead of keeping a flag here.
        /// </summary>
        public bool IsConnected => _ctrl.IsOpen();

        public BaxiClient(IBaxiFactory factory)
        {
            _ctrl = factory.Create();
        }

        public void Connect()
        {
            // Handlers are attached before Open, so events raised while the terminal opens are
            // already relayed.
            _ctrl.OnError += Baxi_OnError;
            _ctrl.OnTerminalReady += Baxi_OnTerminalReady;
            _ctrl.OnLocalMode += Baxi_OnLocalMode;
            _ctrl.OnDisplayText += Baxi_OnDisplayText;
            _ctrl.OnPrintText += Baxi_OnPrintText;
            _ctrl.OnJsonReceived += Baxi_OnJsonReceived;
            
            var result = _ctrl.Open();
            // The condition is that Open returned non-zero, so a zero return is what fails
            // validation.
            Infrastructure.Validation.ContractValidation.Validate(() => result != 0,$"{nameof(BaxiClient)}.{nameof(Connect)}:: Terminal cannot be opened");
        }

        public void Disconnect()
        {
            // Unhooking before Close means events raised during closing reach no subscriber of
            // this client.
            _ctrl.OnError -= Baxi_OnError;
            _ctrl.OnTerminalReady -= Baxi_OnTerminalReady;
            _ctrl.OnLocalMode -= Baxi_OnLocalMode;
            _ctrl.OnDisplayText -= Baxi_OnDisplayText;
            _ctrl.OnPrintText -= Baxi_OnPrintText;
            _ctrl.OnJsonReceived -= Baxi_OnJsonReceived;
            
            var result = _ctrl.Close();
            Infrastructure.Validation.ContractValidation.Validate(() => result != 0,$"{nameof(BaxiClient)}.{nameof(Connect)}:: Terminal cannot be closed");
        }

        public void StartTransfer<T>(T request) where T : IRequest<TransferAmountArgs>
        {
            TransferAmountArgs args = request.Transform();
            var result = _ctrl.TransferAmount(args);
            // The request builds the library arguments itself; Type1 is cast to
            // TransferAmountType1 here only to put a readable name in the message.
            Infrastructure.Validation.ContractValidation.Validate(() => result != 0,$"{nameof(BaxiClient)}.{nameof(StartTransfer)}:: Transaction for {((TransferAmountType1) args.Type1).ToString()} not started check error event for reason");
        }

        public void SendDailySettlement()
        {
            // Sends the ZReport administration code converted with ToInt together with the fixed
            // string argument; a zero result fails validation, and the message leaves the reason
            // to the error event.
            var result = _ctrl.Administration(new AdministrationArgs(AdministrationMessagesTypes.ZReport.ToInt(),
                "0000"));
            Infrastructure.Validation.ContractValidation.Validate(() => result != 0,$"{nameof(BaxiClient)}.{nameof(SendDailySettlement)}:: Zreport not started check error event for reason");
        }

        public void SendPinBypassSignatureConfirmation(SignatureVerificationResponse response)
        {
            // Serialized with Newtonsoft's default settings; unlike the other commands, the return
            // of SendJsonPinByPassEcr is not checked.
            var jsonMessage = JsonConvert.SerializeObject(response);
            _ctrl.SendJsonPinByPassEcr(new SendJsonArgsEcr(jsonMessage));
        }

        private void Baxi_OnPrintText(object? sender, PrintTextEventArgs args)
        {
            OnPrinterText?.Invoke(this, new TextArgs(args.PrintText));
        }
        
        private void Baxi_OnJsonReceived(object? sender, JsonReceivedArgs args)
        {
            OnJsonMessage?.Invoke(this, new JsonArgs(args.JsonString));
        }
        
        private void Baxi_OnDisplayText(object? sender, DisplayTextEventArgs e)
        {
            OnDisplayText?.Invoke(this, new TextArgs(e.DisplayText));
        }

        private void Baxi_OnLocalMode(object? sender, LocalModeEventArgs args)
        {
            // Three numeric fields are cast to local enums (Result, AccumulatorUpdate,
            // VerificationMethod); every other field is copied as is, in the order the
            // LocalModeArgs constructor takes them.
            OnLocalMode?.Invoke(this,
                new LocalModeArgs(
                    args.LocalModeResultData,
                    (LocalModeResult) args.Result,
                    (AccumulatorUpdate) args.AccumulatorUpdate,

                    args.IssuerId,
                    args.TruncatedPan,
                    args.Timestamp,
                    (VerificationMethod) args.VerificationMethod,
                    args.SessionNumber,
                    args.StanAuth,
                    args.SequenceNumber,
                    args.TotalAmount,
                    args.RejectionSource,
                    args.RejectionReason,
                    args.TipAmount,
                    args.SurchargeAmount,
                    args.TerminalID,
                    args.AcquirerMerchantID,

                    args.CardIssuerName,
                    args.ResponseCode,
                    args.TCC,
                    args.AID,
                    args.TVR,
                    args.TSI,
                    args.ATC,
                    args.AED,
                    args.IAC,
                    args.OrganisationNumber,
                    args.BankAgent,
                    args.EncryptedPAN,
                    args.AccountType,
                    args.OptionalData,
                    args.XZCounter
                ));
        }

        private void Baxi_OnTerminalReady(object? sender, TerminalReadyEventArgs args)
        {
            // Subscribers receive null as the EventArgs, so they must not read it.
            OnTerminalReady?.Invoke(this, null);
        }

        private void Baxi_OnError(object? sender, BaxiErrorEventArgs args)
        {
            // The raw error code is cast to StatusCodes.ErrorCodes without a range check, so an
            // unlisted code still arrives with its numeric value.
            OnError?.Invoke(this, new ErrorArgs((StatusCodes.ErrorCodes) args.ErrorCode, args.ErrorString));
        }
    }
}
