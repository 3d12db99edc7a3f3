/*
 * Decides how many times a receipt is printed. A copy receipt always prints once; otherwise the
 * configured number is used, except that a configured 0 becomes 1 when the receipt carries QR
 * codes.
 */
using System.Linq;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;
using DeviceIntegrator.Infrastructure.PosCommunication;
using DeviceIntegrator.Infrastructure.Validation;
    using DeviceIntegrator.Infrastructure.BaseTypes;
    using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies;

[Dependency]
public sealed class NumberOfCopiesProvider : INumberOfCopiesProvider
{
    public Result<short> Provide(PrintDocumentDto printRequest)
    {
        ContractValidation.IsNotNull(printRequest, $"Can't determine number of copies, \"{nameof(printRequest)}\" not provided.");
        ContractValidation.IsNotNull(printRequest.ReceiptInfo, $"Can't determine number of copies, \"{nameof(printRequest.ReceiptInfo)}\" not provided.");
        
        return new Result<short>(
            outcome: printRequest.ReceiptInfo.IsCopy
                ? (short)1
                : GetNumberOfCopies(printRequest));
    }

    private short GetNumberOfCopies(PrintDocumentDto printRequest)
    {
        // Example: configured 0 with two QR codes gives 1; configured 0 with null or empty QrCodes
        // gives 0; configured 3 gives 3 regardless of QR codes.
        if (printRequest.ConfiguredNumberOfCopies == 0 && printRequest.ReceiptInfo.QrCodes != null && printRequest.ReceiptInfo.QrCodes.Any())
        {
            return 1;
        }

        return printRequest.ConfiguredNumberOfCopies;
    }
}
