/*
 * Extends the TCP/IP provider. It makes a transaction for an amount with a status callback, reads
 * the status and terminal information, and raises EndDayReportPrepared events.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Mcx
{
    public interface IMcxConnectionProvider : ITcpIpConnectionProvider
    {
        event EventHandler<EndDayReportPreparedEventArgs> EndDayReportPrepared; 

        TransactionResultDto MakeTransaction(decimal amount, Action<TerminalStatusEventArgs> statusCallback);
        TransactionStatus GetStatus();
        TerminalInformation GetTerminalInformation();
    }
}
