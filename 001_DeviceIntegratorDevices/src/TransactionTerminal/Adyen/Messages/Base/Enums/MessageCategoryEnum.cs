/*
 * Category of an Adyen message, from payment and reversal to login, logout and totals.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Enums;

public enum MessageCategoryEnum
{
    Payment,
    Reversal,
    Login,
    GetTotals,
    Logout
}
