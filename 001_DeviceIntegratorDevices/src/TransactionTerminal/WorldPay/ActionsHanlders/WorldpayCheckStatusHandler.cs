/*
 * Asks the payment terminal service whether it is free to take a new request. Handle builds a
 * check-status message with a freshly generated reference and serializes it to text. It opens a
 * TCP connection to the address and port from the terminal settings, sends the text as UTF-8
 * bytes, reads the reply and disconnects. Only then does it parse the reply as a
 * CheckStatusResponse. The result is true only when the reply's result code is StatusNotBusy.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp;
using NLog;
using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.ActionsHanlders;

/// <summary>
/// Registered for dependency injection through the Dependency attribute. Every collaborator arrives
/// through the constructor and is held read-only.
/// </summary>
[Dependency]
public sealed class WorldpayCheckStatusHandler : IWorldpayCheckStatusHandler
{
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    private readonly IWorldpayTerminalSettings _settings;

    /// <summary>
    /// The connection is opened and closed within each Handle call rather than kept open between
    /// calls.
    /// </summary>
    private readonly ITcpCommunicationHandler _tcpCommunicationHandler;

    private readonly IWorldPayDeserializer _deserializer;

    private readonly IWorldPaySerializer _serializer;

    private readonly ITransactionReferenceGenerator _referenceGenerator;

    public WorldpayCheckStatusHandler(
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
    /// Any result other than StatusNotBusy gives false, so a busy terminal and an unexpected result
    /// code look the same to the caller.
    /// </summary>
    public bool Handle()
    {
        Logger.Info("WorldpayCheckStatusHandler.Handle:: Check status start");

        var eftRequest = new CheckStatusRequest(_referenceGenerator.Generate());

        var serializedRequest = _serializer.Serialize(eftRequest);

        _tcpCommunicationHandler.Connect(_settings.ServiceIpAddress, _settings.ServicePort);

        // The reply arrives as raw bytes and is decoded below as UTF-8, the same encoding used for
        // the request.
        var result = _tcpCommunicationHandler.SendRequestAndGetResponse(Encoding.UTF8.GetBytes(serializedRequest));

        // Disconnecting before deserialization means the connection is already closed if the reply
        // cannot be parsed.
        _tcpCommunicationHandler.Disconnect();

        var response = _deserializer.Deserialize<CheckStatusResponse>(Encoding.UTF8.GetString(result));

        Logger.Info("WorldpayCheckStatusHandler.Handle:: Check status end");

        return response.TransactionResult == TransactionResult.StatusNotBusy;
    }
}
