/*
 * Carries one fingerprint operation result: status, device error text, quality score and raw
 * fingerprint bytes.
 */
namespace DeviceIntegrator.Devices.Biometric
{
    public class FingerprintDto
    {
        public FingerprintOperationStatus FingerprintOperationStatus { get; set; }
        public string ErrorMessageFromDevice { get; set; }
        public int FingerprintQuality { get; set; }
        public byte[] Fingerprint { get; set; }
    }
}
