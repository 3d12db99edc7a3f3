/*
 * TCP/IP provider variant whose MakeTransaction returns an IOptional of the result rather than a
 * plain DTO. It also reads status and terminal information as an outcome, raises an end-of-day
 * report event, and sends two argument-less control messages.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Straal
{
    public interface IStraalConnectionProvider : ITcpIpConnectionProvider
    {
        event EventHandler<EndDayReportPreparedEventArgs> EndDayReportPrepared;

        IOptional<StraalTransactionResult> MakeTransaction(decimal amount, Action<TerminalStatusEventArgs> statusCallback);
        TransactionStatus GetStatus();
        TerminalInformationOutcome GetTerminalInformation();
        void SendOk();
        void SendStop();
    }
}
