/*
 * Serves the device configuration list, fetching it through a lazily evaluated value and keeping a
 * file copy to fall back on. While the station context reports a new station, GetDevicesConfigs
 * returns an empty list and sets a refresh flag. Once the station is no longer new, each call
 * reinitializes the lazy value before reading it, so the fetch runs again. The fetch asks the
 * configuration provider first and, on success, writes the result to the file cache. Otherwise it
 * reads the file cache, and if both fail it throws. When no cache file path is available, the file
 * cache is the empty variant.
 */
namespace DeviceIntegrator.Infrastructure.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.IO.Abstractions;
    using System.Threading.Tasks;

    using NLog;

    using Quaratro.Common;
    using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
    using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

    /// <summary>
    /// The Singleton scope makes the container share one instance, so the lazy value and the
    /// refresh flag are shared by every consumer.
    /// </summary>
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public class ConfigurationCache : IConfigurationCache
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IConfigurationProvider _configurationProvider;
        private readonly IStationContextProvider _stationContextProvider;
        private readonly IFileCache<List<DeviceConfig>> _fileCache;
        private readonly AtomicLazy<IList<DeviceConfig>> _devicesConfigsLazy;

        /// <summary>
        /// One shared empty list is returned for new stations, so callers get the same instance
        /// each time and should not add to it.
        /// </summary>
        private static readonly List<DeviceConfig> EmptyGetDevicesConfigs = new List<DeviceConfig>();

        /// <summary>
        /// Set only by the new-station branch and never cleared in this class.
        /// </summary>
        private bool _refreshConfig;

        public ConfigurationCache(
            IConfigurationProvider configurationProvider,
            IFileSystem fileSystem,
            IStationContextDataFilesProvider stationContextDataFilesProvider,
            IStationContextProvider stationContextProvider)
        {
            _configurationProvider = configurationProvider;
            _stationContextProvider = stationContextProvider;
            // The file cache is chosen once here, so a cache file path that only appears later is
            // not picked up by this instance.
            _fileCache = CreateFileCache(fileSystem, stationContextDataFilesProvider);

            // Wraps the asynchronous fetch; GetDevicesConfigs reads it through Value and calls
            // Reinitialize once the refresh flag is set.
            _devicesConfigsLazy =
                new AtomicLazy<IList<DeviceConfig>>(async () => await GetDevicesConfigsImplAsync());
        }

        public IList<DeviceConfig> GetDevicesConfigs()
        {
            // Checked before the lazy value is touched, so no fetch is attempted while the station
            // is new.
            if (_stationContextProvider.Get().IsNewStation)
            {
                _refreshConfig = true;
                return EmptyGetDevicesConfigs;
            }
            if (_refreshConfig)
            {
                // The new-station branch returned early, so reaching here means the station has
                // left that state and the configuration must be fetched again.
                _devicesConfigsLazy.Reinitialize();
            }
            return _devicesConfigsLazy.Value;
        }

        private async Task<IList<DeviceConfig>> GetDevicesConfigsImplAsync()
        {
            try
            {
                Logger.Info("Feching devices configuration data");
                // The provider reports success with a flag instead of throwing, so a failed fetch
                // falls through to the file cache below.
                var (success, devicesConfigs) = await _configurationProvider.TryFetchDevicesConfigsAsync();
                if (success)
                {
                    //save to file cache async without waiting for response
                    _fileCache.SetAsync(devicesConfigs);
                    Logger.Info($"Finished feching device configuration cache");
                    return devicesConfigs;
                }

                // Only reached when the provider fetch failed; the file copy is whatever the last
                // successful fetch stored.
                var (isSuccess, fileResult) = await _fileCache.TryGetAsync();
                if (isSuccess)
                {
                    Logger.Warn("Failed to fetch the devices configs, the cached data will be loaded.");
                    return fileResult;
                }

                // Thrown when neither source has data; the catch below logs it and rethrows it
                // unchanged.
                throw new InvalidOperationException($"Unable to get config data, unable to initialize the app.");
            }
            catch (Exception exception)
            {
                Logger.Error(exception, $"Failed to refresh device configuration cache");
                throw;
            }
        }

        private static IFileCache<List<DeviceConfig>> CreateFileCache(IFileSystem fileSystem,
            IStationContextDataFilesProvider stationContextDataFilesProvider)
        {
            // Without a configured path the cache is replaced by EmptyFileCache, so nothing is
            // written and the fallback read has nothing to return.
            if (!stationContextDataFilesProvider.TryGetConfigurationCacheFilePath(out var path))
            {
                return new EmptyFileCache<List<DeviceConfig>>();
            }

            return new FileCache<List<DeviceConfig>>(fileSystem, path);
        }
    }
}
