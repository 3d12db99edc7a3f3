using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

namespace DeviceIntegrator.Tests.Host
{
    /// <summary>
    /// A station web client on one hub of the program: it sends PascalCase payloads, as the hubs read them, and waits for one answer event.
    /// </summary>
    internal sealed class HubClient : IAsyncDisposable
    {
        private HubClient(HubConnection connection) => Connection = connection;

        public HubConnection Connection { get; }

        public static async Task<HubClient> Open(RunningProgram program, string hub = "/notificationHub")
        {
            var connection = new HubConnectionBuilder().WithUrl(program.ProgramUrl + hub)
                .AddJsonProtocol(o => o.PayloadSerializerOptions.PropertyNamingPolicy = null).Build();
            await connection.StartAsync();
            return new HubClient(connection);
        }

        /// <summary>
        /// Sends the method and returns the payload of the event it answers on.
        /// </summary>
        public async Task<JsonElement> Call(string method, string answerEvent, params object[] args)
        {
            var answer = Listen(answerEvent);
            await Connection.SendCoreAsync(method, args);
            return await answer.WaitAsync(TimeSpan.FromSeconds(20));
        }

        /// <summary>The first payload of the event from now on.</summary>
        public Task<JsonElement> Listen(string answerEvent)
        {
            var answer = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
            IDisposable subscription = null;
            subscription = Connection.On<JsonElement>(answerEvent, payload =>
            {
                subscription.Dispose();
                answer.TrySetResult(payload);
            });
            return answer.Task;
        }

        /// <summary>The JSON a stand-in answers on a GET of the url (its /stub/... routes).</summary>
        public static async Task<JsonElement> Get(string url)
        {
            using var client = new HttpClient();
            return JsonDocument.Parse(await client.GetStringAsync(url)).RootElement;
        }

        public ValueTask DisposeAsync() => Connection.DisposeAsync();
    }
}
