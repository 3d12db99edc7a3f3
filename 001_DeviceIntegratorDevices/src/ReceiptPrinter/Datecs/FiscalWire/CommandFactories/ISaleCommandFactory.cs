using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.CommandFactories;

/// <summary>
/// Uses the plural ICommandsFactory for a PrintReceiptDto, the same way the payment factory does.
/// </summary>
public interface ISaleCommandFactory : ICommandsFactory<EcrNormalSaleCommand, PrintReceiptDto>
{
}
