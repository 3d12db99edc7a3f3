/*
 * Updates the stored station context from a configuration request, changing only the fields the
 * request supplies, then saves the whole context.
 */
namespace SignalRHost.Configuration.Handlers;

using System;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Request;

[Dependency]
public sealed class SaveConfigurationHandler : ISaveConfigurationHandler
{
    private readonly IStationContextProvider _stationContextProvider;

    public SaveConfigurationHandler(IStationContextProvider stationContextProvider)
    {
        _stationContextProvider = stationContextProvider;
    }

    public void Handle(ConfigurationRequest input)
    {
        StationContext stationContext = _stationContextProvider.Get();

        if (!string.IsNullOrWhiteSpace(input.ClubNumber))
        {
            stationContext.ClubNumber = input.ClubNumber.Trim();
        }

        // Company is replaced only together with Host, so a request without a host leaves the
        // company unchanged; the host is stored as Protocol, then "://", then Host, and a blank
        // Protocol still adds the separator.
        if (!string.IsNullOrWhiteSpace(input.Host))
        {
            stationContext.Company = input.MasterCompany;
            stationContext.Host = input.Protocol + "://" + input.Host;
        }

        // An EndpointId that is missing or is not a valid GUID is ignored, and the stored value is
        // kept.
        if (Guid.TryParse(input.EndpointId, out Guid endpointId))
        {
            stationContext.EndpointId = endpointId;
        }

        _stationContextProvider.Save(stationContext);
    }
}
