/*
 * Treats two DeviceConfig objects as equal when their Key strings match, ignoring Value and every
 * other field.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    public sealed class DeviceConfigEqualityComparer : IEqualityComparer<DeviceConfig>
    {
        public bool Equals(DeviceConfig one, DeviceConfig two)
        {
            return one.Key == two.Key;
        }

        public int GetHashCode(DeviceConfig obj)
        {
            return obj.Key.GetHashCode();
        }
    }
}
