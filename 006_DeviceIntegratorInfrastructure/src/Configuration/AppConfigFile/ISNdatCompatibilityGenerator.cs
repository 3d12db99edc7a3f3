/*
 * Generates compatibility output for the given endpoint id.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Configuration.AppConfigFile
{
    public interface ISNdatCompatibilityGenerator
    {
        void Generate(Guid endpointId);
    }
}
