using System;
using System.Collections.Generic;
using System.IO;
using DeviceIntegrator.Tests.Host;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Devices10
{
    /// <summary>
    /// The program with the BioMini fingerprint reader (its image is the file at <see cref="FingerImage"/>),
    /// the CRT-591 card supplier (two cards in the stacker, a card at the front taken after one sensor read)
    /// and the keyboard barcode reader, as posweb.devices10.json selects them.
    /// </summary>
    public sealed class Devices10Program : RunningProgram, IDisposable
    {
        public static readonly string FingerImage = Path.Combine(Path.GetTempPath(), $"devices10-finger-{Guid.NewGuid():N}.pgm");

        public Devices10Program() : base(TestDataFile("Jobs/Devices10/posweb.devices10.json"), new Dictionary<string, string>
        {
            ["XPERIX_STANDIN_IMAGE"] = FingerImage,
            ["CRT591_STANDIN_CARDS"] = "2",
            ["CRT591_STANDIN_PICKUP_READS"] = "1",
        })
        {
        }

        void IDisposable.Dispose()
        {
            Dispose();
            File.Delete(FingerImage);
        }
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class Devices10Collection : ICollectionFixture<Devices10Program>
    {
        public const string Name = "Devices10 program";
    }
}
