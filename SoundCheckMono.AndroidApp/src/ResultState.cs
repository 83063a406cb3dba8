/*
 * Names the four states of the results screen, from results table and initial to registration and
 * thank-you, with no behaviour or transitions defined here.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using SoundCheckMono.AndroidApp.Views;
using System.Reactive.Linq;

using HearingTestLogic_MonoTouch;
using Android.Graphics;
using SoundCheckMono.Common;
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Android.Animation;

namespace SoundCheckMono.AndroidApp
{
    enum ResultState
    {
        ResultsTable,
        Initial,
        Registration,
        ThankYou
    }

}
