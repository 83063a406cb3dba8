/*
 * Launcher screen that blocks the UI thread for half a second, then starts MainActivity with the
 * animate flag set; NoHistory drops it from the back stack.
 */
using Android.App;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using System.Threading;

using Android.Content;
using Android.OS;

namespace SoundCheckMono.AndroidApp
{
    [Activity(Theme = "@style/ThemeSoundcheck.MainActivity", NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait, MainLauncher = true)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Thread.Sleep(500);
            var intent = new Intent(this, typeof(MainActivity));
            intent.PutExtra(Utils.AnimateKey, true);
            StartActivity(intent);
        }
    }
}
