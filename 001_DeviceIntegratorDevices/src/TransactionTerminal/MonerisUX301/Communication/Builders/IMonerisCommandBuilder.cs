/*
 * Builds byte messages for TMS and host initialization, POS status, a purchase by decimal amount,
 * display text and receipt retrieval.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders
{
    public interface IMonerisCommandBuilder
    {
        Byte[] CreateTmsInit(String merchantId);
        Byte[] CreateHostInit();
        Byte[] CreatePosStatus();
        Byte[] CreatePurchaseTransaction(Decimal amount);
        Byte[] CreateDisplayText(String message);
        Byte[] CreateGetReceipt();
    } 
}
