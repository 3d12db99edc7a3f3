/*
 * Pairs a signal type with a time value for a card reader signal.
 */
namespace DeviceIntegrator.Devices.CardReader.Common
{
    public class SignalParameter
    {
        public SignalType SignalType { get; set; }

        public int Time { get; set; }
    }
}
