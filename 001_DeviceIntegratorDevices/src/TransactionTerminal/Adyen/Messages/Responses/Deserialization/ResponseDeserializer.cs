/*
 * Turns a raw terminal reply into the response object that matches the request that was sent.
 * Deserialize first validates the text, then chooses the wrapper message type from the runtime
 * type of the request, lets BaseDeserializer parse and type-check it, and returns the inner
 * response. Refunds built by AydenPaymentRequest.Refund are AydenPaymentRequest instances, so they
 * take the payment branch and come back as a PaymentResponse.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Wrappers;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.GetTotals;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Login;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Logout;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Payment;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Refund.Referenced;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.GetTotals;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Login;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Logout;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Payment;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Refund.Referenced;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Deserialization.ResponseValidator;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Deserialization
{
    [Dependency]
    public class ResponseDeserializer : BaseDeserializer, IResponseDeserializer
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly IResponseValidator _responseValidator;
        
        public ResponseDeserializer(IResponseValidator responseValidator)
        {
            _responseValidator = responseValidator;
        }

        public IAdyenResponse Deserialize(IAdyenRequest request, string response)
        {
            // Runs before any parsing, so an empty reply or an event notification is rejected with
            // the validator's exception instead of being read as the expected message.
            _responseValidator.Validate(response);

            switch (request)
            {
                // Each branch pairs a request type with its response message; supporting a new
                // request type needs a new case here.
                case AydenPaymentRequest _:
                    return Deserialize<PaymentResponseMessage>(response, request).PaymentResponse;
                case ReferencedRefundRequest _:
                    return Deserialize<ReferencedRefundResponseMessage>(response, request).ReversalResponse;
                case AydenLoginRequest _:
                    return Deserialize<LoginResponseMessage>(response, request).LoginResponse;
                case AydenLogoutRequest _:
                    return Deserialize<LogoutResponseMessage>(response, request).LogoutResponse;
                case GetTotalsRequest _:
                    return Deserialize<GetTotalsResponseMessage>(response, request).GetTotalsResponse;
                default:
                    // Any other request type ends up here; a null request also lands here and
                    // fails on GetType.
                    throw new NotSupportedException($"The deserializer for type {request.GetType().Name} is not implemented!");
            }
        }
    }
}
