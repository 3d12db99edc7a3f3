/*
 * Handler contract that produces the keyboard reader's McuConfig synchronously and takes no input.
 */
namespace SignalRHost.KeyboardReader.Handlers;

public interface IGetConfigurationHandler
{
    McuConfig Handle();
}
