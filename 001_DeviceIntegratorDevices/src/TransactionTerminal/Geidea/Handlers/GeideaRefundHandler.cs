/*
 * Runs a refund on the terminal wrapper chosen by implementation type and turns its raw response
 * into an ITransactionResult through the result provider. An invalid result is only logged as an
 * error. The outcome is returned either way, so callers must inspect it themselves.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Result;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers;

[Dependency]
public sealed class GeideaRefundHandler : IGeideaRefundHandler
{
    private readonly IGeideaTransactionResultProvider _resultProvider;
    private readonly IMadaapiClientWrapperResolver _clientWrapperResolver;
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    public GeideaRefundHandler(IGeideaTransactionResultProvider resultProvider, IMadaapiClientWrapperResolver clientWrapperResolver)
    {
        _resultProvider = resultProvider;
        _clientWrapperResolver = clientWrapperResolver;
    }

    public ITransactionResult Handle(RefundRequest refundDto, GeideaImplementationType implementationType)
    {
        Logger.Info($"{nameof(GeideaRefundHandler)}.{nameof(Handle)}:: Refund start");
        
        var madaapiClientWrapper = _clientWrapperResolver.Resolve(implementationType);
        var refundResponse = madaapiClientWrapper.ExecuteRefund(refundDto);
        var refundResult = _resultProvider.Provide(refundResponse);
        
        if (!refundResult.IsValid)
        {
            Logger.Error($"{nameof(GeideaRefundHandler)}.{nameof(Handle)}:: Failed to process the refund => {refundResult}");
        }
        Logger.Info($"{nameof(GeideaRefundHandler)}.{nameof(Handle)}:: Refund end");

        // The null-forgiving operator only silences the compiler and makes no runtime check, so
        // whatever Outcome holds is returned, including for invalid results.
        return refundResult.Outcome!;
    }
}
