/*
 * Gathers the outcome of the articulation, frequency and audiogram tests, plus shared text for
 * both ears, into one object that Json.NET can serialize. The constructor creates all three result
 * containers so the Set...Details methods can fill them field by field. GetResultText returns one
 * test's details text chosen by page number.
 */
using Newtonsoft.Json;

namespace SoundCheckMono.Common
{
	/// <summary>
	/// Aggregate container of all data for the results of all three tests. It's main purpose
	/// is to be able share all of the data between ASP.Net pages. The assumption is that this
	/// will be of use to other platforms since this is a shared library.
	/// </summary>
	public class TestResultsModel
	{
		/// <summary>
		/// If any of these properties is later set to null, the matching Set...Details method
		/// throws a NullReferenceException.
		/// </summary>
		public TestResultsModel ()
		{
			ArticulationResult = new ArticulationResult();
			FrequencyResult = new FrequencyResult();
			AudiogramResult = new AudiogramResult();
		}

		public ArticulationResult ArticulationResult {
			get;
			set;
		}

		public FrequencyResult FrequencyResult {
			get;
			set;
		}

		public AudiogramResult AudiogramResult {
			get;
			set;
		}

		public string LeftEarText {
			get;
			set;
		}

		public string RightEarText {
			get;
			set;
		}

		public string HearingLossText {
			get;
			set;
		}

		public string NormalHearingText {
			get;
			set;
		}

		public string Location {
			get;
			set;
		}

		/// <summary>
		/// Serializes every public property, including the nested result objects and score arrays,
		/// with Json.NET default settings.
		/// </summary>
		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}

		/// <summary>
		/// Replaces only the four shared texts; the test results are left as they are.
		/// </summary>
		public void SetCommonDetails(string leftEarText, string rightEarText,
			string hearingLossText, string normalHearingText) {
			LeftEarText = leftEarText;
			RightEarText = rightEarText;
			HearingLossText = hearingLossText;
			NormalHearingText = normalHearingText;
		}

		/// <summary>
		/// Writes into the existing ArticulationResult rather than replacing it, so a caller
		/// holding that object sees the new values.
		/// </summary>
		public void SetArticulationDetails(string pageTitle, string pageText,
			bool hasNormalHearing, double leftscore, double rightscore, string detailsText) {
			ArticulationResult.PageTitle = pageTitle;
			ArticulationResult.PageText = pageText;
			ArticulationResult.HasNormalHearing = hasNormalHearing;
			ArticulationResult.LeftScore = leftscore;
			ArticulationResult.RightScore = rightscore;
			ArticulationResult.DetailsText = detailsText;
		}

		public void SetFrequencyDetails(string lowPitchText, string midPitchText,
			string highPitchText, string leftText, string rightText, double lowPitchLeftScore,
			double lowPitchRightScore, double midPitchLeftScore, double midPitchRightScore,
			double highPitchLeftScore, double highPitchRightScore, string detailsText) {
			FrequencyResult.LowPitchText = lowPitchText;
			FrequencyResult.MidPitchText = midPitchText;
			FrequencyResult.HighPitchText = highPitchText;
			FrequencyResult.LeftText = leftText;
			FrequencyResult.RightText = rightText;
			FrequencyResult.LowPitchLeftScore = lowPitchLeftScore;
			FrequencyResult.LowPitchRightScore = lowPitchRightScore;
			FrequencyResult.MidPitchLeftScore = midPitchLeftScore;
			FrequencyResult.MidPitchRightScore = midPitchRightScore;
			FrequencyResult.HighPitchLeftScore = highPitchLeftScore;
			FrequencyResult.HighPitchRightScore = highPitchRightScore;
			FrequencyResult.DetailsText = detailsText;
		}

		public void SetAudiogramDetails(string lowText, string midText, string highText,
			string pitch, string louder, string softer, double[] leftscores,
			double[] rightscores, string details) {
			AudiogramResult.LowText = lowText;
			AudiogramResult.MidText = midText;
			AudiogramResult.HighText = highText;
			AudiogramResult.PitchText = pitch;
			AudiogramResult.LouderText = louder;
			AudiogramResult.SofterText = softer;
			// The score arrays are kept as the references passed in, so later changes the caller
			// makes to them show up here and in ToJson output.
			AudiogramResult.LeftScores = leftscores;
			AudiogramResult.RightScores = rightscores;
			AudiogramResult.DetailsText = details;
		}

		/// <summary>
		/// Page 1 is articulation, 2 frequency and 3 audiogram; any other number, including 0 or a
		/// negative, gives an empty string. A page whose DetailsText was never set returns null
		/// rather than empty.
		/// </summary>
		public string GetResultText(int pageNum) {
			if(pageNum > 0 && pageNum <= 3) {
				
				var resultText = string.Empty;
				switch(pageNum) {
				case 1:
					resultText = ArticulationResult.DetailsText;
					break;
				case 2:
					resultText = FrequencyResult.DetailsText;
					break;
				case 3:
					resultText = AudiogramResult.DetailsText;
					break;
				// Never reached, since the range check above admits only 1 to 3.
				default:
					break;
				}
				
				return resultText;

			} else {
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Constainer for data coming from a speech articulation test.
	/// </summary>
	public class ArticulationResult
	{
		/// <summary>
		/// All properties stay at their defaults, null texts, false and zero scores, until
		/// SetArticulationDetails fills them.
		/// </summary>
		public ArticulationResult ()
		{
		}

		public string PageTitle {
			get;
			set;
		}

		public string PageText {
			get;
			set;
		}

		public bool HasNormalHearing {
			get;
			set;
		}

		public double LeftScore {
			get;
			set;
		}

		public double RightScore {
			get;
			set;
		}

		public string DetailsText {
			get;
			set;
		}
	}

	/// <summary>
	/// Container for data coming from the frequency test.
	/// </summary>
	public class FrequencyResult
	{
		/// <summary>
		/// Scores start at zero and texts at null until SetFrequencyDetails fills them.
		/// </summary>
		public FrequencyResult ()
		{
		}

		public string LowPitchText {
			get;
			set;
		}

		public string MidPitchText {
			get;
			set;
		}

		public string HighPitchText {
			get;
			set;
		}

		public string LeftText {
			get;
			set;
		}

		public string RightText {
			get;
			set;
		}

		public double LowPitchLeftScore {
			get;
			set;
		}

		public double LowPitchRightScore {
			get;
			set;
		}

		public double MidPitchLeftScore {
			get;
			set;
		}

		public double MidPitchRightScore {
			get;
			set;
		}

		public double HighPitchLeftScore {
			get;
			set;
		}

		public double HighPitchRightScore {
			get;
			set;
		}

		public string DetailsText {
			get;
			set;
		}
	}

	/// <summary>
	/// Container for data coming from the Audiogram test.
	/// </summary>
	public class AudiogramResult
	{
		public AudiogramResult ()
		{
		}

		public string LowText {
			get;
			set;
		}

		public string MidText {
			get;
			set;
		}

		public string HighText {
			get;
			set;
		}

		public string PitchText {
			get;
			set;
		}

		public string LouderText {
			get;
			set;
		}

		public string SofterText {
			get;
			set;
		}

		/// <summary>
		/// Null until SetAudiogramDetails assigns it; the array is the caller's own, not a copy.
		/// </summary>
		public double[] LeftScores {
			get;
			set;
		}

		public double[] RightScores {
			get;
			set;
		}

		public string DetailsText {
			get;
			set;
		}
	}
}
