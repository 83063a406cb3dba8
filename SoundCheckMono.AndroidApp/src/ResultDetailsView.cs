/*
 * A LinearLayout that inflates the result detail layout into itself and shows the given text; the
 * caller's layout parameters are applied after inflation.
 */
using Android.Content;
using Android.Widget;
using Android.Util;
using Android.Views;
using HearingTestLogic_MonoTouch;

namespace SoundCheckMono.AndroidApp
{
	public class ResultDetailsView : LinearLayout
	{
		Context _Context;
		TextView _Textview;
		string _Text;

		public ResultDetailsView(Context context, LinearLayout.LayoutParams parms,string text):base(context)
		{
			_Context = context;
			_Text = text;
			Initialize ();
			this.LayoutParameters = parms;
		}

		private void Initialize()
		{
			Inflate (_Context, Resource.Layout.result_detail_view, this);

			_Textview = FindViewById<TextView> (Resource.Id.result_detail_view_text);
			_Textview.Text = _Text;
		
		}
	}
}
