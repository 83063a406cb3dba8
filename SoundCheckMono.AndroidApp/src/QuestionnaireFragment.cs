/*
 * Runs a yes/no questionnaire screen. When the view is created, it resolves a questionnaire
 * controller from the container, registers itself as that controller's view, wires the three
 * buttons and starts the controller. Yes and No taps log the question on screen and pass a boolean
 * answer to the controller. The controller calls back PresentQuestion to show each question and
 * QuestionnaireIsDone to swap the answer buttons for Continue. Continue runs whatever command the
 * host assigned to ContinueCommand.
 */
using System;
using System.Windows.Input;
using Android.OS;
using Android.Views;
using Android.Widget;
using HearingTestLogic_MonoTouch;
using SoundCheckMono.Common;
using TinyIoC;
using Application = Android.App.Application;
using Button = Android.Widget.Button;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace SoundCheckMono.AndroidApp
{
    public class QuestionnaireFragment : Fragment, INavigationFragment, IQuestionnaireView
    {
        ILogger _logger = TinyIoCContainer.Current.Resolve<ILogger>();
        private TextView questionTextView;
        private Button yesButton;
        private Button noButton;
        private Button continueButton;

        IQuestionnaireController _testController;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _logger.LogScreen("Test Questionnaire Screen");

            _testController = TinyIoCContainer.Current.Resolve<IQuestionnaireController>();
            // View must be set before Start runs in StartTest, so that any question the controller
            // presents at once reaches this fragment.
            _testController.View = this;

            var view = inflater.Inflate(Resource.Layout.test_questionnaire, container, false);

            yesButton = view.FindViewById<Button>(Resource.Id.hstYesButton);
            yesButton.Click += YesButtonPressed;

            noButton = view.FindViewById<Button>(Resource.Id.hstNoButton);
            noButton.Click += NoButtonPressed;

            continueButton = view.FindViewById<Button>(Resource.Id.hstContinueButton);
            continueButton.Click += ContinueButtonPressed;

            questionTextView = view.FindViewById<TextView>(Resource.Id.hstQuestionTextView);

            // Runs after all widgets are looked up, because StartTest changes their visibility and
            // the controller may call PresentQuestion straight away.
            StartTest();

            return view;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            //tear down the test controller
            _testController = null;
        }

        void YesButtonPressed(object sender, EventArgs e)
        {
            // Logs the text currently shown, which is the question being answered, before the
            // controller moves on to the next one.
            _logger.LogEvent("Question", questionTextView.Text, "Answer: Yes", null);
            _testController.HandleResponse(true);
        }

        void NoButtonPressed(object sender, EventArgs e)
        {
            _logger.LogEvent("Question", questionTextView.Text, "Answer: No", null);
            _testController.HandleResponse(false);
        }

        void ContinueButtonPressed(object sender, EventArgs e)
        {
            // If no command has been assigned, tapping Continue does nothing.
            ContinueCommand?.Execute(null);
        }

        void StartTest()
        {
            yesButton.Visibility = ViewStates.Visible;
            noButton.Visibility = ViewStates.Visible;
            continueButton.Visibility = ViewStates.Gone;

            _testController.Start();
        }

        #region IQuestionnaireView implementation
        /// <summary>
        /// Only the text is shown; the index and count are ignored.
        /// </summary>
        public void PresentQuestion(string question, int questionIndex, int questionsCount)
        {
            questionTextView.Text = question;
        }

        public void QuestionnaireIsDone()
        {
            yesButton.Visibility = ViewStates.Gone;
            noButton.Visibility = ViewStates.Gone;
            continueButton.Visibility = ViewStates.Visible;

            questionTextView.Text = Utils.GetStringResource(Activity, Resource.String.hstDone);
        }
        #endregion


        #region INavigationFragment implementation
        /// <summary>
        /// The title is looked up again from resources each time it is read.
        /// </summary>
        public string Title => Utils.GetStringResource(Application.Context, Resource.String.hstTitle);
        public ICommand ContinueCommand { get; set; }
        #endregion
    }
}
