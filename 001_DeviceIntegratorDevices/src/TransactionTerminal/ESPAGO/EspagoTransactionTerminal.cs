/*
 * Runs Espago payments as a transaction terminal that takes payment through a web page rather than
 * a card reader. ExecuteTransaction builds a payment request, asks the HTTP service for a payment
 * GUID, and raises a status event carrying that GUID. It then blocks until a status for the GUID
 * is handed in through SetStatus and read by the status handler. The terminal's health depends
 * only on internet connection events, which Initialize subscribes to and Dispose unsubscribes
 * from.
 */
using System;
using System.Linq;
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.Network;
using DeviceIntegrator.Infrastructure.PosCommunication;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
  [Device( DeviceKind.TransactionTerminal, "EspagoTransactionTerminal", "Espago terminal",
    typeof( IBaseTerminalSettings ), typeof( IEspagoSettings ) )]
  public class EspagoTransactionTerminal : TerminalWithTransactionStatus
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly ICompanyProvider _companyProvider;
    private readonly IEspagoTransactionStatusHandler _espagoTransactionStatusHandler;
    private readonly IEspagoHttpService _espagoHttpService;
    private readonly IEspagoSettings _espagoSettings;
    private readonly IInternetConnectionMonitor _connectionMonitor;
    /// <summary>
    /// The handlers are kept in fields so Dispose removes the same delegate instances that
    /// Initialize added. A new lambda there would not match and would stay subscribed.
    /// </summary>
    private readonly Action _internetConnectionLostHandler;
    private readonly Action _internetReconnectionHandler;
    private readonly IStationContextProvider _stationContextProvider;
    private bool _isConnected = true;

    public EspagoTransactionTerminal(
      IBaseTerminalSettings settings,
      IEspagoSettings espagoSettings,
      IInternetConnectionMonitor connectionMonitor,
      IEspagoHttpService espagoHttpService,
      ICompanyProvider companyProvider,
      IStationContextProvider stationContextProvider, 
      IEspagoTransactionStatusHandler espagoTransactionStatusHandler ) : base( settings )
    {
      _espagoSettings = espagoSettings;
      _connectionMonitor = connectionMonitor;
      _espagoHttpService = espagoHttpService;
      _companyProvider = companyProvider;
      _stationContextProvider = stationContextProvider;
      _espagoTransactionStatusHandler = espagoTransactionStatusHandler;

      _internetConnectionLostHandler = () =>
      {
        Logger.Info( $"{nameof( EspagoTransactionTerminal )}.{nameof( EspagoTransactionTerminal )} Connection lost." );
        _isConnected = false;
      };

      _internetReconnectionHandler = () =>
      {
        Logger.Info( $"{nameof( EspagoTransactionTerminal )}.{nameof( EspagoTransactionTerminal )} Reconnected." );
        _isConnected = true;
      };
    }

    public override bool IsConfigured => true;

    public override string Address { get; }

    /// <summary>
    /// IsConfigured is always true, so this reduces to the last connection event seen: false after
    /// a loss, until a reconnection.
    /// </summary>
    public override bool CheckTerminalStatus() => _isConnected && IsConfigured;

    public override ITransactionResult ExecuteTransaction( TransactionDto dto )
    {
      // Single throws unless the DTO carries exactly one transaction ID. That ID becomes both the
      // payment description and the event's payment key.
      string description = dto.TransactionIds.Single();
      var isEnableTokenizationCreditCard = _espagoSettings.IsEnableTokenizationCreditCard;
      string currencySymbol = _companyProvider.Provide().Outcome.IsoCurrencySymbol;
      var stationContext = _stationContextProvider.Get();
      string host = stationContext.Host;
      string terminalId = _espagoSettings.TerminalId;
      // The tokenization setting is sent as fetch_client, and the station host is the base for the
      // callback URLs that Create builds.
      EspagoPaymentRequest request =
        EspagoPaymentRequest.Create( dto.Amount, description, currencySymbol, isEnableTokenizationCreditCard, host, terminalId);

      string espagoPaymentGuid = _espagoHttpService.GeneratePaymentUrl( request ).Payment_Guid;

      TransactionStatusChanged += OnTransactionStatusChanged;

      // The GUID is published before the wait below, so anything that shows the payment can do so
      // while this thread blocks.
      InvokeEvent( this, new EspagoTerminalStatusEventArgs( description, espagoPaymentGuid ) );

      // Blocks this thread until the handler holds a status for the GUID, which arrives through
      // SetStatus on another call.
      bool isValid = _espagoTransactionStatusHandler.IsValid( espagoPaymentGuid );

      return new EspagoTransactionResult( espagoPaymentGuid, isValid, request.Amount );
    }

    public override bool Initialize()
    {
      _connectionMonitor.InternetConnectionLost += _internetConnectionLostHandler;
      _connectionMonitor.InternetReconnected += _internetReconnectionHandler;
      return true;
    }

    public override void Dispose()
    {
      _connectionMonitor.InternetConnectionLost -= _internetConnectionLostHandler;
      _connectionMonitor.InternetReconnected -= _internetReconnectionHandler;
    }

    /// <summary>
    /// Raises a progress event with no payment key first, then records the status. The handler
    /// keeps only the first status for a given ID.
    /// </summary>
    public override void SetStatus( string transactionId, bool isValid )
    {
      InvokeEvent( this, new TerminalStatusEventArgs( "Processing transaction status...", null ) );
      _espagoTransactionStatusHandler.SetStatus( transactionId, isValid );
    }
  }
}
