/*
 * Turns each ear's recorded tone levels into hearing levels by subtracting a fixed offset per
 * frequency, and stores them keyed by ear, then by frequency in Hz. The public constructor
 * converts through AsHearingLevel, while the internal one stores levels that are already
 * converted. HasHearingLoss and GetChallengingListeningEnvironments both rest on the per-ear
 * averages, so the overloads that cover both ears need at least one value for each ear.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SoundCheckMono.Common;

namespace HearingTestLogic_MonoTouch
{
    public class ToneTestResults
    {
        /// <summary>
        /// An ear whose average hearing level is above this value counts as having hearing loss.
        /// </summary>
        static float NormalHearingThreshold = 30.0f;

        /// <summary>
        /// Takes the raw recorded levels per frequency and stores them converted to hearing level.
        /// </summary>
        public ToneTestResults(IDictionary<int, float> leftResultsDbspl, IDictionary<int, float> rightResultsDbspl)
        {
            // Each ear gets a new dictionary of its own. A null input becomes an empty dictionary
            // rather than failing here, so the error only shows up later, when that ear is
            // averaged.
            HearingLevels = new Dictionary<Side, IReadOnlyDictionary<int, float>>
            {
                [Side.Left] = AsHearingLevel(leftResultsDbspl),
                [Side.Right] = AsHearingLevel(rightResultsDbspl)
            };
        }

        /// <summary>
        /// Takes levels that are hearing levels already, as the repository stores them.
        /// </summary>
        internal ToneTestResults(IReadOnlyDictionary<Side, IReadOnlyDictionary<int, float>> hearingLevels)
        {
            // Nothing is converted on this path, so raw recorded levels passed here would be used
            // without their per-frequency offsets.
            HearingLevels = hearingLevels;
        }

        public IReadOnlyDictionary<Side, IReadOnlyDictionary<int, float>> HearingLevels { get; }

        public Boolean HasHearingLoss()
        {
            // Both ears are computed before they are combined, so an ear with no results throws
            // even when the other ear already shows loss.
            var left = HasHearingLoss(Side.Left);
            var right = HasHearingLoss(Side.Right);

            return left || right;
        }

        public Boolean HasHearingLoss(Side side)
        {
            // The comparison is strict: an average of exactly 30 is not counted as loss.
            return AverageHearingLevel(side) > NormalHearingThreshold;
        }

        public float AverageHearingLevel()
        {
            var left = AverageHearingLevel(Side.Left);
            var right = AverageHearingLevel(Side.Right);

            // Return the worst average ear.
            return Math.Max(left, right);
        }

        public float AverageHearingLevel(Side side)
        {
            var levels = HearingLevels[side].Values;
            // Average throws when the ear has no results.
            return levels.Average();
        }

        public float AverageHearingLevel(Side side, FrequencyBand band)
        {
            var level = 0.0f;
            var hl = HearingLevels[side];

            // Medium averages two frequencies; for example, 20 at 1000 Hz and 30 at 2000 Hz give
            // 25. A band value not listed in the switch returns 0.
            switch (band)
            {
                case FrequencyBand.Low:
                    // Throws if that frequency was never recorded for this ear.
                    level = hl[500];
                    break;
                case FrequencyBand.Medium:
                    level = (hl[1000] + hl[2000]) / 2;
                    break;
                case FrequencyBand.High:
                    level = hl[4000];
                    break;
            }

            return level;
        }
		
		public ListeningEnvironment[] GetChallengingListeningEnvironments() {
			// The worse ear decides the result. For example, ears at 25 and 37 give 37, which is
			// above 35 and not above 40, so two environments are returned.
			var averageHearingLevel = AverageHearingLevel();
			// Uses the worse ear and adds one listening environment for each 5 dB step above 30.
			if (averageHearingLevel <= NormalHearingThreshold) {
				// A normal average returns an empty array rather than null, so callers can loop
				// over the result without a check.
				return Enumerable.Empty<ListeningEnvironment>().ToArray();
			}
			else if (averageHearingLevel <= NormalHearingThreshold + 5) { //30 => 35
				return new ListeningEnvironment[1] { ListeningEnvironment.ChildrensVoices };
			}
			else if (averageHearingLevel <= NormalHearingThreshold + 10) { //35 => 40
				return new ListeningEnvironment[2] { ListeningEnvironment.ChildrensVoices, ListeningEnvironment.GroupSettings };
			}
			else if (averageHearingLevel <= NormalHearingThreshold + 15) { //40 => 45
				return new ListeningEnvironment[3] { ListeningEnvironment.ChildrensVoices, ListeningEnvironment.GroupSettings, ListeningEnvironment.Conversations };
			} else { //45 => infinity
				return new ListeningEnvironment[4] { ListeningEnvironment.ChildrensVoices, ListeningEnvironment.GroupSettings, ListeningEnvironment.Conversations, ListeningEnvironment.Whispering };
			}
		}

        static float dbhlFromDbspl(float dbspl, int frequency)
        {
            var transform = 0f;

            switch (frequency)
            {
                case 250:
                    transform = 14.25f;
                    break;
                case 500:
                    transform = 5.75f;
                    break;
                case 1000:
                    transform = 0.0f;
                    break;
                case 2000:
                    transform = 2.75f;
                    break;
                case 4000:
                    transform = 2.75f;
                    break;
                case 6000:
                    transform = -0.25f;
                    break;
            }

            // Any frequency not listed subtracts 0; for example, 40 at 500 Hz gives 34.25.
            return dbspl - transform;
        }

        static IReadOnlyDictionary<int, float> AsHearingLevel(IDictionary<int, float> resultsDbspl)
        {
            var resultsDbhl = new Dictionary<int, float>();

            if (resultsDbspl != null)
            {
                // Frequencies are kept as keys unchanged and only the values are shifted; for
                // example, 60 at 4000 Hz becomes 57.25.
                foreach (var frequency in resultsDbspl.Keys)
                {
                    resultsDbhl[frequency] = dbhlFromDbspl(resultsDbspl[frequency], frequency);
                }
            }

            return resultsDbhl;
        }
    }
}
