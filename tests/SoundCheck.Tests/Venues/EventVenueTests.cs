/*
 * Runs the Android app on a test device against a local events service to check how it matches the
 * device's position to an event venue. WithEventsService writes an events file and serves it on
 * fixed port 5080 while a test body runs. The file holds an arena with one past event and one
 * running now, and a hall whose only event is over. StartAt launches the app with a given fix and
 * microphone input. WaitForStore then waits until the app has saved the venues to
 * eventlocations.json in its data folder. Tests then tap the noise check and inspect the shown
 * fragments, the screen text and the LastSoundCheckEvent preference.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using SoundCheckMono.AndroidApp;
using SoundCheckMono.Common;
using StandIn;
using Xunit;

namespace SoundCheck.Tests.Venues
{
    /// <summary>
    /// Classes in the same xUnit collection run one at a time, which matters because the app, the
    /// device and port 5080 are shared.
    /// </summary>
    [Collection("device")]
    public class EventVenueTests
    {
        /// <summary>
        /// The hall lies about three degrees of latitude from the arena, so a fix at the hall is
        /// far outside the arena's radius.
        /// </summary>
        const double ArenaLat = 44.9740, ArenaLon = -93.2277, HallLat = 41.8789, HallLon = -87.6167;
        // One degree of latitude is about 111.3 km: 350 m is inside the arena's 400 m, 450 m outside.
        const double Inside = 350 / 111300.0, Outside = 450 / 111300.0;
        const string Png2x2 = "iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAYAAABytg0kAAAAC0lEQVR42mNgQAcAABIAAeRVjecAAAAASUVORK5CYII=";

        /// <summary>
        /// Every text field is derived from the name so screen checks can tell which event is
        /// shown; for example, 'Tonight' gives 'Tonight header' and 'Tonight details'.
        /// </summary>
        static object Event(string name, DateTime start, DateTime end) => new
        {
            EventName = name, Header = name + " header", Description = name + " description",
            DetailedDescription = name + " details", Footer = name + " footer",
            StartTime = start, EndTime = end, Image = Png2x2
        };

        static string EventsFile()
        {
            // Times are relative to now, so 'Tonight' runs from an hour before the file is written
            // to two hours after, while the other two events ended days ago.
            var now = DateTime.UtcNow;
            var file = Path.Combine(AppRun.NewFolder(), "events.json");
            File.WriteAllText(file, JsonSerializer.Serialize(new object[]
            {
                new { LocationName = "Arena", Latitude = ArenaLat, Longitude = ArenaLon, RadiusInMeters = 400,
                      Events = new[] { Event("Old Tour", now.AddDays(-9), now.AddDays(-8)), Event("Tonight", now.AddHours(-1), now.AddHours(2)) } },
                new { LocationName = "Hall", Latitude = HallLat, Longitude = HallLon, RadiusInMeters = 300,
                      Events = new[] { Event("Spring Gala", now.AddDays(-3), now.AddDays(-2)) } }
            }));
            return file;
        }

        static async Task WithEventsService(Action test)
        {
            // The body runs synchronously and the server is disposed in finally, so a failed
            // assertion still frees port 5080 for the next test.
            var server = StandIn.WebServices.Server.Start("http://127.0.0.1:5080", null, EventsFile());
            try { test(); }
            finally { await server.DisposeAsync(); }
        }

        static string StartAt(double? lat, double? lon, string data = null)
        {
            // With no folder given, a fresh one means a first start with nothing stored. Passing
            // an earlier folder restarts the app on the data it saved.
            data ??= AppRun.NewFolder();
            AppRun.Start(s => { s.Latitude = lat; s.Longitude = lon; s.Mic = AppRun.Wav(1.0); }, data);
            AppRun.WaitForScreen("NoiseCheckButton");
            return data;
        }

        static void WaitForStore(string data) =>
            AppRun.WaitFor(() => File.Exists(Path.Combine(data, "files", "eventlocations.json")), "the event store");

        static ISharedPreferences Prefs => Application.Context.GetSharedPreferences("UserPrefs", FileCreationMode.Private);
        static string SavedEvent => Device.Main.Run(() => Prefs.GetString("LastSoundCheckEvent", null));

        static void AssertEventImage()
        {
            // The as cast and ?. yield null when the view holds no bitmap drawable, and the assert
            // treats that as no image. A recycled bitmap also fails, which is what the
            // pause-and-resume checks rely on.
            var image = Device.Main.Run(() => (Host.Top.Content.FindViewById<ImageView>(Resource.Id.imageViewStadium).Drawable as BitmapDrawable)?.Bitmap);
            Assert.True(image != null && image.Width == 2 && !image.IsRecycled, "the event image is not shown");
        }

        /// <summary>
        /// Host.Top can be null between activities; ?. together with == true counts that as not
        /// showing.
        /// </summary>
        static bool Showing<T>() => Device.Main.Run(() => Host.Top?.Fragments.Any(f => f is T) == true);

        /// <summary>The shown fragment of that kind pauses and resumes with its view kept, as when the user looks away briefly.</summary>
        static void PauseAndResume<T>() where T : Fragment => Device.Main.Run(() =>
        {
            var fragment = Host.Top.Fragments.OfType<T>().Single();
            fragment.OnPause();
            fragment.OnResume();
        });

        static void WaitForVenue()
        {
            // The title expected is that of 'Tonight', not 'Old Tour', so the past event at the
            // same venue must be skipped.
            Ui.Tap("NoiseCheckButton");
            AppRun.WaitForScreen("title_textview \"Tonight header\"");
        }

        [Fact]
        public async Task EventsAreStoredAtStartAndKeptWhenTheServiceIsDown()
        {
            string data = null;
            // The first start has no fix and runs while the service is up, so the store gets
            // filled. The restart below runs on the same folder after the server has been
            // disposed.
            await WithEventsService(() => WaitForStore(data = StartAt(null, null)));

            StartAt(ArenaLat, ArenaLon, data);
            // A new EventLocationService must read both venues, in file order, from the local
            // store while the service is down.
            var reread = new EventLocationService();
            await reread.InitLocalStoreAsync();
            Assert.Equal(new[] { "Arena", "Hall" }, reread.Locations.Select(l => l.LocationName));
            WaitForVenue();
            AppRun.AssertNoCrash();
        }

        [Fact]
        public Task AtAVenueWithAnEventOnItsStadiumViewShows() => WithEventsService(() =>
        {
            WaitForStore(StartAt(ArenaLat + Inside, ArenaLon));
            WaitForVenue();
            Assert.True(Showing<NoiseCheckStadiumFragment>());
            // The check is expected to restart its activity with ClearTop, leaving two activities
            // in the host.
            Assert.True(Device.Main.Run(() => Host.Top.Activity.Intent.Flags.HasFlag(ActivityFlags.ClearTop)), "the check did not restart itself");
            Assert.Equal(2, Device.Main.Run(() => Host.Activities.Count));
            // SoundCheckTheme appears on the default check, as the last test asserts, so its
            // absence here tells the venue screen apart.
            Assert.DoesNotContain("theme: SoundCheckTheme", Ui.Screen());
            Assert.Equal("Tonight", SavedEvent);
            AssertEventImage();
            // With the microphone fed AppRun.Wav(1.0), the level is expected to read 100 and show
            // the 100 dB warning.
            var screen = AppRun.WaitForScreen("warningTextView \"" + Strings.Warning100);
            Assert.Contains("tvCurrentLevel \"100\"", screen);
            Assert.Contains("topText \"    100dB\"", screen);
            AppRun.AssertNoCrash();
        });

        [Fact]
        public Task ComingBackFromTheGpsPromptsSettingsWithGpsOnLooksUpTheVenue() => WithEventsService(() =>
        {
            var data = AppRun.NewFolder();
            // GPS starts off, so tapping the check brings up a Settings prompt. After GPS is
            // turned on and the app returns, the lookup must run again and find the arena.
            AppRun.Start(s => { s.Latitude = ArenaLat; s.Longitude = ArenaLon; s.Gps = false; s.Mic = AppRun.Wav(1.0); }, data);
            WaitForStore(data);
            Ui.Tap("NoiseCheckButton");
            AppRun.WaitForScreen("[Settings]");
            Ui.Dialog("Settings");
            Device.Set("gps", "on");
            Ui.Return();
            AppRun.WaitForScreen("title_textview \"Tonight header\"");
            AppRun.AssertNoCrash();
        });

        [Fact]
        public Task HearingProtectionShowsTheEventAndBackReturnsToTheVenueThenLeaves() => WithEventsService(() =>
        {
            WaitForStore(StartAt(ArenaLat, ArenaLon));
            WaitForVenue();
            AppRun.WaitForScreen("warningTextView \"" + Strings.Warning100);

            Ui.Tap("btnHearingProtection");
            var screen = Ui.Screen();
            Assert.True(Showing<StadiumHearingProtectionFragment>());
            Assert.Contains("textView1 \"Tonight description\"", screen);
            Assert.Contains("textView3 \"Tonight details\"", screen);
            Assert.Contains("textView9 \"Tonight footer\"", screen);
            AssertEventImage();
            // The view is kept through the pause, so the image must still be a live bitmap
            // afterwards; the same check follows the back step.
            PauseAndResume<StadiumHearingProtectionFragment>();
            AssertEventImage();

            Ui.Key("back");
            Assert.True(Showing<NoiseCheckStadiumFragment>());
            AssertEventImage();
            AppRun.WaitForScreen("warningTextView \"" + Strings.Warning100);
            PauseAndResume<NoiseCheckStadiumFragment>();
            AssertEventImage();
            // Lowering the input to AppRun.Wav(0.1) must clear the warning, which shows the level
            // is still being measured after back and pause.
            Device.Set("mic", AppRun.Wav(0.1));
            AppRun.WaitForScreen("warningTextView \"\"");

            Ui.Key("back");
            Assert.Contains("MainActivity", Ui.Screen());
            AppRun.AssertNoCrash();
        });

        [Fact]
        public Task ElsewhereTheDefaultCheckShowsAndTheSavedNameIsEmptied() => WithEventsService(() =>
        {
            // Two misses are checked: the hall, whose only event is over, and a spot 450 m from
            // the arena, outside its 400 m radius.
            foreach (var (lat, lon) in new[] { (HallLat, HallLon), (ArenaLat + Outside, ArenaLon) })
            {
                WaitForStore(StartAt(lat, lon));
                // Seeding the preference with 'Tonight' proves the app empties a stale name, not
                // just that it never set one. Commit writes synchronously before the tap.
                Device.Main.Run(() => Prefs.Edit().PutString("LastSoundCheckEvent", "Tonight").Commit());
                Ui.Tap("NoiseCheckButton");

                AppRun.WaitFor(() => Prefs.GetString("LastSoundCheckEvent", null) == "", "the saved event name to be emptied");
                Assert.True(Showing<NoiseCheckFragment>());
                var screen = Ui.Screen();
                Assert.DoesNotContain("title_textview", screen);
                Assert.Contains("theme: SoundCheckTheme", screen);
            }
            AppRun.AssertNoCrash();
        });

        [Fact]
        public Task AFixAfterTheLookupRestartedOnResumeFindsTheVenueOnce() => WithEventsService(() =>
        {
            // The app starts without a fix. Going home and returning restarts the lookup on
            // resume, and a fix set after that must still lead to the venue.
            WaitForStore(StartAt(null, null));
            Ui.Tap("NoiseCheckButton");
            Ui.Key("home");
            Ui.Return();
            Device.Set("location", FormattableString.Invariant($"{ArenaLat},{ArenaLon}"));
            AppRun.WaitForScreen("title_textview \"Tonight header\"");
            AppRun.AssertNoCrash();
        });

        [Fact]
        public Task OnlyAFixWithinTheWindowFindsTheVenue() => WithEventsService(() =>
        {
            // Invariant formatting keeps the decimal point a dot whatever the culture, since the
            // location string separates its two values with a comma.
            var arena = FormattableString.Invariant($"{ArenaLat},{ArenaLon}");
            WaitForStore(StartAt(null, null));
            Ui.Tap("NoiseCheckButton");
            Device.Set("location", arena);
            AppRun.WaitForScreen("title_textview \"Tonight header\"");

            // In the second run no fix comes, so the default check must appear once the lookup
            // window the wait message names has passed. A fix that arrives later, given a second
            // to act, must not switch to the venue.
            StartAt(null, null);
            Ui.Tap("NoiseCheckButton");
            AppRun.WaitFor(() => Showing<NoiseCheckFragment>(), "the default check after 1.5 s", 5);
            Device.Set("location", arena);
            Thread.Sleep(1000);
            Assert.True(Showing<NoiseCheckFragment>());
            Assert.DoesNotContain("title_textview", Ui.Screen());
            AppRun.AssertNoCrash();
        });
    }
}
