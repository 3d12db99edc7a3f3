/*
 * Client contract for a payment terminal: Connect and Disconnect manage the link and IsConnected
 * reports it, the commands start transfers, daily settlement and signature confirmation, and
 * because those commands are void, terminal output comes back through the events.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.JsonMessages.SignatureVerification;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper;

public interface IBaxiClient
{
    event EventHandler<LocalModeArgs> OnLocalMode;
    event EventHandler<TextArgs> OnPrinterText;
    event EventHandler<TextArgs> OnDisplayText;
    event EventHandler<ErrorArgs> OnError;
    event EventHandler<JsonArgs> OnJsonMessage;
    event EventHandler OnTerminalReady;
    void Connect();
    void Disconnect();
    /// <summary>
    /// Any request that can Transform itself into TransferAmountArgs is accepted, so each request
    /// type owns its own conversion.
    /// </summary>
    void StartTransfer<T>(T request) where T : IRequest<BBS.BAXI.TransferAmountArgs>;
    void SendDailySettlement();
    void SendPinBypassSignatureConfirmation(SignatureVerificationResponse response);
    bool IsConnected { get; }
}
