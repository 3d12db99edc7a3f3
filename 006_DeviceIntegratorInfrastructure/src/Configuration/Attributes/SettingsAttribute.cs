/*
 * Tags a settings interface with a key prefix, the configuration source and, optionally, a device
 * kind.
 */
using Quaratro.Common.Devices;
using System;

namespace DeviceIntegrator.Infrastructure.Configuration.Attributes
{
    /// <summary>
    /// Usage is limited to interfaces, so placing it on a class fails to compile.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class SettingsAttribute : Attribute
    {
        public string Prefix { get; }
        public ConfigurationSource Source { get; }
        public DeviceKind? DeviceKind { get; }

        /// <summary>
        /// DeviceKind stays null unless a constructor taking a device kind is used.
        /// </summary>
        public SettingsAttribute(string prefix, ConfigurationSource source)
        {
            Prefix = prefix;
            Source = source;
        }

        public SettingsAttribute(string prefix, ConfigurationSource source, DeviceKind deviceKind) : this(prefix, source)
        {
            DeviceKind = deviceKind;
        }

        /// <summary>
        /// Defaults the source, e.g. ("P", kind) equals ("P",
        /// ConfigurationSource.ConfigurationProvider, kind).
        /// </summary>
        public SettingsAttribute(string prefix, DeviceKind kind) : this(prefix, ConfigurationSource.ConfigurationProvider, kind)
        {
        }
    }
}
