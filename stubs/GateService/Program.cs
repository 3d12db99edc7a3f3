// Stand-in for the access server's GateService (SOAP over HTTP): answers the operations the station's
// WCF client calls (AccessServer, AccessServerLockerManager) and keeps gates, lockers and fingerprint
// enrollment devices in memory until it stops; and its SignalR 2 endpoint (/signalr) that pushes cards read
// on its reader to the subscribed stations (AccessServerCardReader).
using System.Xml;
using System.Xml.Linq;
using GateService;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5090");

var deviceIds = (builder.Configuration["fingerprint-devices"] ?? "")
    .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
var server = new GateServer(deviceIds);
var signalR = new SignalR2();

var app = builder.Build();

// What the stand-in holds, and a finger image (the request body) placed on an enrollment device.
app.MapGet("/stub/state", () => Results.Json(server.Snapshot()));
app.MapPost("/stub/finger/{deviceId}", async (string deviceId, HttpRequest request) =>
{
    using var body = new MemoryStream();
    await request.Body.CopyToAsync(body);
    return server.PlaceFinger(deviceId, body.ToArray()) ? Results.Ok() : Results.NotFound();
});
// A card on the access server's reader, pushed to the stations subscribed for that endpoint (or to all).
app.MapPost("/stub/card/{cardNumber}", (string cardNumber) => signalR.PushCard(null, cardNumber) > 0 ? Results.Ok() : Results.NotFound());
app.MapPost("/stub/card/{endpointId}/{cardNumber}", (string endpointId, string cardNumber) =>
    signalR.PushCard(endpointId, cardNumber) > 0 ? Results.Ok() : Results.NotFound());
signalR.Map(app, "/signalr");

// Every other POST is a SOAP call, whatever the path of the configured address.
app.MapPost("/{**path}", async (HttpContext context) =>
{
    string reply;
    int status = StatusCodes.Status200OK;
    try
    {
        var envelope = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
        var request = Soap.ReadOperation(envelope) ?? throw new SoapFault("The envelope has no body.");
        var operation = Soap.OperationName(context.Request.Headers["SOAPAction"], request);
        app.Logger.LogInformation("{Operation}: {Request}", operation, request.ToString(SaveOptions.DisableFormatting));
        reply = server.Handle(operation, request);
        if (reply == null)
        {
            status = StatusCodes.Status500InternalServerError;
            reply = Soap.Fault("Client", $"The operation '{operation}' is not served by this stand-in.");
        }
    }
    catch (Exception e) when (e is SoapFault or XmlException or FormatException or OverflowException)
    {
        status = StatusCodes.Status500InternalServerError;
        reply = Soap.Fault("Client", e.Message);
    }

    context.Response.StatusCode = status;
    context.Response.ContentType = "text/xml; charset=utf-8";
    await context.Response.WriteAsync(reply);
});

app.Run();
