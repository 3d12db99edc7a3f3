/*
 * Reads the card number, holder names and a nullable expiry year and month from Input, using
 * Pattern.
 */
namespace DeviceIntegrator.Devices.BarcodeReader.Policy.Magtek;

public interface IMagtekRegexParser
{
    string Input { get; }
    MagtekRegexPattern Pattern { get; }

    string ParseCardNumber();
    (string cardHolderFirstName, string cardHolderLastName) ParseCardHolder();
    (int? parsedValidToYear, int? parsedValidToMonth) ParseValidTo();
}
