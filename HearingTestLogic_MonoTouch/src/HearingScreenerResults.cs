/*
 * Bundles one screening session (an id, a timestamp, an optional title, a rename flag and the
 * questionnaire, speech and tone result sets) and supplies a display title for it.
 */
using System;
using SQLite;

namespace HearingTestLogic_MonoTouch
{
    public class HearingScreenerResults
    {
        public HearingScreenerResults()
            : this(0, DateTime.Now, String.Empty, false)
        {
        }

        public HearingScreenerResults(int id, DateTime time, String title, Boolean renamePrompted)
        {
            Id = id;
			Time = time;
			Title = title;
			RenamePrompted = renamePrompted;
        }

		public int Id { get; set; }

		public DateTime Time { get; private set; }

		public String Title { get; private set; }

		public Boolean RenamePrompted { get; private set; }

        /// <summary>
        /// Returns Title when it is non-empty; otherwise it appends Time to a fixed prefix,
        /// formatted as two-digit month, two-digit day and four-digit year joined by hyphens.
        /// </summary>
        public string GetTitleOrAutomaticTitle()
        {
            var time = Time.ToString("MM-dd-yyyy");

			if (!String.IsNullOrEmpty(Title))
				return Title;

			return "SoundCheck Results - " + time;
        }

		public QuestionnaireResults QuestionnaireResults { get; set; }

		public SpeechTestResults SpeechTestResults { get; set; }

		public ToneTestResults ToneTestResults { get; set; }
    }
}
