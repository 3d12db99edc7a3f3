/*
 * Sends a refund of a given amount to the payment terminal and wraps the reply for the caller.
 * Handle takes the domain-level RefundRequest and copies only its Amount into a Worldpay
 * RefundRequest message with a new reference. It serializes the message and sends the UTF-8 bytes
 * over a connection opened to the configured endpoint. After disconnecting, it parses the reply as
 * a RefundResponse and returns it inside a WorldpayRefundResult.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp;
using NLog;
using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.ActionsHanlders;

/// <summary>
/// Registered for dependency injection; all collaborators are supplied to the constructor.
/// </summary>
[Dependency]
public sealed class WorldpayRefundHandler : IWorldpayRefundHandler
{
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    private readonly IWorldpayTerminalSettings _settings;

    private readonly ITcpCommunicationHandler _tcpCommunicationHandler;

    private readonly IWorldPayDeserializer _deserializer;

    private readonly IWorldPaySerializer _serializer;

    private readonly ITransactionReferenceGenerator _referenceGenerator;

    public WorldpayRefundHandler(
        IWorldpayTerminalSettings settings,
        ITcpCommunicationHandler tcpCommunicationHandler,
        IWorldPayDeserializer deserializer,
        IWorldPaySerializer serializer,
        ITransactionReferenceGenerator referenceGenerator)
    {
        _settings = settings;

        _tcpCommunicationHandler = tcpCommunicationHandler;

        _deserializer = deserializer;

        _serializer = serializer;

        _referenceGenerator = referenceGenerator;
    }

    /// <summary>
    /// Two types share the name RefundRequest here. The parameter comes from the Refunds namespace,
    /// while the message built below is written with its Messages.Request path to tell them apart.
    /// </summary>
    public ITransactionResult Handle(RefundRequest refundRequest)
    {
        Logger.Info("WorldpayRefundHandler.Handle:: Refund start");

        // Only Amount is read from the incoming request. The reference comes from the generator,
        // so each call sends a new one.
        var eftRequest = new Messages.Request.RefundRequest(_referenceGenerator.Generate(), refundRequest.Amount);

        var serializedRequest = _serializer.Serialize(eftRequest);

        _tcpCommunicationHandler.Connect(_settings.ServiceIpAddress, _settings.ServicePort);

        var result = _tcpCommunicationHandler.SendRequestAndGetResponse(Encoding.UTF8.GetBytes(serializedRequest));

        _tcpCommunicationHandler.Disconnect();

        var response = _deserializer.Deserialize<RefundResponse>(Encoding.UTF8.GetString(result));

        Logger.Info("WorldpayRefundHandler.Handle:: Refund end");

        // The raw RefundResponse is not returned directly; callers see it only through the
        // ITransactionResult wrapper.
        return new WorldpayRefundResult(response);
    }
}
