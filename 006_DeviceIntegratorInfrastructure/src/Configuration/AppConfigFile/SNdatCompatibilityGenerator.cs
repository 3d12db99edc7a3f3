/*
 * Writes the station's endpoint ID as text into a fixed-named file in the station context folder,
 * taking the path from IStationContextDataFilesProvider and writing through the file-system
 * abstraction with an exclusive lock.
 */
using System;
using System.IO.Abstractions;
using Quaratro.Common.IO;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Infrastructure.Configuration.AppConfigFile
{
    [Dependency]
    public sealed class SNdatCompatibilityGenerator : ISNdatCompatibilityGenerator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string SNDAT_FILENAME = "SN.dat";

        private readonly IStationContextDataFilesProvider _contextDataFilesProvider;
        private readonly IFileSystem _fileSystem;

        public SNdatCompatibilityGenerator(IStationContextDataFilesProvider contextDataFilesProvider, IFileSystem fileSystem)
        {
            _contextDataFilesProvider = contextDataFilesProvider;
            _fileSystem = fileSystem;
        }

        public void Generate(Guid endpointId)
        {
            // Guid.ToString gives the default hyphenated 36-character form, which is exactly the
            // text written.
            var sNdatContent = endpointId.ToString();
            var sNdatFilePath = _contextDataFilesProvider.GetStationContextFilePath(SNDAT_FILENAME);

            Logger.Info("Storing the endpoint ID ({0}) in {1}", sNdatContent, sNdatFilePath);

            // The file content is just the GUID text, with no other data.
            _fileSystem.WriteWithExclusiveLock(sNdatFilePath, sNdatContent);
        }
    }
}
