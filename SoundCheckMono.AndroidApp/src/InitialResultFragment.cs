/*
 * Shows the summary of one finished test in a WebView. OnAttach takes the test id from the host
 * activity, which must implement ITestResultParent. Init loads that test's results from the
 * repository, turns them into JSON and fills an HTML template read from the app assets. The
 * options menu hands the same test id back to the host so it can e-mail the results.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using SoundCheckMono.Common;
using TinyIoC;
using Android.Graphics;
using Environment = Android.OS.Environment;
using HearingTestLogic_MonoTouch;
using Android.Webkit;

namespace SoundCheckMono.AndroidApp
{
    public class InitialResultFragment : Fragment
    {
        private View _Rootview;
        private WebView _webview;
        private int _testId;
        private ITestResultParent _parent;

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            SetHasOptionsMenu(true);
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (container == null) return null;

            _Rootview = inflater.Inflate(Resource.Layout.InitialResultView, container, false);
            Init();
            return _Rootview;
        }

        /// <summary>
        /// Runs before OnCreate and OnCreateView, so _testId is already set when Init checks it;
        /// the cast fails for a host that does not implement ITestResultParent.
        /// </summary>
        public override void OnAttach(Android.App.Activity activity)
        {
            base.OnAttach(activity);
            _parent = (ITestResultParent)activity;
            _testId = _parent.GetCurrentTestId();
        }

        void Init()
        {
            // Get web page for summary
            _webview = _Rootview.FindViewById<WebView>(Resource.Id.webview);
            _webview.Settings.JavaScriptEnabled = true;

            _webview.SetVerticalScrollbarOverlay(true);
            _webview.SetHorizontalScrollbarOverlay(false);

            // Enable cache for smooth scrolling
            _webview.DrawingCacheEnabled = true;

            // Together these fit the page's width to the screen.
            _webview.Settings.LoadWithOverviewMode = true;
            _webview.Settings.UseWideViewPort = true;

            // A test id of zero or less loads nothing, and the WebView stays empty.
            if (_testId > 0)
            {
                HearingScreenerResults results = TinyIoCContainer.Current.Resolve<ITestResultsRepository>().GetTestResults(_testId);
                TestResultsModel testResults = Utils.BuildTestResultsModel(this.Context, results.ToneTestResults);
                string testResultsJson = testResults.ToJson();
                string htmlFile = null;
                using (Stream stream = this.Activity.Assets.Open("index.html"))
                using (StreamReader reader = new StreamReader(stream))
                    htmlFile = reader.ReadToEnd();

                // Placeholder tokens in the template are replaced: the JSON goes where
                // "jsondatahere" appears, and RESULT_ICON becomes checkMarkTest or exclamation
                // depending on the articulation result.
                string output = Regex.Replace(htmlFile, "jsondatahere", testResultsJson);

                if (testResults.ArticulationResult.HasNormalHearing)
                {
                    output = Regex.Replace(output, "RESULT_ICON", "checkMarkTest");
                }
                else
                {
                    output = Regex.Replace(output, "RESULT_ICON", "exclamation");
                }

                Activity.RunOnUiThread(() =>
                {                    
                    // The asset base URL lets relative references in index.html, such as scripts,
                    // styles and images, resolve from the same asset folder.
                    _webview.LoadDataWithBaseURL("file:///android_asset/", output, "text/html", "utf-8", null);
                });
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.InitialResultActions, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The e-mail action passes the current test id to the host and returns true to mark
            // the item as handled.
            if (item.ItemId == Resource.Id.action_email)
            {
                _parent.InitEmailResults(_testId);
                return true;
            }

            // The Up (home) item is consumed without any action.
            if (item.ItemId == Android.Resource.Id.Home)
                return true;

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Maps a level onto a 0 to 1 scale running from 5 to 80. For example, 42.5 gives 0.5 and
        /// 80 gives 1, and a missing level gives 0; values outside 5..80 are not clamped.
        /// </summary>
        private float GetHearingLossFraction(float? level)
        {
            return level.HasValue ? (level.Value - 5f) / 75 : 0;
        }
    }
}
