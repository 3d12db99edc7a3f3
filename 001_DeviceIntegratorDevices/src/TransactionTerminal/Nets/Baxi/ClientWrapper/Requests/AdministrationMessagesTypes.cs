namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests
{
    public enum AdministrationMessagesTypes
    {
        /// <summary>
        /// Each value packs two ASCII digits into one 16-bit number, high byte first; 0x3130 is '1'
        /// then '0', so the code reads "10".
        /// </summary>
        NotUsed0 = 12336, // 0x00003030
        NotUsed1 = 12337, // 0x00003031
        NotUsed2 = 12338, // 0x00003032
        NotUsed3 = 12339, // 0x00003033
        NotUsed4 = 12340, // 0x00003034
        NotUsed5 = 12341, // 0x00003035
        NotUsed6 = 12342, // 0x00003036
        NotUsed7 = 12343, // 0x00003037
        NotUsed8 = 12344, // 0x00003038
        NotUsed9 = 12345, // 0x00003039
        /// <summary>
        /// The numbering skips 0x3131, 0x3133 and 0x3139, so codes are not consecutive and cannot
        /// be made by adding an offset.
        /// </summary>
        ReconciliationFunction = 12592, // 0x00003130
        CancellationRequest = 12594, // 0x00003132
        AnnulFromEcr = 12596, // 0x00003134
        BalanceInquiry = 12597, // 0x00003135
        XReport = 12598, // 0x00003136
        ZReport = 12599, // 0x00003137
        SendOfflineTransactionsToHost = 12600, // 0x00003138
        PrintOfStoredEotTransactions = 12602, // 0x0000313A
        FinishCurrentDialogue = 12603, // 0x0000313B
        PrintLatestFinancialTransactionReceipt = 12604, // 0x0000313C
        SendLatestFinancialTransactionResult = 12605, // 0x0000313D
        StartSoftwareDownload = 12606, // 0x0000313E
        StartDatasetDownload = 12607, // 0x0000313F
    }
}
