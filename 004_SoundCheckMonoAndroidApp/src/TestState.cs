using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SoundCheckMono.AndroidApp.Views;
using System.Reactive.Subjects;
using SoundCheckMono.AndroidApp.viewmodels;
using SoundCheckMono.Common;
using RxBinding.Widget;
using System.Reactive.Linq;
using Android.Content;
using Android.Runtime;
using Android.Hardware;
using SoundCheckMono.AndroidApp.threads;

namespace SoundCheckMono.AndroidApp
{
    /// <summary>
    /// Steps of a hearing test, from the instructions through running, pausing or cancelling to
    /// finishing.
    /// </summary>
    enum TestState
    {
        Instructions,
        Starting,
        Testing,
        Paused,
        Canceling,
        Complete
    }
}
