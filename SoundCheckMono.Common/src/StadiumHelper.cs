/*
 * Maps a Stadium value to its display name from Strings; None and any value without a case give an
 * empty string.
 */
using SoundCheckMono.Common;

namespace SoundCheckMono.Common {
	public static class StadiumHelper {

		public static string GetStringForStadium(Stadium stadium) {
			switch(stadium) {
			case Stadium.None:
				return string.Empty;
			case Stadium.Seahawks:
				return Strings.CenturyLink;
			case Stadium.Vikings:
				return Strings.TCF;
			case Stadium.Tech2:
				return Strings.Tech2;
			default:
				return string.Empty;
			}
		}
	}
}
