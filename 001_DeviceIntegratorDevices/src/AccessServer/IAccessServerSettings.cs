/*
 * Declares the access-server configuration values as read-only properties, each with its default,
 * value type and display data in attributes; the Settings attribute gives the shared
 * "AccessServer." prefix, the configuration source and the device kind.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.AccessServer;

[Settings("AccessServer.", ConfigurationSource.ConfigurationProvider, DeviceKind.AccessServer)]
public interface IAccessServerSettings
{
	/// <summary>
	/// Stored under the renamed key "IAccessServer", with an empty default; IsManualSetting is
	/// false here, unlike the address and enrollment device id below.
	/// </summary>
	[RenameDeviceKey("IAccessServer")]
	[DeviceKey(defaultValue: "", ConfigValueType.Text, IsManualSetting = false)]
	string SelectedAccessServer { get; }

	[RenameDeviceKey("Access server address")]
	[DeviceKey(defaultValue: "", ConfigValueType.Text, IsManualSetting = true, DisplayName = "Access server address")]
	string Address { get; }

	[RenameDeviceKey("Fingerprint enrollment deviceId")]
	[DeviceKey(defaultValue: "", ConfigValueType.Text, IsManualSetting = true, DisplayName = "Fingerprint enrollment deviceId")]
	string FingerprintEnrollmentDeviceId { get; }
}
