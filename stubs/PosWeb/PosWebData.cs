// Stand-in for the PosWeb back office: the data it is started with (read from the JSON data file)
// and what the station sends it, kept in memory so later calls see it.
using System.Text.Json;

namespace PosWeb;

public sealed record DeviceConfig(string Key, string Value, string Type, string Unit, string DependsOnKey, bool IsManualSetting, string DisplayName);

// RejectsNotification: the amount is served, but its payment notification is answered 404 (as for a sale PosWeb no longer knows).
public sealed record Payment(string PaymentKey, decimal Amount, bool RejectsNotification = false);

public sealed record ClubMember(long Id, string MemberNo, string FullName, string Address, string Street, string StreetAdditionalLine,
    string PostalCode, string City, string PersonalId, string Ruc, string Phone, string Email, string Avatar);

public sealed record Company(string Name, string ClubNumber, string TaxId, string Street, string PostalCode, string City,
    string State, string Country, string Phone, string IsoCurrencySymbol);

public sealed record Station(Guid EndpointId, string Name);

public sealed record VatRate(string Symbol, decimal Value);

public sealed record AvailableUpdate(string CheckPath, string Version, string Url);

public sealed record TerminalReceipt(string ReceiptAsString);

public sealed record NotifyCreditCardPayment(string PaymentKey, string PaymentNumber, string SelectedCcName, string SelectedCcNumber,
    bool IsRefund, bool IsSuccess, decimal? Amount, TerminalReceipt TerminalReceipt);

public sealed record KeyValue(string Key, string Value);

public sealed record ConfirmPayment(string TransactionId, string ReceiptNumber, DateTime PrintTime, string PrinterSerialNumber, List<KeyValue> AdditionalData);

public sealed record DeviceStatusNotification(Guid EndpointId, string DeviceStatus, string DeviceKind, string DeviceModel, string DeviceErrorMessage);

public sealed class PosWebData
{
    public List<DeviceConfig> DevicesConfiguration { get; set; } = new();
    public List<Payment> Sales { get; set; } = new();
    public List<Payment> Refunds { get; set; } = new();
    public List<ClubMember> ClubMembers { get; set; } = new();
    public Dictionary<string, string> RdlcFiles { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    public List<Company> Companies { get; set; } = new();
    public List<Station> Stations { get; set; } = new();
    public List<VatRate> VatRates { get; set; } = new();
    // Stored documents by id, their bytes in Base64.
    public Dictionary<string, string> Documents { get; set; } = new();
    public AvailableUpdate Update { get; set; }

    // Received from the station; the lock guards them since requests run in parallel.
    private readonly object _sync = new();
    private readonly List<NotifyCreditCardPayment> _notifications = new();
    private readonly List<ConfirmPayment> _confirmations = new();
    private readonly Dictionary<Guid, JsonElement> _environmentInformation = new();
    private readonly List<DeviceStatusNotification> _deviceStatuses = new();

    public static PosWebData Load(string path) =>
        JsonSerializer.Deserialize<PosWebData>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web) { ReadCommentHandling = JsonCommentHandling.Skip });

    public Payment FindSale(string paymentKey) => Sales.FirstOrDefault(s => s.PaymentKey == paymentKey);

    public Payment FindRefund(string paymentKey) => Refunds.FirstOrDefault(r => r.PaymentKey == paymentKey);

    public void Add(NotifyCreditCardPayment notification) { lock (_sync) _notifications.Add(notification); }

    public void Add(ConfirmPayment confirmation) { lock (_sync) _confirmations.Add(confirmation); }

    public void Add(DeviceStatusNotification status) { lock (_sync) _deviceStatuses.Add(status); }

    /// <summary>The latest information of an endpoint replaces the one it sent before.</summary>
    public void StoreEnvironmentInformation(Guid endpointId, JsonElement information)
    {
        lock (_sync) _environmentInformation[endpointId] = information;
    }

    public object Received()
    {
        lock (_sync)
            return new
            {
                Notifications = _notifications.ToList(),
                Confirmations = _confirmations.ToList(),
                EnvironmentInformation = _environmentInformation.Values.ToList(),
                DeviceStatuses = _deviceStatuses.ToList(),
            };
    }

    /// <summary>The last successful sale notification of the payment, or null.</summary>
    public NotifyCreditCardPayment LastSuccessfulSaleNotification(string paymentKey)
    {
        lock (_sync) return _notifications.LastOrDefault(n => !n.IsRefund && n.IsSuccess && n.PaymentKey == paymentKey);
    }
}
