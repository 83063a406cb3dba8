/*
 * Checks the start page and the paths that leave it. The covered paths are the first screen, the
 * microphone permission prompts on start and on resume, the drawer's web page, the info page, the
 * PDF content provider's file check, and the permission prompt shown again after a noise check.
 * The tests drive the app through Ui, read screen dumps and the Device.Reports log, and inspect
 * Host.Activities for what is open.
 */
using System;
using System.IO;
using System.Linq;
using SoundCheckMono.AndroidApp;
using StandIn;
using Xunit;

namespace SoundCheck.Tests.App
{
    [Collection("device")]
    public class StartTests
    {
        [Fact]
        public void StartShowsTheStartPageAndAsksNothingWhenPermissionIsGranted()
        {
            AppRun.Start();
            var screen = AppRun.WaitForScreen("HearingCheckButton");
            Assert.StartsWith("== SoundCheckMono.AndroidApp.MainActivity", screen);
            Assert.Contains("Button HearingCheckButton \"Hearing Check\"", screen);
            Assert.Contains("Button NoiseCheckButton \"Noise Check\"", screen);
            Assert.Contains("ImageButton btnInfo", screen);
            Assert.DoesNotContain("dialog:", screen);
            // Only one activity is open after start, and the app's recorder instance already
            // exists.
            Assert.IsType<MainActivity>(Assert.Single(Host.Activities).Activity);
            Assert.NotNull(Device.Main.Run(() => ((GlobalApplication)Host.Application).VolumeMeterRecorderInstance));
            // With permission already granted, no permission report appears, so the app made no
            // request.
            Assert.DoesNotContain(Device.Reports, r => r.StartsWith("permission:"));
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void RefusedPermissionPromptOpensAppSettingsAndADenialIsAskedAgainOnResume()
        {
            AppRun.Start(s => s.PermissionGranted = false);
            // PermissionGranted = false makes the request come back as refused, and the app
            // answers with a settings prompt.
            var screen = AppRun.WaitForScreen("dialog: \"Microphone access needed\"");
            Assert.Contains("[OK]", screen);
            Assert.Contains("permission: android.permission.RECORD_AUDIO refused", Device.Reports);
            Ui.Dialog("OK");
            // OK must open this app's details settings page outside the app.
            Assert.Contains(Device.Reports, r => r.StartsWith("intent: opened outside the app:")
                && r.Contains("APPLICATION_DETAILS_SETTINGS") && r.Contains("package:soundcheckmono.androidapp"));
            Assert.Contains("in the background", Ui.Screen());
            Device.Set("permission", "granted");
            Ui.Return();
            Assert.DoesNotContain("dialog:", Ui.Screen());
            // Coming back with permission granted shows no dialog, and the single permission
            // report is still the first refusal, so no new request was made.
            Assert.Single(Device.Reports, r => r.StartsWith("permission:"));

            // Denied but may be asked again: no settings prompt, and the next resume asks again.
            AppRun.Start(s => s.Apply("permission", "denied"));
            Assert.DoesNotContain("dialog:", Ui.Screen());
            Ui.Key("home");
            Ui.Return();
            // A plain denial shows no dialog at start, but each resume asks again: one denial at
            // start plus one after home and return gives 2.
            Assert.Equal(2, Device.Reports.Count(r => r == "permission: android.permission.RECORD_AUDIO denied"));
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void DrawerItemOpensTheWebPageAndBackOrUpReturns()
        {
            AppRun.Start();
            foreach (var leave in new Action[] { () => Ui.Key("back"), () => Ui.Menu("home") })
            {
                Ui.Tap("nav_help");
                var page = AppRun.WaitForScreen("WebviewActivity");
                Assert.Contains("WebView webView url https://www.zenrovio.com", page);
                // The dump must list no view whose id starts with webview_.
                Assert.DoesNotContain("webview_", page);
                leave();
                AppRun.WaitForScreen("HearingCheckButton");
                // Back and up both close the web page, leaving only the start activity open.
                Assert.IsType<MainActivity>(Assert.Single(Host.Activities).Activity);
            }
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void InfoButtonShowsTheAppInformationBackReturnsAndBackAgainLeaves()
        {
            AppRun.Start();
            // The expected text is read from the app's own string resource on the main thread, so
            // the check does not depend on its wording.
            var text = Device.Main.Run(() => Host.Application.GetString(SoundCheckMono.AndroidApp.Resource.String.app_info_text));
            Ui.Tap("btnInfo");
            var info = Ui.Screen();
            Assert.Contains("TextView app_info_text \"" + text + "\"", info);
            Assert.DoesNotContain("HearingCheckButton", info);
            Ui.Key("back");
            Assert.Contains("Button NoiseCheckButton", Ui.Screen());
            Ui.Key("back");
            // A second back on the start page must close every activity.
            AppRun.WaitFor(() => Host.Activities.Count == 0, "Back on the start page to end the app");
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void PdfProviderServesTheSavedCopyButNoFileOutsideTheFilesFolder()
        {
            AppRun.Start();
            var saved = Device.Main.Run(() => Host.Application.GetFileStreamPath("guide.pdf").Path);
            // A file in the app's files folder stands for the copy the app saved; only its
            // presence matters.
            File.WriteAllText(saved, "%PDF-1.4");
            var prefs = Path.Combine(Device.PrefsDir, "UserPrefs.xml");
            // The preferences file exists too, so a null from the provider comes from where the
            // file lives, not from it being missing.
            File.WriteAllText(prefs, "<map />");
            var provider = new PdfContentProvider();
            // OpenPdf's address for the copy that SavePdfToInternalStorage made.
            Assert.NotNull(provider.OpenFile(Android.Net.Uri.WithAppendedPath(PdfContentProvider.CONTENT_URI, saved), "r"));
            // A path outside the files folder must give null even though the file exists.
            Assert.Null(provider.OpenFile(Android.Net.Uri.Parse(PdfContentProvider.CONTENT_URI + prefs), "r"));
        }

        [Fact]
        public void PermissionPromptShowsOnTheStartPageAgainAfterANoiseCheck()
        {
            AppRun.Start(s => s.Apply("permission", "denied"));
            Ui.Tap("NoiseCheckButton");
            AppRun.WaitForScreen("noisecheck_imageview");
            // Asked again on the noise check, the user now chooses "don't ask again".
            Device.Set("permission", "refused");
            Ui.Key("back");
            AppRun.WaitForScreen("HearingCheckButton");
            // The prompt must appear on the start page after returning from the noise check,
            // within a wait of 3.
            AppRun.WaitForScreen("dialog: \"Microphone access needed\"", 3);
            AppRun.AssertNoCrash();
        }
    }
}
