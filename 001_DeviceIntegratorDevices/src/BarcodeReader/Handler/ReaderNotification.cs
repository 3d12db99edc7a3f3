/*
 * Immutable holder of raw reader input, set once through the constructor.
 */
namespace DeviceIntegrator.Devices.BarcodeReader.Handler
{
    public sealed class ReaderNotification
    {
        public ReaderNotification(string input)
        {
            this.Input = input;
        }

        public string Input { get; }
    }
}
