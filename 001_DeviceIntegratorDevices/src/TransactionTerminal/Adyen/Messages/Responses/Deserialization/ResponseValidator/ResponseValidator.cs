/*
 * Rejects terminal replies that are empty or that contain the text EventNotification anywhere,
 * then logs the failure and rethrows it. When a notification is present, its EventDetails is
 * passed as the message for that check.
 */
using System;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Wrappers;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.EventNotification;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Deserialization.ResponseValidator;

[Dependency]
public class ResponseValidator : IResponseValidator
{
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    public void Validate(string response)
    {
        try
        {
            ContractValidation.Strings.IsNotEmpty(response, "Response is empty.");
            // The message argument is built before ShouldNotContain runs, so every non-empty reply
            // is also parsed as a request wrapper, even when it holds no notification.
            ContractValidation.Strings.ShouldNotContain(response, "EventNotification", PrepareEventNotificationMessage(response));
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"{nameof(ResponseValidator)}.{nameof(Validate)}:: {ex.Message}");
            // A bare throw keeps the original exception and its stack trace.
            throw;
        }

    }

    private string PrepareEventNotificationMessage(string response)
    {
        var messageWrapper = (JsonConvert.DeserializeObject<RequestMessageWrapper>(response))?.SaleToPoiRequest as EventNotificationResponseMessage;
        
        return messageWrapper?.EventNotification?.EventDetails;
    }
}
