/*
 * Card input kinds: none, or magnetic track 1, 2 or 3.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum CardInputFormat
    {
        NoCardInput = 0,
        MagTrack1 = 1,
        MagTrack2 = 2,
        MagTrack3 = 3,
    }
}
