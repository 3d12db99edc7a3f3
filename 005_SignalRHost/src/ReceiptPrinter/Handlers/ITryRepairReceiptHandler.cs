/*
 * Handler contract that attempts a receipt repair and returns the repair response DTO.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface ITryRepairReceiptHandler
{
    RepairReceiptResponseDto Handle(RepairReceiptRequestDto input);
}
