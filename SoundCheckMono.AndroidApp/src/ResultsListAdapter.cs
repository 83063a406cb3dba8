/*
 * Binds a list of hearing screener results to rows showing a title, a date, and delete and email
 * icons. Tapping an icon raises DeleteTest or EmailTest with the result's Id, and removing or
 * sending the result is left to subscribers. The list is held by reference, so Count and the rows
 * follow the caller's list.
 */
using System;
using Android.Widget;
using HearingTestLogic_MonoTouch;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Text;
using Android.Util;

namespace SoundCheckMono.AndroidApp
{
	public class ResultsListAdapter : BaseAdapter<HearingScreenerResults>
    {
        List<HearingScreenerResults> Tests;
		Context Context;	

		public event EventHandler<TestSelectedEventArgs> DeleteTest;
		public event EventHandler<TestSelectedEventArgs> EmailTest;

        public ResultsListAdapter(Context context, List<HearingScreenerResults> tests)
        {
            Tests = tests;
			Context = context;

        }

        public override HearingScreenerResults this[int position] 
        {
            // id parameter is actually the row/position in the list
            get { return Tests[position];}
        }

        public override long GetItemId(int position)
        {
            // The row id is the result's stored Id rather than its position.
            return Tests[position].Id;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
			View view = null;
			if (convertView == null) {
				view = ((LayoutInflater)Context.GetSystemService (Context.LayoutInflaterService)).Inflate (Resource.Layout.listitem_testresults, null);
			} else {
				view = convertView;
			}


			TextView name = view.FindViewById<TextView> (Resource.Id.test_name);
			TextView date = view.FindViewById<TextView> (Resource.Id.test_date);
			ImageView delete = view.FindViewById<ImageView> (Resource.Id.delete_test);
			ImageView email = view.FindViewById<ImageView> (Resource.Id.email_test);

			name.Text = Tests [position].GetTitleOrAutomaticTitle ();
			// The "G" format gives the general date with long time in the current culture.
			date.Text = Tests [position].Time.ToString ("G");

			// A reused row keeps the handlers it got when inflated; its tags carry the position
			// it shows now.
			delete.Tag = position;
			email.Tag = position;
			// Handlers attach only to freshly inflated rows, so a recycled row never gains a
			// second handler and one tap raises one event.
			if (convertView == null) {
				delete.Click += (object sender, EventArgs e) => 
				{
					if(DeleteTest != null)
					{
						// The tag is read at tap time, so the Id belongs to the result the row
						// shows now.
						DeleteTest (this, new TestSelectedEventArgs (){ Id = Tests [(int)delete.Tag].Id });
					}
				};

				email.Click += (object sender, EventArgs e) => 
				{
					if(EmailTest != null)
					{
						EmailTest(this, new TestSelectedEventArgs (){ Id = Tests [(int)email.Tag].Id });
					}
				
				};
			}

			return view;
        }

        public override int Count
        {
            get { return Tests.Count; }
        }
    }
}
