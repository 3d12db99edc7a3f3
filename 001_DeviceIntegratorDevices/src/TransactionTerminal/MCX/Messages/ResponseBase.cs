/*
 * Base for parsed terminal replies. The constructor reads the function identifier and the response
 * code from the first two tokens. Subclasses keep the full token array and build their typed
 * outcome from the later positions in CreateOutcome.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages;

public abstract class ResponseBase<TOutcome> : IResponse<TOutcome> where TOutcome : class
{
    /// <summary>
    /// The member values 0 and 1 select the token positions of the common header.
    /// </summary>
    private enum HeaderLayout
    {
        FunctionIdentifier,
        ResponseCode
    }

    protected readonly FunctionIdentifiers _function;
    protected readonly ResponseCode _responseCode;

    public abstract TOutcome CreateOutcome();

    /// <summary>
    /// Needs at least two tokens. Enum.Parse accepts a member name or a numeric string and throws
    /// on an unknown name.
    /// </summary>
    protected ResponseBase(Token[] parsedTokens)
    {
        _function = (FunctionIdentifiers) Enum.Parse(typeof(FunctionIdentifiers),
            parsedTokens[HeaderLayout.FunctionIdentifier.ToInt()].Value);
        _responseCode = (ResponseCode) Enum.Parse(typeof(ResponseCode),
            parsedTokens[HeaderLayout.ResponseCode.ToInt()].Value);
    }
}
