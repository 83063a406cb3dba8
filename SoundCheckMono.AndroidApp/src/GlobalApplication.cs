/*
 * Process-wide application object that sets up shared services before any activity runs. The
 * constructor registers the SQLite results repository. OnCreate registers the logger and the
 * controller factories with TinyIoC, sets the default font and loads location data. Activities
 * reach it through ApplicationContext and share its fields, including the ApplicationLayer set by
 * SetActivityContext.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using HearingTestLogic_MonoTouch;
using SoundCheckMono.Common;
using SoundCheckMono.Common.Android;
using TinyIoC;
using Mono.Data.Sqlite;
using UK.CO.Chrisjenx.Calligraphy;

namespace SoundCheckMono.AndroidApp
{
    [Application(Theme = "@style/ThemeSoundcheck", Icon = "@drawable/appicon")]
    public class GlobalApplication : Application
    {
        public ApplicationLayer<BaseActivity> AppLayer;
        public SoundCheckEvent CurrentSoundCheckEvent;
        public float NoiseExposure;
        public bool NoiseExposureAlertScheduled = false;
        public bool PromptedForEnvironmentLocation = false;
        // Constructor is required.  This maps to the native instance class used to create this object.
        // This is called natively, so do not perform any real work here.  Use OnCreate instead.
        public GlobalApplication(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            // Serialized threading mode lets SQLite connections be shared across threads; it is
            // set before the repository is created.
            SqliteConnection.SetConfig(SQLiteConfig.Serialized);

            var resultsRepo = new SqliteRepository(this.GetFileStreamPath("scresults.db").AbsolutePath);
            TinyIoCContainer.Current.Register<ITestResultsRepository>(resultsRepo);
        }

        // This is called once, even if you have multiple activities.  Create your singletons here.
        public override async void OnCreate()
        {
            base.OnCreate();

            ILogger logger = new GoogleAnalyticsLogger(ApplicationContext, "YOUR_GOOGLE_ANALYTICS_TRACKING_ID");
            TinyIoCContainer.Current.Register<ILogger>(logger);
            
            // Each factory lambda builds a new controller per resolve, while the one logger
            // instance is shared by the container and every TestLogicController.
            TinyIoCContainer.Current.Register<IQuestionnaireController>((container, overloads) => new StandardQuestionnaire());

            TinyIoCContainer.Current.Register<ISpeechTestController>((container, overloads) => new StandardSpeechTest());

            TinyIoCContainer.Current.Register<TestLogicController>((container, overloads) => new TestLogicController(logger));

            CurrentSoundCheckEvent = null;

            PromptedForEnvironmentLocation = false;

            VolumeMeterRecorderInstance = new VolumeMeterRecorder();

            CalligraphyConfig.InitDefault("fonts/DINOT-Medium.otf", Resource.Attribute.fontPath);

			// Code before the first await runs synchronously, so all registrations are done when
			// OnCreate returns. The location store setup and refresh finish later, possibly after
			// the first activity has started.
			if (!EventLocationService.DefaultService.IsInitialized)
			{
				await EventLocationService.DefaultService.InitLocalStoreAsync();
			}

			await EventLocationService.DefaultService.RefreshDataAsync();
		}

        public VolumeMeterRecorder VolumeMeterRecorderInstance { get ; private set; }

        public void SetActivityContext(BaseActivity act)
        {
            AppLayer = new ApplicationLayer<BaseActivity>(act);
        }

        public void SaveApplicationVariables(BaseActivity activity)
        {

        }

        public void RestoreApplicationVariables(BaseActivity activity)
        {

        }
    }
}
