/*
 * Builds the HTTP POST for an Adyen request as a fluent chain whose steps share state through
 * instance fields. PrepareHttpWebRequest creates the request with the API key header, JSON content
 * type, POST method and timeout. PrepareJson maps the request type to its message class and
 * serializes it inside a SaleToPOIRequest wrapper. PrepareStream writes that JSON into the request
 * body, and GetHttpWebRequest hands back the finished request. The steps must run in that order,
 * and two chains running at once on one instance would overwrite each other's fields.
 */
using System.Data;
using System.IO;
using System.Net;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.TransactionData;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Wrappers;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.GetTotals;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Login;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Logout;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Payment;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Refund.Referenced;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using DeviceIntegrator.Infrastructure.Wrappers;
using Newtonsoft.Json;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.RequestHandler;

[Dependency]
public class AdyenHttpRequestHandler : IAdyenHttpRequestHandler
{
    private readonly IAdyenSettings _settings;
    private readonly ITransactionDataHandler _transactionDataHandler;
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// _httpWebRequest and _json carry state from one chain step to the next; each new chain
    /// replaces them.
    /// </summary>
    private HttpWebRequest _httpWebRequest;
    private string? _json = null;
    /// <summary>
    /// 5 * 60 * 1000 = 300000 ms, so a request can wait up to five minutes.
    /// </summary>
    private const int MAXIMUM_API_TIMEOUT = 5 * 60 * 1000; // ms * (total seconds)

    public AdyenHttpRequestHandler(IAdyenSettings settings, ITransactionDataHandler transactionDataHandler)
    {
        _settings = settings;
        _transactionDataHandler = transactionDataHandler;
    }

    public IAdyenHttpRequestHandler PrepareHttpWebRequest(IAdyenRequest request)
    {
        Logger.Info("Preparing HttpWebRequest for: " + request.GetType().Name);

        // The cast to HttpWebRequest throws if BaseUrl has a scheme other than http or https.
        _httpWebRequest = (HttpWebRequest)WebRequest.Create(_settings.BaseUrl);

        if (_httpWebRequest == null)
            throw new NoNullAllowedException("Error while creating HttpWebRequest");
        _httpWebRequest.Headers["x-api-key"] = _settings.ApiKey;
        _httpWebRequest.ContentType = "application/json";
        _httpWebRequest.Method = "POST";
        _httpWebRequest.Timeout = MAXIMUM_API_TIMEOUT;

        return this;
    }

    public IAdyenHttpRequestHandler PrepareJson(IAdyenRequest request)
    {
        Logger.Info("Preparing Json from: " + request.GetType().Name);

        AdyenMessage adyenMessage = null; 

        // Each supported request type is paired with its own message class, which is also given
        // the transaction data handler.
        switch (request)
        {
            case AydenPaymentRequest paymentRequest:
                adyenMessage = new PaymentRequestMessage(paymentRequest, _transactionDataHandler);
                break;
            case ReferencedRefundRequest refundRequest:
                adyenMessage = new ReferencedRefundRequestMessage(refundRequest, _transactionDataHandler);
                break;
            case AydenLoginRequest loginRequest:
                adyenMessage = new LoginRequestMessage(loginRequest, _transactionDataHandler);
                break;
            case AydenLogoutRequest logoutRequest:
                adyenMessage = new LogoutRequestMessage(logoutRequest, _transactionDataHandler);
                break;
            case GetTotalsRequest getTotalsResponse:
                adyenMessage = new GetTotalsRequestMessage(getTotalsResponse, _transactionDataHandler);
                break;
            default:
                ContractValidation.Fail("Cannot prepare request handler - not implemented.");
                break;
        }

        // The wrapper puts the message under the SaleToPOIRequest key, which becomes the outer
        // object of the JSON.
        var msgWrapper = new RequestMessageWrapper(adyenMessage);
        _json = JsonConvert.SerializeObject(msgWrapper);

        return this;
    }

    public IAdyenHttpRequestHandler PrepareStream()
    {
        Logger.Info("Preparing stream from generated json...");
        // Disposing the writer also closes the request stream, which finishes the body before the
        // response is requested.
        using (var streamWriter = new StreamWriter(_httpWebRequest.GetRequestStream()))
        {
            streamWriter.Write(_json);
        }
        return this;
    }

    public HttpWebRequest GetHttpWebRequest()
    {
        Logger.Info("WebRequest prepared successfully.");
        return _httpWebRequest;
    }
}
