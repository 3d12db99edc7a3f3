using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using System.ComponentModel;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;

/// <summary>
/// The enum uses the default int underlying type. Every member shares 0x02 in the third byte and
/// differs only in the low 16 bits, which run from 0x0000 to 0x0076. Adding a member means picking
/// an unused low value in that block and giving it a Length or Range plus a Description, like its
/// neighbours.
/// </summary>
[HexValues]
[Tag]
public enum EFTTags
{
    /// <summary>
    /// 4.4.5.1 * EFT Tags (Input Parameters)
    /// </summary>
    [Length(2), Description("Protocol message sequence number, can be used by the ECR to identify the message sequence number if required: from ‘00’ to ‘99’. This value is echoed in the response message allowing a simple validity check to be made.")]
    TAG_EFT_MESSAGE_NUMBER = 0x020000,

    /// <summary>
    /// Fixed at 12 characters, so a shorter amount string is left padded with '0'. For example,
    /// "1234" is sent as "000000001234".
    /// </summary>
    [Length(12), Description("Amount for the transaction (left padded with ‘0’)")]
    TAG_EFT_AMOUNT1 = 0x020001, //Necc

    /// <summary>
    /// Worked example of the addition this Description states: AMOUNT1 "000000001000" plus AMOUNT2
    /// "000000000500" gives an authorised amount of 1500. AMOUNT3 and AMOUNT4 carry no such rule in
    /// their text.
    /// </summary>
    [Length(12), Description("Additional amount for the transaction (left padded with ‘0’) (cash-back if the transaction type is PWCB) " +
                    "added to TAG_EFT_AMOUNT1 for the authorised amount")]
    TAG_EFT_AMOUNT2 = 0x020002, //Necc

    [Length(12), Description("Additional amount for the transaction (left padded with ‘0’)")]
    TAG_EFT_AMOUNT3 = 0x020003, //Necc

    [Length(12), Description("Additional amount for the transaction (left padded with ‘0’)")]
    TAG_EFT_AMOUNT4 = 0x020004, //Necc

    /// <summary>
    /// The four label tags 0x020005 to 0x020008 pair with AMOUNT1 to AMOUNT4 (0x020001 to 0x020004)
    /// by an offset of 4. Labels vary in length from 1 to 19 characters, while the amounts they
    /// describe are a fixed 12.
    /// </summary>
    [Range(1, 19), Description("Label Information about the transaction amount1")]
    TAG_EFT_AMOUNT1_LABEL = 0x020005, //Necc

    [Range(1, 19), Description("Label Information about the additional transaction amount2")]
    TAG_EFT_AMOUNT2_LABEL = 0x020006, //Necc

    [Range(1, 19), Description("Label Information about the additional transaction amount3")]
    TAG_EFT_AMOUNT3_LABEL = 0x020007, //Necc

    [Range(1, 19), Description("Label Information about the additional transaction amount4")]
    TAG_EFT_AMOUNT4_LABEL = 0x020008, //Necc

    /// <summary>
    /// Range(1, 2) follows from the code list. Codes '0' to '9' take one character and '10' to '15'
    /// take two, so for example '5' (PWCB) is one character and '13' is two.
    /// </summary>
    [Range(1, 2), Description("Transaction Type " +
                    "‘0’ = Sale " +
                    "‘1’ = Refund " +
                    "‘2’ = Void " +
                    "‘3’ = Duplicata " +
                    "‘4’= Cash Advance " +
                    "‘5’ = PWCB " +
                    "‘6’ = Pre-Auth " +
                    "‘7’ = Completion " +
                    "‘8’ = Verify Account " +
                    "‘9’ = Reversal (Note 1) " +
                    "‘10’ = Force " +
                    "‘11’ = Moto Sale " +
                    "‘12’ = Moto Refund " +
                    "‘13’ = Pre-Auth Reversal (Note 1) " +
                    "‘14’ = Cancel " +
                    "‘15’ = Pre-Auth Increment")]
    TAG_EFT_TRANSACTION_TYPE = 0x020009, //Necc

    /// <summary>
    /// Range fields like this one may be sent at their natural length. An invoice number such as
    /// "42" fits between the bounds 1 and 6 with no padding, unlike the Length(12) amount fields.
    /// </summary>
    [Range(1, 6), Description("Invoice number allocated by terminal application and printed on receipt")]
    TAG_EFT_INVOICE_NUMBER = 0x02000A, //Optio

    [Range(1, 4), Description("Identifier of cashier (Only applied when server functionalities are enabled)")]
    TAG_EFT_CASHIER_ID = 0x02000B, //Optio

    [Length(2), Description("Commercial code (Only applied if supported:  This decision can be done by apiCheckEligibility and can be entered " +
                    "from ECR Interface after receiving Commercial code event).")]
    TAG_EFT_COMMERCIAL_CODE = 0x02000C, //Optio

    [Range(1, 8), Description("Host Required Data Field for Pre-Auth reference.")]
    TAG_EFT_PRE_AUTH_REFERENCE_NUMBER = 0x02000D, //Optio

    /// <summary>
    /// The same width rule as the transaction type applies here. Statuses '0' to '9' are one
    /// character and '10' to '15' are two. Code 15 alone signals that a further completion step is
    /// expected.
    /// </summary>
    [Range(1, 2), Description("Transaction Status " +
                    "- ‘0’: Authorised (Transaction Complete) " +
                    "- ‘1’:  Not authorised " +
                    " - ‘2’: Not processed – transaction failed before or during card entry " +
                    "- ‘3’: Unable to authorise – transaction approved by host but declined by card " +
                    "- ‘4’: Unable to process – Voice referral declined due to no referral number " +
                    "- ‘5’: Unable to connect " +
                    "- ‘6’: Void e.g. power fail, signature rejection " +
                    "- ‘7’: Cancelled " +
                    "- ‘8’: Invalid Password " +
                    "- ‘9’: Amount exceed maximum limit " +
                    "- ‘10’ Connection failure " +
                    "- ‘11’ Timeout reached " +
                    "- ‘12’ Invoice not found " +
                    "- ‘13’ CashBack exceed maximum limit " +
                    "- ‘14’ CashBack not allowed " +
                    "- ’15: Incomplete (the ‘Do Transaction Completion’ service should be invoked).")]
    TAG_EFT_TRANSACTION_STATUS = 0x02000E, //necc

    /// <summary>
    /// Seven entry codes, '0' to '6', all fit the single character set by Length(1).
    /// </summary>
    [Length(1), Description("POS Entry Mode " +
                    " - ‘0’: None " +
                    " - ‘1’:  keyed " +
                    " - ‘2’: Swiped" +
                    " - ‘3’: Inserted" +
                    " - ‘4’: Waved" +
                    " - ‘5’: Keyed not present " +
                    "-‘6’:Swiped Fallback")]
    TAG_EFT_ENTRY_METHOD = 0x02000F, //Optio

    /// <summary>
    /// YYMMDDHHMMSS is six two-digit fields, 6 × 2 = 12 characters, which matches Length(12). The
    /// settlement and server report time tags later in the enum use the same layout.
    /// </summary>
    [Length(12), Description("Transaction date & Transaction time: Date & time of the transaction " +
                    " YYMMDDHHMMSS format")]
    TAG_EFT_TXN_DATE_TIME = 0x020010, //Optio

    [Range(1, 24), Description("Name of card schemeName of card scheme")]
    TAG_EFT_CARD_SCHEME_NAME = 0x020011, //Optio

    [Range(11, 19), Description("Application/Card PAN : Primary Account Number  masked according to TMS configuration")]
    TAG_EFT_PAN = 0x020012, //Optio

    /// <summary>
    /// The start and expiry dates use MMYY in 4 characters. The EMV expiry tag further down uses
    /// YYMMDD in 6 characters, with the year first, so the two date forms cannot share one parser.
    /// </summary>
    [Length(4), Description("MMYY format (Start date of  the card)  masked according to TMS configuration")]
    TAG_EFT_START_DATE = 0x020013, //Optio

    [Length(4), Description("MMYY format (Expiry date of the card)  masked according to TMS configuration")]
    TAG_EFT_EXPIRY_DATE = 0x020014, //Optio

    /// <summary>
    /// Approval codes vary from 2 to 6 characters. TAG_EFT_ACQUIRER_RESPONSE_CODE, just below, is a
    /// fixed single character.
    /// </summary>
    [Range(2, 6), Description("Transaction approval code as returned by Elavon in the response message")]
    TAG_EFT_AUTHORISATION_CODE = 0x020015, //Optio

    [Length(1), Description("code that indicates the status of the authorisation")]
    TAG_EFT_ACQUIRER_RESPONSE_CODE = 0x020016, //Optio

    /// <summary>
    /// ISO 4217 currency codes are three characters in both their alphabetic and numeric forms,
    /// which matches Length(3). The card currency tag 0x020019 uses the same width.
    /// </summary>
    [Length(3), Description("Transaction currency code. Corresponds to ISO4217 currency codes.")]
    TAG_EFT_TXN_CURRENCY_CODE = 0x020017, //Optio

    /// <summary>
    /// One digit gives the number of minor-unit places under ISO 4217. For example, with exponent 2
    /// the amount "000000001234" reads as 12.34. The member name is spelled CURRENY as it stands,
    /// so references must use that spelling.
    /// </summary>
    [Length(1), Description("Transaction currency exponent")]
    TAG_EFT_TXN_CURRENY_EXP = 0x020018, //Optio

    [Length(3), Description("Card currency code")]
    TAG_EFT_CARD_CURRENCY_CODE = 0x020019, //Optio

    [Length(1), Description("Card currency exponent")]
    TAG_EFT_CARD_CURRENCY_EXP = 0x02001A, //Optio

    /// <summary>
    /// Unlike the Length(12) input amounts, the total and additional amounts are a Range from 1 to
    /// 12. A reply such as "1500" can therefore arrive unpadded.
    /// </summary>
    [Range(1, 12), Description("Total Amount")]
    TAG_EFT_TOTAL_AMOUNT = 0x02001B, //Optio

    [Range(1, 12), Description("Additional Amount: same as request")]
    TAG_EFT_ADDITIONAL_AMOUNT = 0x02001C, //Optio

    /// <summary>
    /// This YYMMDD date is 6 characters, against the 4-character MMYY of TAG_EFT_EXPIRY_DATE. The
    /// text notes it may be absent, so readers of a reply should handle the tag not appearing.
    /// </summary>
    [Length(6), Description("EMV Application/card expiration date (YYMMDD).  Can be not sent according to the TMS configuration.")]
    TAG_EFT_EMV_CARD_EXP_DATE = 0x02001D, //Optio

    [Length(6), Description("Application effective date. YYMMDD format")]
    TAG_EFT_APP_EFFECTIVE_DATE = 0x02001E, //Optio

    [Range(1, 32), Description("Application identifier")]
    TAG_EFT_AID = 0x02001F, //Optio

    [Range(1, 16), Description("Application/Card Preferred Name")]
    TAG_EFT_APP_PREFERRED_NAME = 0x020020, //Optio

    [Range(1, 16), Description("Application Label")]
    TAG_EFT_APP_LABEL = 0x020021, //Optio

    [Length(2), Description("EMV Transaction type")]
    TAG_EFT_EMV_TXN_TYPE = 0x020022, //Optio

    [Length(16), Description("Application cryptogram")]
    TAG_EFT_APP_CRYPTOGRAM = 0x020023, //Optio

    [Length(12), Description("Retrieval Reference Number from host response message")]
    TAG_EFT_RRN = 0x020024, //Optio

    [Length(3), Description("Batch Number")]
    TAG_EFT_BATCH_NUMBER = 0x020025, //Optio

    /// <summary>
    /// The four custom receipt lines take consecutive values from 0x020026 to 0x020029, and each is
    /// limited to 1 to 39 characters.
    /// </summary>
    [Range(1, 39), Description("Custom line 1 (ROC text)")]
    TAG_EFT_CUSTOM_LINE1 = 0x020026, //Optio

    [Range(1, 39), Description("Custom line 2")]
    TAG_EFT_CUSTOM_LINE2 = 0x020027, //Optio

    [Range(1, 39), Description("Custom line 3")]
    TAG_EFT_CUSTOM_LINE3 = 0x020028, //Optio

    [Range(1, 39), Description("Custom line 4")]
    TAG_EFT_CUSTOM_LINE4 = 0x020029, //Optio

    /// <summary>
    /// The DCC block runs from 0x02002A to 0x02002E: a 0/1 flag, the cardholder amount, the rate,
    /// its exponent and the mark-up. TAG_EFT_IS_DCC_TXN_ACCEPTED, TAG_EFT_DCC_TIP_AMOUNT and
    /// TAG_EFT_IS_DCC_TXN_ELIGIBLE are numbered separately further down.
    /// </summary>
    [Length(1), Description("0: Is not a DCC transaction " +
                    "1: Is a DCC transaction")]
    TAG_EFT_IS_DCC_TXN = 0x02002A, //Optio

    [Range(1, 12), Description("Cardholder currency amount")]
    TAG_EFT_DCC_AMOUNT = 0x02002B, //Optio

    [Range(1, 8), Description("Conversion rate")]
    TAG_EFT_CONVERSION_RATE = 0x02002C, //Optio

    [Length(1), Description("Exponent of applied rate")]
    TAG_EFT_FX_EXPONENT_APPLIED = 0x02002D, //Optio

    [Range(1, 3), Description("FX mark up")]
    TAG_EFT_FX_MARK_UP = 0x02002E, //Optio

    [Length(2), Description("PAN sequence number")]
    TAG_EFT_PAN_SEQUENCE_NUMBER = 0x02002F, //Optio

    [Range(1, 26), Description("Cardholder name represented according to TMS settings")]
    TAG_EFT_CARDHOLDER_NAME = 0x020030, //Optio

    [Range(1, 12), Description("Available balance")]
    TAG_EFT_AVAILABLE_BALANCE = 0x020031, //Optio

    /// <summary>
    /// The 0/1 required flags here, at 0x020033 and at 0x020039 all use Length(1) with the same
    /// two-value meaning.
    /// </summary>
    [Length(1), Description("0: Not Required " +
                    "1: Required")]
    TAG_EFT_IS_TAX_FREE_REQUIRED = 0x020032, //Optio

    [Length(1), Description("0: Not Required " +
                    "1: Required")]
    TAG_EFT_IS_EXCH_RATE_UPDATE_REQUIRED = 0x020033, //Optio

    [Range(1, 16), Description("Authorisation response text")]
    TAG_EFT_HOST_TEXT = 0x020034, //Optio

    [Length(8), Description("Programmable unit application Id")]
    TAG_EFT_APPLICATION_ID = 0x020035, //Optio

    [Length(1), Description("Customer Signature Status " +
                    "0: Signature Not Accepted " +
                    " 1: Signature Accepted")]
    TAG_EFT_SIGNATURE_STATUS = 0x020036, //Optio

    [Length(1), Description("The eligibility result of customer card to perform a transaction " +
                    "0: Not Eligible " +
                    " 1: Eligible")]
    TAG_EFT_ELIGIBILITY_RESULT = 0x020037, //Optio

    [Length(1), Description("The eligibility result of cash back " +
                    " 0: Not Eligible " +
                    " 1: Eligible")]
    TAG_EFT_CASH_BACK_ELIGIBILITY_RESULT = 0x020038,  //Optio

    [Length(1), Description("0: Not Required " +
                    "1: Required")]
    TAG_EFT_IS_COMMERCIAL_CODE_REQUIRED = 0x020039, //Optio

    /// <summary>
    /// The settlement group starts here and runs to 0x02004B. This tag picks the record to return,
    /// and TAG_EFT_SETTLEMENT_STATUS reports the outcome.
    /// </summary>
    [Length(1), Description("Settlement Record Type to be returned " +
                    "0: Current Settlement" +
                    " 1: Last Settlement")]
    TAG_EFT_SETTLEMENT_RECORD_TYPE = 0x02003A, //Optio

    /// <summary>
    /// Codes '0' to '4' are all one character, matching Length(1). Code '4' means no transactions,
    /// which is distinct from the failure codes.
    /// </summary>
    [Length(1), Description("Settlement Status " +
                    "‘0’: Authorized " +
                    "‘1’:  Not authorized " +
                    " ‘2’: Unable to connect " +
                    "‘3’: Cancelled " +
                    "-‘4’: No transaction")]
    TAG_EFT_SETTLEMENT_STATUS = 0x02003B, //Optio

    [Length(12), Description("Settlement date & time (YYMMDDHHMMSS format)")]
    TAG_EFT_SETTLE_DATE_TIME = 0x02003C, //Optio

    [Range(1, 16), Description("Contains the Host Settle Response (e.g. “GBOK”)")]
    TAG_EFT_SETTLE_RESPONSE = 0x02003D, //Optio

    /// <summary>
    /// Totals from 0x02003E to 0x020047 alternate by value. Even values are counts with Length(8),
    /// and odd values are amounts with Length(12). For example, 0x020040 is the debit count and
    /// 0x020041 the debit amount. The gratuity total at 0x020048 stands alone as an amount.
    /// </summary>
    [Length(8), Description("Cash-backs total count")]
    TAG_EFT_TOTAL_CASH_BACK_COUNT = 0x02003E, //Optio

    [Length(12), Description("Cash-backs total amount")]
    TAG_EFT_TOTAL_CASH_BACK_AMOUNT = 0x02003F, //Optio

    [Length(8), Description("Debit transactions total count")]
    TAG_EFT_TOTAL_DEBIT_COUNT = 0x020040, //Optio

    [Length(12), Description("Debit transactions total amount")]
    TAG_EFT_TOTAL_DEBIT_AMOUNT = 0x020041, //Optio

    [Length(8), Description("Credit transactions total count")]
    TAG_EFT_TOTAL_CREDIT_COUNT = 0x020042, //Optio

    [Length(12), Description("Credit transactions total amount")]
    TAG_EFT_TOTAL_CREDIT_AMOUNT = 0x020043,  //Optio

    [Length(8), Description("Sales Void transactions total count")]
    TAG_EFT_TOTAL_SALES_VOID_COUNT = 0x020044, //Optio

    [Length(12), Description("Sales Void transactions total amount")]
    TAG_EFT_TOTAL_SALES_VOID_AMOUNT = 0x020045, //Optio

    [Length(8), Description("Refunds Void transactions total count")]
    TAG_EFT_TOTAL_REFUNDS_VOID_COUNT = 0x020046, //Optio

    [Length(12), Description("Refunds Void transactions total amount")]
    TAG_EFT_TOTAL_REFUNDS_VOID_AMOUNT = 0x020047, //Optio

    [Length(12), Description("Gratuity total amount")]
    TAG_EFT_TOTAL_GRATUITY_AMOUNT = 0x020048, //Optio

    [Length(12), Description("Old Tip Amount (Applied only for Adjust Tip Amount Service)")]
    TAG_EFT_OLD_TIP_AMOUNT = 0x020049, //Optio

    [Length(12), Description("New Tip Amount (Applied only for Adjust Tip Amount Service)")]
    TAG_EFT_NEW_TIP_AMOUNT = 0x02004A, //Optio

    [Length(1), Description("Result of tip update operation " +
                    "0: Update Failed " +
                    "1: Update Succeeded")]
    TAG_EFT_TIP_UPDATE_RESULT = 0x02004B, //Optio

    [Range(11, 19), Description("Last 4 digits of the credit card")]
    TAG_EFT_LAST_4_DIGITS = 0x02004C, //Optio

    [Length(2), Description("Card type")]
    TAG_EFT_CARD_TYPE = 0x02004D, //Optio

    [Length(1), Description("Specifies the update source (from the host or from the terminal). " +
                    "0 = Terminal " +
                    "1 = Host")]
    TAG_EFT_EXCH_RATE_UPDATE_METHOD = 0x02004E, //Optio

    [Range(1, 16), Description("Card scheme label")]
    TAG_EFT_SCHEME_LABEL = 0x02004F, //Optio

    /// <summary>
    /// The bounds here are 0 and int.MaxValue. Compare with
    /// TAG_EFT_SERVER_TXN_DATA_RECORD_NUM, which uses 0 to int.MaxValue.
    /// </summary>
    [Range(0, int.MaxValue), Description("Detailed transaction data record number")]
    TAG_EFT_REC_TXN_DATA_RECORD_NUM = 0x020050, //Optio

    /// <summary>
    /// This tag has the same one-to-two character width as TAG_EFT_TRANSACTION_TYPE, so any
    /// two-digit code fits.
    /// </summary>
    [Range(1, 2), Description("Voided Transaction Type")]
    TAG_EFT_VOIDED_TXN_TYPE = 0x020051, //Optio

    [Length(1), Description("Host AVS response as a result of an AVS request")]
    TAG_EFT_AVS_RESPONSE = 0x020052, //Optio

    [Range(1, 8), Description("Transaction Shift Number")]
    TAG_EFT_TXN_SHIFT_NUM = 0x020053, //Optio

    [Length(1), Description("Bank type " +
                    "1 = Bank Funded " +
                    "2 = Non Bank Funded")]
    TAG_EFT_BANK_TYPE = 0x020054, //Optio

    /// <summary>
    /// In this flag 0 means not accepted and 1 accepted. TAG_EFT_PARTIAL_AUTH_STATUS and
    /// TAG_EFT_AVS_REJECTION_STATUS below use the opposite polarity, where 0 means accepted, so
    /// each flag must be read by its own list.
    /// </summary>
    [Length(1), Description("0: DCC transaction not accepted " +
                    "1: DCC transaction accepted")]
    TAG_EFT_IS_DCC_TXN_ACCEPTED = 0x020055, //Optio

    [Range(1, 12), Description("DCC tip amount")]
    TAG_EFT_DCC_TIP_AMOUNT = 0x020056, //Optio

    [Length(1), Description("0: Is not a DCC eligible transaction " +
                    "1: Is a DCC eligible transaction")]
    TAG_EFT_IS_DCC_TXN_ELIGIBLE = 0x020057, //Optio

    [Length(1), Description("Summary or Detailed settlement report")]
    TAG_EFT_REC_REPORT_TYPE = 0x020058, //Optio

    [Length(1), Description("Authorisation status of voice referral " +
                    "0: Authorisation Cancelled " +
                    "1: Authorisation  Declined " +
                    "2: Authorisation  Accepted")]
    TAG_EFT_AUTHORISATION_STATUS = 0x020059, //Optio

    /// <summary>
    /// The table identifier allows up to 2 characters, against up to 4 for TAG_EFT_CASHIER_ID. Both
    /// apply only when server functions are enabled.
    /// </summary>
    [Range(1, 2), Description("Identifier of table (Only applied when server functionalities are enabled)")]
    TAG_EFT_TABLE_ID = 0x02005A, //Optio

    [Length(1), Description("Suspected fraud indicator (only applied for VOID transaction type) " +
                    "0: No " +
                    "1: Yes")]
    TAG_EFT_SUSPECTED_FRAUD_INDICATOR = 0x02005B, //Optio

    /// <summary>
    /// At up to 60 characters this is the widest bounded text field apart from the two
    /// record-number tags. Its width differs from the 2-character TAG_EFT_COMMERCIAL_CODE that is
    /// sent as input.
    /// </summary>
    [Range(1, 60), Description("Commercial code data returned from the Host (Only applied if supported. This decision will be done by apiCheckEligibility)")]
    TAG_EFT_COMMERCIAL_CODE_DATA = 0x02005C, //Optio

    [Length(12), Description("Donation amount. Only applied if supported. (Left padded with ‘0’). Added to TAG_EFT_AMOUNT1 for the authorised amount")]
    TAG_EFT_DONATION_AMOUNT = 0x02005D, //Optio

    /// <summary>
    /// Here 0 means accepted and 1 declined, the reverse of the DCC acceptance flag above.
    /// </summary>
    [Length(1), Description("Partial authorization status " +
                    "0: Partial Authorization Accepted " +
                    "1: Partial Authorization Declined")]
    TAG_EFT_PARTIAL_AUTH_STATUS = 0x02005E, //Optio

    [Length(1), Description("AVS rejection status " +
                    "0: AVS Accepted " +
                    "1: AVS Declined")]
    TAG_EFT_AVS_REJECTION_STATUS = 0x02005F, //Optio

    /// <summary>
    /// This status maps 0 to suspected fraud and 1 to none. That is the opposite of
    /// TAG_EFT_SUSPECTED_FRAUD_INDICATOR at 0x02005B, where 0 means no and 1 means yes. The last
    /// input tag is 0x020060.
    /// </summary>
    [Length(1), Description("Suspected Fraud status " +
                    "0: Suspected Fraud " +
                    "1: No Suspected Fraud")]
    TAG_EFT_SUSPECTED_FRAUD_STATUS = 0x020060, // Optio
    /// <summary>
    /// 4.4.5.2 *  EFT Tags (Information Parameters)
    /// </summary>
    [Range(11, 19), Description("Partial Authorization Amount " +
                    "0x00020061 12 Nc TAG_EFT_SETTLEMENT_PAN Transaction Card PAN : Primary Account Number  masked")]
    TAG_PARTIAL_AMOUNT = 0x020062,

    /// <summary>
    /// TAG_PARTIAL_AMOUNT, just above, takes 0x020062, and 0x020061 appears only inside its
    /// Description string. In this member, Range(0, 6) starts at 0, so an empty value is within
    /// bounds, unlike the many tags that start at 1.
    /// </summary>
    [Range(0, 6), Description("Spanish Op Number: Host Op Number (applies to Spanish receipts only)")]
    TAG_EFT_SPANISH_OP_NB = 0x020063, // 0 to 6

    [Length(1), Description("0: Is not a Fanfare Transaction " +
                    "1: Is a Fanfare Transaction")]
    TAG_EFT_IS_FANFARE_TXN = 0x020064, // 1 Ans (I-)

    /// <summary>
    /// The allowed values are written as byte values 0x00 to 0x02 rather than as characters like
    /// '0', and all of them fit Length(1). The tags from here to 0x02006C, and the server report
    /// status, follow the same style.
    /// </summary>
    [Length(1), Description("DCC Refund Confirmation status: - 0x00: Accepted - 0x01: Declined - 0x02: Cancelled")]
    TAG_EFT_DCC_REFUND_CONFIRM_STATUS = 0x020065, // 1 Ans (I-)

    [Length(1), Description("Tip Amount ByPass Status: - 0x01: Accept ByPass - 0x02: Cancel Txn")]
    TAG_EFT_TIP_AMOUNT_BYPASS_STATUS = 0x020066, // 1 Ans (I-)

    [Length(1), Description("Report Type: " +
                    "0: Audit " +
                    "1: Summary")]
    TAG_EFT_REPORT_TYPE = 0x020067, // 1 Ans (I-)

    /// <summary>
    /// Value 0x01 completes the transaction and 0x00 declines it. This is the answer a caller gives
    /// for a transaction left in status 15.
    /// </summary>
    [Length(1), Description("Transaction Completion Status: " +
                    "0x00: Not Accepted (Decline Transaction). " +
                    "0x01: Accepted (Complete Transaction).")]
    TAG_EFT_TXN_COMPLETION_STATUS = 0x020068, // 1 Ans (I-)

    /// <summary>
    /// This tag is a fixed 12-character cashback amount for the event-driven entry. TAG_EFT_AMOUNT2
    /// carries cashback when the transaction type is PWCB.
    /// </summary>
    [Length(12), Description("Cashback amount entered from ECR interface after receiving cashback amount event.")]
    TAG_EFT_CASHBACK_AMOUNT = 0x020069, // 12 Nc (I-)

    [Length(1), Description("Cashback Selection status: " +
                    "0x00: Accepted " +
                    "0x01: Not Accepted")]
    TAG_EFT_CASHBACK_SELECTION_STATUS = 0x02006A, // 1 Ans (I-)

    [Length(1), Description("Cashback Entry Status " +
                    "0x00: cashback entry cancelled " +
                    "0x01: cashback entry ok")]
    TAG_EFT_CASHBACK_ENTRY_STATUS = 0x02006B, // 1 Ans (I-)

    [Length(1), Description("Commercial Code Entry Status " +
                    "0x00: commercial code entry cancelled " +
                    "0x01: commercial code entry ok")]
    TAG_EFT_COMMERCIAL_CODE_ENTRY_STATUS = 0x02006C, // 1 Ans (I-)

    [Length(12), Description("Fanfare Discount amount")]
    TAG_EFT_DISCOUNT_AMOUNT = 0x02006D, //Optio

    [Length(6), Description("Card BIN")]
    TAG_EFT_CARD_BIN = 0x02006E, //Optio

    [Length(12), Description("Transaction tip amount")]
    TAG_EFT_TIP_AMOUNT = 0x02006F, //Optio

    /// <summary>
    /// The report cashier ID has the same 1-to-4 width as TAG_EFT_CASHIER_ID, but it selects which
    /// cashier's report to return.
    /// </summary>
    [Range(1, 4), Description("Identifier of cashier entered from ECR in order to return the Server Report data")]
    TAG_EFT_REPORT_CASHIER_ID = 0x020070, //Optio

    /// <summary>
    /// Four report outcomes, 0x00 to 0x03, each fit Length(1). Value 0x02, no transaction, is
    /// separate from the failure cases.
    /// </summary>
    [Length(1), Description("Server Report Status " +
                    "- 0x00: Not Authorized " +
                    "- 0x01: Authorized " +
                    "- 0x02: No transaction " +
                    "- 0x03: Cancelled")]
    TAG_EFT_SERVER_REPORT_STATUS = 0x020071, // 1 Ans (I-)

    [Length(12), Description("Server report date & time: Date & time of the printing YYMMDDHHMMSS format")]
    TAG_EFT_SERVER_REPORT_DATE_TIME = 0x020072, // 12 N (YYMMDDHHMMSS format) (I-)

    /// <summary>
    /// The per-server totals from 0x020073 to 0x020075 vary from 1 to 12 characters. The settlement
    /// totals, by contrast, are a fixed 12.
    /// </summary>
    [Range(1, 12), Description("Tip Total Amount per server")]
    TAG_EFT_SERVER_TIP_TOTAL_AMT = 0x020073,

    [Range(1, 12), Description("Cashback Total Amount per server")]
    TAG_EFT_SERVER_CASHBACK_TOTAL_AMT = 0x020074,

    [Range(1, 12), Description("Total Sales Amount per server")]
    TAG_EFT_SERVER_TOTAL_SALES_AMT = 0x020075,

    /// <summary>
    /// 2147483647 is 2^31 − 1, written as a literal rather than as int.MaxValue. This member's
    /// value, 0x020076, is the highest in the enum.
    /// </summary>
    [Range(0, 2147483647), Description("Detailed transaction data record number")]
    TAG_EFT_SERVER_TXN_DATA_RECORD_NUM = 0x020076
}
