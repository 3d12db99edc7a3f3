using System;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.PosCommunication;
using DeviceIntegrator.Infrastructure.Validation;
using Microsoft.Win32;
using NLog;

namespace DeviceIntegrator.Infrastructure.Wrappers;

/// <summary>
/// Owns the given key and disposes it; callers must dispose the proxy.
/// </summary>
[Dependency]
public class RegistryKeyProxy : IRegistryKeyProxy, IDisposable
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly RegistryKey _key;

    public RegistryKeyProxy(RegistryKey key)
    {
        _key = key;
    }

    private object GetValue(string name)
    {
        return _key.GetValue(name);
    }

    /// <summary>
    /// A missing value returns false with default(T); a value that cannot convert to T makes
    /// Convert.ChangeType throw rather than return false.
    /// </summary>
    public bool TryGetValue<T>(string name, out T value)
    {
        object tmp = GetValue(name);
        if (tmp == null)
        {
            value = default;
            return false;
        }

        value = (T)Convert.ChangeType(tmp, typeof(T));
        return true;
    }

    /// <summary>
    /// Write errors are logged and swallowed, so callers cannot tell a failed write.
    /// </summary>
    public void SetValue(string name, object value)
    {
        try
        {
            _key.SetValue(name, value);
            // Flush pushes the write to the registry at once instead of whenever the system
            // chooses.
            _key.Flush();
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to set registry '{0}' value", name);
        }
    }

    public int SubKeyCount => _key.SubKeyCount;

    public void Dispose()
    {
        _key?.Dispose();
    }
}

public static class RegistryKeyProxyExtensions
{
    public static T GetValueOrDefault<T>(this IRegistryKeyProxy registryKeyProxy, string name, T defaultValue)
    {
        return registryKeyProxy.TryGetValue(name, out T value) ? value : defaultValue;
    }
}

public sealed class GetRegistrySubKeyRequest
{
    private const string DiSubKey = @"Software\VelvoLix\DeviceIntegrator";
    /// <summary>
    /// Shared request for this service's own key under HKLM, created if absent.
    /// </summary>
    public static readonly GetRegistrySubKeyRequest DiRegistrySubKey = new(DiSubKey, true);

    public GetRegistrySubKeyRequest(string name, bool createIfNotExists = false)
    {
        Name = name;
        CreateIfNotExists = createIfNotExists;
    }

    public string Name { get; }
    public bool CreateIfNotExists { get; }
}

[Dependency]
public sealed class RegistrySubKeyProvider : IRegistrySubKeyProvider, IBaseProviderWithInput<GetRegistrySubKeyRequest, IRegistryKeyProxy>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public Result<IRegistryKeyProxy> Provide(GetRegistrySubKeyRequest input)
    {
        try
        {
            // Opens HKLM for writing, falling back to creating the key; writing to HKLM normally
            // needs administrator rights, and errors return an error Result instead of throwing.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(input.Name, true) ?? Registry.LocalMachine.CreateSubKey(input.Name, RegistryKeyPermissionCheck.ReadWriteSubTree);
            ContractValidation.IsNotNull(key, $"Subkey {input} does not exists in the registry.");
            return new Result<IRegistryKeyProxy>(new RegistryKeyProxy(key));
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to get subkey {0} from the registry", input.Name);
            return new Result<IRegistryKeyProxy>(new ErrorMessage(e.Message));
        }
    }
}
