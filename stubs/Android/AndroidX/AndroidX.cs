// Stand-in for the AndroidX and Material libraries the app uses: AppCompat activities with their
// support action bar, AndroidX fragments, compat helpers for permissions and notifications, the
// drawer, the view pager and the navigation view.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidX.Core.View;
using StandIn;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        public FragmentActivity()
        {
            Record.SupportFragments = new FragmentStack(Record);
            SupportFragmentManager = new FragmentManager(Record.SupportFragments);
        }

        public FragmentManager SupportFragmentManager { get; }

        /// <summary>The provider goes when the owner's lifecycle ends.</summary>
        public void AddMenuProvider(IMenuProvider provider, AndroidX.Lifecycle.ILifecycleOwner owner)
        {
            Record.MenuProviders.Add((provider, owner));
            Record.InvalidateMenu();
        }
    }

    public class Fragment : FragmentBase
    {
        public FragmentActivity Activity => (FragmentActivity)HostActivity;
        public AndroidX.Lifecycle.ILifecycleOwner ViewLifecycleOwner => ViewOwner;
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentStack _stack;
        internal FragmentManager(FragmentStack stack) { _stack = stack; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(_stack);
        public int BackStackEntryCount => _stack.BackStackEntryCount;
        public void PopBackStack() => _stack.PopLater();
        public bool PopBackStackImmediate() => _stack.Pop(false);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentStack.Transaction _transaction;
        internal FragmentTransaction(FragmentStack stack) { _transaction = new FragmentStack.Transaction(stack); }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _transaction.Replace(containerViewId, fragment, tag);
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            // The name is ignored here; AndroidX keeps it on the back stack entry.
            _transaction.AddToBackStack = true;
            return this;
        }

        /// <summary>
        /// Returns the back stack size at call time, whether or not AddToBackStack was set;
        /// AndroidX returns the entry's identifier, or a negative number without AddToBackStack.
        /// </summary>
        public int Commit() => _transaction.Commit();
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity()
        {
            SupportActionBar = new ActionBar(Record);
        }

        public ActionBar SupportActionBar { get; }
    }

    /// <summary>The support action bar: the same bar as the activity's own.</summary>
    public class ActionBar : Java.Lang.Object
    {
        readonly ActivityRecord _record;
        internal ActionBar(ActivityRecord record) { _record = record; }

        public string Title
        {
            get => _record.Title;
            set => _record.Title = value;
        }

        public int DisplayOptions { get; set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => _record.HomeAsUp = showHomeAsUp;
        /// <summary>
        /// These three do nothing and leave DisplayOptions as set; in AppCompat each sets or clears
        /// its flag in the display options.
        /// </summary>
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetDisplayUseLogoEnabled(bool useLogo) { }
        public void SetCustomView(View view, LayoutParams layoutParams) => _record.CustomView = view;

        public class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }
}

namespace AndroidX.Lifecycle
{
    public interface ILifecycleOwner
    {
    }
}

namespace AndroidX.Core.View
{
    public interface IMenuProvider
    {
        void OnCreateMenu(IMenu menu, MenuInflater menuInflater);
        bool OnMenuItemSelected(IMenuItem menuItem);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Every permission gets the one device-wide answer here; AndroidX checks the named
        /// permission.
        /// </summary>
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) =>
            Device.Settings.PermissionGranted ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Host.RequestPermissions(activity, permissions, requestCode);

        /// <summary>True when the device's permission is "denied" (may be asked again); "refused" counts as "don't ask again".</summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => Device.Settings.PermissionRationale;
    }

    public class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context) { }

            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { _notification.SmallIcon = icon; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            /// <summary>
            /// Returns the same Notification on each call, so setters called later change it;
            /// AndroidX builds a new one each time.
            /// </summary>
            public Notification Build() => _notification;
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.Legacy.App
{
    public class ActionBarDrawerToggle : Java.Lang.Object
    {
        public ActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }

        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerOpened(View drawerView) { }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : ViewGroup
    {
        public interface IOnPageChangeListener { }

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Never intercepts here, unlike the AndroidX ViewPager, which takes over the touch once a
        /// horizontal drag starts.
        /// </summary>
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        /// <summary>
        /// Gives null when not overridden; the AndroidX PagerAdapter throws
        /// UnsupportedOperationException.
        /// </summary>
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { }
    }
}

namespace Google.Android.Material.Navigation
{
    /// <summary>The drawer's menu of items; choosing one calls the listener.</summary>
    public class NavigationView : global::Android.Widget.FrameLayout
    {
        IOnNavigationItemSelectedListener _listener;

        public interface IOnNavigationItemSelectedListener
        {
            bool OnNavigationItemSelected(IMenuItem menuItem);
        }

        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IMenu Menu { get; } = new Menu();

        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => _listener = listener;

        internal void Select(IMenuItem item) => _listener?.OnNavigationItemSelected(item);
    }
}
