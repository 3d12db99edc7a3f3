/*
 * Contract for returning each known feature mapped to whether it is enabled.
 */
namespace SignalRHost.Configuration.Handlers;

using System.Collections.Generic;
using DeviceIntegrator.Infrastructure.FeatureFind;

public interface IGetEnabledFeaturesHandler
{
    Dictionary<Feature, bool> Handle();
}
