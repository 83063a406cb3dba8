// Stand-in for android.widget and android.webkit: widgets keep their state for the stand-in
// device's screen; a list asks its adapter for its rows; a seek bar calls its listener; a web
// view keeps the URL or page it loaded and calls its client and JavaScript interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public enum LayoutRules
    {
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        CenterHorizontal = 14,
        Below = 3
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public void AddRule(LayoutRules verb) { }
            public void AddRule(LayoutRules verb, int subject) { }
        }
    }

    public class TextView : View
    {
        public enum BufferType
        {
            Spannable = 1
        }

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Text { get; set; } = string.Empty;
        public string Hint { get; set; }

        public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString() ?? string.Empty;
        public void SetTextColor(Color color) { }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType() { }
            public static readonly ScaleType CenterInside = new ScaleType();
        }

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Drawable Drawable { get; private set; }

        public void SetImageResource(int resId) => Drawable = Drawable.Load(resId);
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(bm);
        public void SetScaleType(ScaleType scaleType) { }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class SeekBar : ProgressBar
    {
        int _progress;
        IOnSeekBarChangeListener _listener;

        public interface IOnSeekBarChangeListener
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int Max { get; set; } = 100;

        public int Progress
        {
            get => _progress;
            set => SetProgress(value, false);
        }

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener listener) => _listener = listener;

        /// <summary>Moves the thumb, kept within 0..Max; the listener hears of a change.</summary>
        internal void SetProgress(int value, bool fromUser)
        {
            value = Math.Max(0, Math.Min(Max, value));
            if (value == _progress)
                return;
            _progress = value;
            _listener?.OnProgressChanged(this, value, fromUser);
        }

        /// <summary>The user drags the thumb to a position.</summary>
        internal void Drag(int value)
        {
            _listener?.OnStartTrackingTouch(this);
            SetProgress(value, true);
            _listener?.OnStopTrackingTouch(this);
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => null;
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    /// <summary>Shows one row view per adapter item, rebuilt when the adapter or its data change.</summary>
    public class ListView : AdapterView
    {
        BaseAdapter _adapter;

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public BaseAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                    _adapter.Changed -= Layout;
                _adapter = value;
                if (_adapter != null)
                    _adapter.Changed += Layout;
                Layout();
            }
        }

        void Layout()
        {
            RemoveAllViews();
            if (_adapter == null)
                return;
            for (int i = 0; i < _adapter.Count; i++)
                AddView(_adapter.GetView(i, null, this));
        }

        /// <summary>A tap on a row.</summary>
        internal void ClickItem(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;
        Toast(string text) { _text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Device.Report("toast", _text);
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute { }

    public class WebSettings : Java.Lang.Object
    {
        public enum ZoomDensity
        {
            Far = 0
        }

        public bool JavaScriptEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public ZoomDensity DefaultZoom { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }

    /// <summary>
    /// Keeps the URL or HTML it was given, with a history; calls its client's OnPageFinished after
    /// each load. Pages are not fetched or rendered. The one script form the app uses,
    /// javascript:NAME.METHOD(document.getElementsByTagName('html')[0].innerHTML);, calls the
    /// [Export] method of the interface object NAME with the loaded page's inner HTML.
    /// </summary>
    public class WebView : Android.Widget.AbsoluteLayout
    {
        readonly List<(string url, string data)> _history = new List<(string, string)>();
        readonly Dictionary<string, Java.Lang.Object> _interfaces = new Dictionary<string, Java.Lang.Object>();
        int _current = -1;
        WebViewClient _client;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>The page's URL, or for loaded HTML its base URL.</summary>
        public string Url => _current < 0 ? null : _history[_current].url;

        /// <summary>The HTML loaded with LoadDataWithBaseURL, or null for a URL.</summary>
        public string Data => _current < 0 ? null : _history[_current].data;

        public void SetWebViewClient(WebViewClient client) => _client = client;
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => _interfaces[interfaceName] = obj;
        public void SetVerticalScrollbarOverlay(bool overlay) { }
        public void SetHorizontalScrollbarOverlay(bool overlay) { }

        public void LoadUrl(string url)
        {
            if (url.StartsWith("javascript:", StringComparison.Ordinal))
                RunScript(url.Substring("javascript:".Length));
            else
                Load(url, null);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) =>
            Load(baseUrl ?? "about:blank", data);

        void Load(string url, string data)
        {
            _history.RemoveRange(_current + 1, _history.Count - _current - 1);
            _history.Add((url, data));
            _current = _history.Count - 1;
            Finished();
        }

        void Finished()
        {
            var url = Url;
            Device.Main.Post(() => _client?.OnPageFinished(this, url));
        }

        public bool CanGoBack() => _current > 0;
        public bool CanGoForward() => _current < _history.Count - 1;

        public void GoBack()
        {
            if (CanGoBack())
            {
                _current--;
                Finished();
            }
        }

        public void GoForward()
        {
            if (CanGoForward())
            {
                _current++;
                Finished();
            }
        }

        public void Reload() => Finished();

        void RunScript(string script)
        {
            var call = Regex.Match(script, @"^(\w+)\.(\w+)\(document\.getElementsByTagName\('html'\)\[0\]\.innerHTML\);?$");
            if (!call.Success || !_interfaces.TryGetValue(call.Groups[1].Value, out var target))
                return;
            var method = target.GetType().GetMethods()
                .First(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == call.Groups[2].Value);
            var html = Data ?? string.Empty;
            var inner = Regex.Match(html, @"<html[^>]*>(.*)</html>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var innerHtml = inner.Success ? inner.Groups[1].Value : html;
            // Interface methods run on the browser's own thread, not the main thread.
            Task.Run(() => method.Invoke(target, new object[] { innerHtml }));
        }
    }
}

namespace Android.Widget
{
    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context) { }
        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
