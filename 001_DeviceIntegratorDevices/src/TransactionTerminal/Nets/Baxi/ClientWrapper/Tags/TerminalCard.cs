/*
 * Card choice: 0 keeps the current card and 1 asks for a new one.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum TerminalCard
    {
        CurrentCard = 0,
        RequestNewCard = 1,
    }
}
