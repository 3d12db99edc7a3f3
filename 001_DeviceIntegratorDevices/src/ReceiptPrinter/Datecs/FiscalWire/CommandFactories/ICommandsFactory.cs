/*
 * Builds an array of FiscalWire commands when one DTO needs several of them.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.CommandFactories;
public interface ICommandsFactory<out TCommand, in TDto>
    where TCommand : class, ICommand
    where TDto : class
{
    TCommand[] Create(TDto dto);
}
