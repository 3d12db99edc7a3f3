namespace GalmeLor.SmartCard
{
    [System.Flags]
    public enum SCardProtocolIdentifiers
    {
        Undefined = 0,
        /// <summary>
        /// Any equals T0 | T1 (1 | 2 = 3), and Optimal and Undefined both equal 0.
        /// </summary>
        Any = 3,
        /// <summary>The name DeviceIntegrator's NFC reader uses for Any.</summary>
        AnyProtocol = Any,
        Default = unchecked((int) 2147483648),
        Optimal = 0,
        T0 = 1,
        T1 = 2,
        Raw = 65536,
    }
}
