/*
 * Hosts the noise check information page in a portrait activity and returns to the noise check
 * screen when the user leaves. OnCreate logs the screen, enables the action bar's up arrow and
 * places a NoiseCheckInformationFragment into the generic layout. Both the up arrow and the back
 * key go through GoBack, which restarts NoiseCheckActivity with the ACTION_NOCHECKLOCATION extra
 * set to true.
 */
namespace SoundCheckMono.AndroidApp
{
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Views;

    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class NoiseInformationActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme is set before base.OnCreate because Android applies a theme only if it is
            // set before the views are created.
            SetTheme(Resource.Style.MdcTheme_Primary);
            _logger.LogScreen("Noise Check Info Screen");
            base.OnCreate(savedInstanceState);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);

            SetContentView(Resource.Layout.GenericFragmentLayout);
            ShowInfo();
        }

        private void ShowInfo()
        {
            var transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.page_content, new NoiseCheckInformationFragment());
            transaction.AddToBackStack(null);
            // CommitAllowingStateLoss lets the commit go through even after the activity's state
            // has been saved; in that case the change is lost on restore.
            transaction.CommitAllowingStateLoss();

            InvalidateOptionsMenu();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                GoBack();
            }

            return base.OnOptionsItemSelected(item);
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {

            if (keyCode == Keycode.Back)
            {
                // The back key still reaches the base handler after GoBack has finished this
                // activity.
                GoBack();
            }
    
            return base.OnKeyDown(keyCode, e);
        }

        private void GoBack()
        {
            Intent intent = new Intent(Application.Context, typeof(Activities.NoiseCheckActivity));
            intent.PutExtra(Activities.NoiseCheckActivity.ACTION_NOCHECKLOCATION, true);
            // ClearTop brings an existing NoiseCheckActivity in the task to the top and closes the
            // activities above it, instead of stacking a new copy.
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }
    }
}
