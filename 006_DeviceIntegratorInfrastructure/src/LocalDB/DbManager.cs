/*
 * Prepares the local SQLite database at startup. Initialize first seeds the application-data
 * database file from a template in the working directory. It then opens one context and makes sure
 * the Operation, ReceiptInfo and ReceiptInfoAdditionalData tables exist, before switching the file
 * to write-ahead logging. ReceiptInfo is checked before ReceiptInfoAdditionalData, because the
 * latter's foreign key refers to it. Structure errors are only logged, so startup goes on even
 * when the check failed.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using Microsoft.EntityFrameworkCore;
using NLog;

namespace DeviceIntegrator.Infrastructure.LocalDB;

[Dependency(LifetimeScope = LifetimeScope.Singleton)]
public class DbManager : IDbManager
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IEnsureOperationTableExists _ensureOperationTableExists;
    private readonly IDataContextFactory _dataContextFactory;
    private readonly IEnsureReceiptInfoTableExists _ensureReceiptInfoTableExists;
    private readonly IEnsureReceiptInfoAdditionalDataTableExists _ensureReceiptInfoAdditionalDataTableExists;

    public DbManager(
        IEnsureOperationTableExists ensureOperationTableExists,
        IDataContextFactory dataContextFactory,
        IEnsureReceiptInfoTableExists ensureReceiptInfoTableExists,
        IEnsureReceiptInfoAdditionalDataTableExists ensureReceiptInfoAdditionalDataTableExists)
    {
        _ensureOperationTableExists = ensureOperationTableExists;
        _dataContextFactory = dataContextFactory;
        _ensureReceiptInfoTableExists = ensureReceiptInfoTableExists;
        _ensureReceiptInfoAdditionalDataTableExists = ensureReceiptInfoAdditionalDataTableExists;
    }

    /// <summary>
    /// Seeding runs before the structure checks. If the context points at the same file, opening it
    /// first could create an empty database, and an existing file stops the template copy.
    /// </summary>
    public void Initialize()
    {
        using var _ = LoggingManager.SetLogFileScope(LogFile.SqliteDatabase, "Initialize::LocalDB");

        TryCopyDb();
        CheckDatabaseStructure();
    }

    /// <summary>
    /// Looks for LocalDB\DiLocalDb.db under the working directory. The template is copied only when
    /// no database exists yet in application data, so existing data is never overwritten. It is
    /// deleted in both cases, so each shipped template is used at most once. Copy and delete errors
    /// are not caught here and leave Initialize.
    /// </summary>
    private static void TryCopyDb()
    {
        var localDbFolder = Path.Combine(Directory.GetCurrentDirectory(), "LocalDB");

        if (!Directory.Exists(localDbFolder))
        {
            Logger.Debug(@"Skipping database template copy, because the local database folder doesn't exists ({0})", localDbFolder);
            return;
        }

        var templateDbFilePath = Path.Combine(localDbFolder, "DiLocalDb.db");
        if (!File.Exists(templateDbFilePath))
        {
            Logger.Debug(@"Skipping database template copy, because the template database doesn't exists ({0})", templateDbFilePath);
            return;
        }

        var localDbFilePath = ApplicationEnvironment.Instance.GetApplicationDataFile("DiLocalDb.db");
        if (!File.Exists(localDbFilePath))
        {
            Logger.Info(@"Copying database template file from {0} to {1}", templateDbFilePath, localDbFilePath);
            File.Copy(templateDbFilePath, localDbFilePath);
        }

        Logger.Debug(@"Removing the database template file {0}", templateDbFilePath);
        File.Delete(templateDbFilePath);
    }

    /// <summary>
    /// One context serves all three checks and the journal switch, and is disposed at the end. The
    /// Operation check signals failure by returning false, which is ignored. The receipt checks
    /// rethrow, which skips the remaining steps, write-ahead logging included.
    /// </summary>
    private void CheckDatabaseStructure()
    {
        try
        {
            using var context = _dataContextFactory.Create();

            _ensureOperationTableExists.CreateTableIfNotExists(context);
            _ensureReceiptInfoTableExists.CreateTablesIfNotExist(context);
            _ensureReceiptInfoAdditionalDataTableExists.CreateTableIfNotExists(context);

            EnableWriteAheadLogging(context);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Error checking Operation table");
        }
    }

    private void EnableWriteAheadLogging(DiLocalDbContext context)
    {
        const string checkStatementSql = "PRAGMA journal_mode;";
        
        var mode = context.Database.ExecuteRawSqlQuery<string>(checkStatementSql)
            .FirstOrDefault() ?? string.Empty;

        if (mode.Equals("WAL", StringComparison.InvariantCultureIgnoreCase))
        {
            return;
        }

        const string changeToWalStatementSql = @"PRAGMA journal_mode = 'wal'";
        context.Database.ExecuteSqlRaw(changeToWalStatementSql);
    }
}
