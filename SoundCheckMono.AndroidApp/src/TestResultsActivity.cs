/*
 * Runs the results section: a list of saved tests, the results of one test, and emailing a result
 * as an HTML file. OnCreate always shows ResultsTableFragment first and, when the intent carries a
 * positive test id, opens InitialResultFragment on top of it. GetCurrentTestId returns that id
 * through ITestResultParent. _state records which page is shown, so the back key and the up arrow
 * either pop back to the list or leave for MainActivity's results tab; popping back can prompt
 * once to rename the test. Emailing fills an HTML template with the results JSON in an offscreen
 * WebView, whose page calls back into EmailJavascriptInterface, and that interface hands the
 * rendered markup to EmailTestSend.
 */
namespace SoundCheckMono.AndroidApp
{
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Views;
    using Android.Webkit;
    using Android.Widget;
    using HearingTestLogic_MonoTouch;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Xamarin.Essentials;

    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class TestResultsActivity : BaseActivity, IResultsData, ITestResultParent, ITestResultParentEmail
    {
        /// <summary>
        /// Id of the test being viewed and the one PromptForRename targets; 0 means none, and
        /// ShouldPromptForRename rejects any id at or below zero.
        /// </summary>
        private int _testId;
        /// <summary>
        /// Formatted in InitEmailResults and later used in EmailTestSend's body and in the
        /// interface's TESTDATE replacement.
        /// </summary>
        private string _testDate;

        public string myContent = "";

        private ResultState _state;
        private ResultsTableFragment _resultsTableFrag;
        private InitialResultFragment _initialResults;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.GenericFragmentLayout);

            // The list is committed first so it sits under the result page on the back stack;
            // popping the result page returns to the list.
            ChangeTo_ResultsList();

            if (Intent != null)
            {
                // A missing extra gives 0, which keeps the list page.
                int testId = Intent.GetIntExtra(Utils.ResultsIdKey, 0);
                if (testId > 0)
                {
                    _testId = testId;
                    ChangeTo_Result();
                }
            }

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
        }

        private void ChangeTo_ResultsList()
        {
            // The list fragment and its handlers are created only once and then reused, so
            // returning to the list does not subscribe the events twice.
            if (_resultsTableFrag == null)
            {
                _resultsTableFrag = new ResultsTableFragment();
                _resultsTableFrag.TestSelected += (object sender, TestSelectedEventArgs e) =>
                {
                    _testId = e.Id;
                    ChangeTo_Result();
                };
                _resultsTableFrag.EmailSelected += (object sender, TestSelectedEventArgs e) =>
                {
                    InitEmailResults(e.Id);
                };
            }

            var transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.page_content, _resultsTableFrag);
            transaction.AddToBackStack(null);
            transaction.CommitAllowingStateLoss();
            InvalidateOptionsMenu();

            _state = ResultState.ResultsTable;
        }

        private void ChangeTo_Result()
        {
            // A new result fragment is made on each visit.
            _initialResults = new InitialResultFragment();
            var transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.page_content, _initialResults);
            transaction.AddToBackStack(null);
            transaction.CommitAllowingStateLoss();
            InvalidateOptionsMenu();

            _state = ResultState.Initial;
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                HandleBack();
                // Returning true consumes the back key so the base does not also pop or finish;
                // other keys return false without reaching the base.
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                HandleBack();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void HandleBack()
        {
            bool doRename = true;

            // Leaving from the list ends the activity, so no rename prompt follows; from every
            // other page the rename prompt comes after the pop.
            if (_state == ResultState.ResultsTable)
            {
                GoBack();
                doRename = false;
            }
            else if (_state == ResultState.Initial)
            {
                // Pops synchronously so the list is on top before the rename dialog appears.
                FragmentManager.PopBackStackImmediate();
                _state = ResultState.ResultsTable;
            }
            else if (_state == ResultState.Registration)
            {
                // PopBackStack is asynchronous, so the count does not drop during the loop and
                // every entry but the bottom list is popped. For example, with 3 entries the loop
                // runs for i = 0 and 1, giving two pops.
                for (int i = 0; i < FragmentManager.BackStackEntryCount - 1; i++)
                {
                    FragmentManager.PopBackStack();
                }

                _state = ResultState.ResultsTable;
            }
            else if (_state == ResultState.ThankYou)
            {
                for (int i = 0; i < FragmentManager.BackStackEntryCount - 1; i++)
                {
                    FragmentManager.PopBackStack();
                }

                _state = ResultState.ResultsTable;
            }

            if (doRename)
            {
                PromptForRename();
            }
        }

        #region ITestResultParent
        public int GetCurrentTestId()
        {
            return _testId;
        }
        #endregion

        #region ITestResultParentEmail
        public void InitEmailResults(int testId)
        {
            HearingScreenerResults results = TinyIoC.TinyIoCContainer.Current.Resolve<ITestResultsRepository>().GetTestResults(testId);
            // "G" gives the general date with long time in the current culture.
            _testDate = results.Time.ToString("G");
            string _model = Utils.BuildTestResultsModel(this, results.ToneTestResults).ToJson();
            var webview = new Android.Webkit.WebView(this);
            // JavaScript is needed both for the page script and for the HTMLOUT callback that
            // ResultsWebClient injects.
            webview.Settings.JavaScriptEnabled = true;
            webview.Settings.LoadWithOverviewMode = true;
            webview.Settings.UseWideViewPort = true;
            webview.DrawingCacheEnabled = true;
            webview.SetWebViewClient(new ResultsWebClient());

            // Exposed to page script as HTMLOUT; ResultsWebClient calls HTMLOUT.processHTML after
            // the page finishes loading.
            webview.AddJavascriptInterface(new EmailJavascriptInterface(_testDate, this), "HTMLOUT");

            string _htmlString = null;
            using (Stream stream = Assets.Open("email.html"))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    _htmlString = reader.ReadToEnd();
                }
            }

            // Every occurrence of jsondatahere in the template receives the results JSON.
            string emailHtml = Regex.Replace(_htmlString, "jsondatahere", _model);

            // The asset base URL lets relative links in the template resolve to files under
            // assets.
            webview.LoadDataWithBaseURL("file:///android_asset/", emailHtml, "text/html", "utf-8", null);
        }

        /// <summary>
        /// Called from EmailJavascriptInterface, which the WebView invokes on a background thread
        /// rather than the UI thread.
        /// </summary>
        public void EmailTestSend(string content)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = "SoundCheck Hearing Screener Result",
                    Body = $"Attached are the results of my hearing screener test from SoundCheck by Zenrovio Hearing Technologies.  Screening performed on {_testDate}.",
                };

                string fileName = "SoundCheckResult.html";
                string folder = FileSystem.CacheDirectory;
                string sourcePath = Path.Combine(folder, fileName);
                // Each send overwrites the same file in the cache directory.
                File.WriteAllText(sourcePath, content);
                message.Attachments.Add(new EmailAttachment(sourcePath));

                // The compose task is started but not awaited, so the method returns at once.
                Email.ComposeAsync(message);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        #endregion

        #region IResultsData
        public List<HearingScreenerResults> LoadData()
        {
            // Called from ResultsTableFragment's background load, and on the UI thread for forced
            // reloads.
            return TinyIoC.TinyIoCContainer.Current.Resolve<ITestResultsRepository>().GetAllTestsResults().ToList();
        }
        #endregion

        #region IResultsData helpers
        public bool ShouldPromptForRename(int TestId)
        {
            if (TestId <= 0)
            {
                return false;
            }

            ITestResultsRepository _repo = TinyIoC.TinyIoCContainer.Current.Resolve<ITestResultsRepository>();
            HearingScreenerResults _model = _repo.GetTestResults(TestId);
            // SetCancelable(false) means the dialog can only end with OK or Cancel, and both call
            // SetTestName, which sets this flag; so each test is prompted at most once.
            return !_model.RenamePrompted;
        }

        private void SetTestName(string name, int TestId)
        {
            ITestResultsRepository _repo = TinyIoC.TinyIoCContainer.Current.Resolve<ITestResultsRepository>();
            _repo.RenameTest(TestId, name);
            _repo.SetRenamePrompted(TestId);
        }

        private void PromptForRename()
        {
            if (ShouldPromptForRename(GetCurrentTestId()))
            {
                var builder = new AlertDialog.Builder(this);
                builder.SetCancelable(false);
                builder.SetMessage(Utils.GetStringResource(this, Resource.String.TESTRESULTS_RENAME_DIALOG_TITLE));
                var input = new EditText(this);
                input.Hint = Utils.GetStringResource(this, Resource.String.TESTRESULTS_RENAME_DIALOG_HINT);
                builder.SetView(input);
                builder.SetPositiveButton(Utils.GetStringResource(this, Resource.String.GENERICTEXT_OK), (sender, e) =>
                {
                    // The id is read again when OK is pressed; the entered name is trimmed.
                    SetTestName(input.Text.Trim(), GetCurrentTestId());
                    if (_resultsTableFrag != null)
                    {
                        // A forced reload so the list shows the new name.
                        _resultsTableFrag.InvalidateAdapter(true);
                    }
                });
                builder.SetNegativeButton(Utils.GetStringResource(this, Resource.String.GENERICTEXT_CANCEL), (sender, e) =>
                {
                    // Cancel stores a null name but still marks the test as prompted.
                    SetTestName(null, GetCurrentTestId());
                });

                builder.Create().Show();
            }
        }

        private void GoBack()
        {
            Intent intent = new Intent(Application.Context, typeof(MainActivity));
            intent.PutExtra(Utils.ResultsTabKey, true);
            // ClearTop brings an existing MainActivity forward with the results-tab extra instead
            // of stacking a new one.
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }
        #endregion
    }

    /// <summary>
    /// Bridge object that the WebView exposes to page script. It replaces TESTDATE in the rendered
    /// markup with the test date and hands the result to the parent for sending.
    /// </summary>
    public class EmailJavascriptInterface : Java.Lang.Object
    {
        private string testDate;
        private string testContent;
        private ITestResultParentEmail resultParentEmail;

        public EmailJavascriptInterface(string testDate, ITestResultParentEmail resultParentEmail)
        {
            this.testDate = testDate;
            this.resultParentEmail = resultParentEmail;
        }

        /// <summary>
        /// JavascriptInterface makes the method callable from script on newer API levels, and
        /// Export gives it the Java name processHTML.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Java.Interop.Export("processHTML")]
        public void processHTML(string html)
        {
            // process the html as needed by the app
            try
            {
                // Every TESTDATE in the markup becomes the formatted date.
                testContent = Regex.Replace(html, "TESTDATE", testDate);

                resultParentEmail.EmailTestSend(testContent);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
    }

    public class ResultsWebClient : WebViewClient
    {
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            // Runs after each page finish, including the template load, and passes the inner
            // markup of the html element to processHTML.
            view.LoadUrl("javascript:HTMLOUT.processHTML(document.getElementsByTagName('html')[0].innerHTML);");
        }
    }

    /// <summary>
    /// Opens a compose screen with recipients; every exception, including an unsupported device, is
    /// caught, so the returned task completes without error.
    /// </summary>
    public class EmailTest
    {
        public async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients,
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
            }
            catch (Exception ex)
            {
                // Some other exception occurred
            }
        }
    }
}
