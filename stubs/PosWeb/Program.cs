// Stand-in for the PosWeb back office: serves the {Host}/PosWebApi/api routes the station's program
// calls, computed from the JSON data file it is started with and from what the station posted before.
using System.Globalization;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Http.Json;
using PosWeb;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
// The station reads the answers with Newtonsoft under the C# property names, so no camel case.
builder.Services.Configure<JsonOptions>(o => o.SerializerOptions.PropertyNamingPolicy = null);

var dataPath = builder.Configuration["data"] ?? Environment.GetEnvironmentVariable("POSWEB_DATA")
    ?? Path.Combine(AppContext.BaseDirectory, "posweb.data.json");
var data = PosWebData.Load(dataPath);

var app = builder.Build();
app.Logger.LogInformation("PosWeb stand-in serving {DataPath}", dataPath);
var api = app.MapGroup("/PosWebApi/api");

// ConfigurationProvider.TryFetchDevicesConfigsAsync: the DeviceConfig list.
api.MapGet("DI/GetDevicesConfiguration", () => Results.Json(data.DevicesConfiguration));

// ConfigurationProvider.TryDownloadRdlcFile: the file's bytes.
api.MapGet("DI/GetRdlcFile", (string name) => data.RdlcFiles.TryGetValue(name ?? "", out var rdlc)
    ? Results.Bytes(Encoding.UTF8.GetBytes(rdlc), "application/octet-stream", name)
    : Results.NotFound());

// EnvironmentInformationSender: kept per endpoint.
api.MapPost("DI/StoreDiEnvironmentInformation", (JsonElement information) =>
{
    if (information.ValueKind != JsonValueKind.Object)
        return Results.BadRequest();
    var endpointId = information.TryGetProperty("EndpointId", out var id) && id.TryGetGuid(out var guid) ? guid : Guid.Empty;
    data.StoreEnvironmentInformation(endpointId, information);
    return Results.Ok();
});

// CardSupplierStatusNotifier.
api.MapPost("DI/SendDeviceStatus", (DeviceStatusNotification status) =>
{
    data.Add(status);
    return Results.Ok();
});

// TerminalPaymentService: the amount as a plain number.
api.MapGet("Sale/GetTransactionAmount", (string paymentKey) => Amount(data.FindSale(paymentKey)));
api.MapGet("Refund/GetTransactionAmount", (string paymentKey) => Amount(data.FindRefund(paymentKey)));

// TerminalPaymentService.NotifyCreditCardPayment: IsRefund picks the route.
api.MapPost("Sale/NotifyCreditCardPayment", (NotifyCreditCardPayment n) => Notify(n, data.FindSale(n.PaymentKey)));
api.MapPost("Refund/NotifyCreditCardPayment", (NotifyCreditCardPayment n) => Notify(n, data.FindRefund(n.PaymentKey)));

// PosnetReceiptPrintingProvider.ConfirmPayment.
api.MapPost("Sale/ConfirmPayment", (ConfirmPayment confirmation) =>
{
    if (data.FindSale(confirmation.TransactionId) == null)
        return Results.NotFound();
    data.Add(confirmation);
    return Results.Ok();
});

// CardPaymentPublicDataProvider: the card of the sale's successful payment notification.
api.MapGet("Sale/GetCardPaymentPublicData", (string paymentKey) =>
{
    var paid = data.LastSuccessfulSaleNotification(paymentKey);
    return paid == null
        ? Results.NotFound()
        : Results.Json(new { Card = new { Number = paid.SelectedCcNumber, Provider = paid.SelectedCcName } });
});

// ReceiptFilePersistor: the member itself, no envelope.
api.MapGet("ClubMember/ReceiptData", (string memberId) =>
{
    var m = data.ClubMembers.FirstOrDefault(c => c.Id.ToString(CultureInfo.InvariantCulture) == memberId);
    return m == null
        ? Results.NotFound()
        : Results.Json(new { m.MemberNo, m.FullName, m.Address, m.Ruc, m.PersonalId, m.Phone, m.Email });
});

// ClubMemberReceiptDataProvider.
api.MapGet("ClubMember/GetUserReceiptData", (string userNumber) =>
{
    var m = data.ClubMembers.FirstOrDefault(c => c.MemberNo == userNumber);
    return m == null
        ? Results.NotFound()
        : Results.Json(new { ClubMember = new { m.MemberNo, m.FullName, m.Address, m.Street, m.StreetAdditionalLine, m.PostalCode, m.City, m.PersonalId, m.Phone, m.Email } });
});

// ClubMemberAvatarProvider (ZebraPrinter); a member without a photo has a null Data.
api.MapGet("ClubMember/GetUserAvatarBase64", (long userId) =>
{
    var m = data.ClubMembers.FirstOrDefault(c => c.Id == userId);
    return m == null ? Results.NotFound() : Results.Json(new { Avatar = new { Data = m.Avatar } });
});

// CompanyProvider: the company of the club named in the Club header.
api.MapGet("Company/GetCompanyData", (HttpRequest request) =>
{
    var company = data.Companies.FirstOrDefault(c => c.ClubNumber == request.Headers["Club"].ToString());
    return company == null ? Results.NotFound() : Results.Json(new { Company = company });
});

// StationNameProvider: the station's name by its endpoint id.
api.MapGet("Station/GetStationName", (Guid endpointId) =>
{
    var station = data.Stations.FirstOrDefault(s => s.EndpointId == endpointId);
    return station == null ? Results.NotFound() : Results.Json(new { station.Name });
});

// VatRatesProvider.
api.MapGet("Sale/GetVatRates", () => Results.Json(new { data.VatRates }));

// DocumentDownloader: the stored document's bytes.
api.MapGet("FileStore/GetDocument", (long documentId) =>
    data.Documents.TryGetValue(documentId.ToString(CultureInfo.InvariantCulture), out var document)
        ? Results.Bytes(Convert.FromBase64String(document), "application/octet-stream")
        : Results.NotFound());

// AvailableUpdateProvider: requested from {Host} + IUpdateSettings.CurrentVersionCheckUrl, so
// its path comes from the data file. No update is an empty answer, which the caller reads as none.
if (!string.IsNullOrEmpty(data.Update?.CheckPath))
{
    app.MapGet("/" + data.Update.CheckPath.TrimStart('/'), (string version) =>
        string.IsNullOrEmpty(data.Update.Url) || data.Update.Version == version
            ? Results.Json(new { Version = (string)null, Url = (string)null })
            : Results.Json(new { data.Update.Version, data.Update.Url }));
}

// Read-back of what the station sent, for checks from outside.
app.MapGet("/stub/received", () => Results.Json(data.Received()));

app.Run();

static IResult Amount(Payment payment) =>
    payment == null ? Results.NotFound() : Results.Text(payment.Amount.ToString(CultureInfo.InvariantCulture), "text/plain");

// Only a payment of a known sale or refund is accepted.
IResult Notify(NotifyCreditCardPayment notification, Payment payment)
{
    if (payment == null || payment.RejectsNotification)
        return Results.NotFound();
    data.Add(notification);
    return Results.Ok();
}
