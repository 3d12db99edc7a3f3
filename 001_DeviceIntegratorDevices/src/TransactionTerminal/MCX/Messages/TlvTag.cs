/*
 * Holds one TLV entry as three strings. ToString joins them unchanged, for example ("DF01", "01",
 * "01") gives "DF010101". Length is not checked against Value.
 */
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages;

public sealed class TlvTag
{
    public string Prefix { get; private set; }
    public string Length { get; private set; }
    public string Value { get; private set; }

    public TlvTag(string prefix, string length, string value)
    {
        Prefix = prefix;
        Length = length;
        Value = value;
    }

    /// <summary>
    /// Treats Value as hex text and converts it with HexStringToString.
    /// </summary>
    public string FormHex()
    {
        return Value.HexStringToString();
    }

    public override string ToString()
    {
        return Prefix + Length + Value;
    }
}
