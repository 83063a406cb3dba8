/*
 * Hosts the app's main screen: a navigation drawer plus a fragment container that first shows the
 * start page. The start page fragment is given three commands, which open the hearing test
 * activity, open the noise check activity, or swap the app information fragment into the same
 * container. Any drawer selection opens a help web page in WebviewActivity. Setup relies on
 * BaseActivity having already registered this activity with the global application.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Content.PM;
using Google.Android.Material.Navigation;
using System;
using Android.Content;
using AndroidX.AppCompat.App;
using Zenrovio.Location.Android;
using SoundCheckMono.Common;

namespace SoundCheckMono.AndroidApp
{
    [Activity(Theme = "@style/ThemeSoundcheck.MainActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : BaseActivity, NavigationView.IOnNavigationItemSelectedListener
    {
        private const string STARTPAGE_TAG = "starttag";
        private const string APP_INFO_TAG = "appinfotag";

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// The base call has to run first, so the activity is registered with the global
			// application before the layout and start page are set up.
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.action_drawer_layout);
			FindViewById<NavigationView>(Resource.Id.nav_view).SetNavigationItemSelectedListener(this);
			ShowStartPage();
		}
        
        /// <summary>
        /// The start page is not put on the back stack, so pressing Back from it leaves the
        /// activity. Each call swaps a new fragment into the container and gives it fresh commands.
        /// </summary>
        private void ShowStartPage()
        {
            var startFrag = new StartPageFragment();

            startFrag.HearingCheckCommand = new DelegateCommand((param) =>
            {
                StartHearingTestWorkflow();
            });
            startFrag.NoiseCheckCommand = new DelegateCommand((param) =>
            {
                StartNoiseCheckWorkflow();
            });
            startFrag.InfoCommand = new DelegateCommand((param) =>
            {
                ShowRequestMoreInfo();
            });

            var transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.fragment_container, startFrag, STARTPAGE_TAG);
            transaction.Commit();
        }

        /// <summary>
        /// Action items are hidden and the URL is treated as a remote page, not an asset, using the
        /// same extra keys that ApplicationLayer.OpenWebPage sets.
        /// </summary>
        private void ChangeTo_WebHelpPage(string url)
        {
            var intent = new Intent(this, typeof(WebviewActivity));
            intent.PutExtra(Utils.ShowActionItemsKey, false);
            intent.PutExtra(Utils.IsAssetKey, false);
            intent.PutExtra(Utils.UrlKey, url);
            StartActivity(intent);
        }

        // start a hearing assessment (first show the distractibility assessment and then the hearing assessment)
        private void StartHearingTestWorkflow()
        {
            var intent = new Intent(this, typeof(TestWorkflowActivity));
            StartActivity(intent);
        }

        // start a Noise Exposure check measurement
        private void StartNoiseCheckWorkflow()
        {
            var intent = new Intent(this, typeof(Activities.NoiseCheckActivity));
            StartActivity(intent);
        }


        /// <summary>
        /// Because the replace is added to the back stack under its tag, pressing Back pops it and
        /// brings the start page back.
        /// </summary>
        private void ChangeTo_AppInfo()
        {
            var appInfoFragment = new AppInformationFragment();

            var transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.fragment_container, appInfoFragment, APP_INFO_TAG);
            transaction.AddToBackStack(APP_INFO_TAG);
            transaction.Commit();
        }

        private void ShowRequestMoreInfo()
        {
            ChangeTo_AppInfo();
        }
   

        public bool OnNavigationItemSelected(IMenuItem menuItem)
        {
            ChangeTo_WebHelpPage("https://www.zenrovio.com");
            // Returning false leaves the menu item unselected. Every item opens the same web page.
            return false;
        }
    }
}
