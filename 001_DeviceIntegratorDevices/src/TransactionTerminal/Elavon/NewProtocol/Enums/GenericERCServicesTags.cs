using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using System.ComponentModel;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums
{
    /// <summary>
    /// Only the first member has an explicit value (0x080000). Every later tag takes the previous
    /// value plus one, so TAG_ECR_PED_SERIAL_NUMBER is 0x080001 and TAG_ECR_PED_STATE is 0x080004.
    /// Inserting, removing or reordering a member therefore changes the code of every tag after it.
    /// Add new tags at the end, or give them explicit values. This block sits one step below the
    /// loyalty and gift card block at 0x090000, so the two enums cannot overlap while this one
    /// stays under 0x090000. The several Length(1) status fields carry single byte codes such as
    /// 0x00 and 0x01, not the quoted digit characters used in the loyalty tags.
    /// </summary>
    [Tag, HexValues]
    public enum GenericERCServicesTags
    {
        /// <summary>
        /// Receipt Print Enablement State
        /// </summary>
        [Description("Receipt Print Enablement State"), Length(1)]
        TAG_ECR_RECEIPT_PRINT_ENABLEMENT_STATE = 0x080000,
        /// <summary>
        /// PED Serial Number
        /// </summary>
        [Description("PED Serial Number"), Length(8)]
        TAG_ECR_PED_SERIAL_NUMBER,
        /// <summary>
        /// Application Identifier
        /// 0:	DCC APPLICATION
        /// 1:	MOBILE TOP UP APPLICATION
        /// 2:  GIFT CARD APPLICATION   
        /// 3:  PENNIES APPLICATION
        /// 4:  TFR APPLICATION
        /// </summary>
        [Description("Application Identifier 0: DCC APPLICATION 1: MOBILE TOP UP APPLICATION 2: GIFT CARD APPLICATION 3: PENNIES APPLICATION 4: TFR APPLICATION"), Length(1)]
        TAG_ECR_PED_APPLICATION_IDENTIFIER,
        /// <summary>
        /// Application Eligibility Result
        /// 0: APPLICATION NOT ENABLED
        /// 1: APPLICATION ENABLED
        /// </summary>
        [Description("Application Eligibility Result 0: APPLICATION NOT ENABLED 1: APPLICATION ENABLED"), Length(1)]
        TAG_ECR_APPLICATION_ELIGIBILITY_RESULT,
        /// <summary>
        /// Current state of the PED module
        ///0x00: State is UNKNOWN
        ///0x01: State is IDLE
        ///0x02: State is BUSY
        ///0x03: State is CARD INSERT
        ///0x04: State is PIN ENTRY FIRST ATTEMPT
        ///0x05: State is PIN ENTRY SECOND ATTEMPT
        ///0x06: State is PIN ENTRY THIRD ATTEMPT
        ///0x07: State is PIN ENTRY FAILED
        ///0x08: State is GRATUITY ENTRY
        ///0x09: State is AUTHORIZING
        ///0x0A: State is COMPLETION
        ///0x0B: State is CANCELLED
        ///0x0C: State is AMOUNT CONFIRMATION
        ///0x0D: State is SENDING
        ///0x0E: State is RECEIVING
        ///0x0F: State is UNSPECIFIED INPUT
        ///0x10: State is PROCESSING
        ///0x11: State is CARD REMOVAL
        ///0x12: State is PRINTING MERCHANT COPY
        ///0x13: State is PRINTING CUSTOMER COPY
        ///0x14: State is No More Paper
        ///0x15: State is Loyalty Option Selection
        ///0x16: State is Phone Entry
        ///0x17: State is Promo Code Entry
        ///0x18: State is Loyalty Member Selection
        ///0x19: State is  Reward Offer
        ///0x1A: State is existing account
        ///0x1B: State is Invalid Account
        ///0x1C: State is Link Card Payment
        ///0x1D: State is Add Card Payment 0x1E: State is Cashback Entry 0x1F: State is Commercial Code Entry 0x20: State is Waiting Card 0x21: State is Waiting DCC Acceptance
        /// </summary>
        [Description("Current state of the PED module 0x00: State is UNKNOWN 0x01: State is IDLE 0x02: State is BUSY 0x03: State is CARD INSERT 0x04: State is PIN ENTRY FIRST ATTEMPT 0x05: State is PIN ENTRY SECOND ATTEMPT 0x06: State is PIN ENTRY THIRD ATTEMPT 0x07: State is PIN ENTRY FAILED 0x08: State is GRATUITY ENTRY 0x09: State is AUTHORIZING 0x0A: State is COMPLETION 0x0B: State is CANCELLED 0x0C: State is AMOUNT CONFIRMATION 0x0D: State is SENDING 0x0E: State is RECEIVING 0x0F: State is UNSPECIFIED INPUT 0x10: State is PROCESSING 0x11: State is CARD REMOVAL 0x12: State is PRINTING MERCHANT COPY 0x13: State is PRINTING CUSTOMER COPY 0x14: State is No More Paper 0x15: State is Loyalty Option Selection 0x16: State is Phone Entry 0x17: State is Promo Code Entry 0x18: State is Loyalty Member Selection 0x19: State is  Reward Offer 0x1A: State is existing account 0x1B: State is Invalid Account 0x1C: State is Link Card Payment 0x1D: State is Add Card Payment 0x1E: State is Cashback Entry 0x1F: State is Commercial Code Entry 0x20: State is Waiting Card 0x21: State is Waiting DCC Acceptance"), Length(1)]
        TAG_ECR_PED_STATE,
        /// <summary>
        /// Hour (HH)
        /// </summary>
        [Description("Hour (HH)"), Length(2)]
        TAG_ECR_SET_PED_DT_HOUR,
        /// <summary>
        /// Minutes (MM)
        /// </summary>
        [Description("Minutes (MM)"), Length(2)]
        TAG_ECR_SET_PED_DT_MINUTE,
        /// <summary>
        /// Seconds (SS)
        /// </summary>
        [Description("Seconds (SS)"), Length(2)]
        TAG_ECR_SET_PED_DT_SECOND,
        /// <summary>
        /// Day (DD)
        /// </summary>
        [Description("Day (DD)"), Length(2)]
        TAG_ECR_SET_PED_DT_DAY,
        /// <summary>
        /// Month (MM)
        /// </summary>
        [Description("Month (MM)"), Length(2)]
        TAG_ECR_SET_PED_DT_MONTH,
        /// <summary>
        /// Year (YY)
        /// </summary>
        [Description("Year (YY)"), Length(2)]
        TAG_ECR_SET_PED_DT_YEAR,
        /// <summary>
        /// Set Time Status
        ///0x00: OK
        ///0x01: KO
        /// </summary>
        [Description("Set Time Status 0x00: OK 0x01: KO"), Length(1)]
        TAG_ECR_SET_DT_STATUS,
        /// <summary>
        /// ISO Card Track1
        /// </summary>
        [Description("ISO Card Track1"), Range(1, 79)]
        TAG_ECR_ISO_CARD_TRACK1,
        /// <summary>
        /// ISO Card Track2
        /// </summary>
        [Description("ISO Card Track2"), Range(1, 40)]
        TAG_ECR_ISO_CARD_TRACK2,
        /// <summary>
        /// ISO Card Track3
        /// </summary>
        [Description("ISO Card Track3"), Range(1, 107)]
        TAG_ECR_ISO_CARD_TRACK3,
        /// <summary>
        /// Track1 Status
        ///0x00: Card is ISO
        ///0x01: Separator fault detected
        ///0x02: Parity fault detected
        ///0x03: LRC fault detected
        ///0x04: LUHN fault detected
        ///0x05: Numerical fault detected
        ///0x06: No readable data detected
        ///0x07: User cancel
        ///0x08: No ISO track
        /// </summary>
        [Description("Track1 Status 0x00: Card is ISO 0x01: Separator fault detected 0x02: Parity fault detected 0x03: LRC fault detected 0x04: LUHN fault detected 0x05: Numerical fault detected 0x06: No readable data detected 0x07: User cancel 0x08: No ISO track"), Length(1)]
        TAG_ECR_CARD_TRACK1_STATUS,
        /// <summary>
        /// Track2 Status
        ///0x00: Card is ISO
        ///0x01: Separator fault detected
        ///0x02: Parity fault detected
        ///0x03: LRC fault detected
        ///0x04: LUHN fault detected
        ///0x05: Numerical fault detected
        ///0x06: No readable data detected
        ///0x07: User cancel
        ///0x08: No ISO track
        /// </summary>
        [Description("Track2 Status 0x00: Card is ISO 0x01: Separator fault detected 0x02: Parity fault detected 0x03: LRC fault detected 0x04: LUHN fault detected 0x05: Numerical fault detected 0x06: No readable data detected 0x07: User cancel 0x08: No ISO track"), Length(1)]
        TAG_ECR_CARD_TRACK2_STATUS,
        /// <summary>
        /// Track3 Status
        ///0x00: Card is ISO
        ///0x01: Separator fault detected
        ///0x02: Parity fault detected
        ///0x03: LRC fault detected
        ///0x04: LUHN fault detected
        ///0x05: Numerical fault detected
        ///0x06: No readable data detected
        ///0x07: User cancel
        ///0x08: No ISO track
        /// </summary>
        [Description("Track3 Status 0x00: Card is ISO 0x01: Separator fault detected 0x02: Parity fault detected 0x03: LRC fault detected 0x04: LUHN fault detected 0x05: Numerical fault detected 0x06: No readable data detected 0x07: User cancel 0x08: No ISO track"), Length(1)]
        TAG_ECR_CARD_TRACK3_STATUS,
        /// <summary>
        /// Print Information Buffer
        /// </summary>
        [Description("Print Information Buffer"), Range(1, 255)]
        TAG_ECR_PRINT_INFO_BUFFER,
        /// <summary>
        /// Print Information Status
        /// </summary>
        [Description("Print Information Status"), Length(1)]
        TAG_ECR_PRINT_INFO_STATUS,
        /// <summary>
	    /// Micro Line
	    /// </summary>
        [Description("Micro Line"), Range(1, 352)]
        TAG_ECR_PRINT_JOB_MICRO_LINE,
        /// <summary>
        ///     Printing Status
        /// </summary>
        [Description("Printing Status"), Length(0)]
        TAG_ECR_PRINTING_STATUS,
        /// <summary>
        /// Print Job Status
        ///0x00: OK (Text printed successfully or ECR printer ready for print)
        ///0x01: Missing paper
        ///0x02: Error
        /// </summary>
        [Description("Print Job Status 0x00: OK (Text printed successfully or ECR printer ready for print) 0x01: Missing paper 0x02: Error"), Length(1)]
        TAG_ECR_PRINT_JOB_STATUS,
        /// <summary>
        /// Password  Type
        ///0 : User password 
        ///1 : Supervisor Password 
        ///2 : Refund Password 
        ///3: Void Password 
        ///4: PIN Bypass Password
        /// </summary>
        [Description("Password  Type  0 : User password  1 : Supervisor Password  2 : Refund Password  3: Void Password  4: PIN Bypass Password"), Length(1)]
        TAG_ECR_PASSWORD_TYPE,
        /// <summary>
        /// Current Attempt Number
        /// </summary>
        [Description("Current Attempt Number"), Length(1)]
        TAG_ECR_ATTEMPT_NUMBER,
        /// <summary>
        /// Maximum Number of Attempt
        /// </summary>
        [Description("Maximum Number of Attempt"), Length(1)]
        TAG_ECR_MAXIMUM_ATTEMPT,
        /// <summary>
        /// Password Value
        /// </summary>
        [Description("Password Value"), Range(1, 8)]
        TAG_ECR_PASSWORD,
        /// <summary>
        /// Entry Status
        /// </summary>
        [Description("Entry Status"), Length(1)]
        TAG_ECR_ENTRY_STATUS,
        /// <summary>
        /// Tear Receipt Status:
        ///0x00 : Ok
        ///0x01 : Reprint
        /// </summary>
        [Description("Tear Receipt Status: 0x00 : Ok 0x01 : Reprint"), Length(1)]
        TAG_ECR_TEAR_RECEIPT_STATUS,
        /// <summary>
        /// Print Receipt Status:
        ///0x00 : Print Receipt OK
        ///0x01 : Print Receipt KO
        /// </summary>
        [Description("Print Receipt Status: 0x00 : Print Receipt OK 0x01 : Print Receipt KO"), Length(1)]
        TAG_ECR_PRINT_RECEIPT_STATUS,
        /// <summary>
        /// Reprint  Receipt Enablement:
        ///0x00 : Disabled
        ///0x01 : Enabled
        /// </summary>
        [Description("Reprint  Receipt Enablement: 0x00 : Disabled 0x01 : Enabled"), Length(1)]
        TAG_ECR_IS_REPRINT_ENABLED,
        /// <summary>
        /// New ECR Ip Address: Format TCP/IP address - ASCII format ("www.xxx.yyy.zzz")
        /// </summary>
        [Description("New ECR Ip Address: Format TCP/IP address - ASCII format (\"www.xxx.yyy.zzz\")"), Range(7, 15)]
        TAG_ECR_NEW_IP_ADDRESS,
        /// <summary>
        /// Update ECR Ip Address Status:
        /// - 0x00: OK
        /// - 0x01: No Change (The value of ECR Ip Address stored in PED hasn't been changed).
        /// - 0x02: Bad Authentication
        /// - 0x03: Authentication Canceled
        /// - 0x04: Authentication Timeout
        /// - 0x05: Invalid Input
        /// </summary>
        [Description("Update ECR Ip Address Status: - 0x00: OK - 0x01: No Change (The value of ECR Ip Address stored in PED hasn't been changed). - 0x02: Bad Authentication - 0x03: Authentication Canceled - 0x04: Authentication Timeout - 0x05: Invalid Input"), Length(1)]
        TAG_ECR_UPDATE_IP_ADDRESS_STATUS
    }
}
