using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies;

public interface INumberOfCopiesProvider
{
    /// <summary>
    /// The copy count is a short wrapped in Result, so a failed lookup reaches the caller.
    /// </summary>
    Result<short> Provide(PrintDocumentDto printRequest);
}
