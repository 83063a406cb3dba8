/*
 * Page indicator contract tied to a ViewPager: it is itself a page-change listener, binds with an
 * optional start page, jumps to a page, forwards events and refreshes.
 */
using Android.Runtime;

using AndroidX.ViewPager.Widget;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace SoundCheckMono.AndroidApp
{
    public interface PageIndicator : ViewPager.IOnPageChangeListener
    {
        void SetViewPager(ViewPager view);
        void SetViewPager(ViewPager view, int initialPosition);
        void SetCurrentItem(int item);
        void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener);
        void NotifyDataSetChanged();
    }
}
