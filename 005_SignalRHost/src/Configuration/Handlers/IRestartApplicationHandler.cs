/*
 * Contract for restarting the application; it takes no input and returns nothing.
 */
namespace SignalRHost.Configuration.Handlers;

public interface IRestartApplicationHandler
{
    void Handle();
}
