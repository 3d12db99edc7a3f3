/*
 * Reads exactly UnicardLength characters from the port and returns them as the card number. When
 * UnicardLengthDecoded is non-zero, the number is left-padded with zeros to that length.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;

[Dependency]
public sealed class TextModeUnicardDataParser : IUnicardDataParserStrategy
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IUnicardReaderSettings _settings;

    public TextModeUnicardDataParser(IUnicardReaderSettings settings)
    {
        _settings = settings;
    }

    public bool IsStrategyUsed(CodingMode mode)
    {
        return mode == CodingMode.Text;
    }

    public string ParseData(ISerialPort port)
    {
        char[] inputData = new char[_settings.UnicardLength];

        var length = _settings.UnicardLength;

        // Read can return fewer characters than asked for, so the loop keeps filling from the next
        // offset. With UnicardLength 0 the loop is skipped and an empty string is returned.
        while (length > 0)
        {
            int read = port.Read(inputData, _settings.UnicardLength - length, length);
            length -= read;
        }

        string data = new string(inputData);

        Logger.Info($"{nameof(TextModeUnicardDataParser)}.{nameof(ParseData)}:: Card number: {data}");

        if (string.IsNullOrWhiteSpace(data))
        {
            return data;
        }

        // Padding never shortens: "1234" with 6 becomes "001234", while a longer string is kept
        // whole.
        if (_settings.UnicardLengthDecoded != 0)
            data = data.PadLeft(_settings.UnicardLengthDecoded, '0');

        Logger.Info($"{nameof(TextModeUnicardDataParser)}.{nameof(ParseData)}::Card number decoded: {data}");

        return data;
    }
}
