/*
 * Member-less marker for interfaces; only its presence matters, at most once and not inherited.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DeviceIntegrator.Infrastructure.Configuration.Attributes
{
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    [SuppressMessage("ReSharper", "UnusedParameter.Local")]
    public sealed class CanBeDefaultedIfNoExternalSettingsAttribute : Attribute
    {
    }
}
