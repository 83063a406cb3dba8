/*
 * Static helpers shared by the Android activities: intent extra keys and file constants, ImageView
 * extensions that free bitmap memory, visibility toggles, asset and resource text reading, network
 * and memory checks, and a builder that turns tone test results into a localized display model.
 * Resource text always goes through GetStringResource, so markup in strings is flattened before it
 * reaches dialogs or the results model. BuildTestResultsModel fills the model in a fixed order:
 * common titles, articulation summary, frequency bands, then the audiogram.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using HearingTestLogic_MonoTouch;
using SoundCheckMono.Common;
using SoundCheckMono.Common.Android;

using System.IO;

namespace SoundCheckMono.AndroidApp
{
    public static class Utils
    {
        /// <summary>
        /// These strings name intent extras; the code that sends an intent and the activity that
        /// reads it must use the same constant, as OpenWebPage and ChangeTo_WebHelpPage do for the
        /// URL, asset and action item keys.
        /// </summary>
        public const string UrlKey = "urlkey";
        public const string IsAssetKey = "assetkey";
        public const string ShowActionItemsKey = "showactionitemskey";
        public const string ListeningTypeKey = "listeningtypekey";
        public const string ResultsGraphKey = "resultskey";
        public const string AnimateKey = "animatekey";
        public const string ResultsIdKey = "resultidkey";

        public const string HearingJourneyFile = "Journey_To_Better_Hearing_Brochure.pdf";
        public const string ClearBackstackKey = "clearbackstackkey";
        public const string ResultsTabKey = "gotoresultstab";
        public const int LearnTabKey = 2;

        /// <summary>
        /// A null context gives null rather than an exception, so callers must check the result
        /// before using it.
        /// </summary>
        public static GlobalApplication GetGlobalApplication(Context context)
        {
            if (context == null)
            {
                return null;
            }
            // This cast works only because the manifest application is GlobalApplication.
            return (GlobalApplication)context.ApplicationContext;
        }

        /// <summary>
        /// Only the bitmap of the image content is recycled, and the view still holds its drawable,
        /// so the caller should replace or clear the image before the view is drawn again, because
        /// drawing a recycled bitmap fails.
        /// </summary>
        public static void RecycleBitmap(this ImageView imageView)
        {
            if (imageView == null)
            {
                return;
            }
            Drawable drawable = imageView.Drawable;
            if (drawable != null && drawable is BitmapDrawable)
            {
                ((BitmapDrawable)drawable).Bitmap.Recycle();
            }
        }
        /// <summary>
        /// The animation is stopped before its frames are freed, and callbacks are cleared so
        /// neither the frames nor the animation keep a reference back to the view.
        /// </summary>
        public static void RecycleAnimationDrawable(this ImageView image)
        {
            // The cast throws if the image's drawable is not an AnimationDrawable.
            var frame = (AnimationDrawable)image.Drawable;
            frame.Stop();
            for (int i = 0; i < frame.NumberOfFrames; ++i)
            {
                var drawable = frame.GetFrame(i);
                if (drawable != null && drawable is BitmapDrawable)
                {
                    Bitmap tile = ((BitmapDrawable)drawable).Bitmap;
                    // Each frame is checked so a bitmap shared between frames is recycled only
                    // once.
                    if (tile != null && !tile.IsRecycled)
                    {
                        tile.Recycle();
                    }
                }
                // This runs even when the frame is null.
                drawable.SetCallback(null);
            }
            frame.SetCallback(null);

            // Possibly unnecessary
            image.Drawable.Dispose();
            // Disposing the view means the caller must not touch it afterward.
            image.Dispose();
        }

        /// <summary>
        /// Works like RecycleBitmap but frees the view's background instead of its image content.
        /// </summary>
        public static void RecycleBitmapBackground(this ImageView imageView)
        {
            if (imageView == null)
            {
                return;
            }
            Drawable drawable = imageView.Background;
            if (drawable != null && drawable is BitmapDrawable)
            {
                ((BitmapDrawable)drawable).Bitmap.Recycle();
            }
            // A full collection is forced so managed wrappers of the recycled bitmap are released.
            System.GC.Collect();
        }

        /// <summary>
        /// Gone removes the view from layout as well as hiding it, so the surrounding views close
        /// up the space it used.
        /// </summary>
        public static void Hide(this View view)
        {
            view.Visibility = ViewStates.Gone;
        }

        public static void Show(this View view)
        {
            view.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Reads the whole asset into one string, with StreamReader's default UTF-8 decoding and
        /// byte order mark detection; opening an asset that does not exist throws.
        /// </summary>
        public static string ReadAsset(this Activity activity, string filename)
        {
            using (var input = activity.Assets.Open(filename))
            using (var reader = new StreamReader(input))
            {
                return reader.ReadToEnd();

            }
        }

        public static string GetStringResource(Context context, int resourceid)
        {
            // Resource text may contain HTML markup, and it is flattened to plain text here.
            return Android.Text.Html.FromHtml(context.Resources.GetString(resourceid)).ToString();
        }

        // Network interaction functions
        public static bool IsNetworkAvailable()
        {
            // The application context is used, so callers need no activity. The check reports only
            // whether the active network is connected, not whether a given server can be reached.
            ConnectivityManager cm = (ConnectivityManager)Application.Context
                .GetSystemService(Context.ConnectivityService);
            // The info is read twice, so a network change in between can give a null access.
            return cm.ActiveNetworkInfo != null && cm.ActiveNetworkInfo.IsConnected;
        }


        /// <summary>
        /// Check to see if layout contains a child view.
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="child"></param>
        /// <returns></returns>
        public static bool ContainsChild(this LinearLayout layout, View child)
        {
            // A null layout or child gives false. Only direct children are scanned, so a view
            // nested inside a child layout is not found.
            if (layout == null || child == null)
            {
                return false;
            }
            for (int i = 0; i < layout.ChildCount; i++)
            {
                if (layout.GetChildAt(i) == child)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Logs three memory views at debug level: free system memory, the native heap and the Java
        /// runtime heap. The system and Java figures use long division and truncate, so 1.9 MiB
        /// prints as 1, while the native heap figures are doubles and keep their fractions.
        /// </summary>
        public static void LogMemory(Context context)
        {
            var memInfo = new ActivityManager.MemoryInfo();
            var actManager = (ActivityManager)context.GetSystemService(Context.ActivityService);
            actManager.GetMemoryInfo(memInfo);
            // Dividing by 1048576 converts bytes to MiB, for example 2147483648 becomes 2048.
            long availMem = (memInfo.AvailMem / 1048576L);
            Log.Debug("ANDROIDMEMORY", "Available: " + availMem);

            double allocNativeHeapMB = Debug.NativeHeapAllocatedSize / 1048576.0;
            double nativeHeapSizeMB = Debug.NativeHeapSize / 1048576.0;
            double nativeHeapFreeMB = Debug.NativeHeapFreeSize / 1048576.0;
            Log.Debug("Native Heap: allocated: ", allocNativeHeapMB + "MB of " + nativeHeapSizeMB + "MB (" + nativeHeapFreeMB + "MB free)");
            Log.Debug("memory allocated: ", (Java.Lang.Runtime.GetRuntime().TotalMemory() / 1048576L) + "MB of "
                                           + (Java.Lang.Runtime.GetRuntime().MaxMemory() / 1048576L) + "MB (" + (Java.Lang.Runtime.GetRuntime().FreeMemory() / 1048576L) + "MB free)");
        }

        /// <summary>
        /// Each section of the model is filled by its own setter, using localized strings and
        /// averages read from toneTestResults. The per-ear and per-band averages come from
        /// AverageHearingLevel.
        /// </summary>
        public static TestResultsModel BuildTestResultsModel(Context context, ToneTestResults toneTestResults)
        {
            var trm = new TestResultsModel();
            trm.SetCommonDetails(Utils.GetStringResource(context, Resource.String.hearing_test_screen_title), Utils.GetStringResource(context, Resource.String.test_header_title), Utils.GetStringResource(context, Resource.String.test_results_subprom), Utils.GetStringResource(context, Resource.String.test_no_hearing_issues));

            bool hasHearingLoss = toneTestResults.HasHearingLoss();
            // With hearing loss, the difficulty texts are used and the third argument is false;
            // without it, the no-issues and no-difficulty texts are used and it is true. The
            // accuracy explanation and the passing score are joined by a newline into a single
            // string.
            trm.SetArticulationDetails(hasHearingLoss ? Utils.GetStringResource(context, Resource.String.test_possible_hearing_difficulty) : Utils.GetStringResource(context, Resource.String.test_no_hearing_issues),
                                       hasHearingLoss ? Utils.GetStringResource(context, Resource.String.test_level_of_hearing_difficulty) : Utils.GetStringResource(context, Resource.String.test_no_hearing_difficulty),
                                       !hasHearingLoss,
                                       toneTestResults.AverageHearingLevel(Side.Left),
                                       toneTestResults.AverageHearingLevel(Side.Right),
                                       Utils.GetStringResource(context, Resource.String.test_level_of_accuracy_explain) + "\n" + Utils.GetStringResource(context, Resource.String.test_passing_score));

            // The band labels and their explanations come first for low and middle, but the high
            // band's explanation is passed last, after the six left and right averages for the
            // Low, Medium and High bands.
            trm.SetFrequencyDetails(Utils.GetStringResource(context, Resource.String.test_low), Utils.GetStringResource(context, Resource.String.test_low_explain),
                                    Utils.GetStringResource(context, Resource.String.test_middle), Utils.GetStringResource(context, Resource.String.test_middle_explain),
                                    Utils.GetStringResource(context, Resource.String.test_high),
                                    toneTestResults.AverageHearingLevel(Side.Left, FrequencyBand.Low),
                                    toneTestResults.AverageHearingLevel(Side.Right, FrequencyBand.Low),
                                    toneTestResults.AverageHearingLevel(Side.Left, FrequencyBand.Medium),
                                    toneTestResults.AverageHearingLevel(Side.Right, FrequencyBand.Medium),
                                    toneTestResults.AverageHearingLevel(Side.Left, FrequencyBand.High),
                                    toneTestResults.AverageHearingLevel(Side.Right, FrequencyBand.High),
                                    Utils.GetStringResource(context, Resource.String.test_high_explain)
                                   );

            // One slot for each of the four audiogram frequencies, in rising order, for each ear.
            double[] leftAudioData = new double[4];
            double[] rightAudioData = new double[4];
            var leftHearingLevels = toneTestResults.HearingLevels[Side.Left];
            var rightHearingLevels = toneTestResults.HearingLevels[Side.Right];
            // The frequencies doubled from 500 are 500, 1000, 2000 and 4000 Hz, in that order.
            // Each must be a key in HearingLevels, or the indexer throws.
            int current_freq = 500;
            // The loop reads 500, 1000, 2000 and then 4000. It ends with current_freq at 8000,
            // which is never read.
            for (int i = 0; i < 4; ++i)
            {
                leftAudioData[i] = leftHearingLevels[current_freq];
                rightAudioData[i] = rightHearingLevels[current_freq];
                current_freq *= 2;
            }
            // The two arrays go in together with the axis, ear, title and decibel labels, so index
            // 0 of each array is the 500 Hz point.
            trm.SetAudiogramDetails(Utils.GetStringResource(context, Resource.String.test_audiogram_freq), Utils.GetStringResource(context, Resource.String.test_left_ear),
                                    Utils.GetStringResource(context, Resource.String.test_right_ear), Utils.GetStringResource(context, Resource.String.share_results_title),
                                    Utils.GetStringResource(context, Resource.String.test_decibal), Utils.GetStringResource(context, Resource.String.test_db_lines),
                                    leftAudioData, rightAudioData, Utils.GetStringResource(context, Resource.String.test_audiogram_explain));
            return trm;
        }
    }
}
