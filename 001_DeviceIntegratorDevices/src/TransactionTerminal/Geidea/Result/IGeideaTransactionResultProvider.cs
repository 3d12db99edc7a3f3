using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Result;

public interface IGeideaTransactionResultProvider
{
    /// <summary>
    /// Maps one raw MadaapiResponse to a GeideaTransactionResult inside a Result.
    /// </summary>
    Result<GeideaTransactionResult> Provide(MadaapiResponse madaapiResponse);
}
