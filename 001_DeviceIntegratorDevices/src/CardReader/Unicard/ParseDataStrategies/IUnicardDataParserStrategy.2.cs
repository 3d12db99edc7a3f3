using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;

/// <summary>
/// Each strategy reports which CodingMode values it handles, and the first one that matches parses
/// the port data.
/// </summary>
public interface IUnicardDataParserStrategy
{
    bool IsStrategyUsed(CodingMode mode);

    string ParseData(ISerialPort port);
}
