using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

namespace DeviceIntegrator.Tests.Jobs.Payment
{
    /// <summary>
    /// A hub connection that reads payloads the way the program writes them (C# property names).
    /// </summary>
    internal sealed class HubClient : IAsyncDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        private HubClient(HubConnection connection) => Connection = connection;

        public HubConnection Connection { get; }

        public static async Task<HubClient> Connect(string url)
        {
            var connection = new HubConnectionBuilder().WithUrl(url)
                .AddJsonProtocol(o => o.PayloadSerializerOptions.PropertyNamingPolicy = null).Build();
            await connection.StartAsync();
            return new HubClient(connection);
        }

        /// <summary>Sends the call and waits for the first payload of the event.</summary>
        public async Task<JsonElement> Answer(string eventName, string method, params object[] args)
        {
            var answer = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
            using (Connection.On<JsonElement>(eventName, e => answer.TrySetResult(e)))
            {
                await Connection.SendCoreAsync(method, args);
                return await answer.Task.WaitAsync(Timeout);
            }
        }

        public static async Task<JsonElement> Received(string posWebUrl)
        {
            using var client = new HttpClient();
            return JsonDocument.Parse(await client.GetStringAsync(posWebUrl + "/stub/received")).RootElement;
        }

        public ValueTask DisposeAsync() => Connection.DisposeAsync();
    }
}
