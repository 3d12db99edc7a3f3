/*
 * Contravariant print command handler: a handler for a base command type also accepts derived
 * commands.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;

public interface IPrintHandler<in TPrintCommand>
    where TPrintCommand : class
{
    void Handle(TPrintCommand command);
}
