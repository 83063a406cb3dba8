/*
 * Stores one tone threshold as a row of the SQLite "Score" table: a pan value, a dB level and a
 * frequency in Hertz. Pan is indexed and Id is assigned on insert.
 */
using System;
using SQLite;

namespace HearingTestLogic_MonoTouch
{
    [Table("Score")]
    public class ToneTestResult
    {
        public ToneTestResult()
        {
            Time = DateTime.Now;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int TestId { get; set; }

        public DateTime Time { get; set; }

        [Indexed]
        public int Pan { get; set; }

        public int dBLevel { get; set; }

        public int Hertz { get; set; }
    }
}
