/*
 * Asks the configured fiscalization control to check its status, if one exists. The factory
 * returns an optional value; when it is empty, the call does nothing and reports nothing.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency]
public sealed class FiscalizationControlCheckStatusHandler : IFiscalizationControlCheckStatusHandler
{
    private readonly IFiscalizationControlFactory _fiscalizationControlFactory;

    public FiscalizationControlCheckStatusHandler(IFiscalizationControlFactory fiscalizationControlFactory)
    {
        _fiscalizationControlFactory = fiscalizationControlFactory;
    }

    public void Handle()
    {
        var fiscalizationControl = _fiscalizationControlFactory.Create();

        if (fiscalizationControl.HasValue)
        {
            fiscalizationControl.Value.CheckStatus();
        }
    }
}
