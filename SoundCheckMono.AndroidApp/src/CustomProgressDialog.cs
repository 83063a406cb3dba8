/*
 * Shows a modal dialog that cannot be cancelled, with the message as its title and a default
 * ProgressBar as its body; the caller keeps the returned dialog and must dismiss it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SoundCheckMono.AndroidApp
{
	public class CustomProgressDialog : Dialog
	{

		public static CustomProgressDialog Show(Context context, string message)
		{
			var dialog = new CustomProgressDialog(context);
			dialog.SetTitle(message);
			dialog.SetCancelable(false);
			dialog.AddContentView(new ProgressBar(context), new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
			dialog.Show();
			return dialog;
		}

		public CustomProgressDialog(Context context) : base(context, Resource.Style.style_progressbar_dialogue)
		{
		}
	}
}
