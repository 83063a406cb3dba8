using Android.App;
using Android.OS;
using Android.Widget;
using SoundCheckMono.AndroidApp.Views;
using SoundCheckMono.AndroidApp.viewmodels;
using System.Reactive.Linq;
using SoundCheckMono.AndroidApp.ResultsFragments;

using HearingTestLogic_MonoTouch;
using SoundCheckMono.AndroidApp.adapters;
using Android.Graphics;
using SoundCheckMono.Common;
using Android.Content;
using Android.Views;
using EmailDemo;
using Android.Views.Animations;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Java.Util.Concurrent;
using Android.Animation;
using SoundCheckMono.AndroidApp.Pages.Help;

namespace SoundCheckMono.AndroidApp
{
    /// <summary>
    /// Which screen the results flow is showing: the results table, the first view, registration,
    /// or the thank-you page.
    /// </summary>
    enum ResultState
    {
        ResultsTable,
        Initial,
        Registration,
        ThankYou
    }

}
