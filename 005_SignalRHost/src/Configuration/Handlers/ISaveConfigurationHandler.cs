/*
 * Contract for storing the station settings carried by a configuration request.
 */
namespace SignalRHost.Configuration.Handlers;

using Request;

public interface ISaveConfigurationHandler
{
    void Handle(ConfigurationRequest input);
}
