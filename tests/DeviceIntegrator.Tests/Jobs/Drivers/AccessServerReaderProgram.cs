using System;
using System.Collections.Generic;
using System.IO;
using DeviceIntegrator.Tests.Host;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Drivers
{
    /// <summary>The program with the AccessServerCardReader on the GateService stand-in's SignalR 2 endpoint.</summary>
    public sealed class AccessServerReaderProgram : RunningProgram
    {
        private static readonly int GatePort = FreePort();

        public AccessServerReaderProgram() : base(Data(GatePort), new Dictionary<string, string>(), ("GateService", $"--urls {GateUrl}"))
        {
        }

        public static string GateUrl => "http://127.0.0.1:" + GatePort;

        /// <summary>The data file with the reader's access server on gatePort.</summary>
        internal static string Data(int gatePort) => TestDataFile("Jobs/Drivers/posweb.asr.json", ("GatePort", gatePort));
    }

    /// <summary>The same program with no access server listening where the reader's address points.</summary>
    public sealed class AccessServerReaderDownProgram : RunningProgram
    {
        public AccessServerReaderDownProgram() : base(AccessServerReaderProgram.Data(FreePort()), new Dictionary<string, string>())
        {
        }
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class AccessServerReaderCollection : ICollectionFixture<AccessServerReaderProgram>
    {
        public const string Name = "Access server card reader";
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class AccessServerReaderDownCollection : ICollectionFixture<AccessServerReaderDownProgram>
    {
        public const string Name = "Access server card reader, access server down";
    }
}
