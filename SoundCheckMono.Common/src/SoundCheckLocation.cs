/*
 * Lists the SoundCheckLocation values; None is zero, the default for unset fields.
 */
namespace SoundCheckMono.Common {
	public enum SoundCheckLocation	{
		None,
		Test,
		Vikings,
		Seahawks,
		Tech2,
		WinterPark,
		SeniorGames
	}
}
