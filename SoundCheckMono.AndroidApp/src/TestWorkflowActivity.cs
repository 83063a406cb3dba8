using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using SoundCheckMono.Common;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace SoundCheckMono.AndroidApp
{
    /// <summary>
    /// Steps of the hearing check before the tone test: the questionnaire, the pre-test noise
    /// level and the device setup. Each page moves on through its ContinueCommand; the device
    /// setup page starts the tone test itself and ends this activity.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class TestWorkflowActivity : BaseActivity
    {
        private DeviceSetupFragment _deviceSetupFragment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.GenericFragmentLayout);

            ShowPage(new QuestionnaireFragment(), () =>
                ShowPage(new HearingCheckNoiseLevelFragment(this), () =>
                    ShowPage(_deviceSetupFragment = new DeviceSetupFragment(), null)));
        }

        private void ShowPage(Fragment page, Action next)
        {
            var navigationPage = (INavigationFragment)page;
            if (next != null)
            {
                navigationPage.ContinueCommand = new DelegateCommand((param) => next());
            }
            SupportActionBar.Title = navigationPage.Title;

            var transaction = SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.page_content, page);
            transaction.Commit();
        }

        /// <summary>
        /// On the device setup page the volume keys move its slider, which sets the volume.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (_deviceSetupFragment != null && (keyCode == Keycode.VolumeUp || keyCode == Keycode.VolumeDown))
            {
                _deviceSetupFragment.OnKeyDown(keyCode);
                return true;
            }

            return base.OnKeyDown(keyCode, e);
        }
    }
}
