/*
 * Holds shared constants: web addresses, the separators used to read an id out of a callback URL,
 * the noise warning texts and the stadium names.
 */
namespace SoundCheckMono.Common {
	/// <summary>
	/// A static class of common strings
	/// </summary>
	public static class Strings {

		public const string JourneyPdfName = "Journey_To_Better_Hearing_Brochure";
		public const string ZenrovioWebSite = "http://www.vendor.example";
		public const string HearingAidWebSite = "http://www.hearinginfo.example";
		public const string ZenrovioFoundation = "http://www.foundation.example";
		
		public const string FindDealerJavascriptIdentifier = "myapp:";
		public const string FindDealerPhone = "phone";
		public const string FindDealerEmail = "email";
		
		public static string[] FindDealerJavascriptFirstSplit = new string[]{"//"};
		public static string[] FindDealerJavascriptSecondSplit = new string[]{";"};
		public static string[] FindDealerEqualSplit = new string[]{"="};

		public const string Untitled = "Untitled Test";

		/// <summary>
		/// NoiseCheckScreenLogic picks one of these per level band, from 80 and up through 130 and
		/// up.
		/// </summary>
		public const string Warning80 = "Level can start to cause damage!";
		public const string Warning90 = "Risk of damage in 4 hours!";
		public const string Warning100 = "Risk of damage in 2 hours!";
		public const string Warning110 = "Risk of damage in 30 minutes!";
		public const string Warning120 = "Risk of damage in 15 minutes!";
		public const string Warning130 = "Risk of immediate damage!";

		public const string WFA = "WFA";
		public const string Tech2 = "Tech2";
		public const string TCF = "TCF";
		public const string CenturyLink = "CenturyLink";
	}
}
