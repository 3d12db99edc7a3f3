/*
 * A print strategy that applies when Croatian fiscalization is enabled in the sale settings.
 * Before printing, it checks that the receipt's AdditionalData carries a JIR value. A receipt
 * without one gets a failed result with a ReceiptNotFiscalized error code. A receipt with one is
 * handed to DefaultPrintReceiptStrategy unchanged.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System.IO.Abstractions;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Infrastructure.Wrappers;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;
using DeviceIntegrator.Infrastructure.PosCommunication;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies
{
    [Dependency]
    public sealed class CroatianPrintReceiptStrategy : DefaultPrintReceiptStrategy
    {
        /// <summary>
        /// Passes the dependencies to the base constructor in its own parameter order and gives
        /// null for the fifth base argument.
        /// </summary>
        public CroatianPrintReceiptStrategy(
            ISaleServiceSettings saleServiceSettings,
            IRdlcFileManager rdlcFileManager,
            IReceiptCashManager printerStore,
            IFileSystem fileSystem,
            ITime time,
            INumberOfCopiesProvider numberOfCopiesProvider,
            ICardPaymentPublicDataProvider cardPaymentPublicDataProvider,
            IRdlcPrintManager rdlcPrintManager
            ) : base(saleServiceSettings, rdlcFileManager, printerStore, time, null, cardPaymentPublicDataProvider, fileSystem, numberOfCopiesProvider, rdlcPrintManager)
        {
        }

        /// <summary>
        /// Strategy selection relies on this flag, so this class is considered only while Croatian
        /// fiscalization is switched on.
        /// </summary>
        public override bool CanBeUsed => _saleServiceSettings.IsCroatiaFiscalizationOn;

        public override ReceiptResultDto Use(UsePrintReceiptStrategyDto useStrategyDto)
        {
            // A missing AdditionalData or a blank JIR returns a failed result at once, and
            // base.Use is never called for that receipt.
            if (useStrategyDto.ReceiptInfo.AdditionalData == null || string.IsNullOrWhiteSpace(useStrategyDto.ReceiptInfo.AdditionalData.JIR))
            {
                return new ReceiptResultDto
                {
                    IsSuccess = false,
                    DeviceIdentity = useStrategyDto.DeviceIdentity,
                    ErrorCode = ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ThermalPrinterErrorCodeEnum.ReceiptNotFiscalized)
                };
            }

            return base.Use(useStrategyDto);
        }
    }
}
