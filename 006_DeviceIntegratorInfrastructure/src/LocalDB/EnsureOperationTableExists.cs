/*
 * Creates the Operation table when sqlite_master does not list it. An existing table is left
 * untouched, with no column checks. Errors are logged and returned as false instead of being
 * thrown.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using Microsoft.EntityFrameworkCore;
using NLog;
using System;
using System.Linq;

namespace DeviceIntegrator.Infrastructure.LocalDB;

[Dependency(LifetimeScope = LifetimeScope.Singleton)]
public class EnsureOperationTableExists : IEnsureOperationTableExists
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public bool CreateTableIfNotExists(DiLocalDbContext context)
    {
        try
        {
            Logger.Debug("Checking if Operation table exists.");
            // count(*) always yields exactly one row, so Single holds; 0 means no table with
            // exactly this name. After creation, control falls through to the same log line and
            // returns true.
            if (context.Database.ExecuteRawSqlQuery<int>("SELECT count(*) FROM sqlite_master WHERE type='table' AND name='Operation'").Single() == 0)
            {
                Logger.Debug("Operation table do not exists.");
                CreateTable(context);
            }

            Logger.Debug("Operation table exists.");
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on checking if the Operation table exists");
            return false;
        }
    }

    private static void CreateTable(DiLocalDbContext context)
    {
        Logger.Debug("Creating Operation table.");
        // AUTOINCREMENT makes SQLite never reuse the id of a deleted row.
        context.Database.ExecuteSqlRaw(@"CREATE TABLE Operation
(
	[Id] INTEGER not null primary key AUTOINCREMENT,
	[Description] nvarchar(255) NULL,
	[ExValue0] nvarchar(255) NULL,
	[ExValue1] nvarchar(255) NULL,
	[ExValue2] nvarchar(255) NULL,
	[ExValue3] nvarchar(255) NULL,
	[Status] smallint NOT NULL,
	[Created] datetime NOT NULL,
	[CreatorId] bigint NULL,
	[Kind] smallint NOT NULL
                );");
    }
}
