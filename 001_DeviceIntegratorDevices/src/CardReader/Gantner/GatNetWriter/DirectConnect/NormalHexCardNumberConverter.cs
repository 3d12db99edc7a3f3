/*
 * Converts a card number given as hexadecimal text to decimal text: for example, "1A" becomes
 * "26". Text that does not parse as hexadecimal returns "0".
 */
using System.Globalization;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.DirectConnect;

[Dependency]
public sealed class NormalHexCardNumberConverter : IHexCardNumberConverter
{
    /// <inheritdoc />
    public bool IsReversalEncoded => false;

    /// <inheritdoc />
    public string ConvertToDecimal(string hex)
    {
        ContractValidation.Strings.IsNotEmpty(hex, "Parameter cannot be empty");

        // Hex with a "0x" prefix, or with more than sixteen digits, fails to parse and yields "0".
        // Sixteen digits starting with 8 to F give a negative number.
        if (long.TryParse(hex, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out var result))
            return result.ToString();

        return "0";
    }
}
