namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.StatusCodes
{
    public enum MethodRejectCodes
    {
        /// <summary>
        /// 7100 to 7104 reject a call because of the terminal's state; 74xx name the setting that
        /// was rejected; 75xx a bad transfer or tag argument; 76xx a multi-instance problem; 77xx a
        /// load or data failure.
        /// </summary>
        ProcessingPreviousCommand = 7100, // 0x00001BBC
        UnableToProcess = 7101, // 0x00001BBD
        AlreadyOpen = 7102, // 0x00001BBE
        NotActive = 7103, // 0x00001BBF
        TerminalBusyAdministration = 7104, // 0x00001BC0
        /// <summary>
        /// From here to 7431 each code names a setting with the same name on IBaxi.
        /// </summary>
        LogFilePrefix = 7401, // 0x00001CE9
        LogFilePath = 7402, // 0x00001CEA
        HostIPAddress = 7403, // 0x00001CEB
        VendorInfoExtended = 7404, // 0x00001CEC
        TraceLevel = 7405, // 0x00001CED
        BaudRate = 7406, // 0x00001CEE
        COMPort = 7407, // 0x00001CEF
        HostPort = 7408, // 0x00001CF0
        IndicateEOTTransactions = 7409, // 0x00001CF1
        CutterSupport = 7410, // 0x00001CF2
        PrinterWidth = 7411, // 0x00001CF3
        DisplayWidth = 7412, // 0x00001CF4
        PowerCycleCheck = 7413, // 0x00001CF5
        TIDSupervision = 7414, // 0x00001CF6
        AutoGetCustomerInfo = 7415, // 0x00001CF7
        DeviceString = 7416, // 0x00001CF8
        TerminalReady = 7420, // 0x00001CFC
        UseDisplayTextID = 7421, // 0x00001CFD
        UseExtendedLocalMode = 7422, // 0x00001CFE
        MsgRouterIpAddress = 7423, // 0x00001CFF
        MsgRouterOn = 7424, // 0x00001D00
        MsgRouterPort = 7425, // 0x00001D01
        UseSplitDisplayText = 7426, // 0x00001D02
        DisplayTextInLM = 7427, // 0x00001D03
        AlwaysUseTotalAmountInExtendedLM = 7428, // 0x00001D04
        ClientID = 7429, // 0x00001D05
        SocketListener = 7430, // 0x00001D06
        BluetoothTunnel = 7431, // 0x00001D07
        OnlyTrack2Support = 7501, // 0x00001D55
        InvalidTrackLength = 7502, // 0x00001D56
        TransferAmountInvalidType = 7503, // 0x00001D57
        TransferAmountDataTooLong = 7504, // 0x00001D58
        TransferAmountArticleDetailsTooLong = 7505, // 0x00001D59
        InvalidOperatorID = 7506, // 0x00001D5A
        InvalidAdministrationCode = 7507, // 0x00001D5B
        TLDUnknownType = 7508, // 0x00001D5C
        TLDBadFieldValue = 7509, // 0x00001D5D
        TLDCouldNotBuild = 7510, // 0x00001D5E
        TransferAmountPCCTooLong = 7511, // 0x00001D5F
        TransferAmountPCCNotAlphanumeric = 7512, // 0x00001D60
        TransferAmountAuthCodeTooLong = 7513, // 0x00001D61
        TransferAmountAuthCodeNotAlphanumeric = 7514, // 0x00001D62
        JSONBadFieldValue = 7515, // 0x00001D63
        TransferAmountOptionalDataTooLong = 7516, // 0x00001D64
        MultiInstanceClientidNotExisting = 7601, // 0x00001DB1
        MultiInstanceClientidInUse = 7602, // 0x00001DB2
        MultiInstanceBadConfigFile = 7603, // 0x00001DB3
        PANNotNumeric = 7700, // 0x00001E14
        LoadFailed = 7701, // 0x00001E15
        OperatorIDMissing = 7702, // 0x00001E16
        FileError = 7703, // 0x00001E17
        XMLError = 7704, // 0x00001E18
        CurrencyCodeMissing = 7705, // 0x00001E19
    }
}
