/*
 * Lists the PED states a status query can yield. Values 0 to 33 run without gaps, then
 * StateWaitingConfirmSignature jumps to 144. Names and numbers match PedState in
 * ElavonProtocol.Dto, which adds 145 to 147.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes
{
    public enum PedStateOutcome
    {
        /// <summary>
        /// Unknown is 0, so default(PedStateOutcome) reads as Unknown.
        /// </summary>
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
        /// Casting a PedState of 145 to 147 into this enum gives a value with no named member.
        /// </summary>
        StateWaitingConfirmSignature = 144
    }

}
