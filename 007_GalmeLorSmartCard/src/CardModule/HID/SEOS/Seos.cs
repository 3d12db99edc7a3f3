namespace GalmeLor.SmartCard.CardModule.HID.SEOS
{
    /// <summary>
    /// API version constants
    /// </summary>
    public static class Seos
    {
        /// <summary>
        /// The API Version
        /// </summary>
        public const string SEOS_API_VERSION = @"SEOS card module rev 24AUG2021";
    }
}
