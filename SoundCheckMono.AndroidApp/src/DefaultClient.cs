/*
 * WebView client that calls back after each page finishes loading, and can hand link navigation to
 * a callback instead of the WebView.
 */
using System;
using Android.Webkit;
using Xamarin.Essentials;
using System.IO;
using Android.OS;
using Uri = Android.Net.Uri;
using File = Java.IO.File;

namespace SoundCheckMono.AndroidApp
{
    public class DefaultClient : WebViewClient
    {
		Action _RefreshMenuItems;
		Action<string> _OverrideUrlCallback;

		public DefaultClient (Action refreshItems, Action<string> overrideUrlCallback)
		{
			_RefreshMenuItems = refreshItems;
			_OverrideUrlCallback = overrideUrlCallback;
		}

		public override void OnPageFinished (WebView view, string url)
		{
			base.OnPageFinished (view, url);

			if (_RefreshMenuItems != null) {
				_RefreshMenuItems ();
			}

		}

		public override bool ShouldOverrideUrlLoading (WebView view, string url)
		{
			base.ShouldOverrideUrlLoading (view, url);

			if (_OverrideUrlCallback != null) {
				_OverrideUrlCallback (url);
				// Returning true stops the WebView from loading the URL itself; with no callback,
				// false lets it load normally.
				return true;
			}

			return false;
		}
    }
}
