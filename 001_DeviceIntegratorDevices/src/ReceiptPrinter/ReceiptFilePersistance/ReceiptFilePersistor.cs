/*
 * Saves a printed receipt as a fixed-width text file for a club member's purchase. Persist checks
 * that a target directory is configured, fetches the member's data from the POS web API, combines
 * it with the cashier name and receipt lines into a FileStructure, and appends the text to a file
 * named from the receipt number and print time. A missing directory setting or a failed request
 * ends as an error on the returned Result; a completed save returns a Result with no errors.
 */
using System.Globalization;
using System.IO.Abstractions;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;

namespace DeviceIntegrator.Devices.ReceiptPrinter.ReceiptFilePersistance;

using ILogger = NLog.ILogger;

[Dependency]
public sealed class ReceiptFilePersistor : IReceiptFilePersistor
{
    private readonly IFileSystem _fileSystem;
    private readonly IStationContextProvider _stationContextProvider;
    private readonly IReceiptPrinterSettings _receiptPrinterSettings;
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    
    public ReceiptFilePersistor(IFileSystem fileSystem, IStationContextProvider stationContextProvider, IReceiptPrinterSettings receiptPrinterSettings)
    {
        _fileSystem = fileSystem;
        _stationContextProvider = stationContextProvider;
        _receiptPrinterSettings = receiptPrinterSettings;
    }
        
    public Result Persist(PrintReceiptDto printReceiptData, ReceiptResultDto resultData)
    {
        var result = new Result();
        var path = _receiptPrinterSettings.ReceiptFilePath;

        if (string.IsNullOrEmpty(path))
        {
            result.AddError("File directory for saving receipt is not configured");
            return result;
        }
            
        var stationContext = _stationContextProvider.Get();
        // The client lives until Persist returns; responses are deserialized with Newtonsoft.Json
        // into MemberData.
        using var client = new RestClient(stationContext.GetPosWebApiUriOrThrow(), configureSerialization: s => s.UseNewtonsoftJson());
        var request = new RestRequest("ClubMember/ReceiptData");
        // The member is looked up by the receipt's SystemNumber; the station's endpoint id and a
        // fixed "es-UY" language go as headers.
        request.AddQueryParameter("memberId", printReceiptData.SystemNumber);
        request.AddHeader("Endpoint", stationContext.EndpointId.ToString());
        request.RequestFormat = DataFormat.Json;
        request.AddHeader("LanguageCode", "es-UY");
        var response = client.Execute<MemberData>(request);
        if (response.IsSuccessful)
        {
            var member = new ClubMemberData(response.Data.MemberNo, response.Data.FullName, response.Data.Address, response.Data.Ruc, response.Data.PersonalId,
                response.Data.Phone, response.Data.Email, printReceiptData.CashierFirstName + " " + printReceiptData.CashierLastName);
            // Quantities always get two decimals with a dot, e.g. 3 becomes "3.00"; a missing line
            // id is written as "0"; prices use invariant formatting with no fixed decimals.
            var items = printReceiptData.Lines.Select(x => new BoughtItem(x.Quantity.ToString("0.00", CultureInfo.InvariantCulture),
                x.Id.HasValue? x.Id.Value.ToString(): "0", x.Name, x.Price.ToString(CultureInfo.InvariantCulture), nf(x.VatRate)));

            var file = new FileStructure(member, items);
            // The folder is created on first use so the append below can create its file.
            if (!_fileSystem.Directory.Exists(path))
                _fileSystem.Directory.CreateDirectory(path);
            // Date and time parts are not zero-padded, so month 3 and minute 5 appear as "3" and
            // "5".
            var fileName = _fileSystem.Path.Combine(path, $"{resultData.ReceiptNumber}_{resultData.PrintTime.Year}_{resultData.PrintTime.Month}_{resultData.PrintTime.Day}_{resultData.PrintTime.Hour}_{resultData.PrintTime.Minute}_{resultData.PrintTime.Second}.txt");
            Logger.Info("Saving receipt for transaction {0} under path {1}", printReceiptData.TransactionId, fileName);
            // AppendAllText creates the file or adds to it, so two saves with the same receipt
            // number and second land in one file.
            _fileSystem.File.AppendAllText(fileName, file.ToString());
            return result;
        }

        // On a failed request nothing is written and only RestSharp's error message reaches the
        // result.
        result.AddError(response.ErrorMessage);

        return result;
    }

    /// <summary>
    /// Matching is case-sensitive; any other letter, or null, gives an empty string, which the item
    /// line pads to 20 spaces.
    /// </summary>
    internal static string nf(string rate)
    {
        switch (rate)
        {
            case "A":
                return "IVABASI";
            case "B":
                return "IVAMINI";
            case "C":
                return "CARNETS";
            case "D":
                return "LOCKERS";
            default:
                return string.Empty;
        }
    }
    
    private sealed class MemberData
    {
        public string MemberNo { get; set; }
        public string FullName { get; set; }
        public string Address { get; set; }
        public string Ruc { get; set; }
        public string PersonalId { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
