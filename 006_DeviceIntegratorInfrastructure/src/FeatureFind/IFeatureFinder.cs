/*
 * Collects every feature mapped to whether it exists.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Infrastructure.FeatureFind
{
    public interface IFeatureFinder
    {
        Dictionary<Feature, bool> GetAllFeatures();
    }
}
