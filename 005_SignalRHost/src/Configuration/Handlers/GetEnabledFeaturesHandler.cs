/*
 * Returns the feature finder's map of each feature to whether it is enabled, unchanged and without
 * caching or filtering, so each call queries the finder again.
 */
namespace SignalRHost.Configuration.Handlers;

using System.Collections.Generic;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.FeatureFind;

[Dependency]
public sealed class GetEnabledFeaturesHandler : IGetEnabledFeaturesHandler
{
    private readonly IFeatureFinder _featureFinder;

    public GetEnabledFeaturesHandler(IFeatureFinder featureFinder)
    {
        _featureFinder = featureFinder;
    }

    public Dictionary<Feature, bool> Handle() => _featureFinder.GetAllFeatures();
}
