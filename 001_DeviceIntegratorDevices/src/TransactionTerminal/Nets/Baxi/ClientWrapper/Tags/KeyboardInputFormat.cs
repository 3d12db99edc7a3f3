/*
 * Keyboard entry kinds, numbered 0 to 2: none, numeric only, or alphanumeric.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum KeyboardInputFormat
    {
        NoKeyboardInput = 0,
        Numeric = 1,
        Alphanumeric = 2,
    }
}
