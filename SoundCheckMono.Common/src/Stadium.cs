/*
 * Enumerates selectable stadiums, with None as the default zero value.
 */
namespace SoundCheckMono.Common
{
	public enum Stadium
	{
		None,
		Test,
		Vikings,
		Seahawks,
		Tech2,
		WinterPark
	}
}
