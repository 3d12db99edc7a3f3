/*
 * Builds a single FiscalWire command from one DTO, unlike ICommandsFactory.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.CommandFactories;

public interface ICommandFactory<out TCommand, in TDto>
    where TCommand : class, ICommand
    where TDto : class
{
    TCommand Create(TDto dto);
}
