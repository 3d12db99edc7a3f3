using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Payment
{
    /// <summary>
    /// The PC-EFTPOS client the terminal connects to, played by the test on a free loopback port: it
    /// keeps each request (its text after '#') and answers set dialog, logon, status, transaction and
    /// settlement as done, a transaction with the amount and reference it was sent, a settlement after the
    /// display event "SETTLEMENT IN PROGRESS" (left unanswered while AnswersSettlements is off).
    /// </summary>
    public sealed class PCEftposClient : IDisposable
    {
        private readonly TcpListener _listener = new(IPAddress.Loopback, 0);

        public PCEftposClient()
        {
            _listener.Start();
            _ = Serve();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public ConcurrentQueue<string> Requests { get; } = new();

        public bool AnswersSettlements { get; set; } = true;

        private async Task Serve()
        {
            using var client = await _listener.AcceptTcpClientAsync();
            var stream = client.GetStream();
            var buffer = new byte[4096];
            int read;
            while ((read = await stream.ReadAsync(buffer)) > 0)
            {
                foreach (var request in Encoding.ASCII.GetString(buffer, 0, read).Split('#', StringSplitOptions.RemoveEmptyEntries))
                {
                    Requests.Enqueue(request);
                    // After the length: the command code, the subcode, then the fields; a reply starts
                    // with the same code and subcode and the success flag "1".
                    var fields = request[4] switch
                    {
                        'M' => "00" + "APPROVED".PadRight(20) + "00P" + "CREDIT ".PadRight(7) + "000000000"
                               + request.Substring(20, 9) + "000000000" + "123456" + request.Substring(35, 16),
                        '2' or 'G' or 'K' => "",
                        'P' when AnswersSettlements => "",
                        _ => null,
                    };
                    if (request[4] == 'P')
                    {
                        var display = "S0" + "01" + "40" + "SETTLEMENT IN PROGRESS".PadRight(40) + "00000000" + "0" + "000";
                        await stream.WriteAsync(Encoding.ASCII.GetBytes($"#{display.Length + 5:D4}{display}"));
                    }
                    if (fields != null)
                    {
                        var reply = $"{request[4]}{request[5]}1{fields}";
                        await stream.WriteAsync(Encoding.ASCII.GetBytes($"#{reply.Length + 5:D4}{reply}"));
                    }
                }
            }
        }

        public void Dispose() => _listener.Stop();
    }

    /// <summary>The program with the PCEftposTransactionTerminal on the client the test plays.</summary>
    public sealed class PCEftposProgram : RunningProgram, IDisposable
    {
        public PCEftposProgram() : this(new PCEftposClient())
        {
        }

        private PCEftposProgram(PCEftposClient client) : base(Data("PCEftposTransactionTerminal", client.Port), new Dictionary<string, string>())
        {
            Client = client;
        }

        public PCEftposClient Client { get; }

        /// <summary>A copy of the data file selecting the terminal, the PC-EFTPOS client on port.</summary>
        internal static string Data(string terminal, int port) =>
            TestDataFile("Jobs/Payment/posweb.terminal.json", ("Terminal", terminal), ("TerminalPort", port));

        void IDisposable.Dispose()
        {
            Dispose();
            Client.Dispose();
        }
    }

    /// <summary>
    /// The program with the StripeTransactionTerminal, its HTTPS sent to a proxy address where nothing
    /// listens, so the Stripe API cannot be reached.
    /// </summary>
    public sealed class StripeProgram : RunningProgram
    {
        public StripeProgram() : base(PCEftposProgram.Data("StripeTransactionTerminal", 0), new Dictionary<string, string> { ["HTTPS_PROXY"] = "http://127.0.0.1:" + FreePort() })
        {
        }
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class PCEftposCollection : ICollectionFixture<PCEftposProgram>
    {
        public const string Name = "PC-EFTPOS terminal";
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class StripeCollection : ICollectionFixture<StripeProgram>
    {
        public const string Name = "Stripe terminal, its API unreachable";
    }
}
