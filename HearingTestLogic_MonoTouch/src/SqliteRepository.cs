/*
 * Stores and rebuilds hearing screener results in SQLite, with one Test row per screening and
 * questionnaire, speech and tone rows linked to it by TestId. Saving inserts the Test first so its
 * generated Id can stamp each child row; reading gathers a test's child rows back into a
 * HearingScreenerResults, which counts as empty when it has none. Each save or delete then
 * rechecks whether any non-empty result exists and raises AnyResultsExistChanged only when that
 * answer changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace HearingTestLogic_MonoTouch
{
	/// <summary>
	/// The repository is itself the connection, so every Table, Insert, Update and Delete call here
	/// runs on it.
	/// </summary>
	public class SqliteRepository : SQLiteConnection, ITestResultsRepository
	{
		/// <summary>
		/// The four tables are created on each construction when absent, so a new database file is
		/// usable at once.
		/// </summary>
		public SqliteRepository(string path)
            : base(path, true)
        {
			this.CreateTable<Test>();
			this.CreateTable<ToneTestResult>();
			this.CreateTable<SpeechTestResult>();
			this.CreateTable<QuestionnaireResult>();
        }

		/// <summary>
		/// Each score is stamped with the owning test's Id before insert, overwriting any TestId it
		/// carried in.
		/// </summary>
		private void SaveQuestionnaireResults(int testId,
		                                      QuestionnaireResults results)
		{
            foreach (var score in results.Results)
            {
                score.TestId = testId;
                this.Insert(score);
            }
        }

		private void SaveSpeechTestResults(int testId,
		                                   SpeechTestResults results)
        {
            foreach (var score in results.Results)
            {
                score.TestId = testId;
                this.Insert(score);
            }
        }

		/// <summary>
		/// Flattens per-ear, per-frequency levels into one row each, all sharing one timestamp
		/// taken before the loop; the ear's enum value becomes Pan.
		/// </summary>
		private void SaveToneTestResults(int testId,
		                                 ToneTestResults results)
        {
            DateTime time = DateTime.Now;
            foreach (Side ear in results.HearingLevels.Keys)
            {
                foreach (int freq in results.HearingLevels[ear].Keys)
                {
                    // Adding 0.5 before the int cast rounds a non-negative level to nearest: 37.6
                    // becomes 38, 37.4 becomes 37.
                    float dBLevelF = results.HearingLevels[ear][freq];
                    int pan = (int)ear;
                    var score =
                        new ToneTestResult { TestId = testId,
                                             Time = time,
                                             Pan = pan,
                                                 // Weird but we end up rounding down so we pre-round here
                                             dBLevel = (int)(dBLevelF + 0.5), 
                                             Hertz = freq };
                    this.Insert(score);
                }
            }
        }

		/// <summary>
		/// The Test row goes in first because its auto-incremented Id only exists after Insert;
		/// null result sections are skipped.
		/// </summary>
		public void SaveTestResults(HearingScreenerResults results)
		{
            Test test = new Test { Time = results.Time, // Can't assume now, multiple import could give a prior timestamp, can, but would be nice to avoid sketchyness
								   RenamePrompted = results.RenamePrompted,
								   Title = results.Title };
			Insert(test);
            // The caller's results object gets the new Id written back.
            results.Id = test.Id;
            if (results.QuestionnaireResults != null)
            {
                SaveQuestionnaireResults(test.Id, results.QuestionnaireResults);
            }
            if (results.SpeechTestResults != null)
            {
                SaveSpeechTestResults(test.Id, results.SpeechTestResults);
            }
            if (results.ToneTestResults != null)
            {
                SaveToneTestResults(test.Id, results.ToneTestResults);
            }

			// Runs last so the check sees the rows just written.
			OnAnyResultsExistPossiblyChanged();
		}

		/// <summary>
		/// Same steps as SaveTestResults, but returns the inserted Test with its assigned Id.
		/// </summary>
		public Test SaveTestResultsAndGetTest(HearingScreenerResults results)
		{
            Test test = new Test { Time = results.Time, // Can't assume now, multiple import could give a prior timestamp, can, but would be nice to avoid sketchyness
					               RenamePrompted = results.RenamePrompted,
					               Title = results.Title };
			Insert(test);
            results.Id = test.Id;
            if (results.QuestionnaireResults != null)
            {
                SaveQuestionnaireResults(test.Id, results.QuestionnaireResults);
            }
            if (results.SpeechTestResults != null)
            {
                SaveSpeechTestResults(test.Id, results.SpeechTestResults);
            }
            if (results.ToneTestResults != null)
            {
                SaveToneTestResults(test.Id, results.ToneTestResults);
            }

			OnAnyResultsExistPossiblyChanged();

			return test;
		}

		/// <summary>
		/// Rebuilds every stored test, drops those with no child rows, and orders the rest newest
		/// first by saved Time.
		/// </summary>
		public IQueryable<HearingScreenerResults> GetAllTestsResults()
        {
            return Table<Test>()
                .AsQueryable<Test>()
                .Select(test => AsTestResults(test))
                .Where(tr => IsNotEmpty(tr))
                .OrderByDescending(tr => tr.Time);
        }

		/// <summary>
		/// Unlike GetAllTestsResults, a test with no child rows is still returned; an unknown Id
		/// gives null.
		/// </summary>
		public HearingScreenerResults GetTestResults(int testId)
		{
			return Table<Test>()
				.AsQueryable<Test>()
				.Where(test => test.Id == testId)
				.Select(test => AsTestResults(test))
				.FirstOrDefault();
		}

		/// <summary>
		/// Child rows go before the Test row, which is deleted by primary key; the event check runs
		/// even for an unknown Id.
		/// </summary>
		public void DeleteTest(int testId)
		{
            var questionnaireResults = Table<QuestionnaireResult>();
            foreach (QuestionnaireResult result in questionnaireResults.Where(result => result.TestId == testId))
            {
                this.Delete(result);
            }

            var speechTestResults = Table<SpeechTestResult>();
            foreach (SpeechTestResult result in speechTestResults.Where(result => result.TestId == testId))
            {
                this.Delete(result);
            }

            var toneTestResults = Table<ToneTestResult>();
            foreach (ToneTestResult result in toneTestResults.Where(result => result.TestId == testId))
            {
                this.Delete(result);
            }

            this.Delete<Test>(testId);

			OnAnyResultsExistPossiblyChanged();
		}

		/// <summary>
		/// An unknown Id yields an empty string rather than null.
		/// </summary>
		public string GetTestName(int testId)
		{
			var test = GetTest(testId);
			return (test != null) ? test.Title : String.Empty;
		}

		/// <summary>
		/// A missing test or a null or empty name leaves the stored title unchanged.
		/// </summary>
		public void RenameTest(int testId,
							   string name)
		{
			var test = GetTest(testId);
			if (test != null
			    && !String.IsNullOrEmpty(name))
			{
				test.Title = name;
                Update(test);
			}
		}

		public bool GetRenamePrompted(int testId)
		{
			var test = GetTest(testId);

			return (null != test) ? test.RenamePrompted : false;
		}

		/// <summary>
		/// Only ever sets the flag to true; nothing here clears it, and GetRenamePrompted reports
		/// false for an unknown Id.
		/// </summary>
		public void SetRenamePrompted(int testId)
		{
			var test = GetTest(testId);
			if (null != test)
			{
				test.RenamePrompted = true;
				this.Update(test);
			}
		}

		public event EventHandler AnyResultsExistChanged;

		/// <summary>
		/// A test counts only with at least one questionnaire, speech or tone row, so bare Test
		/// rows never make this true.
		/// </summary>
		public bool AnyResultsExist()
		{
            return Table<Test>().Any(test => IsNotEmpty(AsTestResults(test)));
		}
		
		/* NOTE: We're being pretty conservative in calling OnAnyResultsExistPossiblyChanged,
		 * because the timing of the *Changed event methods is not well defined, and we need
		 * to avoid cases where we call OnAnyResultsExistPossiblyChanged *before* the mutation
		 * we're notifying about is observable. Should not *necessarily* be performance problem,
		 * but if it is, consider changing if/when SaveResults or DeleteTest change.
		 */
		private void OnAnyResultsExistPossiblyChanged()
		{
			// With no subscribers the database is not queried and the last reported value is left
			// as it was.
			if (null != AnyResultsExistChanged)
			{
				bool anyResultsExist = this.AnyResultsExist();
				// While no value has been reported yet, the check always fires and records the
				// result.
				if (!_lastAnyResultsExist.HasValue
				    || _lastAnyResultsExist.Value != anyResultsExist)
				{
					AnyResultsExistChanged(this, EventArgs.Empty);
					_lastAnyResultsExist = anyResultsExist;
				}
			}
		}

		/// <summary>
		/// Returns null when no row has that Id; the public lookups fall back to defaults on that.
		/// </summary>
		private Test GetTest(int testId)
		{
			return Table<Test>().Where(test => test.Id == testId).FirstOrDefault();
		}

		/// <summary>
		/// Attaches each section only when rows exist for it, leaving absent sections null so
		/// IsNotEmpty can tell them apart.
		/// </summary>
		private HearingScreenerResults AsTestResults(Test test)
		{
			HearingScreenerResults testResults =
				new HearingScreenerResults(test.Id, test.Time, test.Title, test.RenamePrompted);

            var toneTestResults = Table<ToneTestResult>().Where(score => score.TestId == test.Id);
            if (toneTestResults.Any())
			{
				Dictionary<int,float> leftDictionary = new Dictionary<int, float>();
				Dictionary<int, float> rightDictionary = new Dictionary<int, float>();
				
				// If two rows share a Hertz value on one side, the later overwrites the earlier;
				// both side dictionaries are built even when one ear has no rows.
				toneTestResults.Where(score => score.Pan == (int)Side.Left).ToList().ForEach(score => leftDictionary[score.Hertz] = score.dBLevel);
				toneTestResults.Where(score => score.Pan == (int)Side.Right).ToList().ForEach(score => rightDictionary[score.Hertz] = score.dBLevel);
				
				// The rows hold hearing levels already, so they are not converted again.
				testResults.ToneTestResults = new ToneTestResults(new Dictionary<Side, IReadOnlyDictionary<int, float>> { [Side.Left] = leftDictionary, [Side.Right] = rightDictionary });
            }

            var questionnaireResults = Table<QuestionnaireResult>().Where(result => result.TestId == test.Id);
            if (questionnaireResults.Any())
			{
                testResults.QuestionnaireResults = new QuestionnaireResults(questionnaireResults.ToList());
            }

            var speechTestResults = Table<SpeechTestResult>().Where(result => result.TestId == test.Id);
            if (speechTestResults.Any())
			{
                testResults.SpeechTestResults = new SpeechTestResults(speechTestResults.ToList());
			}
			
			return testResults;
		}

        /// <summary>
        /// Any one non-null section is enough to count as not empty.
        /// </summary>
        private bool IsNotEmpty(HearingScreenerResults testResults)
        {
            return testResults.QuestionnaireResults != null
                    || testResults.SpeechTestResults != null
                    || testResults.ToneTestResults != null;
		}

		// The last known AnyResultsExist value is tracked so that
		// OnAnyResultsExistPossiblyChanged only fires the event when the value
		// actually differs from what was last reported.
		
		private bool? _lastAnyResultsExist;
	}

}
