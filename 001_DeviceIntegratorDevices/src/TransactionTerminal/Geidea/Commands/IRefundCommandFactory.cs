/*
 * Builds the refund command string for a refund request; the flag chooses whether the terminal
 * prints.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Commands
{
    public interface IRefundCommandFactory
    {
        String Create(RefundRequest refundDto, Boolean printOnTerminal);
    }
}
