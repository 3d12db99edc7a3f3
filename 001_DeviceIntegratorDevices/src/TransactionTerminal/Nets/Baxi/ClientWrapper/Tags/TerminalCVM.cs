/*
 * Confirmation choice at the terminal: 0 confirms with OK and 1 with a PIN.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum TerminalCVM
    {
        ConfirmWithOK = 0,
        ConfirmWithPIN = 1,
    }
}
