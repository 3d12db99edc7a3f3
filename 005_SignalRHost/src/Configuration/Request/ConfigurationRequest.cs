/*
 * Settings a client sends to update the station context; SaveConfigurationHandler decides which of
 * them are applied.
 */
namespace SignalRHost.Configuration.Request;

public class ConfigurationRequest
{
    public string MasterCompany { get; set; }
    public string ClubNumber { get; set; }
    public string Protocol { get; set; }
    public string Host { get; set; }
    public string PosWebApi { get; set; }
    public string EndpointId { get; set; }
}
