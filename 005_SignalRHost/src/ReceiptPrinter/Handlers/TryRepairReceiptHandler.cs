/*
 * Repairs a fiscal receipt, either by forwarding the request to a remote printer or by validating
 * the transaction locally and asking the local fiscal printer to repair it.
 */
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using SignalRHost.Base;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers
{
    [Dependency]
    public sealed class TryRepairReceiptHandler : ITryRepairReceiptHandler
    {
        private readonly IReceiptPrinterFactory _receiptPrinterFactory;

        private readonly IReceiptDbService _receiptLocalDbService;

        private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;

        public TryRepairReceiptHandler(
            IReceiptPrinterFactory receiptPrinterFactory,
            IReceiptDbService receiptLocalDbService,
            IRemotePrinterCommandExecutor remotePrinterCommandExecutor)
        {
            _receiptPrinterFactory = receiptPrinterFactory;
            _receiptLocalDbService = receiptLocalDbService;
            _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
        }

        public RepairReceiptResponseDto Handle(RepairReceiptRequestDto input)
        {
            var printer = _receiptPrinterFactory.CreateFiscalPrinter();
            // A remote printer receives the whole request as a TryRepairReceipt command, and the
            // local database check is skipped on that path.
            if (printer.IsRemote())
            {
                return _remotePrinterCommandExecutor.Execute<RepairReceiptRequestDto, RepairReceiptResponseDto>(
                    new RemoteCommand<RepairReceiptRequestDto>(input, RemoteMethod.TryRepairReceipt));
            }

            // The check runs before the repair, so anything it throws stops the call before the
            // printer is touched.
            _receiptLocalDbService.ValidateIfPrintReceiptOperationExistsInLocalDb(input.TransactionId);

            return printer.TryRepairReceipt(input);
        }
    }
}
