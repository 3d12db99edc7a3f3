/*
 * Marker for device classes; DeviceConfigurationsProvider lists such classes only when asked to
 * include virtual devices.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DeviceIntegrator.Infrastructure.Configuration.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    [SuppressMessage("ReSharper", "UnusedParameter.Local")]
    public sealed class VirtualDeviceAttribute : Attribute
    {
    }
}
