/*
 * Writes decimals as raw JSON numbers with exactly two decimal places in the invariant culture:
 * 12.5m becomes 12.50 and 3.456m becomes 3.46. Reading is turned off.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Converter;

public class DecimalFormatConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(decimal);
    }
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        // WriteRawValue writes the text without quotes, so the value stays a number.
        writer.WriteRawValue(((decimal)value).ToString("0.00", CultureInfo.InvariantCulture));
    }

    public override bool CanRead => false;

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        throw new NotImplementedException();
    }
}
