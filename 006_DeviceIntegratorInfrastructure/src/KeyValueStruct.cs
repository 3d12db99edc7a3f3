/*
 * Mutable pair of a string Key and a string Value, declared as a class rather than a struct.
 */
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;

namespace DeviceIntegrator.Infrastructure
{
    public class KeyValueStruct
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
