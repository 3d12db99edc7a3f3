// Stand-in for the access server's ASP.NET SignalR 2 endpoint, which AccessServerCardReader joins with
// the Microsoft.AspNet.SignalR.Client 2.x HubConnection: negotiate, the serverSentEvents transport
// (connect), start, send (the hub "notificationHub" method Subscribe(endpointId)) and abort, and the
// hub's push sendCardNumber(cardNumber) to the subscribed connections.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading.Channels;
using Microsoft.AspNetCore.WebUtilities;

namespace GateService;

public sealed class SignalR2
{
    private const string Hub = "notificationHub";
    private static readonly JsonSerializerOptions AsIs = new() { PropertyNamingPolicy = null };
    private readonly ConcurrentDictionary<string, Connection> _connections = new();

    private sealed class Connection
    {
        public readonly Channel<object[]> Calls = Channel.CreateUnbounded<object[]>();
        public string EndpointId;
        public long Cursor;
    }

    /// <summary>The persistent-connection requests under path (the client's url + "signalr").</summary>
    public void Map(WebApplication app, string path)
    {
        app.MapGet(path + "/negotiate", (string clientProtocol) =>
        {
            var id = Guid.NewGuid().ToString();
            _connections[id] = new Connection();
            return Results.Json(new
            {
                Url = path, ConnectionToken = id, ConnectionId = id, KeepAliveTimeout = 20.0, DisconnectTimeout = 30.0,
                ConnectionTimeout = 110.0, TryWebSockets = false, ProtocolVersion = clientProtocol,
                TransportConnectTimeout = 5.0, LongPollDelay = 0.0,
            }, AsIs);
        });
        app.MapGet(path + "/connect", async (HttpContext context, string transport, string connectionToken) =>
        {
            // Any transport but serverSentEvents gets 400 here, whereas an ASP.NET SignalR 2
            // server also serves longPolling and webSockets.
            if (transport != "serverSentEvents" || !_connections.TryGetValue(connectionToken, out var connection))
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }
            context.Response.ContentType = "text/event-stream";
            await Event(context, "initialized");
            await Event(context, Message(connection, Array.Empty<object>(), started: true));
            try
            {
                while (true)
                {
                    using var keepAlive = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted);
                    keepAlive.CancelAfter(TimeSpan.FromSeconds(10));
                    try
                    {
                        if (!await connection.Calls.Reader.WaitToReadAsync(keepAlive.Token))
                            return;
                        while (connection.Calls.Reader.TryRead(out var call))
                            await Event(context, Message(connection, call, started: false));
                    }
                    catch (OperationCanceledException) when (!context.RequestAborted.IsCancellationRequested)
                    {
                        await Event(context, "{}");
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        });
        app.MapGet(path + "/start", () => Results.Json(new { Response = "started" }, AsIs));
        app.MapPost(path + "/send", async (HttpContext context, string connectionToken) =>
        {
            // The client posts "data=<the call>" form-encoded, without a Content-Type.
            var form = QueryHelpers.ParseQuery(await new StreamReader(context.Request.Body).ReadToEndAsync());
            var call = JsonDocument.Parse(form["data"].ToString()).RootElement;
            var id = call.GetProperty("I").ToString();
            if (!_connections.TryGetValue(connectionToken, out var connection))
                return Results.NotFound();
            if (!call.GetProperty("M").GetString().Equals("Subscribe", StringComparison.OrdinalIgnoreCase))
                return Results.Json(new { I = id, E = $"'{call.GetProperty("M").GetString()}' is not served by this stand-in." }, AsIs);
            connection.EndpointId = call.GetProperty("A")[0].ToString();
            return Results.Json(new { I = id }, AsIs);
        });
        app.MapMethods(path + "/abort", new[] { "GET", "POST" }, (string connectionToken) =>
        {
            if (_connections.TryRemove(connectionToken, out var connection))
                connection.Calls.Writer.TryComplete();
            return Results.Ok();
        });
    }

    /// <summary>Pushes sendCardNumber to the connections subscribed for endpointId (null: all); how many.</summary>
    public int PushCard(string endpointId, string cardNumber)
    {
        var pushed = 0;
        foreach (var connection in _connections.Values.Where(c => c.EndpointId != null && (endpointId == null || c.EndpointId.Equals(endpointId, StringComparison.OrdinalIgnoreCase))))
        {
            connection.Calls.Writer.TryWrite(new object[] { new { H = Hub, M = "sendCardNumber", A = new[] { cardNumber } } });
            pushed++;
        }
        return pushed;
    }

    private static string Message(Connection connection, object[] calls, bool started) => JsonSerializer.Serialize(started
        ? new { C = Interlocked.Increment(ref connection.Cursor).ToString(), S = 1, M = calls }
        : (object)new { C = Interlocked.Increment(ref connection.Cursor).ToString(), M = calls }, AsIs);

    private static async Task Event(HttpContext context, string data)
    {
        await context.Response.WriteAsync("data: " + data + "\n\n", context.RequestAborted);
        await context.Response.Body.FlushAsync(context.RequestAborted);
    }
}
