/// <summary>
/// Process-wide static state, shared by every caller; no synchronization on access.
/// </summary>
internal static class SettingsStore
{
    /// <summary>
    /// Null until assigned; any code may overwrite it.
    /// </summary>
    public static string FirstValue { get; set; }

    public static string SecondValue { get; set; }

    /// <summary>Why the last CardTerminalConfig.Create returned no terminal; empty after a success.</summary>
    public static string LastStatus { get; set; }
}
