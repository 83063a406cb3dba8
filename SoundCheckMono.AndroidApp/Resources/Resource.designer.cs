// Generated from the files under Resources/ (layout, menu, values, drawable, anim), as Xamarin's build does.

namespace SoundCheckMono.AndroidApp
{
    public partial class Resource
    {
        public partial class Attribute
        {
            public const int fontPath = 0x7f010000;
        }

        public partial class Animation
        {
            public const int fadein = 0x7f040000;
            public const int fadeout = 0x7f040001;
            public const int slide_in_left = 0x7f040002;
            public const int slide_out_right = 0x7f040003;
        }

        public partial class Color
        {
            public const int peakMeterText = 0x7f050000;
        }

        public partial class Drawable
        {
            public const int appicon = 0x7f020000;
            public const int black_rounded_box = 0x7f020001;
            public const int blue_earbud = 0x7f020002;
            public const int blue_headphone = 0x7f020003;
            public const int cochlea_1 = 0x7f020004;
            public const int cochlea_2 = 0x7f020005;
            public const int cochlea_3 = 0x7f020006;
            public const int cochlea_4 = 0x7f020007;
            public const int cochlea_5 = 0x7f020008;
            public const int cochlea_6 = 0x7f020009;
            public const int cochlea_7 = 0x7f02000a;
            public const int cochlea_8 = 0x7f02000b;
            public const int cochlea_9 = 0x7f02000c;
            public const int flare_frame = 0x7f02000d;
            public const int info_white = 0x7f02000e;
            public const int main = 0x7f02000f;
            public const int my_icon = 0x7f020010;
            public const int result_white = 0x7f020011;
            public const int solarflaremedium = 0x7f020012;
            public const int solarflarep = 0x7f020013;
            public const int test_noise_check_red_circle = 0x7f020014;
            public const int test_white = 0x7f020015;
            public const int webview_actionbar_next = 0x7f020016;
            public const int webview_actionbar_prev = 0x7f020017;
            public const int white_earbud = 0x7f020018;
            public const int white_headphone = 0x7f020019;
        }

        public partial class Id
        {
            public const int HearingCheckButton = 0x7f090000;
            public const int LayoutRoot = 0x7f090001;
            public const int NoiseCheckButton = 0x7f090002;
            public const int action_email = 0x7f090003;
            public const int app_info_text = 0x7f090004;
            public const int app_info_title = 0x7f090005;
            public const int bottomImage = 0x7f090006;
            public const int btnHearingProtection = 0x7f090007;
            public const int btnInfo = 0x7f090008;
            public const int button = 0x7f090009;
            public const int continueBtn = 0x7f09000a;
            public const int delete_test = 0x7f09000b;
            public const int drawer_layout = 0x7f09000c;
            public const int earbuds = 0x7f09000d;
            public const int email_test = 0x7f09000e;
            public const int flRotatingLayout = 0x7f09000f;
            public const int fragment = 0x7f090010;
            public const int fragment_container = 0x7f090011;
            public const int gradientImage = 0x7f090012;
            public const int headphlnes = 0x7f090013;
            public const int heard_it_text = 0x7f090014;
            public const int hearingcheck_continue_button = 0x7f090015;
            public const int hearingcheck_noiselevel_imageview = 0x7f090016;
            public const int hearingchecks_menu_results = 0x7f090017;
            public const int hstContinueButton = 0x7f090018;
            public const int hstNoButton = 0x7f090019;
            public const int hstQuestionTextView = 0x7f09001a;
            public const int hstYesButton = 0x7f09001b;
            public const int imageViewStadium = 0x7f09001c;
            public const int ivHigh = 0x7f09001d;
            public const int ivLowest = 0x7f09001e;
            public const int ivMedium = 0x7f09001f;
            public const int left_label = 0x7f090020;
            public const int llCurrentLayout = 0x7f090021;
            public const int nav_drawer_item_icon = 0x7f090022;
            public const int nav_drawer_item_text = 0x7f090023;
            public const int nav_help = 0x7f090024;
            public const int nav_view = 0x7f090025;
            public const int noise_info_text = 0x7f090026;
            public const int noisecheck_imageview = 0x7f090027;
            public const int noisecheck_title_info_button = 0x7f090028;
            public const int page_content = 0x7f090029;
            public const int pause_testing_action = 0x7f09002a;
            public const int peakLevelView = 0x7f09002b;
            public const int peak_noise_meter = 0x7f09002c;
            public const int play_testing_action = 0x7f09002d;
            public const int progress_phone = 0x7f09002e;
            public const int result_detail_view_text = 0x7f09002f;
            public const int results_no_results = 0x7f090030;
            public const int resultstable_listview = 0x7f090031;
            public const int right_label = 0x7f090032;
            public const int seekBar = 0x7f090033;
            public const int seekbarBackgroundImage = 0x7f090034;
            public const int test_date = 0x7f090035;
            public const int test_name = 0x7f090036;
            public const int textView1 = 0x7f090037;
            public const int textView3 = 0x7f090038;
            public const int textView9 = 0x7f090039;
            public const int title_textview = 0x7f09003a;
            public const int tone_test_dbLabel = 0x7f09003b;
            public const int tone_test_freqLabel = 0x7f09003c;
            public const int topImage = 0x7f09003d;
            public const int topLayout = 0x7f09003e;
            public const int topText = 0x7f09003f;
            public const int tvCurrentLevel = 0x7f090040;
            public const int tvCurrentLevelHeader = 0x7f090041;
            public const int tvOk = 0x7f090042;
            public const int tvSolarFlareTitle = 0x7f090043;
            public const int tvTooLoud = 0x7f090044;
            public const int visualizationView1 = 0x7f090045;
            public const int warningTextView = 0x7f090046;
            public const int webView = 0x7f090047;
            public const int webview = 0x7f090048;
            public const int webview_next_action = 0x7f090049;
            public const int webview_previous_action = 0x7f09004a;
            public const int webview_refresh_action = 0x7f09004b;
        }

        public partial class Layout
        {
            public const int AppInformationView = 0x7f030000;
            public const int DeviceSetupView = 0x7f030001;
            public const int GenericFragmentLayout = 0x7f030002;
            public const int HearingCheckNoiseLevelFragment = 0x7f030003;
            public const int InitialResultView = 0x7f030004;
            public const int NoiseCheckActivity = 0x7f030005;
            public const int NoiseCheckFragment = 0x7f030006;
            public const int NoiseCheckInformationView = 0x7f030007;
            public const int NoiseCheckStadiumView = 0x7f030008;
            public const int ResultsTableFragment = 0x7f030009;
            public const int StadiumHearingProtection = 0x7f03000a;
            public const int StartPageView = 0x7f03000b;
            public const int action_drawer_layout = 0x7f03000c;
            public const int layoutLearnMore = 0x7f03000d;
            public const int listitem_testresults = 0x7f03000e;
            public const int nav_drawer_listitem = 0x7f03000f;
            public const int noise_check = 0x7f030010;
            public const int peak_level_meter = 0x7f030011;
            public const int resultPageLayout = 0x7f030012;
            public const int result_detail_view = 0x7f030013;
            public const int resultsPage4 = 0x7f030014;
            public const int solar_flare_view = 0x7f030015;
            public const int speechResultLayout = 0x7f030016;
            public const int stadium_actionbar = 0x7f030017;
            public const int test_questionnaire = 0x7f030018;
            public const int tonetest = 0x7f030019;
            public const int webview = 0x7f03001a;
        }

        public partial class Menu
        {
            public const int InitialResultActions = 0x7f080000;
            public const int drawer_menu = 0x7f080001;
            public const int noiseandhearingchecks_actions = 0x7f080002;
            public const int test_actionbar_menu = 0x7f080003;
            public const int webview_actionbar_menu = 0x7f080004;
        }

        public partial class String
        {
            public const int ActivateNoiseCheckMsg = 0x7f060000;
            public const int ActivateNoiseCheckTitle = 0x7f060001;
            public const int GENERICTEXT_CANCEL = 0x7f060002;
            public const int GENERICTEXT_OK = 0x7f060003;
            public const int MAINACTIVITY_TAB_NOISECHECK_TITLE = 0x7f060004;
            public const int MAINACTIVITY_TAB_RESULTS_TITLE = 0x7f060005;
            public const int TESTRESULTS_LOUD_NOTIFICATION_SUMMARY = 0x7f060006;
            public const int TESTRESULTS_LOUD_NOTIFICATION_TITLE = 0x7f060007;
            public const int TESTRESULTS_RENAME_DIALOG_HINT = 0x7f060008;
            public const int TESTRESULTS_RENAME_DIALOG_TITLE = 0x7f060009;
            public const int WelcomeStringTitle = 0x7f06000a;
            public const int acquiring_your_location = 0x7f06000b;
            public const int alert_dialog_ok = 0x7f06000c;
            public const int app_info_text = 0x7f06000d;
            public const int app_title = 0x7f06000e;
            public const int cancel = 0x7f06000f;
            public const int cancel_tone_test_text = 0x7f060010;
            public const int cancel_tone_test_title = 0x7f060011;
            public const int deviceSetupBodyPart3 = 0x7f060012;
            public const int deviceSetupBodyPart4 = 0x7f060013;
            public const int deviceSetupBodyPart7 = 0x7f060014;
            public const int dialog_button_cancel = 0x7f060015;
            public const int error_match_activity_not_found = 0x7f060016;
            public const int events_service_url = 0x7f060017;
            public const int geolocation_services = 0x7f060018;
            public const int getting_current_location = 0x7f060019;
            public const int hearing_test_screen_title = 0x7f06001a;
            public const int hstDone = 0x7f06001b;
            public const int hstTitle = 0x7f06001c;
            public const int i_heard_it = 0x7f06001d;
            public const int left = 0x7f06001e;
            public const int nav_help = 0x7f06001f;
            public const int no = 0x7f060020;
            public const int noiseCheckTitle = 0x7f060021;
            public const int paused = 0x7f060022;
            public const int please_enable = 0x7f060023;
            public const int prompt_goToDownloadPage_link = 0x7f060024;
            public const int resultResultDifferentMessage = 0x7f060025;
            public const int resultResultDifferentMessageBody = 0x7f060026;
            public const int resultResultSameMessage = 0x7f060027;
            public const int resultResultSameMessageBody = 0x7f060028;
            public const int right = 0x7f060029;
            public const int settings = 0x7f06002a;
            public const int share_results_title = 0x7f06002b;
            public const int start_tone_test = 0x7f06002c;
            public const int tap_to_resume = 0x7f06002d;
            public const int testName1 = 0x7f06002e;
            public const int test_audiogram_explain = 0x7f06002f;
            public const int test_audiogram_freq = 0x7f060030;
            public const int test_db_lines = 0x7f060031;
            public const int test_decibal = 0x7f060032;
            public const int test_header_title = 0x7f060033;
            public const int test_high = 0x7f060034;
            public const int test_high_explain = 0x7f060035;
            public const int test_left_ear = 0x7f060036;
            public const int test_level_of_accuracy_explain = 0x7f060037;
            public const int test_level_of_hearing_difficulty = 0x7f060038;
            public const int test_low = 0x7f060039;
            public const int test_low_explain = 0x7f06003a;
            public const int test_middle = 0x7f06003b;
            public const int test_middle_explain = 0x7f06003c;
            public const int test_no_hearing_difficulty = 0x7f06003d;
            public const int test_no_hearing_issues = 0x7f06003e;
            public const int test_passing_score = 0x7f06003f;
            public const int test_possible_hearing_difficulty = 0x7f060040;
            public const int test_results_subprom = 0x7f060041;
            public const int test_right_ear = 0x7f060042;
            public const int tone_test = 0x7f060043;
            public const int tonetest_airtube = 0x7f060044;
            public const int tonetest_step1 = 0x7f060045;
            public const int tonetest_step2 = 0x7f060046;
            public const int tonetest_step3 = 0x7f060047;
            public const int welcome = 0x7f060048;
        }

        public partial class Style
        {
            public const int BlueActionBarCS = 0x7f070000;
            public const int MdcTheme_Primary = 0x7f070001;
            public const int SoundCheckStyle = 0x7f070002;
            public const int SoundCheckTheme = 0x7f070003;
            public const int StadiumTheme = 0x7f070004;
            public const int Theme7 = 0x7f070005;
            public const int ThemeSoundcheck = 0x7f070006;
            public const int ThemeSoundcheck_MainActivity = 0x7f070007;
            public const int style_progressbar_dialogue = 0x7f070008;
        }
    }
}
