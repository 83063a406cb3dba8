/*
 * Builds the home screen from the StartPageView layout and sends taps on its hearing check, noise
 * check and info buttons to three ICommand properties that outside code assigns. The fragment
 * holds no navigation logic of its own. Each click handler checks its command for null, then calls
 * Execute with no parameter. Handlers are attached in InitView each time a view is created.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Views;
using Java.Lang;
using SoundCheckMono.Common;
using System;
using TinyIoC;

namespace SoundCheckMono.AndroidApp {
    /// <summary>
    /// Home menu; each button runs a command the host may assign, and does nothing while that
    /// command is null.
    /// </summary>
    public class StartPageFragment : Fragment, INavigationFragment
    {
        /// <summary>
        /// Resolved from the global TinyIoC container when the fragment object is constructed,
        /// which is before OnCreate uses it.
        /// </summary>
        private ILogger _logger = TinyIoCContainer.Current.Resolve<ILogger>();
        private View _Rootview;

        public System.Windows.Input.ICommand HearingCheckCommand { get; set; }
        public System.Windows.Input.ICommand NoiseCheckCommand { get; set; }
        public System.Windows.Input.ICommand InfoCommand { get; set; }
        public override void OnCreate(Bundle savedInstanceState)
        {
            // Runs on every OnCreate, so a recreated fragment logs the home screen again.
            _logger.LogScreen("Home Screen");
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // With no container no view is built and no button handlers are hooked up.
            if (container == null) return null;
            // The false argument leaves attaching to the framework, which adds the returned view
            // to container itself.
            _Rootview = inflater.Inflate(Resource.Layout.StartPageView, container, false);
            InitView();
            return _Rootview;
        }

        private void InitView()
        {
            var hearingCheckButton = _Rootview.FindViewById<Button>(Resource.Id.HearingCheckButton);
            hearingCheckButton.Click += HandleStartHearingTestButtonClicked;
            
            var noiseCheckButton = _Rootview.FindViewById<Button>(Resource.Id.NoiseCheckButton);
            noiseCheckButton.Click += HandleStartNoiseCheckButtonClicked;

            var infoButton = _Rootview.FindViewById<ImageButton>(Resource.Id.btnInfo);
            infoButton.Click += HandleInfoButtonClicked;
        }

        void HandleInfoButtonClicked (object sender, EventArgs e)
        {
            // Commands are set from outside after creation, so a tap before they are assigned is
            // ignored rather than throwing.
            if (InfoCommand != null)
            {
                InfoCommand.Execute(null);
            }
        }

        void HandleStartHearingTestButtonClicked(object sender, EventArgs e)
        {
            if (HearingCheckCommand != null) 
            {
                // A null parameter is passed, so the command must not depend on one.
                HearingCheckCommand.Execute(null);
            }
        }

        void HandleStartNoiseCheckButtonClicked(object sender, EventArgs e)
        {
            if (NoiseCheckCommand != null) 
            {
                NoiseCheckCommand.Execute(null);
            }
        }

        public string Title
        {
            get {
                // Reads the string through the current Activity, so the fragment must be attached
                // when Title is read.
                return Utils.GetStringResource(Activity, Resource.String.WelcomeStringTitle);
            }
        }

        /// <summary>
        /// Needed for INavigationFragment; nothing in this class reads or sets it.
        /// </summary>
        public System.Windows.Input.ICommand ContinueCommand
        {
            get;
            set;
        }
    }
}
