/*
 * Loads the station context once from its JSON file and caches it in an AtomicLazy; Save writes it
 * back and then rebuilds the cache, so the next Get rereads the file. As a singleton, every
 * consumer shares the same cache. A missing file yields a freshly created context rather than an
 * error. Save writes the JSON file first and the endpoint ID file second, and exceptions on either
 * path are logged and rethrown.
 */
using Quaratro.Common;
using Quaratro.Common.IO;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using System;
using System.IO.Abstractions;
using System.Security.Principal;

namespace DeviceIntegrator.Infrastructure.Configuration.AppConfigFile
{
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public class StationContextProvider : IStationContextProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IFileSystem _fileSystem;
        private readonly IStationContextDataFilesProvider _contextDataFilesProvider;
        private readonly ISNdatCompatibilityGenerator _sNdatCompatibilityGenerator;
        /// <summary>
        /// Replaced, not reset, on each save; callers already holding a context keep the old
        /// object.
        /// </summary>
        private AtomicLazy<StationContext> _cachedStationContextLazy;

        public StationContextProvider(IFileSystem fileSystem,
            IStationContextDataFilesProvider contextDataFilesProvider,
            ISNdatCompatibilityGenerator sNdatCompatibilityGenerator)
        {
            _fileSystem = fileSystem;
            _contextDataFilesProvider = contextDataFilesProvider;
            _sNdatCompatibilityGenerator = sNdatCompatibilityGenerator;

            // The lazy is created here, but nothing is read until the first Get.
            InitCache();
        }

        private void InitCache()
        {
            _cachedStationContextLazy = new AtomicLazy<StationContext>(GetImpl);
        }

        public StationContext Get()
        {
            try
            {
                return _cachedStationContextLazy.Value; // Value is on demand so this call should take negligible time
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception occured when providing the station context");
                throw;
            }
        }

        public void Save(StationContext stationContext)
        {
            try
            {
                if (stationContext == null)
                {
                    Logger.Warn("Can't save empty station configuration.");
                    throw new InvalidOperationException("Can't save empty station configuration.");
                }

                SaveStationContext(stationContext);
                // Runs only after the JSON save succeeded, since an exception there skips this
                // step.
                SaveEndpointId(stationContext);

                // A new lazy drops the cached context, so the next Get rereads the file just
                // written instead of returning the passed object.
                InitCache();
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred during saving station configuration.");
                throw;
            }
        }

        private StationContext GetImpl()
        {
            var filePath = _contextDataFilesProvider.ConfigurationFilePath;

            if (!_fileSystem.File.Exists(filePath))
            {
                Logger.Debug("Configuration file not found {0}, returning the default values. This is ok if new POS station.", filePath);
                // Each rebuilt cache with no file makes a new random EndpointId, but within one
                // cache repeated Gets return the same context.
                return StationContext.CreateNew();
            }

            Logger.Info("Reading the configuration file: {0}", filePath);
            var contents = _fileSystem.ReadFileWithLock(filePath);
            Logger.Info("DI configuration file content: {0}", contents);

            // Properties absent from the file keep their defaults, and JSON text of "null" makes
            // this return null.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<StationContext>(contents);
        }

        private void SaveStationContext(StationContext stationContext)
        {
            Logger.Info("Start read configuration file: {0}", _contextDataFilesProvider.ConfigurationFilePath );

            // The folder is created on demand so the first save on a new machine can write the
            // file.
            if (!_fileSystem.Directory.Exists(_contextDataFilesProvider.StationContextFolder))
            {
                Logger.Info("Directory: {0} do not exist and will be created",
                    _contextDataFilesProvider.StationContextFolder);
                _fileSystem.Directory.CreateDirectory(_contextDataFilesProvider.StationContextFolder);
            }

            var serializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(stationContext); ;

            _fileSystem.WriteWithExclusiveLock(
                _contextDataFilesProvider.ConfigurationFilePath,
                serializedObject);
        }

        private void SaveEndpointId(StationContext stationContext)
        {
            _sNdatCompatibilityGenerator.Generate(stationContext.EndpointId);
        }
    }
}
