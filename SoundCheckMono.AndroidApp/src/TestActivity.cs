/*
 * Runs the tone hearing test screen. A TestLogicController from the container plays the tones and
 * calls back here to advance a nine-step cochlea progress image, update the frequency and level
 * labels, and report completion, which saves the results and opens the results screen. A 25 ms
 * timer keeps the controller's audio system updated on the UI thread. State moves from
 * Instructions through Starting to Testing, to Paused after nine progress steps or when the
 * activity pauses, and to Canceling while the cancel prompt is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using HearingTestLogic_MonoTouch;
using TinyIoC;
using Xamarin.Essentials;
using AndroidX.Core.Content;
using Log = Android.Util.Log;
using AndroidX.Core.App;
using System.Threading;

namespace SoundCheckMono.AndroidApp
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class TestActivity : BaseActivity
	{
		private TestLogicController _TestLogicController;
		public HearingScreenerResults Results;
		private TestState State;
		private ImageButton _HeardItButton;
		/// <summary>
		/// Counts progress steps since the start; reaching 9 resets it to 0 and pauses the test.
		/// </summary>
		private int Index = 0;
		private System.Threading.Timer FrameTimer;
		private ImageView _ProgressPhone;
		private bool _IsTab;
		private TextView _DbLabel;
		private TextView _ButtonText;
		private TextView _LeftLabel;
		private TextView _RightLabel;
		private TextView _FreqLabel;
		private IMenuItem _PauseMenuItem;
		private IMenuItem _PlayMenuItem;
		/// <summary>
		/// Holds the cochlea drawables not yet shown; UpdateProgress removes the head of the list
		/// each time it shows one.
		/// </summary>
		private List<int> _ProgressImages;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			_logger.LogScreen ("Tone Test Screen");
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.tonetest);

			_Global.SetActivityContext (this);

			SupportActionBar.Title = Utils.GetStringResource(this, Resource.String.tone_test);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			_LeftLabel = FindViewById<TextView> (Resource.Id.left_label);
			_RightLabel = FindViewById<TextView> (Resource.Id.right_label);
			_LeftLabel.Text = Utils.GetStringResource (this, Resource.String.left);
			_RightLabel.Text = Utils.GetStringResource (this, Resource.String.right);

			_ButtonText = FindViewById<TextView> (Resource.Id.heard_it_text);

			_FreqLabel = FindViewById<TextView> (Resource.Id.tone_test_freqLabel);
			_DbLabel = FindViewById<TextView> (Resource.Id.tone_test_dbLabel);

			_ProgressPhone = FindViewById<ImageView> (Resource.Id.progress_phone);

			_TestLogicController = TinyIoCContainer.Current.Resolve<TestLogicController>();
			// These delegates and the completion event are how the controller reports back, and
			// they are set before any test starts.
			_TestLogicController.updateTestProgress = new TestLogicController.UpdateTestProgress (UpdateProgress);
			_TestLogicController.updateToneLabels = new TestLogicController.UpdateToneLabels (UpdateToneLabels);
			_TestLogicController.testComplete += new EventHandler (EndOfTest);

			if (Intent.Extras != null) {
				// The listening type arrives as an int extra, 0 when absent, and is cast to the
				// enum.
				var type = (ListeningType)Intent.Extras.GetInt (Utils.ListeningTypeKey, 0);
				_TestLogicController.setupListeningDeviceType (type);
			}

			// The first tick comes after 500 ms, then one every 25 ms, each on a pool thread;
			// UpdateStatus moves the work to the UI thread.
			FrameTimer = new System.Threading.Timer (UpdateStatus,null,500,25);

			LoadImages ();

			_HeardItButton = FindViewById<ImageButton> (Resource.Id.button);
			_HeardItButton.Click += HeardItPressed;
			SetHeardItText ();

			// Runs last, because the start button's callback uses the controller and the progress
			// images set up above.
			SetState (TestState.Instructions);
				
		}

		private void LoadImages()
		{
			_ProgressImages = new List<int> ();
			_ProgressImages.Add (Resource.Drawable.cochlea_1);
			_ProgressImages.Add (Resource.Drawable.cochlea_2);
			_ProgressImages.Add (Resource.Drawable.cochlea_3);
			_ProgressImages.Add (Resource.Drawable.cochlea_4);
			_ProgressImages.Add (Resource.Drawable.cochlea_5);
			_ProgressImages.Add (Resource.Drawable.cochlea_6);
			_ProgressImages.Add (Resource.Drawable.cochlea_7);
			_ProgressImages.Add (Resource.Drawable.cochlea_8);
			_ProgressImages.Add (Resource.Drawable.cochlea_9);
		}

		private void SetHeardItText()
		{
			// When paused, a second, smaller line tells the user that a tap resumes; otherwise the
			// button shows only the heard-it text.
			if (State != TestState.Paused) {
				_ButtonText.SetText (Android.Text.Html.FromHtml (String.Format("<b><big>{0}</big></b>",
					Utils.GetStringResource(this, Resource.String.i_heard_it))),
					TextView.BufferType.Spannable);
			} else {
				_ButtonText.SetText (Android.Text.Html.FromHtml (String.Format("<b><big>{0}</big></b><br /><small>{1}</small>",
					Utils.GetStringResource(this, Resource.String.paused),Utils.GetStringResource(this,Resource.String.tap_to_resume))),
					TextView.BufferType.Spannable);
			}
		

		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		
			FrameTimer.Dispose ();
			FrameTimer = null;

			_TestLogicController.stop ();
			_TestLogicController.cleanUp ();
			_TestLogicController = null;

			_ProgressImages.Clear ();
			_ProgressImages = null;

			_ProgressPhone.Dispose ();
			_ProgressPhone = null;

			_ProgressPhone = null;
			_TestLogicController = null;

			System.GC.Collect ();

		}

		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
	        // Back never leaves directly: it opens the cancel prompt, and returning true consumes
	        // the key.
	        if (keyCode == Keycode.Back)
	        {
	           ShowCancelPrompt ();
	           return true;
	        }

	        return base.OnKeyDown(keyCode, e);
		}

		void UpdateStatus(object stateInfo)
		{
			this.RunOnUiThread ( () => 
				{
					// Queued calls can still run after OnDestroy has set the controller to null,
					// so they stop here.
					if(_TestLogicController == null)
					{
						return;
					}
					_TestLogicController.updateFMODsystem();
				});
		}

		void EndOfTest(object o, EventArgs e)
		{
			FinishTest ();
		}

		void HeardItPressed (object sender, EventArgs e)
		{
			Log.Debug ("sc", "heard it pressed");
			// While paused, the big button resumes the test; otherwise each tap is a heard-it
			// response to the current tone.
			if (State == TestState.Paused) {
				_TestLogicController.play ();
				SetState (TestState.Testing);
			} else {
				_TestLogicController.heardItButtonPressed ();
			}
		}
			
		void UpdateProgress()
		{
			Index++;
			// Checked before the image swap, so the ninth call pauses the test and still shows the
			// ninth image; the next round counts again from 0.
			if (Index == 9) {
				Index = 0;
				SetState (TestState.Paused);
			} 
		
			this.RunOnUiThread (() => {
				// Always shows the first remaining drawable and then removes it, so the images
				// appear in the order LoadImages added them.
				var image = _ProgressImages.ElementAt (0);
				_ProgressPhone.SetImageResource (image);
				_ProgressImages.Remove (image);

				//force gc after removing image so that we do not end up out of memory in mid test.
				System.GC.Collect();
			});

		}

		void UpdateToneLabels(int dB, int freq)
		{
			// A frequency of 1000 shows as 1000HZ, and a level of 40 shows as 40dB.
			this.RunOnUiThread(() =>
				{
					_FreqLabel.Text = freq.ToString()+"HZ";	
				});
			
			this.RunOnUiThread(() =>
				{
					_DbLabel.Text = dB.ToString()+"dB";
				});

		}

		void SetState(TestState newState)
		{
			
			// The switch runs before State is assigned, so each case still sees the previous
			// state.
			switch (newState) 
			{
				case TestState.Instructions:
					_Global.AppLayer.ShowPromptWithOneButton(
						Utils.GetStringResource(this,Resource.String.welcome),
						Utils.GetStringResource(this,Resource.String.tonetest_step1)
							+"\n\n"+Utils.GetStringResource(this,Resource.String.tonetest_step2)
							+"\n\n"+Utils.GetStringResource(this,Resource.String.tonetest_step3)
							+"\n\n"+Utils.GetStringResource(this,Resource.String.tonetest_airtube),
						Utils.GetStringResource(this,Resource.String.start_tone_test),()=>
						{  
							// After the user taps start, a pool thread waits 500 ms and then
							// returns to the UI thread to start the controller, move through
							// Starting to Testing, and show the first progress image.
							System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback (r => { 
								System.Threading.Thread.Sleep(500);
								RunOnUiThread(()=>
								{
									SetState(TestState.Starting);
									_TestLogicController.start();
									SetState(TestState.Testing);
									UpdateProgress ();
								});
							}));
						} ,false);
				break;
				case TestState.Starting:
					// Index is reset only when coming straight from Instructions.
					if(State == TestState.Instructions)	
					{
						Index = 0;
					}
					break;
				case TestState.Paused:
					// Pausing the controller here means every route to Paused, including OnPause
					// and the ninth progress step, also pauses the controller.
					_TestLogicController.pause();
					break;
			}	

			State = newState;
			// The cached items are updated directly, and the menu is also invalidated so that
			// OnPrepareOptionsMenu runs again.
			RefreshMenuItems ();
			InvalidateOptionsMenu ();
			SetHeardItText ();
		}
		protected override void OnPause() 
        {
            base.OnPause();
			SetState (TestState.Paused);
        }

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.test_actionbar_menu, menu);
			_PauseMenuItem = menu.FindItem (Resource.Id.pause_testing_action);
			_PlayMenuItem = menu.FindItem (Resource.Id.play_testing_action);


			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Play resumes the controller itself because SetState(Testing) does not; the Up button
			// opens the cancel prompt, just as the back key does.
			switch (item.ItemId)
			{
				case Resource.Id.pause_testing_action:
					_logger.LogEvent ("Tone Test", "Tone Test Paused");
					SetState (TestState.Paused);
					break;
				
				case Resource.Id.play_testing_action:
					_logger.LogEvent ("Tone Test", "Tone Test Resumed");
					_TestLogicController.play ();
					SetState (TestState.Testing);
					break;

				case Android.Resource.Id.Home:
					ShowCancelPrompt ();
					break;
			}
			return base.OnOptionsItemSelected(item);
		}

		private void FinishTest(bool goToStart = false)
		{
			
			FrameTimer.Dispose ();
			if (goToStart) 
			{
				Intent goToMainActivityIntent = new Intent (this, typeof(MainActivity));
				goToMainActivityIntent.SetFlags (ActivityFlags.ClearTop);
				StartActivity (goToMainActivityIntent);

				Finish ();
			} else {
				Results = new HearingScreenerResults ();
				// Results are saved through the repository; when it returns a test, that test's Id
				// goes to the results screen as an extra, and otherwise no Id is passed.
				Results.ToneTestResults = _TestLogicController.GetResults ();

				var test = TinyIoCContainer.Current.Resolve<ITestResultsRepository> ().SaveTestResultsAndGetTest (Results);

				Intent goToTestResultsActivityIntent = new Intent (this, typeof(TestResultsActivity));

				goToTestResultsActivityIntent.SetFlags (ActivityFlags.ClearTop);
				if (test != null) {
					goToTestResultsActivityIntent.PutExtra (Utils.ResultsIdKey, test.Id);
				}

				StartActivity (goToTestResultsActivityIntent);

				Finish ();
			}
		}
			

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			RefreshMenuItems ();
			return base.OnPrepareOptionsMenu(menu);
		}

		private void RefreshMenuItems()
		{
			// The items stay null until OnCreateOptionsMenu has run.
			if (_PauseMenuItem == null || _PlayMenuItem == null) {
				return;
			}

			// Play shows only while Paused, and pause only while Starting or Testing; in
			// Instructions or Canceling neither shows.
			if (State == TestState.Paused) {
				_PlayMenuItem.SetVisible (true);
			} else {
				_PlayMenuItem.SetVisible (false);
			}

			if (State == TestState.Starting || State == TestState.Testing) {

				_PauseMenuItem.SetVisible (true);
			} else {
				_PauseMenuItem.SetVisible (false);
			}

		}

		private void ShowCancelPrompt()
		{

			// The controller is paused while the prompt is open, and Canceling hides both menu
			// items so the test cannot be resumed from the action bar in the meantime.
			_TestLogicController.pause ();
			SetState (TestState.Canceling);

			string title = Utils.GetStringResource(this, Resource.String.cancel_tone_test_title); 
			string msg = Utils.GetStringResource(this, Resource.String.cancel_tone_test_text); 

			_Global.AppLayer.ShowPromptWithTwoButtons
			(
				title,
				msg,
				CancelPromptYesHandler,
				CancelPromptNoHandler,
				null,
				Utils.GetStringResource(this, Resource.String.no),
				false
			);


		}


		private void CancelPromptYesHandler()
		{
			// Returns to MainActivity without saving any results.
			FinishTest (true);
			_logger.LogEvent ("Tone Test Canceled", "Confirm cancel = Yes");
		}
		private void CancelPromptNoHandler()
		{
			// Resumes after a 1 s delay on a pool thread; back on the UI thread, it sets Testing
			// before restarting the controller.
			System.Threading.ThreadPool.QueueUserWorkItem (new WaitCallback (r => {
				System.Threading.Thread.Sleep (1000);
				RunOnUiThread(()=>{
					SetState (TestState.Testing);
					_TestLogicController.play ();
				});
			}));

			_logger.LogEvent ("Tone Test Canceled", "Confirm cancel = No");
	
		}

	}
}
