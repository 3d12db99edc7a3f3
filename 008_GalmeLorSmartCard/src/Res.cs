namespace GalmeLor.SmartCard
{
	/// <summary>
	/// Resource strings of SCardComm by category and key. The resource tables are not part of
	/// these sources, so a lookup hands back its key.
	/// </summary>
	internal static class Res
	{
		public const string Logging = nameof(Logging);
		public const string Pcsc = nameof(Pcsc);

		public const string SCardCtrlAssignEmptyResourceMgr = nameof(SCardCtrlAssignEmptyResourceMgr);
		public const string SCardCtrlConnectDisposed = nameof(SCardCtrlConnectDisposed);
		public const string SCardCtrlReconnectDisposed = nameof(SCardCtrlReconnectDisposed);
		public const string SCardCtrlDisconnectDisposed = nameof(SCardCtrlDisconnectDisposed);
		public const string SCardCtrlBeginTransDisposed = nameof(SCardCtrlBeginTransDisposed);
		public const string SCardCtrlEndTransDisposed = nameof(SCardCtrlEndTransDisposed);
		public const string SCardCtrlTransmitDisposed = nameof(SCardCtrlTransmitDisposed);
		public const string SCardCtrlControlDisposed = nameof(SCardCtrlControlDisposed);
		public const string SCardCtrlFeatureCheckDisposed = nameof(SCardCtrlFeatureCheckDisposed);
		public const string SCardCtrlFeatureNotSupported = nameof(SCardCtrlFeatureNotSupported);
		public const string SCardCtrlPinModifyEmptyStruct = nameof(SCardCtrlPinModifyEmptyStruct);
		public const string SCardCtrlPinVerifyEmptyStruct = nameof(SCardCtrlPinVerifyEmptyStruct);
		public const string PcscSharingViolationReporting = nameof(PcscSharingViolationReporting);

		public static string GetString(string sCategory, string sKey) => sKey;
	}

	/// <summary>Resource lookup of CardPcScTerminalBase; the tables are not part of these sources, so it hands back the key.</summary>
	internal static class SCardResourceRetriever
	{
		public static string GetResourceString(System.Resources.ResourceManager aResourceManager, string sKey) => sKey;
	}
}
