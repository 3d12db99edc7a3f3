/*
 * Fluent builder: set the input and the pattern, each returning the builder, then Build a parser.
 */
namespace DeviceIntegrator.Devices.BarcodeReader.Policy.Magtek;

public interface IMagtekRegexParserBuilder
{
    IMagtekRegexParserBuilder ForInput(string input);
    IMagtekRegexParserBuilder ForPattern(MagtekRegexPattern pattern);
    IMagtekRegexParser Build();
}
