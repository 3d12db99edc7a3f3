using System;
using System.Collections.Generic;
using System.IO;
using DeviceIntegrator.Tests.Host;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Peripherals
{
    /// <summary>
    /// The program with the BioMini fingerprint reader (its image is the file at <see cref="FingerImage"/>),
    /// the CRT-591 card supplier (two cards in the stacker, a card at the front taken after one sensor read)
    /// and the keyboard barcode reader, as posweb.peripherals.json selects them.
    /// </summary>
    public sealed class PeripheralsProgram : RunningProgram, IDisposable
    {
        public static readonly string FingerImage = Path.Combine(Path.GetTempPath(), $"peripherals-finger-{Guid.NewGuid():N}.pgm");

        public PeripheralsProgram() : base(TestDataFile("Jobs/Peripherals/posweb.peripherals.json"), new Dictionary<string, string>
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
    public sealed class PeripheralsCollection : ICollectionFixture<PeripheralsProgram>
    {
        public const string Name = "Peripherals program";
    }
}
