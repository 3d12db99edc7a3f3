using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using Xunit;

namespace DeviceIntegrator.Tests.Infrastructure
{
    /// <summary>
    /// Each test gets its own temporary station folder, removed on Dispose.
    /// </summary>
    public sealed class StationContextAndLocalDbTests : IDisposable
    {
        private readonly TempStationFolder _folder = new();

        public void Dispose() => _folder.Dispose();

        private StationContextProvider CreateProvider()
        {
            var fileSystem = new FileSystem();
            return new StationContextProvider(fileSystem, _folder, new SNdatCompatibilityGenerator(_folder, fileSystem));
        }

        [Fact]
        public void StationContext_IsNewWithoutFile_AndSavedValuesAreReadBack()
        {
            var provider = CreateProvider();
            // With no context file the station is new and port 5556 applies.
            Assert.True(provider.Get().IsNewStation);
            Assert.Equal("5556", provider.Get().Port);

            var saved = new StationContext { EndpointId = Guid.NewGuid(), ClubNumber = "12", Company = "ACME", Host = "https://pos.example.test", Port = "5557" };
            provider.Save(saved);

            // A second provider reads the same values, so Save must reach the disk and not just a
            // cached copy.
            foreach (var context in new[] { provider.Get(), CreateProvider().Get() })
            {
                Assert.False(context.IsNewStation);
                Assert.Equal((saved.EndpointId, "12", "ACME", "https://pos.example.test", "5557"), (context.EndpointId, context.ClubNumber, context.Company, context.Host, context.Port));
            }
            // The SN.dat file holds only the endpoint id as text.
            Assert.Equal(saved.EndpointId.ToString(), File.ReadAllText(_folder.GetStationContextFilePath("SN.dat")));
            // The API URI is Host with /PosWebApi/api appended.
            Assert.Equal("https://pos.example.test/PosWebApi/api", provider.Get().GetPosWebApiUriOrThrow().ToString());
        }

        [Fact]
        public void DbManager_CreatesDatabaseWithTables_AndRepositoryRoundTrips()
        {
            var factory = new DataContextFactory(_folder);
            // Initialize creates the database file along with the three tables.
            new DbManager(new EnsureOperationTableExists(), factory, new EnsureReceiptInfoTableExists(), new EnsureReceiptInfoAdditionalDataTableExists()).Initialize();
            Assert.True(File.Exists(_folder.DatabaseFilePath));

            var created = new DateTime(2024, 3, 5, 10, 30, 0);
            using (var repository = new GenericRepository<Operation>(factory))
            {
                repository.Insert(new Operation { Description = "print", ExValue0 = "R-1", Status = 1, Kind = 2, Created = created });
                // Save commits the insert. Without it, nothing reaches the file before the
                // repository is disposed.
                repository.Save();
            }

            // A new repository uses a fresh context, so the read comes from the database.
            using (var repository = new GenericRepository<Operation>(factory))
            {
                var operation = repository.All().Single();
                Assert.Equal(("print", "R-1", (short)1, (short)2, created), (operation.Description, operation.ExValue0, operation.Status, operation.Kind, operation.Created));
                Assert.NotNull(repository.Find(x => x.ExValue0 == "R-1"));
            }

            using var receipts = new GenericRepository<ReceiptInfo>(factory);
            // The ReceiptInfo table exists and starts empty.
            Assert.Empty(receipts.All());
        }
    }
}
