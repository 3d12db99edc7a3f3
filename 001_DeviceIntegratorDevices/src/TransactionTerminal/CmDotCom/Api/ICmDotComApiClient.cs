/*
 * Sends typed requests to the CmDotCom API by POST or GET and returns RestSharp responses.
 */
using DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto;
using RestSharp;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api;

public interface ICmDotComApiClient
{
    /// <summary>
    /// Both methods accept only request types derived from CmDotComRequestBase and response types
    /// derived from CmDotComResponseBase.
    /// </summary>
    RestResponse<TResponse> CallPost<TRequest, TResponse>(TRequest request)
        where TRequest : CmDotComRequestBase
        where TResponse : CmDotComResponseBase;

    RestResponse<TResponse> CallGet<TRequest, TResponse>(TRequest request)
        where TRequest : CmDotComRequestBase
        where TResponse : CmDotComResponseBase;
}
