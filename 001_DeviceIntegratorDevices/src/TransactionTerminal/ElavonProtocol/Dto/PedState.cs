/*
 * Lists the PED states used by the ElavonProtocol DTOs. Values 0 to 33 are contiguous, then 144 to
 * 147 follow. It carries PedStateOutcome's names and numbers plus StateCancelAccepted,
 * StateCancelRejected and StateWaitingPrintCustomerConfirmation.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto
{
    public enum PedState
    {
        Unknown = 0,
        Idle = 1,
        Busy = 2,
        CardInsert = 3,
        PinEntryFirstAttempt = 4,
        PinEntrySecondAttempt = 5,
        PinEntryThirdAttempt = 6,
        PinEntryFailed = 7,
        GratuityEntry = 8,
        Authorizing = 9,
        Completion = 10,
        Cancelled = 11,
        AmountConfirmation = 12,
        Sending = 13,
        Receiving = 14,
        UnspecifiedInput = 15,
        Processing = 16,
        CardRemoval = 17,
        PrintingMerchantCopy = 18,
        PrintingCustomerCopy = 19,
        NoMorePaper = 20,
        LoyaltyOptionSelection = 21,
        PhoneEntry = 22,
        PromoCodeEntry = 23,
        LoyaltyMemberSelection = 24,
        RewardOffer = 25,
        ExistingAccount = 26,
        InvalidAccount = 27,
        LinkCardPayment = 28,
        AddCardPayment = 29,
        CashbackEntry = 30,
        CodeEntry = 31,
        StateWaitingCard = 32,
        StateWaitingDccAcceptance = 33,
        /// <summary>
        /// Mapping between the two enums by integer value holds for 0 to 33 and 144; 145 to 147
        /// exist only in this enum.
        /// </summary>
        StateWaitingConfirmSignature = 144,
        StateCancelAccepted = 145,
        StateCancelRejected = 146,
        StateWaitingPrintCustomerConfirmation = 147
    }
}
