namespace GalmeLor.SmartCard
{
    public enum SCardControlCodes
    {
        Power = 3211268, // PC/SC: Restart (Power Down/Up).
        GetAttribute = unchecked(3211272), // PC/SC: GetAttributes
        SetAttribute = 3211276, // PC/SC: SetAttributes.
        Confiscate = 3211280, // PC/SC: CaptureCard.
        Transmit = 3211284,
        Eject = 3211288,
        Swallow = 3211292,
        Read = 3211296,
        Write = 3211300, // n/a.
        Present = 3211304, // PC/SC: CheckCardPresent.
        Absent = 3211308, // n/a.
        Protocol = 3211312, // n/a.
        /// <summary>
        /// Codes rise in steps of 4, but 3211316 is skipped before State, so don't renumber by
        /// position.
        /// </summary>
        State = 3211320, // PC/SC: CheckCardState.
        GetLastError = 3211324, // PC/SC: GetLastError.
        GetPerfCounter = 3211328 // n/a.
    }
}
