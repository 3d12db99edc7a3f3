using System;
using System.Threading;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;

namespace DeviceIntegrator.Infrastructure;

[Dependency]
public sealed class TerminalPaymentService : ITerminalPaymentService
{
    private readonly IStationContextProvider _stationContextProvider;

    public TerminalPaymentService(IStationContextProvider stationContextProvider)
    {
        _stationContextProvider = stationContextProvider;
    }

    /// <summary>
    /// Same call shape as GetTransactionAmount but against the Refund controller; a failed response
    /// throws through ContractValidation before parsing.
    /// </summary>
    public decimal GetRefundAmount(string paymentKey)
    {
        const string subResource = "Refund/GetTransactionAmount";
        StationContext stationContext = _stationContextProvider.Get();
        using var restClient = new RestClient(stationContext.GetPosWebApiUriOrThrow(), configureSerialization: s => s.UseNewtonsoftJson());

        var request = new RestRequest(subResource).AddHeader("Club", stationContext.ClubNumber);
        request.RequestFormat = DataFormat.Json;
        request.AddQueryParameter("paymentKey", paymentKey);
        RestResponse response = restClient.Execute(request);
        ContractValidation.Validate(() => response.IsSuccessful, "Error occurred during GetTransactionAmount from PosWeb");

        // The body is a plain number; a non-numeric body makes decimal.Parse throw.
        return decimal.Parse(ReplaceToCorrectSeparator(response.Content!));
    }

    public decimal GetTransactionAmount(string paymentKey)
    {
        const string subResource = "Sale/GetTransactionAmount";
        StationContext stationContext = _stationContextProvider.Get();
        using var restClient = new RestClient(stationContext.GetPosWebApiUriOrThrow(), configureSerialization: s => s.UseNewtonsoftJson());

        var request = new RestRequest(subResource).AddHeader("Club", stationContext.ClubNumber);
        request.RequestFormat = DataFormat.Json;
        request.AddQueryParameter("paymentKey", paymentKey);
        RestResponse response = restClient.Execute(request);
        ContractValidation.Validate(() => response.IsSuccessful, "Error occurred during GetTransactionAmount from PosWeb");

        return decimal.Parse(ReplaceToCorrectSeparator(response.Content!));
    }

    public bool CreditCardPaymentSucceed(NotifyCreditCardPaymentRequestSuccess notifyRequest) => NotifyCreditCardPayment(notifyRequest);

    public bool CreditCardPaymentFailed(NotifyCreditCardPaymentRequestFailed notifyRequest) => NotifyCreditCardPayment(notifyRequest);

    private bool NotifyCreditCardPayment(NotifyCreditCardPaymentRequest notifyRequest)
    {
        const string subResource = "NotifyCreditCardPayment";
        StationContext stationContext = _stationContextProvider.Get();

        using var restClient = new RestClient(stationContext.GetPosWebApiUriOrThrow(), configureSerialization: s => s.UseNewtonsoftJson());
        // Refunds and sales share one request type; IsRefund alone picks the Refund or Sale route.
        var request = new RestRequest(notifyRequest.IsRefund ? $"Refund/{subResource}" : $"Sale/{subResource}", Method.Post);
        request.RequestFormat = DataFormat.Json;
        request.AddBody(notifyRequest); //default format of json now
        RestResponse response = restClient.Execute(request);
        ContractValidation.Validate(() => response.IsSuccessful, "Error occurred during NotifyCreditCardPayment from PosWeb");
        // A failed call throws in Validate first, so this returns true whenever it returns at all.
        return response.IsSuccessful;
    }

    /// <summary>
    /// Maps both ',' and '.' to the current culture's separator so the sales service's format
    /// parses here. Example with separator ".": "12,50" becomes "12.50". A value with both a group
    /// and a decimal mark, like "1,234.50", becomes "1.234.50" and no longer parses.
    /// </summary>
    private string ReplaceToCorrectSeparator(string response)
    {
        var decimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        return response.Replace(",", decimalSeparator).Replace(".", decimalSeparator);
    }
}
