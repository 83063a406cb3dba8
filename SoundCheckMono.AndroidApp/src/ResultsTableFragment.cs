/*
 * Lists saved hearing screener results and forwards the user's choices to the host. OnAttach casts
 * the host context to IResultsData, and OnCreateView finds the list and the empty-state text.
 * InitView then loads the results on a background task and, back on the UI thread, binds them
 * through a ResultsListAdapter. Row taps raise TestSelected and the adapter's email action raises
 * EmailSelected. The adapter's delete action asks for confirmation, then removes the test from the
 * repository resolved through TinyIoC and reloads the list.
 */
namespace SoundCheckMono.AndroidApp
{
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using HearingTestLogic_MonoTouch;
    using SoundCheckMono.Common;
    using TinyIoC;

    public class ResultsTableFragment : Fragment, INavigationFragment
    {
        private ResultsListAdapter _Adapter;
        private ListView _Listview;
        /// <summary>
        /// Backs the adapter and maps a tapped row position to its test; each load replaces it.
        /// </summary>
        private List<HearingScreenerResults> CurrentData;
        private View _Rootview;
        private IResultsData _ActivityData;
        private TextView _NoResultsText;

        public event EventHandler<TestSelectedEventArgs> TestSelected;
        public event EventHandler<TestSelectedEventArgs> EmailSelected;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (container == null)
            {
                // With no container nothing is inflated and no load is started.
                return null;
            }

            _Rootview = inflater.Inflate(Resource.Layout.ResultsTableFragment, container, false);
            _Listview = _Rootview.FindViewById<ListView>(Resource.Id.resultstable_listview);
            _NoResultsText = _Rootview.FindViewById<TextView>(Resource.Id.results_no_results);
            InitView();
            return _Rootview;
        }

        public void InitView()
        {
            // Runs off the UI thread through Task.Factory.StartNew, so the host's LoadData must
            // not touch views.
            Func<List<HearingScreenerResults>> dataLoad = () =>
            {
                return _ActivityData.LoadData();
            };

            Action<Task<List<HearingScreenerResults>>> onDataLoaded = (task) =>
            {
                // The continuation may run on a background thread, so the list and text views are
                // updated through RunOnUiThread.
                Activity.RunOnUiThread(() => 
                {
                    // Reading task.Result rethrows here if the load failed.
                    if (task.Result.Count > 0)
                    {
                        // Removing before adding means repeated loads on the same list attach
                        // TestClicked only once.
                        _Listview.ItemClick -= TestClicked;
                        _Listview.ItemClick += TestClicked;
                        CurrentData = task.Result;
                        InvalidateAdapter();
                    }
                    else
                    {
                        Utils.Show(_NoResultsText);
                    }
                });
            };

            Task.Factory.StartNew(dataLoad).ContinueWith(onDataLoaded);
        }
      
        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            // The cast throws unless the host activity implements IResultsData.
            _ActivityData = (IResultsData)context;
        }
        
        public void InvalidateAdapter(bool forceReload = false)
        {
            // A forced reload reads synchronously on the calling thread; the delete dialog and the
            // rename prompt use it to refresh the list.
            if (forceReload)
            {
                CurrentData = _ActivityData.LoadData();
            }

            // Handlers are detached from the old adapter before it is replaced, so it no longer
            // raises delete or email events into this fragment.
            if (_Adapter != null)
            {
                _Adapter.DeleteTest -= TestDeleteClicked;
                _Adapter.EmailTest -= EmailTestClicked;                
            }
            
            _Adapter = new ResultsListAdapter(Activity, CurrentData);
            _Adapter.DeleteTest += TestDeleteClicked;
            _Adapter.EmailTest += EmailTestClicked;
            _Listview.Adapter = _Adapter;
            _Adapter.NotifyDataSetChanged();

            // Shows the empty-state text when the list becomes empty, for example after the last
            // test is deleted.
            if (CurrentData.Count == 0)
            {
                Utils.Show(_NoResultsText);
            }
        }

        /// <summary>
        /// Set to false while the delete dialog is open so another delete tap does not open a
        /// second dialog; Yes, No and cancelling each set it back.
        /// </summary>
        bool done = true;

        private void TestDeleteClicked(object sender, TestSelectedEventArgs e)
        {
            if (done == true)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                alert.SetTitle("Are you sure you would like to delete this test?");

                alert.SetPositiveButton("Yes", (senderAlert, args) =>
                {
                    // e.Id is the test id carried by the adapter's delete event.
                    TinyIoCContainer.Current.Resolve<ITestResultsRepository>().DeleteTest(e.Id);
                    InvalidateAdapter(true);
                    done = true;
                });

                alert.SetNegativeButton("No", (senderAlert, args) =>
                {
                    done = true;
                });

                Activity.RunOnUiThread(() =>
                {
                    done = false;
                    // Back or a tap outside cancels the dialog without a button, so it clears the
                    // flag too.
                    alert.Show().CancelEvent += (senderAlert, args) => done = true;
                });
            }
        }

        private void TestClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Position indexes CurrentData directly, so the adapter must list the tests in the
            // same order.
            var test = CurrentData.ElementAt(e.Position);
            TestSelected?.Invoke(this, new TestSelectedEventArgs() { Id = test.Id });
        }

        private void EmailTestClicked(object sender, TestSelectedEventArgs e)
        {
            EmailSelected?.Invoke(this, new TestSelectedEventArgs() { Id = e.Id });
        }

        #region INavigationFragment
        public string Title
        {
            get
            {
                return Utils.GetStringResource(Activity, Resource.String.MAINACTIVITY_TAB_RESULTS_TITLE);
            }
        }

        public ICommand ContinueCommand { get; set; }
        #endregion
    }
}
