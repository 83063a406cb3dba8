/*
 * Runs an adaptive tone test that searches for the quietest level the listener reports, first for
 * the right ear and then the left, at 1000, 500, 2000 and 4000 Hz, and records that level per side
 * and frequency. setupListeningDeviceType must run before start. Each cycle plays pulsed tones.
 * The player's finish callback opens a two-second response window, heardItButtonPressed records a
 * response, and when the window closes invalidateTimer adjusts the level and schedules the next
 * tone after a random pause. The updateTestProgress, updateToneLabels and testComplete delegates
 * must be assigned before start.
 */
using System;
using System.Collections.Generic;
using HearingTestLogic_MonoTouch;
using SoundCheckAudio;
using SoundCheckMono.Common;

namespace HearingTestLogic_MonoTouch
{
	public class TestLogicController
	{
		#region Properties

		/// <summary>
		/// Per side, maps frequency in Hz to the recorded dB threshold. start creates it.
		/// </summary>
		private IDictionary<Side, IDictionary<int, float>> results;
		private const int testdBFloor = 20;
		private const int testdBCeiling = 80;
		private const int initialTestdBLevel = 60;
		private const int dBNextFrequencyOffset = 10;
		private const int dBDeltaDown = 10;
		private const int dbDeltaUp = 5;
		TouchStatus touchStatus;
		TestStatus status;
		ToneTestStatus toneTestStatus;
		Side side;
		private readonly ILogger _logger;
		private TimeSpan _timeInTest = TimeSpan.Zero;
		private DateTime _timeOfLastRestart;

		int currentToneIndex;
		int playCount;
		int dBLevel;
		
		float[] frequencyArray = new float[] { 1000, 500, 2000, 4000 };

		AudioDbTable dBTable;

		static int toneDuration = 250;
		static int silenceDuration = 200;
		static int pulses = 4;
		/// <summary>
		/// Keys are every multiple of 5 dB within the current frequency's range. Values count the
		/// responses heard at each level over the whole frequency, not only consecutive ones.
		/// </summary>
		Dictionary<float, float> tracker;
		private FMODAudioPlayer _audioPlayer;

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, so each handler first checks
		/// status and ignores firings after a pause or after completion.
		/// </summary>
		System.Timers.Timer toneResponseDelayTimer;
		System.Timers.Timer tonePlayTimer;
		System.Timers.Timer toneReplayTimer;

		public delegate void ToneDidFinishDelegate ();
		public delegate void UpdateTestProgress ();
		public delegate void UpdateToneLabels (int db, int fq);

		ToneDidFinishDelegate toneFinishedDelegate;
		public UpdateTestProgress updateTestProgress;
		public UpdateToneLabels updateToneLabels;
		public EventHandler testComplete;

		const float maxResponseTime = 2f;
		const float maxDelayBetweenTones = 4f;
		const float delayTimeResolution = 0.5f; 
		#endregion

		/// <summary>
		/// Valid only after start. Each map holds the thresholds of the frequencies finished so far
		/// on that side.
		/// </summary>
		public ToneTestResults GetResults()
		{
			return new ToneTestResults(results[Side.Left], results[Side.Right]);
		}

		/// <summary>
		/// Creates and initializes the player on first use. cleanUp and HandleInterruption drop it,
		/// so the next access builds a fresh one.
		/// </summary>
		public FMODAudioPlayer AudioPlayer {
			get {
				if (_audioPlayer is null)
				{
					_audioPlayer = new FMODAudioPlayer();
					_audioPlayer.Initialize();
				}
				return _audioPlayer;
			}
		}

		#region Constructors
		public TestLogicController (ILogger logger)
		{
			_logger = logger;

			toneResponseDelayTimer = new System.Timers.Timer (maxResponseTime * 1000); 
			toneResponseDelayTimer.Elapsed += invalidateTimer;
			toneResponseDelayTimer.AutoReset = false;

			tonePlayTimer = new System.Timers.Timer ();
			tonePlayTimer.Elapsed += playFrequencyDone;
			tonePlayTimer.AutoReset = false;

			toneReplayTimer = new System.Timers.Timer ();
			toneReplayTimer.Elapsed += replayFrequency;
			toneReplayTimer.AutoReset = false;

			toneFinishedDelegate = toneDidFinishPlaying;
			FMODAudioPlayer.toneDonePlaying = toneDidFinishPlaying;
		}

		public void updateFMODsystem() {
			// Reads the field so that an update never creates a player on its own.
			if (_audioPlayer is not null)
				AudioPlayer.SystemUpdate();
		}


		public void start ()
		{
			// Initialize the results members.
			results = new Dictionary<Side, IDictionary<int, float>>();
			results[Side.Left] = new Dictionary<int, float>();
			results[Side.Right] = new Dictionary<int, float>();

			status = TestStatus.InProgress;
			playFrequency ();

			_logger.LogEvent("Tone Test", "Tone Test Started");
			_timeOfLastRestart = DateTime.Now;
		}

		/// <summary>
		/// Resumes after a pause by replaying the current tone at the current level, and restarts
		/// the timing segment.
		/// </summary>
		public void play() {
			status = TestStatus.InProgress;
			playToneWithDefaultSettings ();
			_timeOfLastRestart = DateTime.Now;
		}

		public void pause ()
		{
			status = TestStatus.Paused;
			stop ();
			// Adds the time since start or the last play to the total that finishTest buckets.
			_timeInTest += DateTime.Now - _timeOfLastRestart;
		}

		public void setupListeningDeviceType(ListeningType type)
		{
			playCount = 0;
			currentToneIndex = 0;
			status = TestStatus.Stopped;
			toneTestStatus = ToneTestStatus.NotComplete;
			touchStatus = TouchStatus.NotDetected;
			side = Side.Right;

			if (type == ListeningType.EarBuds) {
				dBTable = new EarBudsDbTable ();
			} else {
				dBTable = new HeadPhonesDbTable ();
			}
			dBLevel = initialTestdBLevel;
			tracker = new Dictionary<float, float>();
			populateTrackerDictionaryWithFrequency (currentToneFrequency ());
		}

		void populateTrackerDictionaryWithFrequency(float freq) {
			int minDbLevelForFrequency = mindBLevelForFrequency (freq);
			int maxDbLevelForFrequency = maxdBLevelForFrequency (freq);
			tracker.Clear ();
			// Example: a table range of 22 to 73 dB becomes 25 to 70, giving the keys 25, 30, and
			// so on up to 70.
			for (int i = minDbLevelForFrequency; i <= maxDbLevelForFrequency; i += dbDeltaUp) {
				tracker.Add (i, 0);
			}
		}

		void resetTrackerDictionary() {
			foreach (var key in tracker.Keys) {
				tracker [key] = 0;
			}
		}

		void resetResponse ()
		{
			toneTestStatus = ToneTestStatus.NotComplete;
		}

		int currentToneFrequency() {
			return (int)getFrequencyAtIndex(currentToneIndex);
		}

		float getFrequencyAtIndex(int index) {
			if (index < 0 || index >= frequencyArray.Length)
				return 0;

			return frequencyArray [index];
		}

		#endregion

		#region toneFunctions

		#region nextTone

		void invalidateTimer(object sender, System.Timers.ElapsedEventArgs e) {
			if (status != TestStatus.InProgress) { return; }

			toneResponseDelayTimer.Enabled = false;

			Random r = new Random ();
			// (2 / 0.5 + 0.5) truncates to 4, plus 1 gives 5. Next(1, 5) returns 1 to 4, so the
			// pause is 0.5, 1.0, 1.5 or 2.0 seconds.
			int randomStepsUpperBound = (int)((maxResponseTime / delayTimeResolution) + 0.5f) + 1; //round and + 1 for max value
			float randomSecs = r.Next (1, randomStepsUpperBound) * delayTimeResolution;
			// Set up the next tone/response cycle.
			if (toneTestStatus == ToneTestStatus.NotComplete) {
				// With no response the level rises by 5 dB, and with a response it falls by 10 dB,
				// both clamped to the frequency's range.
				if (touchStatus == TouchStatus.NotDetected) {
					// Increase dB by 5
					if (dBLevel == maxdBLevelForFrequency(currentToneFrequency())) {
						// At the maximum, playCount counts unanswered presentations. Example: 75
						// unanswered rises to 80, and then three unanswered cycles at 80 record 80
						// as the threshold.
						playCount++;
						if (playCount == 3) {
							moveToNextFrequency();

							// The next frequency is already set up, so the tone goes through
							// playFrequency, which also detects the end of the test.
							tonePlayTimer.Interval = randomSecs * 1000;
							tonePlayTimer.Enabled = true;
							touchStatus = TouchStatus.NotDetected;
							return;
						}
					}
					dBLevel = clampdBLevel(dBLevel + dbDeltaUp, currentToneFrequency());
				} else {
					// Decrease dB
					dBLevel = clampdBLevel (dBLevel - dBDeltaDown, currentToneFrequency ());
				}
				toneReplayTimer.Interval = randomSecs * 1000;
				toneReplayTimer.Enabled = true;
			} else {
				// Complete means a second response just finished the frequency, so the next tone
				// starts through playFrequency rather than a replay.
				resetResponse ();
				tonePlayTimer.Interval = randomSecs * 1000;
				tonePlayTimer.Enabled = true;
			}
			// Clearing the touch lets heardItButtonPressed accept one response in the next cycle.
			touchStatus = TouchStatus.NotDetected;
		}

		int maxdBLevelForFrequency(float frequency) {
			var bestChoiceForDbl = roundDownToMultipleOf (dbDeltaUp, dBTable.maxDBLevelForFrequency((int)frequency));
			return Math.Min (testdBCeiling, bestChoiceForDbl);
		}

		/// <summary>
		/// Example: a table minimum of 12 rounds up to 15, and then the 20 dB floor raises it to
		/// 20.
		/// </summary>
		int mindBLevelForFrequency(float frequency) {
			var bestChoiceForDbl = roundUpToMultipleOf (dbDeltaUp, dBTable.minDBLevelForFrequency((int)frequency));
			return Math.Max (testdBFloor, bestChoiceForDbl);
		}

		int roundDownToMultipleOf(int multiple, int value) {
			return value - (value % multiple);
		}
		int roundUpToMultipleOf(int multiple, int value) {
			return ((value + (multiple - 1)) / multiple) * multiple;
		}

		int clampdBLevel(int dbLevel, float frequency) {
			var minLevel = mindBLevelForFrequency (frequency);
			var maxLevel = maxdBLevelForFrequency (frequency);
			if (dbLevel < minLevel)
				return minLevel;
			if (dbLevel > maxLevel)
				return maxLevel;
			return dbLevel;
		}

		void moveToNextFrequency() {
				// Records the current level as this side's threshold before the index advances.
				results[side][currentToneFrequency()] = (float)dBLevel;
			resetResponse ();
			currentToneIndex++;
			playCount = 0;
			if (isEndOfTest()) {
				finishTest ();
			} else {
				// After the right side's fourth frequency the index wraps to 0, the level returns
				// to 60 dB and the left side begins. Otherwise the next frequency starts 10 dB
				// above the last threshold, e.g. 35 dB at 1000 Hz gives 45 dB at 500 Hz.
				if (isEndOfTestForRightSide ()) {
					currentToneIndex = 0;
					dBLevel = initialTestdBLevel;
					side = Side.Left;
				} else {
					dBLevel = clampdBLevel (dBLevel += dBNextFrequencyOffset, currentToneFrequency ());
				}
				populateTrackerDictionaryWithFrequency (currentToneFrequency ());
				updateTestProgress ();
				toneTestStatus = ToneTestStatus.NotComplete;
			}
		}

		bool isEndOfTestForRightSide() {
			int lastFrequencyIndex = frequencyArray.Length;
			return currentToneIndex >= lastFrequencyIndex;
		}

		bool isEndOfTest() {
			int lastFrequencyIndex = frequencyArray.Length;
			return (currentToneIndex >= lastFrequencyIndex && side == Side.Left);
		}

		void finishTest() {
			status = TestStatus.Complete;
			stop ();
			cleanUp ();
			testComplete (this, new EventArgs ());
			_logger.LogEvent("Tone Test", "Tone Test Completed");
			// Example: 3.2 minutes in total falls in "3:00-3:30", and 5 minutes or more stays
			// ">5:00".
			_timeInTest += DateTime.Now - _timeOfLastRestart;

			string timeToFinish = ">5:00";
			if (_timeInTest.TotalMinutes < 2.5)
				timeToFinish = "<2:30";
			else if (_timeInTest.TotalMinutes < 3)
				timeToFinish = "2:30-3:00";
			else if (_timeInTest.TotalMinutes < 3.5)
				timeToFinish = "3:00-3:30";
			else if (_timeInTest.TotalMinutes < 4)
				timeToFinish = "3:30-4:00";
			else if (_timeInTest.TotalMinutes < 4.5)
				timeToFinish = "4:00-4:30";
			else if (_timeInTest.TotalMinutes < 5)
				timeToFinish = "4:30-5:00";

			_logger.LogEvent("Tone Test", "Time to complete", timeToFinish);
		}

		#endregion

		public void cleanUp() {
			_audioPlayer = null;
		}

		public void stop ()
		{
			tonePlayTimer.Enabled = false;
			toneReplayTimer.Enabled = false;
			toneResponseDelayTimer.Enabled = false;
			// Checks the field first, so stopping never creates a player.
			if (_audioPlayer is not null && AudioPlayer.isPlaying ()) {
				AudioPlayer.stopTone ();
			}
		}
		
		#region audioPlayer
		void createAndSaveNewScore() {
			results[side][currentToneFrequency()] = (float)dBLevel;
		}

		void playFrequency ()
		{
			if (status == TestStatus.InProgress) {
				if (isEndOfTest ()) {
					finishTest ();
				} else {
					if (!AudioPlayer.isPlaying()) {
						playToneWithDefaultSettings (); //don't need to specify gainL and gainR because the dB is calculated from that.
					}
				}
			}
		}

		void playFrequencyDone (object sender, System.Timers.ElapsedEventArgs e) {
			if (status != TestStatus.InProgress) { return; }
			tonePlayTimer.Enabled = false;
			playFrequency ();
		}

		void replayFrequency(object sender, System.Timers.ElapsedEventArgs e) {
			if (status != TestStatus.InProgress) { return; }
			toneReplayTimer.Enabled = false;

			playToneWithDefaultSettings ();
		}

		void toneDidFinishPlaying() {
			// Opens the two-second response window; when it elapses, invalidateTimer decides the
			// next step.
			toneResponseDelayTimer.Enabled = true;
		}

		void playToneWithDefaultSettings ()
		{
			int hz = currentToneFrequency();
			updateToneLabels (dBLevel, hz);
			// The dB table converts level and frequency into a player volume. Pan is -1 for the
			// left side and +1 otherwise.
			float volume = dBTable.interpolateValue (dBLevel, hz);

			// The audio player should know how to get the volume.
			float pan = (side == Side.Left) ? -1 : +1;
			AudioPlayer.PlayTone((float)hz, pulses, toneDuration, silenceDuration, volume, pan);
		}

		#endregion

		#endregion

		#region buttonPressed

		public void heardItButtonPressed() {
			// A press counts only once per cycle, and only while a tone is playing or its response
			// window is open.
			if (touchStatus != TouchStatus.Detected &&
				(AudioPlayer.isPlaying() || toneResponseDelayTimer.Enabled)) {
				touchStatus = TouchStatus.Detected;
			int currentRepetition = (int)tracker [dBLevel];
			// A second response at the same level ends the frequency. Setting Complete after
			// moveToNextFrequency overrides the NotComplete it leaves, so invalidateTimer starts
			// the next frequency instead of replaying.
			if (currentRepetition + 1 == 2) {
				moveToNextFrequency ();
				toneTestStatus = ToneTestStatus.Complete;
			} else {
				tracker [dBLevel] = currentRepetition + 1;
				toneTestStatus = ToneTestStatus.NotComplete;
			}
			}
		}
		#endregion

		#region Interruption

		public void HandleInterruption() {
			_audioPlayer = null;
		}

		#endregion

	}
}
