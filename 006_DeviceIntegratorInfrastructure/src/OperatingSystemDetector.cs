using System;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;

namespace DeviceIntegrator.Infrastructure;

[Dependency]
public class OperatingSystemDetector : IOperatingSystemDetector
{
    private readonly IRegistrySubKeyProvider _registry;

    public OperatingSystemDetector(IRegistrySubKeyProvider registry)
    {
        _registry = registry;
    }

    /// <summary>
    /// Returns true when the registry ProductName starts with the given text; a missing value reads
    /// as empty and gives false.
    /// </summary>
    private bool IsOperatingSystemVersion(string systemName)
    {
        const string operationSystemInformationKey = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";
        var request = new GetRegistrySubKeyRequest(operationSystemInformationKey);
        // This request passes no create flag, but the provider shown falls back to CreateSubKey
        // when the open fails.
        string currentOperatingSystem = _registry.Provide(request).Outcome?.GetValueOrDefault("ProductName", String.Empty) ?? String.Empty;

        return currentOperatingSystem.StartsWith(systemName);
    }

    public bool IsWindows10()
    {
        const string windows = "Windows 10";
        return IsOperatingSystemVersion(windows);
    }
}
