namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto
{
  /// <summary>
  /// Settlement reply fields as the terminal sent them; DiagRequestOut is 1 when the settlement
  /// could not be read.
  /// </summary>
  public class SettlementOutput
  {
    public string MessageNumberOut { get; set; }
    public string SettlementStatusOut { get; set; }
    public string SettleResponseOut { get; set; }
    public string SettlementDateTimeOut { get; set; }
    public string AcquirerMerchantIDOut { get; set; }
    public string AcquirerNameOut { get; set; }
    public string MerchantNameOut { get; set; }
    public string MerchantAddress1Out { get; set; }
    public string MerchantAddress2Out { get; set; }
    public string MerchantAddress3Out { get; set; }
    public string MerchantAddress4Out { get; set; }
    public string TerminalIdentifierOut { get; set; }
    public string TerminalCountryCodeOut { get; set; }
    public string TerminalCurrencyCodeOut { get; set; }
    /// <summary>
    /// This is a short here, while the transaction reply keeps its exponents as a raw byte.
    /// </summary>
    public short TerminalCurrencyExponentOut { get; set; }
    public string BatchNumberOut { get; set; }
    /// <summary>
    /// Counts and amounts stay the terminal's text, and nothing in this class parses them.
    /// </summary>
    public string CashbacksCountOut { get; set; }
    public string CashbacksAmountOut { get; set; }
    public string DebitCountOut { get; set; }
    public string DebitAmountOut { get; set; }
    public string CreditCountOut { get; set; }
    public string CreditAmountOut { get; set; }
    public string SalesVoidCountOut { get; set; }
    public string SalesVoidAmountOut { get; set; }
    public string RefundsVoidCountOut { get; set; }
    public string RefundsVoidAmountOut { get; set; }
    public string GratuityAmountOut { get; set; }
    public string HelpDeskNumberOut { get; set; }
    /// <summary>
    /// Flags are kept as short values exactly as read, with no conversion to bool.
    /// </summary>
    public short IsGratuityEnabledOut { get; set; }
    public short IsShiftProcessEnabledOut { get; set; }
    public short DiagRequestOut { get; set; }
  }
}
