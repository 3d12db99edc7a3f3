/*
 * Validates an amount and currency pair; it returns nothing.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520;

public interface IVX520TransactionDataValidator
{
    void Validate(decimal amount, string currency);
}
