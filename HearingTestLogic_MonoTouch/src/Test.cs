/*
 * Defines the stored test row whose Id links result rows; new instances default to the current
 * time and no rename prompt.
 */
using System;
using SQLite;

namespace HearingTestLogic_MonoTouch
{
    public class Test
    {
		public Test()
        {
            Time = DateTime.Now;
			RenamePrompted = false;
		}

		[PrimaryKey, AutoIncrement]
        public int Id { get; set; }

		public DateTime Time { get; set; }

		[Indexed]
        public string Title { get; set; }
		
		public bool RenamePrompted { get; set; }
	}
}
