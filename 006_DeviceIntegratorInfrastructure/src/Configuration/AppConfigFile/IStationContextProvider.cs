/*
 * Reads and saves the StationContext.
 */
namespace DeviceIntegrator.Infrastructure.Configuration.AppConfigFile
{
    public interface IStationContextProvider
    {
        StationContext Get();

        void Save(StationContext stationContext);
    }
}
