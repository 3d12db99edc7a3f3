/*
 * Runs the terminal's end-of-day settlement (Z report) and logs the reply. Handle builds a
 * ZReportRequest with a new reference and serializes it. It connects to the service endpoint from
 * the settings, sends the UTF-8 bytes, disconnects, and parses the reply as a ZReportResponse.
 * Nothing is returned to the caller. The settlement figures reach only the log, through the
 * response's ToString.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp;
using NLog;
using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.ActionsHanlders;

/// <summary>
/// Registered for dependency injection; all collaborators come in through the constructor.
/// </summary>
[Dependency]
public sealed class WorldpayDailySettlementHandler : IWorldpayDailySettlementHandler
{
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    private readonly IWorldpayTerminalSettings _settings;

    private readonly ITcpCommunicationHandler _tcpCommunicationHandler;

    private readonly IWorldPayDeserializer _deserializer;

    private readonly IWorldPaySerializer _serializer;

    private readonly ITransactionReferenceGenerator _referenceGenerator;

    public WorldpayDailySettlementHandler(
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
    /// Returns void, so the settlement outcome is recorded only in the info log and not handed back
    /// to the caller.
    /// </summary>
    public void Handle()
    {
        Logger.Info("WorldpayDailySettlementHandler.Handle:: Daily settlement start");

        // The ZReportRequest constructor fixes the type to ZReport and the amount to zero, so only
        // the reference differs between calls.
        var eftRequest = new ZReportRequest(_referenceGenerator.Generate());

        var serializedRequest = _serializer.Serialize(eftRequest);

        _tcpCommunicationHandler.Connect(_settings.ServiceIpAddress, _settings.ServicePort);

        var result = _tcpCommunicationHandler.SendRequestAndGetResponse(Encoding.UTF8.GetBytes(serializedRequest));

        _tcpCommunicationHandler.Disconnect();

        // The connection is already released here; the parsed response is kept only long enough to
        // be logged.
        var response = _deserializer.Deserialize<ZReportResponse>(Encoding.UTF8.GetString(result));

        Logger.Info("WorldpayDailySettlementHandler.Handle:: Daily settlement result");
        // ToString puts a header above the PropertiesToString output, so the totals and batch
        // fields land in the info log.
        Logger.Info(response.ToString());

        Logger.Info("WorldpayDailySettlementHandler.Handle:: Daily settlement end");
    }
}
