/*
 * A ViewPager that claims every touch gesture for itself instead of passing it to the page
 * contents. Both constructors call the same setup method, which does nothing.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;


namespace SoundCheckMono.AndroidApp
{
    public class ResultsViewPager : ViewPager
    {
        float m_downX;

        public ResultsViewPager(Context context) : base(context)
        {
            Initialize();
        }

        public ResultsViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        // The pager intercepts every touch event, so the page contents never receive them
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Returning true sends the whole gesture to the pager's own touch handling, so swiping
            // between pages still works.
            return true;
        }
    }
}
