/*
 * A LinearLayout that inflates the stadium action bar layout into itself from any of its three
 * view constructors, so it works from code and from XML; Init must then be called to set the title
 * text.
 */
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;

namespace SoundCheckMono.AndroidApp
{
	public class StadiumActionBar : LinearLayout
	{
		private Context _context;

		public StadiumActionBar(Context context) : base(context) 
		{
			_context = context;
			Initialize();
		}

		public StadiumActionBar (Context context, IAttributeSet attrs) : base(context, attrs) 
		{
			_context = context;
			Initialize();
		}

		public StadiumActionBar (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) 
		{
			_context = context;
			Initialize();
		}

		private void Initialize()
		{
			Inflate (_context, Resource.Layout.stadium_actionbar, this);
		}

		public void Init(string title)
		{
			var titleView = FindViewById<TextView> (Resource.Id.title_textview);
			titleView.Text = title;
		}
	}
}
