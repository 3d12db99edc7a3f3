/*
 * Newtonsoft converter for every enum type. It writes enum values as their ToString text. On
 * reading, GroupEnum values come from human-readable group labels, and other enums are parsed by
 * name, ignoring case.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Converters
{
    public class JsonEnumTypeConverter : JsonConverter
    {
        public override bool CanConvert(System.Type objectType)
        {
            return objectType.IsEnum;
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Labels must match exactly, including case and spacing. Several labels share one
            // value, e.g. "NetWriters / Advanced commands" gives NetWriterCommands. Any other
            // label throws.
            if (objectType == typeof(Enums.GroupEnum))
            {
                switch (reader.Value.ToString())
                {
                    case "General / Commands":
                        return Enums.GroupEnum.GeneralCommands;
                    case "Funline Devices / Commands":
                    case "Funline Devices / Advanced commands":
                        return Enums.GroupEnum.FunlineCommands;
                    case "Funline Devices / Events":
                        return Enums.GroupEnum.FunlineEvents;
                    case "Card Readers / Commands":
                    case "Card Readers / Advanced commands":
                        return Enums.GroupEnum.CardReaderCommands;
                    case "Card Readers / Events":
                        return Enums.GroupEnum.CardReaderEvents;
                    case "NetWriters / Commands":
                    case "NetWriters / Advanced commands":
                        return Enums.GroupEnum.NetWriterCommands;
                    case "NetWriters / Events":
                        return Enums.GroupEnum.NetWriterEvents;
                    case "Access Devices / Commands":
                        return Enums.GroupEnum.AccessCommands;
                    case "Access Devices / Events":
                        return Enums.GroupEnum.AccessEvents;
                    case "Mobile Devices / Events":
                        return Enums.GroupEnum.MobileEvents;
                    case "Configuration / Commands":
                        return Enums.GroupEnum.ConfigurationCommands;
                    case "Configuration / Events":
                        return Enums.GroupEnum.ConfigurationEvents;
                    default:
                        throw new System.Exception("Unknown command group");
                }
            }
            // Enum.Parse with ignoreCase also accepts numeric strings and comma-separated names,
            // and it throws on an unknown name.
            return System.Enum.Parse(objectType, reader.Value.ToString(), true);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Gives the member name, or the number for an undefined value.
            writer.WriteValue(value.ToString());
        }
    }
}
