/*
 * Marks a class for container registration under its interfaces, with an optional name and a
 * lifetime scope.
 */
using System;

namespace DeviceIntegrator.Infrastructure.DependencyInjection.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class DependencyAttribute : Attribute
    {
        public object Name { get; set; }

        public LifetimeScope LifetimeScope { get; set; }

        /// <summary>
        /// A Name whose string form is null, empty or whitespace counts as unnamed.
        /// </summary>
        public bool IsNamed => !string.IsNullOrWhiteSpace(Name?.ToString());
    }
}
