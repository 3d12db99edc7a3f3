using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;

//Strategy included in "Unicard" Device
public interface IUnicardDataParserStrategy
{
    string ParseData(ISerialPort port);

    bool IsStrategyUsed(CodingMode mode);
}
