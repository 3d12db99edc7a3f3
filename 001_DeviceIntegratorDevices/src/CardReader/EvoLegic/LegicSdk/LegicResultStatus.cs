namespace DeviceIntegrator.Devices.CardReader.EvoLegic.LegicSdk
{
    /// <summary>
    /// Values 0x00 to 0x1E match the DLL's return codes. Unknown (-1) is not returned by the DLL;
    /// it stands for any code outside this list. The Sam entries report that a security application
    /// was found on the tag, so they are not plain failures.
    /// </summary>
    public enum LegicResultStatus
    {
        Ok = 0x00,                                 // success
        InvalidPointer = 0x01,                            // invalid pointer
        NotImplemented = 0x02,                            // function not implemented
        NoProtocol = 0x03,                            // no support for this protocol (implementation in DLL)
        Open = 0x04,                            // open error
        Close = 0x05,                            // close error
        Write = 0x06,                            // write error
        Read = 0x07,                            // read error
        SetSpeed = 0x08,                            // set speed error
        SetTimeout = 0x09,                            // set timout error
        InvalidData = 0x0A,                            // invalid data error
        Size = 0x0B,                            // size error
        Data = 0x0C,                            // data error
        DataSize = 0x0D,                            // write more data than buffer
        MoreData = 0x0E,                            // MT read with more data error
        WrongApp = 0x0F,                            // wrong application for MT analyse
        Cmd = 0x10,                            // command error
        State = 0x11,                            // no used
        NoTransport = 0x12,                            // send command error
        Crc = 0x13,                            // crc error
        ExecCmd = 0x14,                            // execute command error
        RcvData = 0x15,                            // receive data error
        SamFound = 0x16,                            // v2 security application (SAM) in tag found
        Sam63Found = 0x17,                            // (old) v1 security application (SAM) in tag found
        Sam64FoundDataDel = 0x18,                            // v3 security application (SAM) in tag found (with barrier bit)
        Sam64FoundDataMem = 0x19,                            // v3 security application (SAM) in tag found (without barrier bit)
        Sam64FoundMemFull = 0x1A,                            // v3 security application (SAM) in tag found (memory full bit set)
        MtNotSupported = 0x1B,                            // selection terminate MT not supported by TEV
        NoTag = 0x1C,                            // no tag in field
        Feature = 0x1D,                            // feature not found
        OtherError = 0x1E,                            // another error not covered be the list above
        Unknown = -1                            // unknown error from LegicDllCaller
    }
}
