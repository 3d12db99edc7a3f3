/*
 * Builds a JSON POST request to the terminal charges API. It picks the sandbox or production
 * endpoint from IEspagoSettings.IsSandbox and sets the Accept header, content type, a five-minute
 * timeout and Basic credentials. It then writes the serialized request into the body before
 * returning. Callers get a request whose body is already written, so they only need to read the
 * response.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Espago;


[Dependency]
public class EspagoHttpRequestFactory : IEspagoHttpRequestFactory
{
    private readonly IEspagoSettings _settings;
    /// <summary>
    /// Value is in milliseconds: 5 * 60 * 1000 = 300000, which is five minutes, applied as
    /// HttpWebRequest.Timeout.
    /// </summary>
    private const int MaximumApiTimeout = 5 * 60 * 1000;
    private const string Accept = "application/vnd.espago.v3+json";
    private const string EspagoTerminalsUrl_Sandbox = "https://terminals-beta.espago.com/api/charges";
    private const string EspagoTerminalsUrl_Production = "https://terminals.espago.com/api/charges";
    
    public EspagoHttpRequestFactory(IEspagoSettings settings)
    {
        _settings = settings;
    }

    public HttpWebRequest CreateHttpWebRequest(IEspagoRequest request)
    {
        string espagoUrl = _settings.IsSandbox ? EspagoTerminalsUrl_Sandbox : EspagoTerminalsUrl_Production;
        
        Logger.Info("Preparing HttpWebRequest for: {0}", request.GetType().Name);
        HttpWebRequest? httpWebRequest = (HttpWebRequest) WebRequest.Create(espagoUrl);
        
        if (httpWebRequest == null)
        {
            throw new NoNullAllowedException("Error while creating HttpWebRequest");
        }
        
        httpWebRequest.Accept = Accept;
        httpWebRequest.Method = "POST";
        httpWebRequest.Timeout = MaximumApiTimeout;
        httpWebRequest.KeepAlive = true;
        httpWebRequest.ContentType = "application/json";

        // The credentials are AppId and Password joined by a colon, UTF-8 encoded, then Base64
        // encoded; for example "a:b" becomes "YTpi".
        var authInfo = _settings.AppId + ":" + _settings.Password;
        var base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));
        
        httpWebRequest.Headers.Add("Authorization", "Basic " + base64);
        httpWebRequest.PreAuthenticate = true;

        // All headers are set before GetRequestStream because HttpWebRequest rejects header
        // changes once the body stream is open. Disposing the writer closes that stream and
        // completes the body.
        using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
        {
            var json = GetRequestJson(request);
            streamWriter.Write(json);
        }
        
        return httpWebRequest;
    }

    private static string GetRequestJson(IEspagoRequest request)
    {
        Logger.Info("Preparing Json from: {0}", request.GetType().Name);
        return JsonConvert.SerializeObject(request);
    }
    
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
}
