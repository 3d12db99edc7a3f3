namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
    /// <summary>
    /// A request body posted to the Espago API as JSON.
    /// </summary>
    public interface IEspagoRequest
    {
    }
}
