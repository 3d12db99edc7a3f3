namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
    /// <summary>
    /// A reply read back from the Espago API.
    /// </summary>
    public interface IEspagoResponse
    {
    }
}
