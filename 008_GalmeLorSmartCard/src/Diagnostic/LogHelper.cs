namespace GalmeLor.SmartCard.Diagnostic
{
	internal static class LogHelper
	{
		public static void WriteLine(string sMessage)
		{
			// Output reaches only the configured Trace listeners, and the call is compiled away
			// when TRACE is not defined.
			System.Diagnostics.Trace.WriteLine(sMessage);
		}
	}
}
