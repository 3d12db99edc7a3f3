using System;
using System.Collections.Generic;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.JsonMessages.SignatureVerification;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;
using DeviceIntegrator.Infrastructure.Validation;
using Xunit;

namespace DeviceIntegrator.Tests.Terminals
{
    public class NetsTests
    {
        /// <summary>
        /// Only the result, PAN, sequence "SEQ-9", total amount and issuer are set; every other
        /// field is blank or zero.
        /// </summary>
        private static LocalModeArgs LocalMode(LocalModeResult result, int totalAmount, string issuer = "VISA", string pan = "****1234") =>
            new("data", result, default, 0, pan, "", default, "", "", "SEQ-9", totalAmount, 0, "", 0, 0, "", "", issuer,
                "", "", "", "", "", "", "", "", "", "", "", "", "", "");

        /// <summary>
        /// Fake client whose StartTransfer records the request and then raises printer text and the
        /// local-mode outcome inside the same call.
        /// </summary>
        private sealed class Terminal(bool connected, LocalModeArgs outcome) : IBaxiClient
        {
            public BBS.BAXI.TransferAmountArgs Sent;
            public event EventHandler<LocalModeArgs> OnLocalMode;
            public event EventHandler<TextArgs> OnPrinterText;
            /// <summary>
            /// Empty accessors, so subscribing to these events does nothing.
            /// </summary>
            public event EventHandler<TextArgs> OnDisplayText { add { } remove { } }
            public event EventHandler<ErrorArgs> OnError { add { } remove { } }
            public event EventHandler<JsonArgs> OnJsonMessage { add { } remove { } }
            public event EventHandler OnTerminalReady { add { } remove { } }
            public bool IsConnected => connected;
            public void Connect() { }
            public void Disconnect() { }
            public void SendDailySettlement() { }
            public void SendPinBypassSignatureConfirmation(SignatureVerificationResponse response) { }

            public void StartTransfer<T>(T request) where T : IRequest<BBS.BAXI.TransferAmountArgs>
            {
                // Sent stays null until a transfer starts; the disconnected-terminal test relies
                // on that.
                Sent = request.Transform();
                // The receipt text is raised before the outcome, the order a real terminal is
                // expected to use.
                OnPrinterText?.Invoke(this, new TextArgs("RECEIPT"));
                OnLocalMode?.Invoke(this, outcome);
            }
        }

        private sealed class Printer : IPrintHandler<PrintTextCommand>
        {
            public readonly List<PrintTextCommand> Printed = new();
            public void Handle(PrintTextCommand command) => Printed.Add(command);
        }

        private sealed class Settings : IBaxiNetsTerminalSettings
        {
            public string HostIpAddress => "";
            public string PrinterName => "";
        }

        /// <summary>
        /// A loyalty transaction maps to AmountLimitExceeded, not NotAuthorised, and only
        /// FinancialTransactionOK counts as success.
        /// </summary>
        [Theory]
        [InlineData(LocalModeResult.FinancialTransactionOK, TransactionStatusOut.Authorised, true)]
        [InlineData(LocalModeResult.TransactionRejected, TransactionStatusOut.NotAuthorised, false)]
        [InlineData(LocalModeResult.TransactionIsLoyaltyTransaction, TransactionStatusOut.AmountLimitExceeded, false)]
        [InlineData(LocalModeResult.Unknown, TransactionStatusOut.Unknown, false)]
        public void Sale_SendsTheAmountInMinorUnits_PrintsTheReceipt_AndMapsTheLocalModeResult(LocalModeResult outcome, TransactionStatusOut expected, bool success)
        {
            var terminal = new Terminal(true, LocalMode(outcome, 1250));
            var printer = new Printer();

            var result = new DoTransactionHandler(terminal, new Settings(), printer).Handle(new TransactionDto(new[] { "1" }, 12.5m));

            // A 12.5 sale must go out as 1250 minor units with operator ID "0000".
            Assert.Equal((1250, "0000"), (terminal.Sent.Amount1, terminal.Sent.OperID));
            // The receipt is printed on the printer found under the Nets Baxi printer-name setting
            // key.
            Assert.Equal(("RECEIPT", "Terminal.Nets.Baxi.PrinterName"), (printer.Printed[0].Text, printer.Printed[0].SettingsPrinterKey));
            Assert.Equal((expected, success, 12.50m, "SEQ-9", "****1234"),
                (result.TransactionStatusOut, result.VerifyIsSuccess(), result.CollectedAmount, result.GetPaymentNumber(), result.CreditCardInfo.Value.PublicNumber));
        }

        [Fact]
        public void Sale_OnADisconnectedTerminal_IsRefusedBeforeAnythingIsSent()
        {
            // The outcome is successful, so a throw can only come from the connection check made
            // before StartTransfer.
            var terminal = new Terminal(false, LocalMode(LocalModeResult.FinancialTransactionOK, 100));

            Assert.Throws<ContractValidationException>(() => new DoTransactionHandler(terminal, new Settings(), new Printer()).Handle(new TransactionDto(new[] { "1" }, 1m)));
            Assert.Null(terminal.Sent);
        }

        [Fact]
        public void Result_WithoutIssuerOrPan_HasNoCardInfo()
        {
            // Issuer and PAN are both empty here, which leaves the card info without a value.
            Assert.False(new TransactionResult(LocalMode(LocalModeResult.FinancialTransactionOK, 100, "", "")).CreditCardInfo.HasValue);
        }
    }
}
