using DeviceIntegrator.Infrastructure.PosCommunication;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure
{
    /// <summary>
    /// Provides the reference number sent with each PC-EFTPOS transaction.
    /// </summary>
    public interface IPCEftPosTransactionNumberGenerator : IBaseProvider<string>
    {
    }
}
