// Stand-in for the device's screen and touch: it describes what the top activity shows and
// performs a user's taps, typing, slider moves, keys, menu choices and dialog buttons on the
// main thread. The device program and the tests drive the app through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Navigation;

namespace StandIn
{
    public static class Ui
    {
        /// <summary>What the screen shows now.</summary>
        public static string Screen()
        {
            Device.Main.WaitIdle();
            return Device.Main.Run(() =>
            {
                var top = Host.Top;
                if (top == null)
                    return "(no activity: the app is closed)\n";
                if (Host.InBackground)
                    return "(the app is in the background: return comes back)\n";
                var text = new StringBuilder();
                text.Append("== ").Append(top.Activity.GetType().FullName);
                if (top.Title != null)
                    text.Append(" | title: ").Append(top.Title);
                if (top.Theme != null)
                    text.Append(" | theme: ").Append(top.Theme);
                text.AppendLine();
                if (top.CustomView != null)
                    Describe(top.CustomView, "  action bar ", text);
                if (top.Content != null)
                    Describe(top.Content, "  ", text);
                var items = MenuItems(top).Select(i => i.ItemId == Android.Resource.Id.Home ? "home" : ResourceStore.NameOf(i.ItemId) + " \"" + i.TitleFormatted + "\"");
                if (items.Any())
                    text.Append("  menu: ").AppendLine(string.Join(", ", items));
                var dialog = Host.TopDialog;
                if (dialog != null)
                {
                    text.Append("  dialog: ");
                    if (dialog.Title != null)
                        text.Append('"').Append(dialog.Title).Append("\" ");
                    if (dialog.Message != null)
                        text.Append("- ").Append(dialog.Message).Append(' ');
                    foreach (var button in dialog.Buttons)
                        text.Append('[').Append(button.text).Append("] ");
                    if (dialog.View is TextView field)
                        text.Append("(").Append(field.GetType().Name).Append(": \"").Append(field.Text).Append("\" hint \"").Append(field.Hint).Append("\")");
                    text.AppendLine();
                }
                return text.ToString();
            });
        }

        static void Describe(View view, string indent, StringBuilder text)
        {
            if (view.Visibility != ViewStates.Visible)
                return;
            var name = view.Id == 0 ? null : ResourceStore.NameOf(view.Id);
            if (name != null)
            {
                text.Append(indent).Append(view.GetType().Name).Append(' ').Append(name);
                switch (view)
                {
                    case SeekBar seek:
                        text.Append(" progress ").Append(seek.Progress).Append('/').Append(seek.Max);
                        break;
                    case TextView label:
                        text.Append(" \"").Append(label.Text).Append('"');
                        break;
                    case ImageView image when image.Drawable?.Name != null:
                        text.Append(" image ").Append(image.Drawable.Name);
                        break;
                    case Android.Webkit.WebView web:
                        text.Append(web.Data == null ? " url " + web.Url : " page \"" + PageText(web.Data) + "\"");
                        break;
                    case NavigationView navigation:
                        text.Append(" items: ").Append(string.Join(", ", ((Menu)navigation.Menu).Items.Select(i => ResourceStore.NameOf(i.ItemId) + " \"" + i.TitleFormatted + "\"")));
                        break;
                }
                if (!view.Enabled)
                    text.Append(" (disabled)");
                text.AppendLine();
            }
            if (view is ListView list)
            {
                for (int i = 0; i < list.ChildCount; i++)
                {
                    text.Append(indent).Append("  row ").Append(i).AppendLine(":");
                    Describe(list.GetChildAt(i), indent + "    ", text);
                }
            }
            else if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                    Describe(group.GetChildAt(i), indent, text);
            }
        }

        /// <summary>A page's visible text: scripts, styles and tags dropped, spaces folded.</summary>
        public static string PageText(string html)
        {
            var text = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", " ");
            return Regex.Replace(System.Net.WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
        }

        static IEnumerable<IMenuItem> MenuItems(ActivityRecord top)
        {
            var items = new List<IMenuItem>();
            if (top.HomeAsUp)
                items.Add(new MenuItem(Android.Resource.Id.Home, "home"));
            if (top.Menu != null)
                items.AddRange(top.Menu.Items.Where(i => i.IsVisible));
            return items;
        }

        /// <summary>The shown views with this id, in screen order.</summary>
        static List<View> Find(string idName)
        {
            var found = new List<View>();
            void Walk(View view)
            {
                if (view == null || view.Visibility != ViewStates.Visible)
                    return;
                if (view.Id != 0 && ResourceStore.NameOf(view.Id) == idName)
                    found.Add(view);
                if (view is ViewGroup group)
                    for (int i = 0; i < group.ChildCount; i++)
                        Walk(group.GetChildAt(i));
            }
            Walk(Host.Top?.CustomView);
            Walk(Host.Top?.Content);
            return found;
        }

        static T FindOne<T>(string idName, int n = 1) where T : View
        {
            var views = Find(idName).OfType<T>().ToList();
            if (views.Count < n)
                throw new ArgumentException("no shown " + typeof(T).Name + " " + idName + (n > 1 ? " #" + n : string.Empty));
            return views[n - 1];
        }

        /// <summary>Runs a user's action on the main thread; one on the app's screen needs the app in the foreground.</summary>
        static void Act(Action action, bool onScreen = true)
        {
            Device.Main.WaitIdle();
            Device.Main.Run(() =>
            {
                if (onScreen && Host.InBackground)
                    throw new InvalidOperationException("the app is in the background: return comes back");
                action();
            });
            Device.Main.WaitIdle();
        }

        /// <summary>
        /// Taps the n-th shown view with this id; for a list, taps its row n (from 0); for an
        /// item of a navigation view's menu, chooses it.
        /// </summary>
        public static void Tap(string idName, int n = 1) => Act(() =>
        {
            // Navigation views are searched whether shown or not, so an item of a closed drawer is
            // chosen without opening it, which a touch on a device could not do.
            var itemId = ResourceStore.IdOf("Id", idName);
            var navigation = AllNavigationViews().FirstOrDefault(v => v.Menu.FindItem(itemId) != null);
            if (navigation != null)
            {
                navigation.Select(navigation.Menu.FindItem(itemId));
                return;
            }
            // An open dialog does not stop the tap here, unlike a device, where the dialog takes
            // the touches meant for the screen beneath.
            var view = Find(idName).FirstOrDefault();
            if (view is ListView list)
            {
                if (n < 0 || n >= list.ChildCount)
                    throw new ArgumentException(idName + " has no row " + n);
                list.ClickItem(n);
            }
            else if (!FindOne<View>(idName, n).PerformClick())
                throw new InvalidOperationException(idName + " did not take the tap (disabled or no handler)");
        });

        static IEnumerable<NavigationView> AllNavigationViews()
        {
            var found = new List<NavigationView>();
            void Walk(View view)
            {
                if (view is NavigationView navigation)
                    found.Add(navigation);
                if (view is ViewGroup group)
                    for (int i = 0; i < group.ChildCount; i++)
                        Walk(group.GetChildAt(i));
            }
            Walk(Host.Top?.Content);
            return found;
        }

        /// <summary>Types into a shown text field, or into the open dialog's field ("dialog").</summary>
        public static void Type(string idName, string text) => Act(() =>
        {
            var field = idName == "dialog" ? (TextView)Host.TopDialog?.View : FindOne<TextView>(idName);
            if (field == null)
                throw new ArgumentException("no field " + idName);
            // The whole text replaces the field at once, where typing on a device changes it a
            // character at a time.
            field.Text = text;
        });

        /// <summary>Drags a shown seek bar to a position.</summary>
        public static void Seek(string idName, int progress) => Act(() => FindOne<SeekBar>(idName).Drag(progress));

        /// <summary>Presses a key: back, volume_up or volume_down; home leaves the app.</summary>
        public static void Key(string name)
        {
            if (name == "home")
                Act(Host.Leave, false);
            else
                Act(() => PressKey(name));
        }

        static void PressKey(string name)
        {
            var code = name switch
            {
                "back" => Keycode.Back,
                "volume_up" => Keycode.VolumeUp,
                "volume_down" => Keycode.VolumeDown,
                _ => throw new ArgumentException("unknown key " + name)
            };
            if (code == Keycode.Back && Host.TopDialog != null)
                Host.TopDialog.Back();
            else
                Host.Top?.Activity.OnKeyDown(code, new KeyEvent(KeyEventActions.Down, code));
        }

        /// <summary>Chooses an options menu item by id name, or "home" (the action bar's Up).</summary>
        public static void Menu(string item) => Act(() =>
        {
            var top = Host.Top ?? throw new InvalidOperationException("the app is closed");
            var chosen = MenuItems(top).FirstOrDefault(i =>
                item == "home" ? i.ItemId == Android.Resource.Id.Home : i.ItemId == ResourceStore.IdOf("Id", item))
                ?? throw new ArgumentException("no menu item " + item);
            top.SelectMenuItem(chosen);
        });

        /// <summary>Presses a button of the open dialog by its text.</summary>
        public static void Dialog(string buttonText) => Act(() =>
            (Host.TopDialog ?? throw new InvalidOperationException("no dialog")).Press(buttonText));

        public static void Notification(int id) => Act(() => Host.OpenNotification(id), false);

        public static void Alarms() => Act(Host.FireAlarms, false);

        /// <summary>Comes back to the app after it left.</summary>
        public static void Return() => Act(Host.Return, false);
    }
}
