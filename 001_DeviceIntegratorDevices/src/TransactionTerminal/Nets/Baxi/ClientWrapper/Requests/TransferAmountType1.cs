namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests
{
    public enum TransferAmountType1
    {
        /// <summary>
        /// Each value is the ASCII code of one character, '0' = 48 to 'D' = 68; 63 ('?') is not
        /// used.
        /// </summary>
        PurchaseAmount = 48, // 0x00000030
        ReturnOfGoods = 49, // 0x00000031
        AnnulateLastAmount = 50, // 0x00000032
        PurchaseWithCashBack = 51, // 0x00000033
        PREAuthorisation = 52, // 0x00000034
        Adjustment = 53, // 0x00000035
        BalanceInquiry = 54, // 0x00000036
        CompleteReceipt = 55, // 0x00000037
        Deposit = 56, // 0x00000038
        CashWithdrawal = 57, // 0x00000039
        LoadEpurseCard = 58, // 0x0000003A
        MerchandisePurchase = 59, // 0x0000003B
        MerchandiseReversal = 60, // 0x0000003C
        MerchandiseCorrection = 61, // 0x0000003D
        Bonus = 62, // 0x0000003E
        ForceOffline = 64, // 0x00000040
        IncrementalPREAuthorisation = 65, // 0x00000041
        PartialAndComplete = 66, // 0x00000042
        SaleCompletionPREAuthorisation = 67, // 0x00000043
        BonusRefund = 68, // 0x00000044
    }
}
