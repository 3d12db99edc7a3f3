/*
 * Carries the optional prompt text for a signature form.
 */
namespace DeviceIntegrator.Devices.SignatureReader.Dto
{
    public class ShowSignatureFormDto
    {
        public string CustomDisplayText { get; set; }
    }
}
