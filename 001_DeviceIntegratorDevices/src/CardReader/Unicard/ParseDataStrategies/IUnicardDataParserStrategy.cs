using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;

//Strategy included in "Unicard" Device
/// <summary>
/// Each strategy reports which CodingMode values it handles, and the first one that matches parses
/// the port data.
/// </summary>
public interface IUnicardDataParserStrategy
{
    string ParseData(ISerialPort port);

    bool IsStrategyUsed(CodingMode mode);
}
