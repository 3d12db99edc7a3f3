using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using System.ComponentModel;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums
{
    /// <summary>
    /// Every tag here sits in the block starting at 589824, which is 0x090000, so the hex form puts
    /// the group in the third byte and the item in the low bytes: 589825 is 0x090001, and the last
    /// tag, 589872, is 0x090030. Each value is written out in full, so members can be reordered or
    /// added without moving the others, but two members must never share a value. Length(n) marks a
    /// fixed field size, while Range(min, max) marks a variable one within those bounds. The
    /// Description strings repeat the summaries word for word, so edit both together when a code
    /// list changes.
    /// </summary>
    [Tag, HexValues]
    public enum FanfareTags
    {
        /// <summary>
        /// Fanfare Transaction Status:
        ///'0’ = Approved (successful)
        ///‘1’ = Cancelled
        ///‘2’ = Time out
        ///‘3’ = Out of paper
        ///‘4’ = card error
        ///‘5’ = Host comm error
        ///‘6’ = Void Failure
        ///‘7’ = Not Authorised
        /// </summary>
        [Description("Fanfare Transaction Status: ‘0’ = Approved (successful) ‘1’ = Cancelled ‘2’ = Time out ‘3’ = Out of paper ‘4’ = card error ‘5’ = Host comm error ‘6’ = Void Failure ‘7’ = Not Authorised"), Length(1)]
        TAG_GLA_TRANS_STATUS = 589824,

        /// <summary>
        /// Table ID
        /// </summary>
        [Description("Table ID"), Range(1, 2)]
        TAG_GLA_TABLE_ID = 589825,

        /// <summary>
        /// Server ID or Cashier ID
        /// </summary>
        [Description("Server ID or Cashier ID"), Range(1, 4)]
        TAG_GLA_SERVER_ID = 589826,

        /// <summary>
        /// Roc Text Data<br/>
        /// </summary>
        [Description("Roc Text Data"), Range(1, 39)]
        TAG_GLA_ROC_TEXT_DATA = 589827,

        /// <summary>
        /// Fanfare Gift Card Transaction Type:<br/>
        /// ‘0’ = Activation ‘1’ =  Reload/Increment ‘2’ =  Balance Inquiry ‘3’ =  Redemption/Sale ‘4’ =  Credit/Adjustment ‘5’ =  Void
        /// </summary>
        [Description("Fanfare Gift Card Transaction Type: ‘0’ = Activation ‘1’ =  Reload/Increment ‘2’ =  Balance Inquiry ‘3’ =  Redemption/Sale ‘4’ =  Credit/Adjustment ‘5’ =  Void"), Length(1)]
        TAG_GLA_GC_TRANS_TYPE = 589828,

        ///<summary>
        ///Fanfare Loyalty Transaction Type:  
        ///‘0’ = Enrol ‘1’ = Inquiry ‘2’ = Points Issuance ‘3’ = Redemption ‘4’ = Void ‘5’ = Refund    
        ///</summary>
        [Description("Fanfare Loyalty Transaction Type: ‘0’ = Enrol ‘1’ = Inquiry ‘2’ = Points Issuance ‘3’ = Redemption ‘4’ = Void ‘5’ = Refund"), Length(1)]
        TAG_GLA_LOY_TRANS_TYPE = 589829,

        /// <summary>
        /// Fanfare Transaction Code received from Host
        /// </summary>
        [Description("Fanfare Transaction Code received from Host"), Range(1, 10)]
        TAG_GLA_TRANS_ID = 589830,

        /// <summary>
        /// Fanfare Authorization Code
        /// </summary>
        [Description("Fanfare Authorization Code"), Range(1, 6)]
        TAG_GLA_APPROV_CODE = 589831,

        ///<summary>
        ///Account ID Type: 
        ///‘0’ = None ‘1’ = Loyalty card ‘2’ = Payment Card ‘3’ = Phone
        /// </summary>
        [Description("Account ID Type: ‘0’ = None ‘1’ = Loyalty card ‘2’ = Payment Card ‘3’ = Phone"), Length(1)]
        TAG_GLA_LOY_ACCOUNT_ID_TYPE = 589832,

        /// <summary>
        /// Fanfare Transaction Date & Time: Date & Time of Fanfare Transaction  YYYYMMDDHHMMSS format
        /// </summary>
        [Description("Fanfare Transaction Date & Time: Date & Time of Fanfare Transaction  YYYYMMDDHHMMSS format"), Length(14)]
        TAG_GLA_TERM_DATE_TIME = 589833,

        /// <summary>
        /// It can be (Phone info, Loyalty card number (PAN) or   Payment Card number (PAN)) – (this info can be masked it depend on TMS Parameter)
        /// </summary>
        [Description("It can be (Phone info, Loyalty card number (PAN) or   Payment Card number (PAN)) – (this info can be masked it depend on TMS Parameter)"), Range(1, 19)]
        TAG_GLA_LOY_ACCOUNT_INFO = 589834,

        /// <summary>
        /// Fanfare Gift Card Number (PAN) (this info can be masked; it depends on TMS Parameter)
        /// </summary>
        [Description("Fanfare Gift Card Number (PAN) (this info can be masked; it depends on TMS Parameter)"), Range(1, 19)]
        TAG_GLA_GC_GIFT_CARD_NUMBER = 589835,

        /// <summary>
        /// Fanfare Transaction Amount (left padded with ‘0’)
        /// </summary>
        [Description("Fanfare Transaction Amount (left padded with ‘0’)"), Length(11)]
        TAG_GLA_TRANS_AMOUNT = 589836,

        /// <summary>
        /// Remaining Amount (left padded with ‘0’)
        /// </summary>
        [Description("Remaining Amount (left padded with ‘0’)"), Length(11)]
        TAG_GLA_REM_AMOUNT = 589837,

        /// <summary>
        /// Discount Amount
        /// </summary>
        [Description("Discount Amount"), Range(1, 11)]
        TAG_GLA_LOY_DISCOUNT_AMOUNT = 589838,

        /// <summary>
        /// Loyalty Program Name
        /// </summary>
        [Description("Loyalty Program Name"), Range(0, 50)]
        TAG_GLA_LOY_PROGRAM_NAME = 589839,

        /// <summary>
        /// Access Code Value
        /// </summary>
        [Description("Access Code Value"), Range(1, 6)]
        TAG_GLA_LOY_ACCESS_CODE = 589840,

        /// <summary>
        /// Entry Method:
        ///‘0’ = None ‘1’ = Keyed  ‘2’ = Swiped ‘3’ = Barcode ‘4’ = Chip ‘5’ = Proximity
        /// </summary>
        [Description("Entry Method: ‘0’ = None ‘1’ = Keyed  ‘2’ = Swiped ‘3’ = Barcode ‘4’ = Chip ‘5’ = Proximity"), Length(1)]
        TAG_GLA_ACCOUNT_ENTRY_TYPE = 589841,

        /// <summary>
        /// Fanfare Host Response Status:
        ///‘A’ – Approved   
        ///‘D’ – Approved (Duplicate request)
        ///‘E’ – Error  
        /// </summary>
        [Description("Fanfare Host Response Status: ‘A’ – Approved ‘D’ – Approved (Duplicate request) ‘E’ – Error"), Length(1)]
        TAG_GLA_HOST_RESP = 589842,

        /// <summary>
        /// Error code received from Fanfare Host
        /// ( when TAG_GLA_HOST_RESP = ‘E’)
        /// </summary>
        [Description("Error code received from Fanfare Host ( when TAG_GLA_HOST_RESP = ‘E’)"), Range(1, 6)]
        TAG_GLA_ERROR_CODE = 589843,

        /// <summary>
        /// Error message received from Fanfare Host
        /// ( when TAG_GLA_HOST_RESP = ‘E’)
        /// </summary>
        [Description("Error message received from Fanfare Host ( when TAG_GLA_HOST_RESP = ‘E’)"), Range(1, 60)]
        TAG_GLA_ERROR_MESSAGE = 589844,

        /// <summary>
        /// Balance Details Record Number [0 .. 99]
        /// </summary>
        [Description("Balance Details Record Number [0 .. 99]"), Range(0, int.MaxValue)]
        TAG_GLA_BALANCE_COUNT = 589845,

        /// <summary>
        /// Balance Value Code
        /// </summary>
        [Description("Balance Value Code"), Range(1, 10)]
        TAG_GLA_BALANCE_VALUE_CODE = 589846,

        /// <summary>
        /// Balance Amount
        /// </summary>
        [Description("Balance Amount"), Range(1, 11)]
        TAG_GLA_BALANCE_AMOUNT = 589847,

        /// <summary>
        /// Balance Difference (change)
        /// </summary>
        [Description("Balance Difference (change)"), Range(1, 11)]
        TAG_GLA_BALANCE_DIFF = 589848,

        /// <summary>
        /// Promotion Code Assignment Record Number[0 .. 99]
        /// </summary>
        [Description("Promotion Code Assignment Record Number[0 .. 99]"), Range(0, int.MaxValue)]
        TAG_GLA_LOY_PROMO_CODE_ASSIGN_COUNT = 589849,

        /// <summary>
        /// Promotion Code
        /// </summary>
        [Description("Promotion Code"), Range(0, 10)]
        TAG_GLA_LOY_PROMO_CODE_ASSIGN_CODE = 589850,

        /// <summary>
        /// Promotion Code Description
        /// </summary>
        [Description("Promotion Code Description"), Range(0, 44)]
        TAG_GLA_LOY_PROMO_CODE_ASSIGN_DESCR = 589851,

        /// <summary>
        /// The count of loyalty transactions where points were issued
        /// </summary>
        [Description("The count of loyalty transactions where points were issued"), Range(1, 6)]
        TAG_GLA_LOY_ISSUE_COUNT = 589852,

        /// <summary>
        /// The total amount of loyalty points issued
        /// </summary>
        [Description("The total amount of loyalty points issued"), Range(1, 11)]
        TAG_GLA_LOY_ISSUE_AMOUNT = 589853,

        /// <summary>
        /// The count of loyalty redeem transactions
        /// </summary>
        [Description("The count of loyalty redeem transactions"), Range(1, 6)]
        TAG_GLA_LOY_REDEEM_COUNT = 589854,

        /// <summary>
        /// The total discount amount for all loyalty redemptions
        /// </summary>
        [Description("The total discount amount for all loyalty redemptions"), Range(1, 11)]
        TAG_GLA_LOY_REDEEM_AMOUNT = 589855,

        /// <summary>
        /// The count of loyalty redeem transactions where the transaction was voided or the merchandise returned
        /// </summary>
        [Description("The count of loyalty redeem transactions where the transaction was voided or the merchandise returned"), Range(1, 6)]
        TAG_GLA_LOY_RETURN_COUNT = 589856,

        /// <summary>
        /// The total amount of loyalty spend removed due to void or merchandise return
        /// </summary>
        [Description("The total amount of loyalty spend removed due to void or merchandise return"), Range(1, 11)]
        TAG_GLA_LOY_RETURN_AMOUNT = 589857,

        /// <summary>
        /// The count of Gift Card activations processed
        /// </summary>
        [Description("The count of Gift Card activations processed"), Range(1, 6)]
        TAG_GLA_GC_ACTIVATION_COUNT = 589858,

        /// <summary>
        /// The total amount added to the Gift Cards that were activated
        /// </summary>
        [Description("The total amount added to the Gift Cards that were activated"), Range(1, 11)]
        TAG_GLA_GC_ACTIVATION_AMOUNT = 589859,

        /// <summary>
        /// The count of Gift Card reloads processed
        /// </summary>
        [Description("The count of Gift Card reloads processed"), Range(1, 6)]
        TAG_GLA_GC_RELOAD_COUNT = 589860,

        /// <summary>
        /// The total amount added to the Gift Cards that were reloaded
        /// </summary>
        [Description("The total amount added to the Gift Cards that were reloaded"), Range(1, 11)]
        TAG_GLA_GC_RELOAD_AMOUNT = 589861,

        /// <summary>
        /// The count of Gift Card redemptions processed
        /// </summary>
        [Description("The count of Gift Card redemptions processed"), Range(1, 6)]
        TAG_GLA_GC_REDEEM_COUNT = 589862,

        /// <summary>
        /// The total amount removed from Gift Cards that were redeemed
        /// </summary>
        [Description("The total amount removed from Gift Cards that were redeemed"), Range(1, 11)]
        TAG_GLA_GC_REDEEM_AMOUNT = 589863,

        /// <summary>
        /// The count of all Gift Card returns processed
        /// </summary>
        [Description("The count of all Gift Card returns processed"), Range(1, 6)]
        TAG_GLA_GC_RETURN_COUNT = 589864,

        /// <summary>
        /// The total amount added back to Gift Cards that were used in a return
        /// </summary>
        [Description("The total amount added back to Gift Cards that were used in a return"), Range(1, 11)]
        TAG_GLA_GC_RETURN_AMOUNT = 589865,

        /// <summary>
        /// Batch Report Type:
        ///0 = previous date batch report
        ///1 = current date batch report
        /// </summary>
        [Description("Batch Report Type: 0 = previous date batch report 1 = current date batch report"), Length(1)]
        TAG_GLA_BATCH_REPORT_TYPE = 589866,

        /// <summary>
        /// Terminal Report Type:
        ///0 =  Fanfare Gift Card Terminal Report
        ///1 =  Fanfare Loyalty Terminal Report
        /// </summary>
        [Description("Terminal Report Type: 0 =  Fanfare Gift Card Terminal Report 1 =  Fanfare Loyalty Terminal Report"), Length(1)]
        TAG_GLA_TERMINAL_REPORT_TYPE = 589867,

        /// <summary>
        /// Fanfare Partial Authorisation Status:
        ///0 = Yes
        ///1 = No
        /// </summary>
        [Description("Fanfare Partial Authorisation Status: 0 = Yes 1 = No"), Length(1)]
        TAG_GLA_PARTIAL_AUTH_STATUS = 589868,

        /// <summary>
        /// Loyalty Transaction Info (Result):
        ///‘0’ = No Info 
        ///‘1’ = Loyalty Request Successful.  
        ///‘2’ = Shopper declines the Fanfare Loyatly Process.  
        ///‘3’ = Loyalty Information is 
        ///     unavailable. 
        ///‘4	’ = Loyalty Balance is unavailable.
        ///‘5’ = Loyalty ends successfully.
        /// </summary>
        [Description("Loyalty Transaction Info (Result): ‘0’ = No Info ‘1’ = Loyalty Request Successful. ‘2’ = Shopper declines the Fanfare Loyatly Process. ‘3’ = Loyalty Information is      unavailable. ‘4  ’ = Loyalty Balance is unavailable. ‘5’ = Loyalty ends successfully."), Length(1)]
        TAG_GLA_LOY_INFO_AVAILABLE = 589869,

        /// <summary>
        /// Loyalty Member Status: ‘1’ = None ‘2’ = New ‘3’ = Existing ‘4’  = ByPass
        /// </summary>
        [Description("Loyalty Member Status: ‘1’ = None ‘2’ = New ‘3’ = Existing ‘4’ = ByPass"), Length(1)]
        TAG_GLA_LOY_PROCESS_MEMBER_TYPE = 589870,

        /// <summary>
        /// Message sequence number, can be used by the ECR to identify the message sequence number if required: from ‘00’ to ‘99’. This value is echoed in the response message allowing a    simple   validity check to be made.
        /// </summary>
        [Description("Message sequence number, can be used by the ECR to identify the message sequence number if required: from ‘00’ to ‘99’. This value is echoed in the response message allowing a    simple   validity check to be made."), Length(2)]
        TAG_GLA_MESSAGE_NUMBER = 589871,

        /// <summary>
        /// Loyalty Member ByPass Status:
        ///- 0x01: Accept ByPass
        ///- 0x02: Cancel Txn
        /// </summary>
        [Description("Loyalty Member ByPass Status: - 0x01: Accept ByPass - 0x02: Cancel Txn"), Length(1)]
        TAG_GLA_LOYALTY_MEMBER_BYPASS_STATUS = 589872
    }
}
