/*
 * Stores one speech-test trial as a SQLite row: the target word, the word picked, and whether they
 * match. Id auto-increments and TestId groups the rows of one session.
 */
using System;
using SQLite;

namespace HearingTestLogic_MonoTouch
{
    public class SpeechTestResult
    {
        public SpeechTestResult()
        {
            Time = DateTime.Now;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int TestId { get; set; }

        public DateTime Time { get; set; }

        public String Word { get; set; }

        public String Heard { get; set; }

        public Boolean IsCorrect { get; set; }
    }
}
