namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums
{
    /// <summary>
    /// No member has an explicit value, so the declaration order sets the numbers: Sale is 0,
    /// Refund is 1, and so on up to Tokenisation at 16. Anywhere these are stored or sent as
    /// integers, inserting or reordering a member silently changes the meaning of every later one.
    /// Add new kinds at the end. MotoSale and MotoRefund share the same description, and the keyed,
    /// card-not-present rule in it applies to both.
    /// </summary>
    public enum EftTransactionType
    {
        //     The transaction is a sales transaction. The TransactionData.Amount parameter
        //     specifies the sales amount.
        Sale,
        //     A refund request must follow to credit the PED. No amount is required. The
        //     amount that the customer is refunded must be the same as was processed as a
        //     sales transaction. Refunds must be performed on the same Merchant ID (MID)/terminal
        //     ID as the original transaction.
        Refund,
        //     Void transactions apply to immediate uncaptured purchases, and get reversed
        //     during acquirer settlement or upon customer or merchant requests which can
        //     be for unintentional double purchase. The PED specifies to the host during
        //     its next connection that any previous authorizations are no longer to be treated
        //     as a sale.
        //     
        //     Void needs to be performed on the same MID of the original transaction.
        Void,
        //     Request to get receipt detail of a previousEFT-Txn
        Duplicata,
        //     The transaction is a cash advance, if available on the defined merchant host.
        CashAdvance,
        //     The PIN Change transaction enables an EFT card holder to change the PIN on
        //     an EFT Debit card when at an EFT POS. This is only supported on terminals that
        //     have PIN pads that support two-way messaging.
        PWCB,
        //     Pre-authorizations provide the opportunity to qualify the consumer before a
        //     service is provided, for example, at a hotel or at a car rental service. The
        //     transaction data is registered by the terminal. The cardholder owns the card
        //     and the merchant owns the terminal, and when the transaction is captured by
        //     the merchant, the funds are captured.
        PreAuth,
        //     The “Completion” transaction is used to finalize a “PreAuth” transaction. This
        //     is often used in a hotels and restaurants.
        Completion,
        //     The “Verify Account” transaction is to check if a credit card is valid; although,
        //     it does not check balance/credit limit. The acquirer must support this transaction
        //     for this to work; however it does not transfer funds, it just verifies a card
        //     is usable.
        VerifyAccount,
        //     Reversal is a request message for a full reversal of a transaction. Typically
        //     used when a communication with host is interrupted (TCP closed)
        Reversal,
        //     The “Force” transactions process a purchase and let the transaction go through
        //     even if the PED got a negative response from the host. This type of transaction
        //     is common when a merchant has agreed to continue with a transaction and take
        //     on the full risk that the transaction may not be approved after informing the
        //     customer.
        //     
        //     Beware of fraudulent use by merchant.
        Force,
        //     This is the cardholder/consumer entering the account and expiration date directly
        //     (keyed) when the merchant or ECR reads no track2 and payment type is credit
        MotoSale,
        //     This is the cardholder/consumer entering the account and expiration date directly
        //     (keyed) when the merchant or ECR reads no track2 and payment type is credit
        MotoRefund,
        //     PreAuthReversal is sent to remove an authorization from a PreAuth at host level.
        PreAuthReversal,
        //     Cancels a pending transaction, if a timeout occurs for both client and/or server
        Cancel,
        //     IncrementPreAuth
        PreAuthIncrement,
        //     Reserved, tokenization
        Tokenisation
    }
}
