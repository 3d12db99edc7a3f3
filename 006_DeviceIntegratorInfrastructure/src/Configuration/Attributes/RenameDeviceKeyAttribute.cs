/*
 * Gives a property an alternate key, RenamedKey; allowed once per property, not inherited, and
 * open to subclassing.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Configuration.Attributes
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public class RenameDeviceKeyAttribute : Attribute
    {
        public string RenamedKey { get; }

        public RenameDeviceKeyAttribute(string renamedKey)
        {
            RenamedKey = renamedKey;
        }
    }
}
