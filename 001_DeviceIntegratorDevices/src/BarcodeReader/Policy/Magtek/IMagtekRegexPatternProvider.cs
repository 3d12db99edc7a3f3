/*
 * Supplies the Magtek regex patterns that can be tried.
 */
namespace DeviceIntegrator.Devices.BarcodeReader.Policy.Magtek;

public interface IMagtekRegexPatternProvider
{
    IEnumerable<MagtekRegexPattern> Provide();
}
