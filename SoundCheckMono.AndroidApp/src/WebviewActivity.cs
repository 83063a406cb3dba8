/*
 * Shows a web page or a bundled HTML asset named in the launch intent, with optional back, forward
 * and refresh menu items kept in step with the WebView's history. DefaultClient calls
 * RefreshMenuItems after each page load. The Up button and the device back key both return to
 * MainActivity instead of stepping back through the history.
 */
using Android.App;
using Android.Content;
using Android.OS;
using HearingTestLogic_MonoTouch;
using Android.Webkit;
using System.Text;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using Android.Content.PM;
using AndroidX.AppCompat.App;

namespace SoundCheckMono.AndroidApp
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class WebviewActivity : AppCompatActivity
	{
		private WebView _Webview;
		private string _Url;
		private IMenuItem _Previous;
		private IMenuItem _Next;
		private IMenuItem _Refresh;
		private bool ShowActionItems;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.webview);
			_Webview = FindViewById<WebView> (Resource.Id.webView);

			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			SupportActionBar.SetDisplayShowTitleEnabled (false);

			if (Intent.Extras != null) {
				_Url = Intent.Extras.GetString (Utils.UrlKey, string.Empty);
				// Action items are shown by default; when the intent turns them off, the menu is
				// never inflated.
				ShowActionItems = Intent.Extras.GetBoolean(Utils.ShowActionItemsKey,true);
				if (Intent.Extras.GetBoolean (Utils.IsAssetKey, false)) {
					if (!ShowActionItems) {
						_Webview.SetBackgroundColor (Color.Argb(1, 0, 0, 0));
						_Webview.SetBackgroundResource (Resource.Drawable.black_rounded_box);
					}
						
					// The asset's HTML is read into a string and loaded as data rather than
					// fetched by URL.
					_Webview.LoadDataWithBaseURL (null, Utils.ReadAsset (this, _Url), "text/html", "utf-8", null);
				} else {

					_Webview.LoadUrl (_Url);
				}
			}

			_Webview.Settings.BuiltInZoomControls = true;
			_Webview.Settings.DefaultZoom = WebSettings.ZoomDensity.Far;

			// No override callback is given, so links load inside this WebView.
			var client = new DefaultClient (RefreshMenuItems, null);
			_Webview.SetWebViewClient (client);
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			RefreshMenuItems ();
			return base.OnPrepareOptionsMenu(menu);
		}
		private void RefreshMenuItems()
		{
			// The fields stay null until the menu exists, and when action items are hidden
			// FindItem finds nothing, so this returns early.
			if (_Webview == null || _Previous == null || _Next == null) {
				return;
			}

			if (_Webview.CanGoBack ()) {
				_Previous.SetVisible (true);
			} else {
				_Previous.SetVisible (false);
			}

			if (_Webview.CanGoForward ()) {
				_Next.SetVisible (true);
			} else {
				_Next.SetVisible (false);
			}

		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			if (ShowActionItems) {
				MenuInflater.Inflate (Resource.Menu.webview_actionbar_menu, menu);
			}

			// Each item is looked up only while its field is still null.
			if (_Previous == null) {
				_Previous = menu.FindItem (Resource.Id.webview_previous_action);
			}
			if (_Next == null) {
				_Next = menu.FindItem (Resource.Id.webview_next_action);
			}
			if (_Refresh == null) {
				_Refresh = menu.FindItem (Resource.Id.webview_refresh_action);
			}
				
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
			case Android.Resource.Id.Home:
				GoBack ();
				break;
			case Resource.Id.webview_previous_action:
				if (_Webview.CanGoBack ()) {
					_Webview.GoBack ();
				}
				break;
			case Resource.Id.webview_next_action:
				if (_Webview.CanGoForward ()) {
					_Webview.GoForward ();
				}
				break;
			case Resource.Id.webview_refresh_action:
				_Webview.Reload ();
				break;
			}
			return base.OnOptionsItemSelected(item);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// Saves the URL the activity was started with, under the same key the intent uses.
			outState.PutString(Utils.UrlKey,_Url);
		}

	    public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
	        if (keyCode == Keycode.Back)
	        {
	           GoBack ();
		       return true;
	        }

	        return base.OnKeyDown(keyCode, e);
		}

		private void GoBack()
		{
			Intent goToMainActivityIntent = new Intent (this, typeof(MainActivity));
			// ClearTop closes any activities above an existing MainActivity in the task before
			// showing it.
			goToMainActivityIntent.SetFlags (ActivityFlags.ClearTop);
			StartActivity (goToMainActivityIntent);

			Finish ();
		}
	}
}
