// Stand-in for android.view and android.view.animation: views keep their state (text,
// visibility, enabled, alpha, layout parameters, click handlers) without drawing; layouts and
// menus are inflated from the app's resource files; animations do nothing visible.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views.Animations;
using StandIn;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum Keycode
    {
        Back = 4,
        VolumeUp = 24,
        VolumeDown = 25
    }

    public enum KeyEventActions
    {
        Down = 0
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { }
    }

    public class MotionEvent : Java.Lang.Object { }

    public class Display : Java.Lang.Object { }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyle) : this(context) { }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public float Alpha { get; set; } = 1;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewGroup Parent { get; internal set; }
        public Drawable Background { get; private set; }
        public bool DrawingCacheEnabled { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public int Width => 0;
        public int Height => 0;
        public int MeasuredWidth => 0;
        public Android.Content.Res.Resources Resources => Context.Resources;

        public event EventHandler Click;

        /// <summary>A tap: raises Click when the view is enabled.</summary>
        public bool PerformClick()
        {
            if (!Enabled || Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public virtual View FindViewById(int id) => Id == id ? this : null;
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void SetBackgroundColor(Color color) { }
        public void SetBackgroundResource(int resid) => Background = Drawable.Load(resid);
        public void SetBackgroundDrawable(Drawable background) => Background = background;
        public void StartAnimation(Android.Views.Animations.Animation animation) { }
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
        public void RequestLayout() { }
        public void Invalidate() { }
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { }

        /// <summary>Inflates a layout resource under the given root.</summary>
        public static View Inflate(Context context, int resource, ViewGroup root) => new LayoutInflater(context).Inflate(resource, root);
    }

    /// <summary>Sets the end value at once: animations are not shown on the stand-in device.</summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;
        internal ViewPropertyAnimator(View view) { _view = view; }

        public ViewPropertyAnimator Alpha(float value)
        {
            _view.Alpha = value;
            return this;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => _children[index];

        public virtual void AddView(View child)
        {
            (child.Parent)?.RemoveView(child);
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View view)
        {
            if (_children.Remove(view))
                view.Parent = null;
        }

        internal void RemoveAllViews()
        {
            foreach (var child in _children)
                child.Parent = null;
            _children.Clear();
        }

        public override View FindViewById(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
            {
                var found = child.FindViewById(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title)
        {
            ItemId = id;
            TitleFormatted = title;
        }

        public int ItemId { get; }
        public string TitleFormatted { get; }
        public bool IsVisible { get; private set; } = true;

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }
    }

    public class Menu : Java.Lang.Object, IMenu
    {
        public List<MenuItem> Items { get; } = new List<MenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
    }

    /// <summary>Reads a menu resource: each item's id and title.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu)
        {
            var target = (Menu)menu;
            foreach (var item in ResourceStore.Xml("menu", menuRes).Elements("item"))
            {
                var id = ResourceStore.Resolve((string)item.Attribute(ResourceStore.AndroidNs + "id"));
                target.Items.Add(new MenuItem(id, ResourceStore.Text((string)item.Attribute(ResourceStore.AndroidNs + "title"))));
            }
        }
    }

    /// <summary>
    /// Builds views from a layout resource. Element names are the platform's widgets
    /// (TextView, Button, ...) or fully qualified classes, built through their
    /// (Context, IAttributeSet) constructor; android:id, text, hint, visibility, src, enabled and
    /// app:menu are read.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        readonly Context _context;

        public LayoutInflater(Context context) { _context = context; }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(ResourceStore.Xml("layout", resource));
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View Build(XElement element)
        {
            var attrs = new Attributes(element);
            var type = TypeOf(element.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, _context, attrs);
            var id = attrs.GetAttributeValue(ResourceStore.AndroidNs.NamespaceName, "id");
            if (id != null)
                view.Id = ResourceStore.Resolve(id);
            var visibility = attrs.GetAttributeValue(ResourceStore.AndroidNs.NamespaceName, "visibility");
            if (visibility != null)
                view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if (attrs.GetAttributeValue(ResourceStore.AndroidNs.NamespaceName, "enabled") == "false")
                view.Enabled = false;
            if (view is Android.Widget.TextView text)
            {
                text.Text = ResourceStore.Text(attrs.GetAttributeValue(ResourceStore.AndroidNs.NamespaceName, "text")) ?? string.Empty;
                text.Hint = ResourceStore.Text(attrs.GetAttributeValue(ResourceStore.AndroidNs.NamespaceName, "hint"));
            }
            var src = attrs.GetAttributeValue(ResourceStore.AndroidNs.NamespaceName, "src");
            if (src != null && view is Android.Widget.ImageView image)
                image.SetImageResource(ResourceStore.Resolve(src));
            var menu = attrs.GetAttributeValue(ResourceStore.AppNs.NamespaceName, "menu");
            if (menu != null && view is Google.Android.Material.Navigation.NavigationView navigation)
                new MenuInflater(_context).Inflate(ResourceStore.Resolve(menu), navigation.Menu);
            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Build(child));
            return view;
        }

        static Type TypeOf(string name)
        {
            lock (_types)
            {
                if (_types.TryGetValue(name, out var known))
                    return known;
                string fullName;
                if (!name.Contains('.'))
                    fullName = (name == "View" || name == "ViewGroup" ? "Android.Views." : name == "WebView" ? "Android.Webkit." : "Android.Widget.") + name;
                else if (name.StartsWith("com.google.android.material.", StringComparison.Ordinal))
                    fullName = "Google.Android.Material." + name.Substring("com.google.android.material.".Length);
                else
                    fullName = name;
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetTypes().FirstOrDefault(t => string.Equals(t.FullName, fullName, StringComparison.OrdinalIgnoreCase)))
                    .FirstOrDefault(t => t != null) ?? throw new InvalidOperationException("Binary XML: Error inflating class " + name);
                return _types[name] = type;
            }
        }

        class Attributes : Java.Lang.Object, IAttributeSet
        {
            readonly XElement _element;
            public Attributes(XElement element) { _element = element; }
            public string GetAttributeValue(string ns, string name) => (string)_element.Attribute(XName.Get(name, ns));
        }
    }
}

namespace Android.Views.Animations
{
    public enum Dimension
    {
        RelativeToSelf = 1
    }

    public interface IInterpolator { }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator { }

    public class Transformation : Java.Lang.Object { }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public int RepeatCount { get; set; }
        public IInterpolator Interpolator { get; set; }
        public void Cancel() { }
        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }
    }

    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }
}

namespace Android.Animation
{
    public class ObjectAnimator : Java.Lang.Object
    {
        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator();
        public ObjectAnimator SetDuration(long duration) => this;
        public void Start() { }
    }
}
