/*
 * Reads every property of ISelectedDevicesSettings by reflection and pairs its value with the key,
 * and for GetAll the log file, from its rename attribute.
 */
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration
{
    public static class SelectedDevicesSettingsExtensions
    {
        public static IEnumerable<DeviceInfo> GetAll(this ISelectedDevicesSettings selectedDevices)
        {
            // Properties come from the interface type, not the runtime object; each must carry
            // RenameDeviceKeyExtendedAttribute, as its fields are read without a null check.
            var properties = typeof(ISelectedDevicesSettings).GetProperties().Select(p => new
            {
                Attr = p.GetCustomAttribute<RenameDeviceKeyExtendedAttribute>(),
                Value = p.GetValue(selectedDevices)
            });

            return properties.Select(d => new DeviceInfo
            {
                Type = d.Attr.RenamedKey,
                Name = d.Value?.ToString(),
                LogFile = d.Attr.LogFile
            }).ToList();
        }

        public static Dictionary<string, object> ToDictionary(this ISelectedDevicesSettings selectedDevices)
        {
            // The base lookup also matches the extended attribute; duplicate renamed keys make
            // ToDictionary throw.
            return typeof(ISelectedDevicesSettings).GetProperties().ToDictionary(p => p.GetCustomAttribute<RenameDeviceKeyAttribute>().RenamedKey, p => p.GetValue(selectedDevices));
        }
    }
}
