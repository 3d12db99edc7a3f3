/*
 * Attaches a key name to a property; the name is set only through the constructor and nothing here
 * checks it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DeviceIntegrator.Infrastructure.Configuration.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public sealed class KeyNameAttribute : Attribute
    {
        public string Name { get; private set; }

        public KeyNameAttribute(string name)
        {
            Name = name;
        }
    }
}
