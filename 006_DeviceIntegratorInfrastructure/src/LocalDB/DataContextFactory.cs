/*
 * Hands out new EF Core contexts for the local database. Before each one it makes sure the folder
 * of the configured database file exists, so SQLite can create the file there on first open. Every
 * Create call returns a fresh context, which the caller has to dispose.
 */
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using Microsoft.EntityFrameworkCore;
using NLog;

namespace DeviceIntegrator.Infrastructure.LocalDB;

[Dependency]
public class DataContextFactory : IDataContextFactory
{
    private readonly IStationContextDataFilesProvider _contextDataFilesProvider;

    public DataContextFactory(IStationContextDataFilesProvider contextDataFilesProvider)
    {
        _contextDataFilesProvider = contextDataFilesProvider;
    }

    public DiLocalDbContext Create()
    {
        // SQLite creates the file but not its folder, which a fresh station does not have yet.
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_contextDataFilesProvider.DatabaseFilePath));
        return new DiLocalDbContext(_contextDataFilesProvider.DatabaseConnectionString);
    }
}
