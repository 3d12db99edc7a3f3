/*
 * Converts hexadecimal card-number text to decimal after reversing its characters. For example,
 * "12AB" becomes "BA21", which gives "47649"; text that does not parse returns "0".
 */
using System;
using System.Linq;
using System.Globalization;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.DirectConnect;

[Dependency]
public sealed class ReversalHexCardNumberConverter : IHexCardNumberConverter
{
    /// <inheritdoc />
    public bool IsReversalEncoded => true;

    /// <inheritdoc />
    public string ConvertToDecimal(string hex)
    {
        ContractValidation.Strings.IsNotEmpty(hex, "Parameter cannot be empty");

        // Reverses single characters, not byte pairs, so a byte written as "AB" also turns into
        // "BA".
        string reversedString = new string(hex.Reverse().ToArray());
        
        if (long.TryParse(reversedString, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out var result))
            return result.ToString();

        return "0";
    }
}
