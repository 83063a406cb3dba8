/*
 * Names the six stages of a test run, from instructions through starting, testing, paused and
 * canceling to complete, without defining any transitions.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SoundCheckMono.AndroidApp.Views;
using System.Reactive.Subjects;
using SoundCheckMono.Common;
using System.Reactive.Linq;
using Android.Content;
using Android.Runtime;

namespace SoundCheckMono.AndroidApp
{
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
