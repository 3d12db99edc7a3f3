namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides the station's name as a plain string, with no input.
    /// </summary>
    public interface IStationNameProvider : IBaseProvider<string>
    {
    }
}
