/*
 * Outcome of a successful CRT-591 command: status text, whether to notify, and whether the stacker
 * is empty.
 */
namespace DeviceIntegrator.Devices.CardSupplier.CRT591
{
    public class Crt591DeviceStatus
    {
        public bool ShouldSendNotification { get; set; }
        public string CardSupplierStatus { get; set; }
        public string ErrorMessage { get; set; }
        public bool NoCardInStacker { get; set; }
    }
}
