using System;
using System.Text.Json;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

namespace DeviceIntegrator.Tests.Jobs.Station
{
    /// <summary>
    /// A station web client on one hub: it sends PascalCase payloads, as the hubs read them, and waits for one answer event.
    /// </summary>
    internal sealed class NotificationClient : IAsyncDisposable
    {
        private readonly HubConnection _connection;

        private NotificationClient(HubConnection connection) => _connection = connection;

        public HubConnection Connection => _connection;

        public static async Task<NotificationClient> Open(RunningProgram program, string hub = "/notificationHub")
        {
            var connection = new HubConnectionBuilder().WithUrl(program.ProgramUrl + hub)
                .AddJsonProtocol(o => o.PayloadSerializerOptions.PropertyNamingPolicy = null).Build();
            await connection.StartAsync();
            return new NotificationClient(connection);
        }

        /// <summary>
        /// Sends the method and returns the payload of the event it answers on.
        /// </summary>
        public async Task<JsonElement> Call(string method, string answerEvent, params object[] args)
        {
            var answer = Listen(answerEvent);
            await _connection.SendCoreAsync(method, args);
            return await answer.WaitAsync(TimeSpan.FromSeconds(20));
        }

        public Task<JsonElement> Listen(string answerEvent)
        {
            var answer = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
            IDisposable subscription = null;
            subscription = _connection.On<JsonElement>(answerEvent, payload =>
            {
                subscription.Dispose();
                answer.TrySetResult(payload);
            });
            return answer.Task;
        }

        public ValueTask DisposeAsync() => _connection.DisposeAsync();
    }
}
