namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301
{
    /// <summary>
    /// Adds no members to ITransactionExecutor and gives the UX301 its own type.
    /// </summary>
    public interface IMonerisUxTransactionExecutor : ITransactionExecutor
    {
    }
}
