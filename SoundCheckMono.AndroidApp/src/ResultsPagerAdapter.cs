/*
 * Shows one test's results as four swipeable pages, each a WebView loading a bundled HTML template
 * filled with that test's data. The constructor resolves the results repository from the TinyIoC
 * container, builds a results model from the stored tone results for the given test id, and
 * serialises it to JSON once. InstantiateItem then reads the template for the requested position
 * and substitutes that JSON. For the second page it also swaps in an image and localized texts,
 * chosen by whether hearing was judged normal.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Newtonsoft.Json;
using SoundCheckMono.Common;

namespace SoundCheckMono.AndroidApp
{
    public class ResultsPagerAdapter : PagerAdapter
    {
        readonly int[] res = { Resource.Layout.resultPageLayout, Resource.Layout.speechResultLayout, Resource.Layout.resultsPage4, Resource.Layout.layoutLearnMore };

        private View root;
        private int testId;
        private string json;
        private View[] views;
        private Activity activity;


        private TestResultsModel Model;

       
        private WebView _webView;

        public ResultsPagerAdapter(View root, Activity activity, int testId) 
        {
            this.testId = testId;
            this.activity = activity;
            this.root = root;
            // The model is built here once, so every page created later shows the data as it was
            // loaded at construction.
            this.Model = Utils.BuildTestResultsModel(activity, TinyIoC.TinyIoCContainer.Current.Resolve<HearingTestLogic_MonoTouch.ITestResultsRepository>().GetTestResults(testId).ToneTestResults);
            this.json = Model.ToJson();
        }

        public override Boolean IsViewFromObject(View view, Java.Lang.Object @object)
        {
            // The object InstantiateItem returns for a page is the inflated view itself, so
            // comparing by identity is enough.
            return view == @object;
        }

        public override int Count => 4; // Used for number of pages in pager

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // Inflate XML page based on current position and insert them into the container
            View sView = activity.LayoutInflater.Inflate(Resource.Layout.resultPageLayout, container, false);

            _webView = sView.FindViewById<WebView>(Resource.Id.webView);
            // JavaScript is enabled so scripts in the loaded template can run.
            _webView.Settings.JavaScriptEnabled = true;
            _webView.SetVerticalScrollbarOverlay(false);
            _webView.SetHorizontalScrollbarOverlay(false);

            String webData = null;

            // The position picks the template, so with Count at 4 the assets resultPage_0.html
            // through resultPage_3.html must exist; if one is missing, Open throws.
            using (Stream stream = activity.Assets.Open("htmlResults/resultPage_" + position + ".html"))
            using (StreamReader reader = new StreamReader(stream))
            {
                webData = reader.ReadToEnd();
            }


            // Every occurrence of the placeholder in the template is replaced with the serialized
            // model.
            var webString = Regex.Replace(webData, "jsondatahere", json);

            // Only the second page (position 1) gets the result image and the hearing-loss header
            // and body; the other pages keep just the JSON substitution.
            if (position == 1)
            {
                IWindowManager windowManager = root.Context.GetSystemService("window").JavaCast<IWindowManager>();
                Android.Views.Display display = windowManager.DefaultDisplay;

                // set the image and text of the page based on if hearing loss was detected
                if (Model.ArticulationResult.HasNormalHearing == false)
                {
                    webString = webString.Replace("REGEX-ResultImage", "htmlResults/exclamation.png");
                    webString = webString.Replace("REGEXHEARINGLOSSHEADER", this.activity.Resources.GetString(Resource.String.resultResultDifferentMessage));
                    webString = webString.Replace("REGEXHEARINGLOSSBODY", this.activity.Resources.GetString(Resource.String.resultResultDifferentMessageBody));
                }
                else
                {
                    webString = webString.Replace("REGEX-ResultImage", "htmlResults/checkmarkTest.png");
                    webString = webString.Replace("REGEXHEARINGLOSSHEADER", this.activity.Resources.GetString(Resource.String.resultResultSameMessage));
                    webString = webString.Replace("REGEXHEARINGLOSSBODY", this.activity.Resources.GetString(Resource.String.resultResultSameMessageBody));
                }
            }

            Console.WriteLine(json);

            // The asset base URL lets relative paths such as htmlResults/exclamation.png resolve
            // to files in the app's assets folder.
            _webView.LoadDataWithBaseURL("file:///android_asset/", webString, "text/html",
            "utf-8", null);

            // The same view is added to the container and returned as the page key, which
            // IsViewFromObject relies on.
            container.AddView(sView);
            return sView;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            // Removes the page from the container for the given position.
            container.RemoveView((LinearLayout)@object);
        }
    }
}
