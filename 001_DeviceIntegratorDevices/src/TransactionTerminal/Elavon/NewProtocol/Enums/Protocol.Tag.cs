using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using System.ComponentModel;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;

#region 03 PROTOCOL VERSION

/// <summary>
/// The Protocol version type
/// </summary>
[Tag]
[HexValues]
public enum ProtocolVersion
{
    /// <summary>
    /// The protocol version is held as a 16-bit hex value, 0x0200.
    /// </summary>
    Current = 0x0200
}
#endregion

#region 02 MESSAGE TYPE

/// <summary>
/// Message type codes come in pairs. The request takes a value whose low byte is 0x00, and its
/// response is always the request plus one (for example 0x0200 and 0x0201). A new pair should take
/// an unused high byte so the +1 response does not collide with another code.
/// </summary>
[Tag]
[HexValues]
public enum MessageType : int
{
    #region request OR response type

    #region CHECK ELIGIBILITY
    /// <summary>
    /// Codes start at 0x0100. The last pair shown is 0x3D00/0x3D01.
    /// </summary>
    CheckEligibilityRequest = 0x0100,
    CheckEligibilityResponse = CheckEligibilityRequest + 1,
    #endregion

    #region DO TRANSACTION
    /// <summary>
    /// The transaction request and the protocol version both happen to be 0x0200. They live in
    /// different enums, so a raw int should only be compared against the enum it belongs to.
    /// </summary>
    DoTransactionRequest = 0x0200,
    DoTransactionResponse = DoTransactionRequest + 1,
    #endregion

    #region CHECK SIGNATURE
    CheckSignatureRequest = 0x0300,
    /// <summary>
    /// The response name here differs from the request name, but the pairing still follows the +1
    /// rule (0x0301).
    /// </summary>
    SetSignatureStatusResponse = CheckSignatureRequest + 1,
    #endregion

    #region VOICE REFERRAL
    VoiceReferralRequest = 0x0400,
    SetVoiceReferralAuthorisationResponse = VoiceReferralRequest + 1,
    #endregion

    #region GET LAST TRANSACTION 
    GetLastTransactionDataRequest = 0x0500,
    GetLastTransactionDataResponse = GetLastTransactionDataRequest + 1,
    #endregion

    #region ADJUST TIP AMOUNT
    AdjustTipAmountRequest = 0x0600,
    AdjustTipAmountResponse = AdjustTipAmountRequest + 1,
    #endregion

    #region AUTOMATIC SETTLEMENT
    AutomaticSettlementRequest = 0x0700,
    AutomaticSettlementResponse = AutomaticSettlementRequest + 1,
    #endregion

    #region DO SETTLEMENT
    DoSettlementRequest = 0x0800,
    DoSettlementResponse = DoSettlementRequest + 1,
    #endregion

    #region GET SETTLEMENT 
    GetSettlementDataRequest = 0x0900,
    GetSettlementDataResponse = GetSettlementDataRequest + 1,
    #endregion

    #region GET PARTIAL AUTHORISATION 
    GetPartialAuthorizationDataRequest = 0x0A00,
    /// <summary>
    /// This is the same kind of pair as the signature one: a "Get...Data" request is answered by a
    /// "Set...Status" response at 0x0A01.
    /// </summary>
    SetPartialAuthorizationStatusResponse = GetPartialAuthorizationDataRequest + 1,
    #endregion

    #region GET AVS REJECTION
    GetAVSRejectionDataRequest = 0x0B00,
    SetAVSRejectionStatusResponse = GetAVSRejectionDataRequest + 1,
    #endregion

    #region SET SUSPECTED FRAUD
    SetSuspectedFraudStatusRequest = 0x0C00,
    SetSuspectedFraudStatusResponse = SetSuspectedFraudStatusRequest + 1,
    #endregion

    #region BATCH AUTO CLOSE
    BatchAutoCloseRequest = 0x0D00,
    BatchAutoCloseResponse = BatchAutoCloseRequest + 1,
    #endregion

    #region GET DCC QUOTATION
    GetDCCQuotationDataRequest = 0x0E00,
    GetDCCQuotationDataResponse = GetDCCQuotationDataRequest + 1,
    #endregion

    #region EXCHANGE RATE UPDATE (DO EXCHANGE RATE UPDATE)
    DoExchangeRateUpdateRequest = 0x0F00,
    DoExchangeRateUpdateResponse = DoExchangeRateUpdateRequest + 1,
    #endregion

    #region GET PENNIES CONFIGURATION
    GetPenniesConfigurationRequest = 0x1000,
    GetPenniesConfigurationResponse = GetPenniesConfigurationRequest + 1,
    #endregion

    #region SET PENNIES DONATION MODE
    SetPenniesDonationModeRequest = 0x1100,
    SetPenniesDonationModeResponse = SetPenniesDonationModeRequest + 1,
    #endregion

    #region DO TAX FREE REFUND
    DoTaxFreeRefundTransactionRequest = 0x1200,
    DoTaxFreeRefundTransactionResponse = DoTaxFreeRefundTransactionRequest + 1,
    #endregion

    #region GET MOBILE TOP UP CONFIGURATION
    GetMobileTopUpConfigurationRequest = 0x1300,
    GetMobileTopUpConfigurationResponse = GetMobileTopUpConfigurationRequest + 1,
    #endregion

    #region DO MOBILE TOP UP TRANSACTION
    DoMobileTopUpTransactionRequest = 0x1400,
    DoMobileTopUpTransactionResponse = DoMobileTopUpTransactionRequest + 1,
    #endregion

    #region DO MOBILE TOP UP SETTLEMENT
    DoMobileTopUpSettlementRequest = 0x1500,
    DoMobileTopUpSettlementResponse = DoMobileTopUpSettlementRequest + 1,
    #endregion

    #region MOBILE TOP UP AUTOMATIC SETTLEMENT
    MobileTopUpAutomaticSettlementRequest = 0x1600,
    MobileTopUpAutomaticSettlementResponse = MobileTopUpAutomaticSettlementRequest + 1,
    #endregion

    #region DO GIFT CARD TRANSACTION
    DoGiftCardTransactionRequest = 0x1700,
    DoGiftCardTransactionResponse = DoGiftCardTransactionRequest + 1,
    #endregion

    #region PRINT GIFT CARD SETTLEMENT
    PrintGiftCardSettlementReceiptRequest = 0x1800,
    PrintGiftCardSettlementReceiptResponse = PrintGiftCardSettlementReceiptRequest + 1,
    #endregion

    #region INITIALISE TRANSACTION RECEIPT PRINT
    InitTransactionReceiptPrintRequest = 0x1900,
    InitTransactionReceiptPrintResponse = InitTransactionReceiptPrintRequest + 1,
    #endregion

    #region CHECK APPLICATION ENABLEMENT
    /// <summary>
    /// AuthenticatePEDRequest, CheckApplicationEnablementRequest and GetTerminalStateRequest all
    /// share 0x1A00, and their responses all share 0x1A01. A value read off the wire cannot tell
    /// them apart, and Enum.ToString or Enum.GetName returns only one of the names. A switch cannot
    /// hold separate cases for them, because duplicate case constants do not compile.
    /// </summary>
    AuthenticatePEDRequest = 0x1A00,
    AuthenticatePEDResponse = AuthenticatePEDRequest + 1,

    CheckApplicationEnablementRequest = 0x1A00,
    CheckApplicationEnablementResponse = CheckApplicationEnablementRequest + 1,
    #endregion

    #region GET NEW STATE
    /// <summary>
    /// This pair shares its numeric value with the two pairs above, so the same collision applies.
    /// </summary>
    GetTerminalStateRequest = 0x1A00,
    GetTerminalStateResponse = GetTerminalStateRequest + 1,
    #endregion

    #region GET NEW DATE TIME
    /// <summary>
    /// The date/time pair continues at 0x1B00, right after the shared 0x1A00 block.
    /// </summary>
    SetTerminalDateTimeRequest = 0x1B00,
    SetTerminalDateTimeResponse = SetTerminalDateTimeRequest + 1,
    #endregion

    #region GET PED STATE
    /// <summary>
    /// GetPedState has no paired response member, so the value 0x1C01 has no name in this enum.
    /// </summary>
    GetPedState = 0x1C00,
    #endregion

    #region PASSWORD
    /// <summary>
    /// The codes skip from 0x1C00 to 0x2000, so the high bytes 0x1D to 0x1F have no message type
    /// here. Casting such a value to MessageType still succeeds but gives an unnamed value.
    /// </summary>
    GetPasswordRequest = 0x2000,
    SetPasswordResponse = GetPasswordRequest + 1,
    #endregion

    #region JOB PRINT
    PrintJobRequest = 0x2100,
    PrintJobResponse = PrintJobRequest + 1,
    #endregion

    #region EFT HOST DECLINED TEXT
    EFTHostDeclinedRequest = 0x2200,
    EFTHostDeclinedResponse = EFTHostDeclinedRequest + 1,
    #endregion

    #region DCC REFUND CONFIRMATION
    DCCRefundConfirmationRequest = 0x2300,
    DCCRefundConfirmationResponse = DCCRefundConfirmationRequest + 1,
    #endregion

    #region MTU HOST DECLINED TEXT
    MTUHostDeclinedRequest = 0x2400,
    MTUHostDeclinedResponse = MTUHostDeclinedRequest + 1,
    #endregion

    #region MTU OUT OF PAPER RETRY PRINT
    MTUOutOfPaperRequest = 0x2500,
    MTUOutOfPaperResponse = MTUOutOfPaperRequest + 1,
    #endregion

    #region AMOUNT NOT ELIGIBLE FOR CASHBACK
    AmountNotEligibleRequest = 0x2600,
    AmountNotEligibleResponse = AmountNotEligibleRequest + 1,
    #endregion

    #region TEAR REPORT
    TearReportRequest = 0x2700,
    TearReportResponse = TearReportRequest + 1,
    #endregion

    #region TEAR RECEIPT
    TearReceiptRequest = 0x2800,
    TearReceiptResponse = TearReceiptRequest + 1,
    #endregion

    #region TIP AMOUNT BYPASS
    TipAmountBypassRequest = 0x2900,
    TipAmountBypassResponse = TipAmountBypassRequest + 1,
    #endregion

    #region TIP AMOUNT END
    TipAmountEndRequest = 0x2A00,
    TipAmountEndResponse = TipAmountEndRequest + 1,
    #endregion

    #region DO GIFT TRANSACTION
    DoFanfareGiftTransactionRequest = 0x2B00,
    /// <summary>
    /// The Fanfare gift, loyalty, report and partial-auth messages take consecutive high bytes from
    /// 0x2B to 0x2E.
    /// </summary>
    DoFanfareGiftTransactionResponse = DoFanfareGiftTransactionRequest + 1,
    #endregion

    #region DO LOYALTY TRANSACTION
    DoFanfareLoyaltyTransactionRequest = 0x2C00,
    DoFanfareLoyaltyTransactionResponse = DoFanfareLoyaltyTransactionRequest + 1,
    #endregion

    #region GET REPORT DATA
    DoFanfareReportRequest = 0x2D00,
    DoFanfareReportResponse = DoFanfareReportRequest + 1,
    #endregion

    #region GET PARTIAL AUTH
    GetFanfarePartialAuthDataRequest = 0x2E00,
    SetFanfarePartialAuthStatusResponse = GetFanfarePartialAuthDataRequest + 1,
    #endregion

    #region GET LAST GIFT DATA
    GetLastFanfareGiftTransactionDataRequest = 0x2F00,
    GetLastFanfareGiftTransactionDataResponse = GetLastFanfareGiftTransactionDataRequest + 1,
    #endregion

    #region GET LAST LOYALTY DATA
    GetLastFanfareLoyaltyTxnDataRequest = 0x3000,
    GetLastFanfareLoyaltyTxnDataResponse = GetLastFanfareLoyaltyTxnDataRequest + 1,
    #endregion

    #region VOID FAILURE
    VoidFailureRequest = 0x3100,
    VoidFailureResponse = VoidFailureRequest + 1,
    #endregion

    #region CLEAR JOURNAL
    ClearJournalRequest = 0x3200,
    ClearJournalResponse = ClearJournalRequest + 1,
    #endregion

    #region LOYALTY MEMBER BYPASS
    LoyaltyMemberByPassRequest = 0x3300,
    LoyaltyMemberByPassResponse = LoyaltyMemberByPassRequest + 1,
    #endregion

    #region LOYALTY MEMBER END
    LoyaltyMemberEndRequest = 0x3400,
    LoyaltyMemberEndResponse = LoyaltyMemberEndRequest + 1,
    #endregion

    #region GET REPORT
    GetReportDataRequest = 0x3500,
    GetReportDataResponse = GetReportDataRequest + 1,
    #endregion

    #region UPDATE ECR IP ADDRESS
    UpdateECRIpAddressRequest = 0x3600,
    UpdateECRIpAddressResponse = UpdateECRIpAddressRequest + 1,
    #endregion

    #region RED CANCEL OPTION
    RedCancelOptionRequest = 0x3700,
    RedCancelOptionResponse = RedCancelOptionRequest + 1,
    #endregion

    #region DO TRANSACTION COMPLETION
    DoTransactionCompletionRequest = 0x3800,
    DoTransactionCompletionResponse = DoTransactionCompletionRequest + 1,
    #endregion

    #region CASHBACK AMOUNT
    CashbackAmountRequest = 0x3900,
    CashbackAmountResponse = CashbackAmountRequest + 1,
    #endregion

    #region GET CASHBACK SELECTION
    GetCashbackSelectionDataRequest = 0x3A00,
    /// <summary>
    /// 0x3A01 is the response to the cashback selection request and reuses the Get/Set naming
    /// split.
    /// </summary>
    SetCashbackSelectionStatusResponse = GetCashbackSelectionDataRequest + 1,
    #endregion

    #region GET COMMERCIAL CODE
    CommercialCodeRequest = 0x3B00,
    CommercialCodeResponse = CommercialCodeRequest + 1,
    #endregion

    #endregion

    #region GET EFT SERVER REPORT
    /// <summary>
    /// These two pairs sit outside the request/response region but follow the same +1 rule.
    /// </summary>
    GetEFTServerReportDataRequest = 0x3C00,
    GetEFTServerReportDataResponse = GetEFTServerReportDataRequest + 1,
    #endregion

    #region GET MTU SERVER REPORT
    GetMTUServerReportDataRequest = 0x3D00,
    GetMTUServerReportDataResponse = GetMTUServerReportDataRequest + 1,
    #endregion
}

/// <summary>
/// These numeric codes match the settlement status digits listed on TAG_TPA_SETTLEMENT_STATUS ('0'
/// to '4'). Unlike the tag enums, this type carries no Tag or HexValues attribute.
/// </summary>
public enum SettlementStatus
{
    /// <summary>
    /// Zero means authorised, so a default-initialised SettlementStatus reads as Authorized rather
    /// than as unset.
    /// </summary>
    Authorized = 0x00,
    NotAuthorized = 0x01,
    UnableToConnect = 0x02,
    Cancelled = 0x03,
    /// <summary>
    /// NoTransaction (4) is the highest settlement code defined here. Any value above it will not
    /// map to a named member.
    /// </summary>
    NoTransaction = 0x04
}
#endregion

#region 04 PENNIES DONATION TAG
/// <summary>
/// Each tag value is the group number times 0x010000 plus an index, so the group sits in the third
/// byte and the index in the low 16 bits. For example, 0x04 * 0x010000 + 0x0A gives 0x04000A.
/// Indexes in one group must stay unique, and should stay below 0x10000 so they do not spill into
/// the next group.
/// </summary>
[Tag]
[HexValues]
public enum PenniesDonationTags
{
    /// <summary>
    /// 0: Round Up
    /// 1: Top Up
    /// </summary>
    [Description("Current donation mode\r\n0: Round Up\r\n1: Top Up")]
    [Length(1)]
    TAG_PDA_DONATION_MODE = 0x04 * 0x010000 + 0x00,

    /// <summary>
    /// 0 – max. (if payment method is cash)
    /// </summary>
    [Description("Top up amount (left padded with ‘0’)")]
    [Range(1, 2)]
    TAG_PDA_TOPUP_AMOUNT = 0x04 * 0x010000 + 0x01,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("Maximum volume (number) of transactions that can be performed before a transaction upload is forced")]
    [Range(1, 3)]
    TAG_PDA_MAX_TXN_VOLUME = 0x04 * 0x010000 + 0x02,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("Maximum value (in pence) of transactions that can be performed before a transaction upload is forced")]
    [Range(1, 5)]
    TAG_PDA_MAX_TXN_VALUE = 0x04 * 0x010000 + 0x03,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("Maximum number of days between transaction uploads")]
    [Range(1, 3)]
    TAG_PDA_MAX_UPLOAD_INTERVAL = 0x04 * 0x010000 + 0x04,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("The length of time the “Donate to Charity” prompt should be displayed to the cardholder")]
    [Range(1, 3)]
    TAG_PDA_DONATION_TIMEOUT = 0x04 * 0x010000 + 0x05,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("Start time of the transaction upload window")]
    [Length(4)]
    TAG_PDA_UPLOAD_WINDOW_START = 0x04 * 0x010000 + 0x06,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("End time of the transaction upload window")]
    [Length(4)]
    TAG_PDA_UPLOAD_WINDOW_END = 0x04 * 0x010000 + 0x07,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("Is the transaction upload required")]
    [Length(1)]
    TAG_PDA_TXN_UPLOAD_REQUIRED = 0x04 * 0x010000 + 0x08,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("Number of charity transactions")]
    [Range(1, 5)]
    TAG_PDA_TXN_COUNT = 0x04 * 0x010000 + 0x09,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("Total amount of charity transactions")]
    [Range(1, 5)]
    TAG_PDA_TXN_VALUE = 0x04 * 0x010000 + 0x0A,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("Last update date (YYYYMMDD)")]
    [Length(8)]
    TAG_PDA_LAST_UPLOAD_DATE = 0x04 * 0x010000 + 0x0B,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("Minimum value of top up amount")]
    [Range(1, 2)]
    TAG_PDA_MIN_TOPUP_AMOUNT = 0x04 * 0x010000 + 0x0C,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("Maximum value of top up amount")]
    [Range(1, 2)]
    TAG_PDA_MAX_TOPUP_AMOUNT = 0x04 * 0x010000 + 0x0D,

    /// <summary>
    /// 0 – max.
    /// </summary>
    [Description("Top up amount increment step")]
    [Length(1)]
    TAG_PDA_TOPUP_AMOUNT_INCREMENT_STEP = 0x04 * 0x010000 + 0x0E,
}
#endregion

#region 06 MOBILE TOP UP TAG
/// <summary>
/// Mobile top-up tags use group 0x06, so they run from 0x060000 up to 0x06001F. The Length and
/// Range attributes give the field length, or the minimum and maximum field length, as stated in
/// the type summaries.
/// </summary>
[Tag]
[HexValues]
public enum MobileTopUpTags
{
    /// <summary>
    /// 0: Get the terminal configuration only if it was updated. 
    /// 1: Always get the terminal configuration.
    /// </summary>
    [Description("Specify whether it is needed to have the configuration.\r\n" +
        "0: Get the terminal configuration only if it was updated.\r\n" +
        "1: Always get the terminal configuration.")]
    [Length(1)]
    TAG_TPA_GET_CFG_FLAG = 0x06 * 0x010000 + 0x00,

    /// <summary>
    /// 0..20
    /// Each product represents a Mobile Topup Provider
    /// </summary>
    [Description("Number of product (0..20). Each product represents a Mobile Topup Provider.")]
    [Range(0, 70020)]
    TAG_TPA_PRODUCT_NUMBER = 0x06 * 0x010000 + 0x01,

    /// <summary>
    /// 0 - if product type is Always "Variable value voucher"
    /// MIN(1) - value of available vouchers.
    /// </summary>
    [Description("Voucher amount")]
    [Range(1, 5)]
    TAG_TPA_VOUCHER_AMOUNT = 0x06 * 0x010000 + 0x02,

    /// <summary>
    /// 0 – 780(if product is not Always "Variable value voucher")
    /// </summary>
    [Description("Number of Vouchers")]
    [Range(0, 780)]
    TAG_TPA_VOUCHER_NUMBER = 0x06 * 0x010000 + 0x03,

    /// <summary>
    /// 0 – If Voucher Sale transaction was authorized 
    /// 1 – Transaction not authorized (credit transaction will follow) 
    /// 2 – Unable to authorize (no attempt to reverse has been made) 
    /// 3 – Unable to Complete Transaction. The Voucher code status is unknown. 
    /// 4 – Unable to Complete Transaction - Invalid password 
    /// 5 – Connection failure 
    /// 6 – Timeout reached, no response from terminal 
    /// </summary>
    [Description("Transaction status\r\n" +
        "- ‘0’: Authorized\r\n" +
        "- ‘1’:  Not authorized\r\n" +
        " - ‘2’: Unable to authorize\r\n" +
        "- ‘3’: Unable to connect\r\n" +
        "- ‘4’: Invalid Password\r\n" +
        "- ‘5’: Connection failure\r\n" +
        "- ‘6’: Timeout reached")]
    [Length(1)]
    TAG_TPA_TRANSACTION_STATUS = 0x06 * 0x010000 + 0x04,

    /// <summary>
    /// 5 Key: YYMMDDHHMM (no separator) Time payment received as date and time 
    /// Profile: <date of release, python format “%Y-%m-%d”><separator><time of release, python format “%H-%M-%S”> 
    /// </summary>
    [Description("Transaction date & Transaction time: Date & time of the transaction \r\n" +
        "YYMMDDHHMM format")]
    [Length(10)]
    TAG_TPA_DATE_TIME = 0x06 * 0x010000 + 0x05,

    /// <summary>
    /// VALUES
    /// "00" – No decline 
    /// "01" – Error in response format(e.g.Voucher product not in terminal list) 
    /// "02" – PIN required 
    /// "03" – No Pins available 
    /// "04" – Pin purchase limit exceeded 
    /// "05" – Authorisation error 
    /// "06" – Invalid Card Number 
    /// "07" – Stolen or lost card 
    /// "08" – Retain card 
    /// "09" – Botched transaction already reversed 
    /// "10" – Duplicate transaction 
    /// "11" – Setup error 
    /// "12" – Invalid transaction.Contact Telcel support (UK and ROI 24/7) 
    /// "13" – Switch is inoperative - Check phone is connected to internet and wait for retry 
    /// "14" – Authorisation System inoperative – (10 second wait then retry) 
    /// "15" – Transaction Timer Timed Out – 40 Second Wait Period 
    /// "16" – Premature comms termination 
    /// "20" – No Receipt 
    /// "21" – No departments 
    /// "22" – No Tear Receipt 
    /// "23" – Terminal Not Present 
    /// "24" – Security violation 
    /// "25" – Internal program error 
    /// "26" – Invalid terminal configuration 
    /// "27" – “Voucher Product Not In Terminal List. Check product availability before try again. 
    /// "28" – Parameter missing 
    /// "29" – Transmitter busy 
    /// "30" – Clock not running 
    /// "31" – Transaction Number Unobtainable 
    /// "32" – Voucher Product Too Old 
    /// "33" – Invalid amount 
    /// "34" – No pre - answers found for Keyboard loyalty card 
    /// "35" – Invalid text status information sent from host 
    /// "36" – No receipt for deferred text 
    /// "37" – Invalid no of texts received 
    /// "38" – Text received - 'Z' 
    /// "39" – Text received 'O2-O8' 
    /// "40" – No text received 
    /// "41" – Invalid Text Parameter 
    /// "42" – No receipts( appeared after printing attempt ) 
    /// "43" – No receipt print head( appeared after printing attempt ) 
    /// "44" – Transaction void 
    /// "45" – Unknown Card Error 
    /// "46" – Post Failure 
    /// "47" – Partial Authorisation – Reversed 
    /// "48" – Advice Failure 
    /// "49" – Invalid currency code CR_ALL 
    /// "51" – Batching Failure 
    /// "52" – Resource Failure 
    /// "53" – Time-out 
    /// "54" – Host Response Error 
    /// "55" – Invalid Database Information 
    /// "56" – Late Response 
    /// "57" – Invalid Response 
    /// "58" – PIN Validation Error 
    /// "59" – Gift card transaction not allowed with voucher product 
    /// “60” – Mobile number error 
    /// "76" – Busy, Try again 
    /// "77" – No Device, Try again 
    /// "78" – Busy, Along with Text 
    /// "81" – Card Expiry Date Invalid 
    /// "82" – Invalid Transaction for Product Type 
    /// "83" – Cash Transactions Not Allowed 
    /// "84" – Card Invalid Age 
    /// "85" – Transaction Process Error 
    /// "86" – Invalid PIN Entry 
    /// "87" – Transaction currency does not match product currency 
    /// "88" – Insufficient funds 
    /// "89" – Withdrawal limit exceeded 
    /// "90" – Close needed 
    /// </summary>
    [Description("Response code")]
    [Length(2)]
    TAG_TPA_RESPONSE_CODE = 0x06 * 0x010000 + 0x06,

    /// <summary>
    /// 1 – 256 (Variable but present)(Present only if Response Code = ”45”([TAG_TPA_RESPONSE_CODE] field(Hex 305)))
    /// </summary>
    [Description("Host Optional Message returned when the host declines the transaction.")]
    [Range(1, 256)]
    TAG_TPA_HOST_OPT_MSG = 0x06 * 0x010000 + 0x07,

    /// <summary>
    /// ASCII string(present if sent by host) 
    /// </summary>
    [Description("Voucher serial number")]
    [Length(24)]
    TAG_TPA_VOUCHER_SERIAL_NUMBER = 0x06 * 0x010000 + 0x08,

    /// <summary>
    /// ASCII string(present if sent by host)
    /// </summary>
    [Description("Voucher code")]
    [Length(14)]
    TAG_TPA_VOUCHER_CODE = 0x06 * 0x010000 + 0x09,

    /// <summary>
    /// 8 Key YYYYMMDD Voucher expiry date (present only if sent by host)
    /// Profile: <date of release, python format “%Y%m%d”>
    /// </summary>
    [Description("Voucher expiry date (Format YYYYMMDD)")]
    [Length(8)]
    TAG_TPA_VOUCHER_EXP_DATE = 0x06 * 0x010000 + 0x0A,

    /// <summary>
    /// ASCII string(present if sent by host) 
    /// </summary>
    [Description("Authorisation code")]
    [Length(6)]
    TAG_TPA_AUTH_CODE = 0x06 * 0x010000 + 0x0B,

    /// <summary>
    /// 6 Numeric
    /// </summary>
    [Description("Voucher invoice number to be printed on the receipt")]
    [Length(6)]
    TAG_TPA_VOUCHER_INVOICE_NUM = 0x06 * 0x010000 + 0x0C,

    /// <summary>
    /// 6 Numeric
    /// </summary>
    [Description("Batch number")]
    [Length(6)]
    TAG_TPA_BATCH_NUMBER = 0x06 * 0x010000 + 0x0D,

    /// <summary>
    /// 10 Key: YYMMDDHHMM (no separator) Transaction date and time as date and time 
    /// </summary>
    [Description("Settlement date & time (YYMMDDHHMM format)")]
    [Length(10)]
    TAG_TPA_SETTLE_DATE_TIME = 0x06 * 0x010000 + 0x0E,

    /// <summary>
    /// 8
    /// 4 bytes int, big endian byte order(same as bit manipulation endianness)
    /// </summary>
    [Description("Voucher Sale transactions total count")]
    [Length(8)]
    TAG_TPA_TOTAL_VOUCHER_SALE_COUNT = 0x06 * 0x010000 + 0x0F,

    /// <summary>
    /// 12 Numeric long number padded with zeros (O) from left 
    /// </summary>
    [Description("Voucher Sale transactions total amount")]
    [Length(12)]
    TAG_TPA_TOTAL_VOUCHER_SALE_AMOUNT = 0x06 * 0x010000 + 0x10,

    /// <summary>
    /// 8 Numeric
    /// </summary>
    [Description("Voucher Refunds transactions total count")]
    [Length(8)]
    TAG_TPA_TOTAL_VOUCHER_REFUND_COUNT = 0x06 * 0x010000 + 0x11,

    /// <summary>
    /// 12 Numeric
    /// Long number padded with zeros (0) to the left 
    /// </summary>
    [Description("Voucher Refunds transactions total amount")]
    [Length(12)]
    TAG_TPA_TOTAL_VOUCHER_REFUND_AMOUNT = 0x06 * 0x010000 + 0x12,

    /// <summary>
    /// 0 - 27750
    /// starts from 1
    /// </summary>
    [Description("Detailed transaction data record number")]
    [Range(0, 27750)]
    TAG_TPA_DETAILED_TXN_DATA_RECORD_NUM = 0x06 * 0x010000 + 0x13,

    /// <summary>
    /// 0 – MobileTopupSale – 1 = Void transaction 
    /// </summary>
    [Description("Transaction Type\r\n" +
        "0 = Voucher Sale\r\n" +
        "1 = Voucher Refund")]
    [Length(1)]
    TAG_TPA_TRANSACTION_TYPE = 0x06 * 0x010000 + 0x14,

    /// <summary>
    /// 4 Numeric Just got the existing value from the configuration that was set by the client 
    /// </summary>
    [Description("GSM Password")]
    [Length(4)]
    TAG_TPA_GSM_PASSWORD = 0x06 * 0x010000 + 0x15,

    /// <summary>
    /// 0 – If Voucher Sales transactions  was authorized 
    /// 1 – Transaction not authorized (credit transaction will follow) 
    /// 2 – Unable to connect (no attempt to reverse has been made) 
    /// 3 – Cancelled 
    /// 4 – No Transaction found 
    /// </summary>
    [Description("Settlement status\r\n" +
        "- ‘0’: Authorised\r\n" +
        "- ‘1’:  Not authorised\r\n" +
        " - ‘2’: Unable to connect\r\n" +
        "- ‘3’: Cancelled\r\n" +
        "- ‘4’: No transaction")]
    [Length(1)]
    TAG_TPA_SETTLEMENT_STATUS = 0x06 * 0x010000 + 0x16,

    /// <summary>
    /// 1 - 4
    /// starts from 1
    /// </summary>
    [Description("Product identifier")]
    [Range(1, 4)]
    TAG_TPA_PRODUCT_ID = 0x06 * 0x010000 + 0x17,

    /// <summary>
    /// 1 Numeric 
    /// 0 – 10 
    /// </summary>
    [Description("Number of transaction Vouchers")]
    [Length(1)]
    TAG_TPA_TXN_VOUCHER_NUMBER = 0x06 * 0x010000 + 0x18,

    /// <summary>
    /// 1 
    /// 0 - Paper Present ( 00 ) 
    /// 1 - Paper Not Present ( 01 ) 
    /// </summary>
    [Description("Paper Status:\r\n0x00 : Paper Present\r\n0x01 : Paper Not Present")]
    [Length(1)]
    TAG_TPA_OUT_OF_PAPER_STATUS = 0x06 * 0x010000 + 0x19,

    /// <summary>
    /// Not Authorized – 00
    /// Authorized – 01
    /// No transaction – 02
    /// </summary>
    [Description("MTU Server Report Status\r\n" +
                 "- 0x00: Not Authorized\r\n" +
                 "- 0x01: Authorized\r\n" +
                 "- 0x02: No transaction")]
    [Length(1)]
    TAG_TPA_SERVER_REPORT_STATUS = 0x06 * 0x010000 + 0x1A,

    /// <summary>
    /// 12 Key: YYMMDDHHMM (no separator) Transaction date and time as date and time 
    /// </summary>
    [Description("Server report date & time: Date & time of the printing\r\n" +
                "YYMMDDHHMMSS format")]
    [Length(12)]
    TAG_TPA_SERVER_REPORT_DATE_TIME = 0x06 * 0x010000 + 0x1B,

    /// <summary>
    /// Voucher Sale Total Amount per server
    /// </summary>
    [Description("Voucher Sale Total Amount per server")]
    [Range(1, 12)]
    TAG_TPA_SERVER_SALE_TOTAL_AMT = 0x06 * 0x010000 + 0x1C,

    /// <summary>
    /// Voucher Refund Total Amount per server
    /// </summary>
    [Description("Voucher Refund Total Amount per server")]
    [Range(1, 12)]
    TAG_TPA_SERVER_REFUND_TOTAL_AMT = 0x06 * 0x010000 + 0x1D,

    /// <summary>
    /// 0 - 2147483647
    /// starts from 1
    /// </summary>
    [Description("Detailed transaction data record number")]
    [Range(0, 2147483647)]
    TAG_TPA_SERVER_TXN_DATA_RECORD_NUM = 0x06 * 0x010000 + 0x1E,

    /// <summary>
    /// Commercial name of the product (e,g UK Facebook)
    /// </summary>
    [Description("Product name")]
    [Length(0)]
    TAG_TPA_PRODUCT_NAME = 0x06 * 0x010000 + 0x1F,
}
#endregion

#region 07 GIFT TAG
/// <summary>
/// Gift card tags use group 0x07, so they run from 0x070000 to 0x07000D. The amounts are sent left
/// padded with '0' within the Range length of 1 to 12 characters, which covers up to 999999999999.
/// </summary>
[Tag]
[HexValues]
public enum GiftCardTags
{
    /// <summary>
    /// With amount ECR manages:
    ///  0: Unspecified currency
    ///  1: GBP
    ///  2: Euro
    ///  3: USD
    /// 1-999999999999
    /// </summary>
    [Description("Transaction Amount (left padded with ‘0’, to be entered in case of New Card / Top Up, Points Top Up, Sale, Reservation, Cash)")]
    [Range(1, 12)]
    TAG_GCA_AMOUNT = 0x07 * 0x010000 + 0x00,

    /// <summary>
    /// ASCII string. Optional
    /// </summary>
    [Description("Pin Code")]
    [Length(4)]
    TAG_GCA_PIN_CODE = 0x07 * 0x010000 + 0x01,

    /// <summary>
    /// Optional
    /// </summary>
    [Description("Transaction Number or Invoice Number (Void, Confirmation)")]
    [Length(4)]
    TAG_GCA_TXN_NUMBER = 0x07 * 0x010000 + 0x02,

    /// <summary>
    /// '0': New Card / Top Up
    /// '1': Balance Enquiry
    /// '2': Points Top Up
    /// '3': Refund
    /// '4': Cash
    /// '5': Void
    /// '6': Sale
    /// '7': Reservation
    /// '8': Confirmation
    /// </summary>
    [Description("Transaction type\r\n" +
        "‘0’  = New Card / Top Up\r\n" +
        "‘1’  = Balance Enquiry\r\n" +
        "‘2’  = Points Top Up\r\n" +
        "‘3’  = Refund\r\n" +
        "‘4’  = Cash\r\n" +
        "‘5’  = Void\r\n" +
        "‘6’  = Single Phase Sale\r\n" +
        "‘7’  = Two Phase Sale or reservation" +
        "’8’ = Confirmation")]
    [Length(2)]
    TAG_GCA_TXN_TYPE = 0x07 * 0x010000 + 0x03,

    /// <summary>
    /// '0': Authorized
    /// '1': Not authorized
    /// '2': Not processed
    /// '5': Unable to connect.
    /// '6': Void   
    /// '7': Cancelled
    /// </summary>
    [Description("Transaction status\r\n" +
        "- ‘0’: Authorized\r\n" +
        "- ‘1’:  Not authorized\r\n" +
        " - ‘2’: Not processed-\r\n" +
        " ‘5’: Unable to connect\r\n" +
        "- ‘6’: Void\r\n" +
        "- ‘7’: Cancelled")]
    [Length(1)]
    TAG_GCA_TXN_STATUS = 0x07 * 0x010000 + 0x04,

    /// <summary>
    /// ASCII string
    /// </summary>
    [Description("Response code")]
    [Length(3)]
    TAG_GCA_RESP_CODE = 0x07 * 0x010000 + 0x05,

    /// <summary>
    /// '0': None 
    /// '1': keyed
    /// '2': Swiped
    /// </summary>
    [Description("POS Entry Mode\r\n" +
        " - ‘0’: None\r\n" +
        "- ‘1’:  keyed\r\n" +
        " - ‘2’: Swiped")]
    [Length(1)]
    TAG_GCA_ENTRY_METHOD = 0x07 * 0x010000 + 0x06,

    /// <summary>
    /// Key DDMMYYYYHHMM Some date & time (like as python time.strftime)
    /// </summary>
    [Description("Transaction date & Transaction time: Date & time of the transaction \r\n" +
        "DDMMYYYYHHMM format")]
    [Length(12)]
    TAG_GCA_DATE_TIME = 0x07 * 0x010000 + 0x07,

    /// <summary>
    /// Response Amount which can be:
    /// - Purchase Amount (Sale, Confirmation)
    /// - Reservation Amount (Reservation)
    /// - Refunded amount to card (Refund)
    /// - Returned amount to customer (Cash)
    /// - Credited amount to card (New Card / Top Up)
    /// 0-999999999999
    /// </summary>
    [Description("Response Amount which can be:\r\n" +
        "- Purchase Amount (Sale, Confirmation)\r\n" +
        "- Reservation Amount (Reservation)\r\n" +
        "- Refunded amount to card (Refund)\r\n" +
        "- Returned amount to customer (Cash)\r\n" +
        "- Credited amount to card (New Card / Top Up)")]
    [Range(1, 12)]
    TAG_GCA_RESP_AMOUNT = 0x07 * 0x010000 + 0x08,

    /// <summary>
    /// Response Remaining Balance Amount which can be:
    /// - Remaining Balance Amount (Sale, Reservation, Confirmation)
    /// - Current Balance Amount (Balance Enquiry, New Card / Top Up)
    /// - New Balance Amount (Refund, Cash, Void, Points Top Up)
    /// 0-999999999999
    /// </summary>
    [Description("Response Remaining Balance Amount which can be:\r\n" +
        "- Remaining Balance Amount (Sale, Reservation, Confirmation)\r\n" +
        "- Current Balance Amount (Balance Enquiry, New Card / Top Up)\r\n" +
        "- New Balance Amount (Refund, Cash, Void, Points Top Up)")]
    [Range(1, 12)]
    TAG_GCA_RESP_REM_BAL_AMOUNT = 0x07 * 0x010000 + 0x09,

    /// <summary>
    /// Difference between Transaction Request Amount
    /// and Transaction Response Amount (Sale, Reservation, Confirmation)
    /// 0-999999999999
    /// </summary>
    [Description("Difference between Transaction Request Amount and Transaction Response Amount " +
        "(Sale, Reservation, Confirmation)")]
    [Range(1, 12)]
    TAG_GCA_AMOUNT_STILL_TO_PAY = 0x07 * 0x010000 + 0x0A,

    /// <summary>
    /// Track 2 format Binary coded decimal if reading is done through magstripe Binary string if reading is done at the chip
    /// PAN = Primary Account Number
    /// </summary>
    [Description("Application/Card PAN : Primary Account Number")]
    [Range(1, 19)]
    TAG_GCA_PAN = 0x07 * 0x010000 + 0x0B,

    /// <summary>
    /// Key YYMM Card expiry date
    /// YYMM format
    /// YY = Year
    /// MM = Month
    /// </summary>
    [Description("Card Expiry Date (YYMM format)")]
    [Length(4)]
    TAG_GCA_EXPIRY_DATE = 0x07 * 0x010000 + 0x0C,

    /// <summary>
    /// ASCII string
    /// </summary>
    [Description("Service code")]
    [Length(3)]
    TAG_GCA_SERVICE_CODE = 0x07 * 0x010000 + 0x0D,
}
#endregion

#region 05 TFR TAG
/// <summary>
/// Tax-free refund tags use group 0x05, so they run from 0x050000 to 0x05000F. This enum is
/// declared after group 0x07, but its numeric values do not depend on the order of the
/// declarations.
/// </summary>
[Tag]
[HexValues]
public enum TFRTags
{
    /// <summary>
    /// 1 - 9999999
    /// </summary>
    [Description("Tax Free Form Number")]
    [Range(1, 5)]
    TAG_TFR_FORM_NUMBER = 0x05 * 0x010000 + 0x00,

    /// <summary>
    /// 0: card 
    /// 1: cash
    /// </summary>
    [Description("Payment Method\r\n0 = card\r\n1  = cash")]
    [Length(1)]
    TAG_TFR_PAYMENT_METHOD = 0x05 * 0x010000 + 0x01,

    /// <summary>
    /// 0 - 99999999
    /// </summary>
    [Description("Sale cash amount (if payment method is cash)")]
    [Range(1, 8)]
    TAG_TFR_SALE_CASH_AMOUNT = 0x05 * 0x010000 + 0x02,

    /// <summary>
    /// 0 – Failed 
    /// 1 – Successful 
    /// </summary>
    [Description("Transaction status\r\n- ‘0’ = Failed\r\n- ‘1’  = Successful")]
    [Length(1)]
    TAG_TFR_TRANSACTION_STATUS = 0x05 * 0x010000 + 0x03,

    /// <summary>
    /// 00.00 - 99.99 percent 1/100 (value of 1750 is equal to 17.50%)
    /// </summary>
    [Description("VAT rate(a percentage 1/100 Exp: 20% 2000)")]
    [Range(1, 4)]
    TAG_TFR_VAT_RATE = 0x05 * 0x010000 + 0x04,

    /// <summary>
    /// 0 - 99999999
    /// </summary>
    [Description("VAT amount")]
    [Range(1, 8)]
    TAG_TFR_VAT_AMOUNT = 0x05 * 0x010000 + 0x05,

    /// <summary>
    /// 0 - 99999999
    /// </summary>
    [Description("Full price")]
    [Range(1, 8)]
    TAG_TFR_FULL_PRICE = 0x05 * 0x010000 + 0x06,

    /// <summary>
    /// 0 - 99999999
    /// </summary>
    [Description("End time of the transaction upload window")]
    [Range(1, 8)]
    TAG_TFR_EX_VAT_PRICE = 0x05 * 0x010000 + 0x07,

    /// <summary>
    /// 0 - 99999999
    /// </summary>
    [Description("Tax refund amount")]
    [Range(1, 8)]
    TAG_TFR_TAX_REFUND_AMOUNT = 0x05 * 0x010000 + 0x08,

    /// <summary>
    /// 0 - 99999999
    /// </summary>
    [Description("Difference between VAT amount and Tax Refund amount")]
    [Range(1, 8)]
    TAG_TFR_ADMIN_FEE = 0x05 * 0x010000 + 0x09,

    /// <summary>
    /// 7 Key: MMMDDYY Date of the transaction Receipt information
    /// MMMDDYY as short month as abbreviation (e.g. Jan)
    /// + day as 2 digits + year as 2 digits
    /// </summary>
    [Description("Transaction date: Date of the transaction \r\n" +
        "MMMDDYY format")]
    [Length(7)]
    TAG_TFR_DATE_OF_SALE = 0x05 * 0x010000 + 0x0A,

    /// <summary>
    /// 4 Key: HHMM Time of the transaction Receipt information
    /// </summary>
    [Description("Transaction time: Time of the transaction \r\n" +
        "HHMM format")]
    [Length(4)]
    TAG_TFR_TIME_OF_SALE = 0x05 * 0x010000 + 0x0B,

    /// <summary>
    /// 14
    /// to include country code, form type, customer number, POS ID and sequence number.
    /// </summary>
    [Description("Barcode 1 to include country code, form type, customer number, POS ID and sequence number.")]
    [Length(14)]
    TAG_TFR_BARCODE1 = 0x05 * 0x010000 + 0x0C,

    /// <summary>
    /// 14
    /// to include checksum, sales price and date in Julian format
    /// Profile: Last 4 chars – will contain the Sales price in pence. Last but 4. -  The date of the sale in days, where 1st January = 001 Last but 5, - will contain the Checksum,
    /// </summary>
    [Description("Barcode 2 to include checksum, sales price and date in Julian format")]
    [Length(14)]
    TAG_TFR_BARCODE2 = 0x05 * 0x010000 + 0x0D,

    /// <summary>
    /// 1 Numeric Exponent that should be applied on the transaction amount
    /// I.e: 0 => no exponent (Ex: 43 = 43$); 1 => 10^1 (Ex: 432 = 43.2$), etc 
    /// </summary>
    [Description("Transaction currency exponent")]
    [Length(1)]
    TAG_TFR_TXN_CUR_EXP = 0x05 * 0x010000 + 0x0E,

    /// <summary>
    /// 0 - Yes, 1 - No
    /// </summary>
    [Description("Clear Journal Confirmation Status:\r\n" +
                "0 : Yes\r\n" +
                "1 : No")]
    [Length(1)]
    TAG_TFR_CLEAR_JOURNAL_CONFIRM_STATUS = 0x05 * 0x010000 + 0x0F,

}
#endregion
