/*
 * Adds to the rename attribute the log file for that device entry; reflection asking for the base
 * attribute also finds this one.
 */
using Quaratro.Common.Logs;
using System;

namespace DeviceIntegrator.Infrastructure.Configuration.Attributes
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class RenameDeviceKeyExtendedAttribute: RenameDeviceKeyAttribute
    {
        public LogFile LogFile { get; }

        public RenameDeviceKeyExtendedAttribute(string renamedKey, LogFile logFile): base(renamedKey)
        {
            LogFile = logFile;
        }
    }
}
