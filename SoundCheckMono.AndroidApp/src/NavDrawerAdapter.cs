/*
 * Supplies navigation drawer rows from an array of names and pairs each of the first five
 * positions with a fixed icon. Rows are recycled through convertView, and the item id is simply
 * the position.
 */
using System;
using Android.Views;
using Android.Widget;
using Android.Content;
using HearingTestLogic_MonoTouch;
using Java.Lang;

namespace SoundCheckMono.AndroidApp
{
	public class NavDrawerAdapter : BaseAdapter
	{
		Context Context;

		string[] Names;

		public NavDrawerAdapter (Context context, string[] names)
		{
			Names = names;
			Context = context;
		}

		public override Java.Lang.Object GetItem (int position)
		{
			// The string is converted implicitly to a Java.Lang.Object for the Java adapter API.
			return Names [position];
		}

		public override long GetItemId (int position)
		{
			return position;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{

			View view;
			// Inflate only when nothing is recycled; a reused row already has its text and icon
			// views.
			if (convertView == null) {
				view = ((LayoutInflater)Context.GetSystemService (Context.LayoutInflaterService)).Inflate (Resource.Layout.nav_drawer_listitem, null);
			} else {
				view = convertView;
			}
				

			var text = view.FindViewById<TextView> (Resource.Id.nav_drawer_item_text);
			var image = view.FindViewById<ImageView> (Resource.Id.nav_drawer_item_icon);

			text.Text = Names [position];

			// Icons follow position, not name: 0 and 1 get the next and previous arrows, and 2 to
			// 4 get test, result and info; a later position keeps whatever icon the row already
			// shows.
			switch (position) {
				case 0: 
					image.SetImageDrawable (Context.Resources.GetDrawable(Resource.Drawable.webview_actionbar_next));
					break;
				case 1:
					image.SetImageDrawable (Context.Resources.GetDrawable(Resource.Drawable.webview_actionbar_prev));
					break;
				case 2:
					image.SetImageDrawable (Context.Resources.GetDrawable (Resource.Drawable.test_white));
					break;
				case 3:
					image.SetImageDrawable (Context.Resources.GetDrawable(Resource.Drawable.result_white));
					break;
				case 4:
					image.SetImageDrawable (Context.Resources.GetDrawable (Resource.Drawable.info_white));
					break;
				
			}

			return view;
		}

		public override int Count
		{
			get { return Names.Length; }
		}
	}
}
