/*
 * Stores one answered screening question as a SQLite row. Id is assigned on insert, TestId groups
 * the rows of one session, and Time is set at construction.
 */
using System;
using SQLite;

namespace HearingTestLogic_MonoTouch
{
    public class QuestionnaireResult
    {
        public QuestionnaireResult()
        {
            Time = DateTime.Now;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int TestId { get; set; }

        public DateTime Time { get; set; }

        public String Question { get; set; }

        public Boolean Answer { get; set; }

        public Boolean IsIndication { get; set; }
    }
}
