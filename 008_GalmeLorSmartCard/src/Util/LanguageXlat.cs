namespace GalmeLor.SmartCard.Util
{
	/// <summary>
	/// Message catalog of this library. The translated tables are not part of these sources, so
	/// each entry hands back its own key.
	/// </summary>
	internal static class LanguageXlat
	{
		internal static class Catalog
		{
			internal static string ResUnsupportedTag => nameof(ResUnsupportedTag);
			internal static string ResValueTooLong => nameof(ResValueTooLong);
			internal static string ResMissingValue => nameof(ResMissingValue);
			internal static string ResInValidState => nameof(ResInValidState);
		}
	}
}
