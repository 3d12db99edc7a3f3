/*
 * Creates a fiscalization control wrapped in IOptional, so the result may be absent.
 */
using DeviceIntegrator.Devices.FiscalizationControl;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace SignalRHost.ReceiptPrinter.Factories;

public interface IFiscalizationControlFactory
{
    IOptional<IFiscalizationControl> Create();
}
