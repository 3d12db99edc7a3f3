/*
 * Collects one (feature, enabled) pair from each injected checker into a dictionary. Any
 * exception, whether from a checker or from ToDictionary on a feature reported twice, is logged
 * and yields an empty dictionary, discarding every other checker's result.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using System.Collections.Generic;
using System.Linq;

namespace DeviceIntegrator.Infrastructure.FeatureFind;

[Dependency]
public sealed class FeatureFinder : IFeatureFinder
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IEnumerable<IFeatureChecker> _featureCheckers;

    public FeatureFinder(IEnumerable<IFeatureChecker> featureCheckers)
    {
        _featureCheckers = featureCheckers;
    }

    public Dictionary<Feature, bool> GetAllFeatures()
    {
        try
        {
            return _featureCheckers.Select(x => x.CheckFeature())
                .ToDictionary(x => x.Item1, y => y.Item2);
        }
        catch (Exception e)
        {
            Logger.Error(e, "FeatureFinder.GetAllFeatures:: An error occurred.");
            return new Dictionary<Feature, bool>();
        }
    }
}
