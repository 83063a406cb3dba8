/*
 * Contract for a fragment that exposes a title and a settable continue command.
 */
using System.Windows.Input;
using Android.App;

namespace SoundCheckMono.AndroidApp
{
	public interface INavigationFragment
	{
		string Title { get; }

		ICommand ContinueCommand { get; set; }
	}
}
