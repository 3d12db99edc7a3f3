/*
 * Response codes from the terminal API as named integers, grouped by range: 0 to 89, 100 to 190,
 * 200 to 210, 400, and 902 to 942. The values are not contiguous. Casting an unlisted code gives
 * an unnamed value: Enum.IsDefined returns false for it, and ToString prints the bare number.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi
{
    public enum MadaapiResponseCode
    {
        /// <summary>
        /// C# has no octal literals, so the leading zeros in 00, 01 and 07 are ignored and these
        /// members equal 0, 1 and 7.
        /// </summary>
        Approved = 00,
        HonorWithIdentification = 01,
        ApprovedVip = 03,
        ApprovedIcc = 07,
        ApprovedOffline = 87,
        UnableToGoOnline = 89,
        DoNotHonor = 100,
        ExpiredCard = 101,
        SuspectedFraud = 102,
        CardAcceptorContactAcquirer = 103,
        RestrictedCard = 104,
        CardAcceptorCallAcquirerSecurityDepartment = 105,
        AllowablePinTriesExceeded = 106,
        ReferToCardIssuer = 107,
        ReferToCardIssuerSpecialConditions = 108,
        InvalidMerchant = 109,
        InvalidAmount = 110,
        InvalidCardNumber = 111,
        PinDataRequired = 112,
        NoAccountOfTypeRequested = 114,
        RequestedFunctionNotSupported = 115,
        NotSufficientFunds = 116,
        IncorrectPin = 117,
        NoCardRecord = 118,
        TransactionNotPermittedToCardholder = 119,
        TransactionNotPermittedToTerminal = 120,
        ExceedsWithdrawalAmountLimit = 121,
        SecurityViolation = 122,
        ExceedsWithdrawalFrequencyLimit = 123,
        CardNotEffective = 125,
        InvalidPinBlock = 126,
        PinLengthError = 127,
        PinKeySynchError = 128,
        SuspectedCounterfeitCard = 129,
        InvalidDate = 182,
        CryptographicError = 183,
        IncorrectCvv = 184,
        UnableToVerifyPin = 185,
        OfflineDeclined = 188,
        UnableToGoOnlineOfflineDeclined = 190,
        /// <summary>
        /// Enum member names must be unique, so the 200 to 210 block that reuses 100-series names
        /// carries a 2 suffix. For example, ExpiredCard is 101 and ExpiredCard2 is 201.
        /// </summary>
        DoNotHonor2 = 200,
        ExpiredCard2 = 201,
        SuspectedFraud2 = 202,
        CardAcceptorContactAcquirer2 = 203,
        RestrictedCard2 = 204,
        CardAcceptorCallAcquirerSecurityDepartment2 = 205,
        AllowablePinTriesExceeded2 = 206,
        SpecialCondition = 207,
        LostCard = 208,
        StolenCard = 209,
        SuspectedCounterfeitCard2 = 210,
        /// <summary>
        /// Accepted2 stands alone at 400, and no unsuffixed Accepted member exists.
        /// </summary>
        Accepted2 = 400,
        /// <summary>
        /// The 900 block has holes: 901, 905, 924 to 939 and 941 have no member.
        /// </summary>
        InvalidTransaction = 902,
        ReEnterTransaction = 903,
        FormatError = 904,
        CutoverInProcess = 906,
        CardIssuerOrSwitchInoperative = 907,
        TransactionDestinationCannotBeFoundForRouting = 908,
        SystemMalfunction = 909,
        CardIssuerSignedOff = 910,
        CardIssuerTimedOut = 911,
        CardIssuerUnavailable = 912,
        DuplicateTransmission = 913,
        NotAbleToTraceBackToOriginalTransaction = 914,
        ReconcilationCutoverOrCheckpointError = 915,
        MacIncorrect = 916,
        MacKeySync = 917,
        NoCommunicationKeysAvailableForUse = 918,
        EncryptionKeySyncError = 919,
        SecurityErrorTryAgain = 920,
        SecurityErrorNoAction = 921,
        MessageNumberOutOfSequence = 922,
        RequestInProgress = 923,
        UnknownTerminal = 940,
        InvalidReconcilationDate = 942
    }
}
