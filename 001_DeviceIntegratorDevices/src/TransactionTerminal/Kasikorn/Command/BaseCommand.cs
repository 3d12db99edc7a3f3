/*
 * Base for terminal commands; it carries a merchant number set once at construction, and the
 * parameterless constructor leaves it at 0.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Command;

public abstract class BaseCommand
{
    public BaseCommand()
    {
            
    }

    public BaseCommand(int merchant)
    {
        Merchant = merchant;
    }

    public int Merchant { get; private set; }
}
