namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.StatusCodes
{
    public enum ErrorCodes
    {
        /// <summary>
        /// The codes fall in bands: 20xx for messaging, 2100 to 2106 for the message router, 2111
        /// to 2116 for sockets, 6006 for a lock, and 70xx for terminal and general faults.
        /// </summary>
        ErrorWhenSendingMessage = 2011, // 0x000007DB
        ErrorWhenReceivingMessage = 2012, // 0x000007DC
        BaxiLocked = 6006, // 0x00001776
        UnknownError = 7001, // 0x00001B59
        /// <summary>
        /// MsgRouterErrorRange has the same value as the first router code band and matches no
        /// single fault.
        /// </summary>
        MsgRouterErrorRange = 2100, // 0x00000834
        GeneralMsgrouterError = 2101, // 0x00000835
        MsgrouterTimeout = 2102, // 0x00000836
        SocketErrorMsgRouter = 2103, // 0x00000837
        MessageLengthErrorMsgRouter = 2104, // 0x00000838
        SendingOfMessageFailed = 2105, // 0x00000839
        ConnectionError = 2106, // 0x0000083A
        GeneralSocketError = 2111, // 0x0000083F
        SocketTimeout = 2112, // 0x00000840
        SocketErrorServer = 2113, // 0x00000841
        MessageLengthErrorServer = 2114, // 0x00000842
        MessageSendingFailed = 2115, // 0x00000843
        SocketConnectionError = 2116, // 0x00000844
        OpenRejected = 7005, // 0x00001B5D
        ObsoleteTerminalVersion = 7007, // 0x00001B5F
        NoHostContact = 7008, // 0x00001B60
        NoResponseFromTerminal = 7009, // 0x00001B61
        CreateLogDirectoryFail = 7010, // 0x00001B62
        OpenIOFail = 7011, // 0x00001B63
        UnexpectedFrame = 7012, // 0x00001B64
        CloseRejected = 7013, // 0x00001B65
        UnknownTerminalFrame = 7015, // 0x00001B67
        TerminalRebootDetected = 7016, // 0x00001B68
    }
}
