// Stand-in for Android's activity and fragment managers: the state the system keeps for each
// activity (window content, action bar, options menu, fragments and their back stacks).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace StandIn
{
    public class ActivityRecord
    {
        bool _menuPosted;

        internal ActivityRecord(Activity activity)
        {
            Activity = activity;
            AppFragments = new FragmentStack(this);
        }

        public Activity Activity { get; }
        public string Title { get; internal set; }
        public string Theme { get; internal set; }
        public bool HomeAsUp { get; internal set; }
        public View CustomView { get; internal set; }
        public View Content { get; internal set; }
        public Menu Menu { get; private set; }
        public bool Resumed { get; internal set; }
        public bool Finishing { get; internal set; }
        public bool Destroyed { get; internal set; }

        internal FragmentStack AppFragments { get; }
        internal FragmentStack SupportFragments { get; set; }
        /// <summary>Menu providers, each with the view lifecycle it goes with.</summary>
        internal readonly List<(AndroidX.Core.View.IMenuProvider provider, AndroidX.Lifecycle.ILifecycleOwner owner)> MenuProviders =
            new List<(AndroidX.Core.View.IMenuProvider, AndroidX.Lifecycle.ILifecycleOwner)>();

        internal IEnumerable<FragmentStack> Stacks => SupportFragments == null ? new[] { AppFragments } : new[] { AppFragments, SupportFragments };

        /// <summary>The fragments shown now, android.app ones first.</summary>
        public IEnumerable<FragmentBase> Fragments => Stacks.SelectMany(s => s.Added).ToList();

        internal bool PopAnyBackStack() => (SupportFragments?.Pop(false) ?? false) || AppFragments.Pop(false);

        internal void InvalidateMenu()
        {
            if (_menuPosted)
                return;
            _menuPosted = true;
            Device.Main.Post(() =>
            {
                _menuPosted = false;
                if (!Destroyed)
                    BuildMenu();
            });
        }

        /// <summary>Builds the options menu: the activity's, its fragments', its menu providers'.</summary>
        internal void BuildMenu()
        {
            var menu = new Menu();
            var inflater = Activity.MenuInflater;
            if (Activity.OnCreateOptionsMenu(menu))
            {
                foreach (var fragment in Fragments.Where(f => f.HasMenu))
                    fragment.OnCreateOptionsMenu(menu, inflater);
                foreach (var (provider, _) in MenuProviders.ToList())
                    provider.OnCreateMenu(menu, inflater);
                // Only the activity's OnPrepareOptionsMenu runs here; on Android, fragments and
                // menu providers get their own prepare calls too.
                Activity.OnPrepareOptionsMenu(menu);
                Menu = menu;
            }
            else
                Menu = new Menu();
        }

        /// <summary>An item chosen: the activity first, then its fragments, then its menu providers.</summary>
        internal void SelectMenuItem(IMenuItem item)
        {
            if (Activity.OnOptionsItemSelected(item))
                return;
            foreach (var fragment in Fragments.Where(f => f.HasMenu))
                if (fragment.OnOptionsItemSelected(item))
                    return;
            foreach (var (provider, _) in MenuProviders.ToList())
                if (provider.OnMenuItemSelected(item))
                    return;
        }
    }

    /// <summary>What android.app and AndroidX fragments share: their lifecycle, run by the host.</summary>
    public abstract class FragmentBase : Java.Lang.Object
    {
        internal Activity HostActivity;
        internal int ContainerId;
        internal string Tag;
        internal bool Created, Resumed, HasMenu;
        internal View RootView;
        /// <summary>The lifecycle of the fragment's view, from OnCreateView to OnDestroyView.</summary>
        internal AndroidX.Lifecycle.ILifecycleOwner ViewOwner;

        public Context Context => HostActivity;
        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;

        /// <summary>
        /// There is no OnStart, OnStop or OnDetach here, though Android fragments get them;
        /// OnCreate and OnViewCreated always see a null saved state.
        /// </summary>
        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public void SetHasOptionsMenu(bool hasMenu) => HasMenu = hasMenu;
        public void StartActivity(Intent intent) => HostActivity.StartActivity(intent);
    }

    class ViewLifecycleOwner : Java.Lang.Object, AndroidX.Lifecycle.ILifecycleOwner { }

    /// <summary>One activity's fragments of one kind, with their back stack.</summary>
    public class FragmentStack
    {
        readonly ActivityRecord _record;
        readonly List<List<(int container, FragmentBase added, List<FragmentBase> removed)>> _backStack =
            new List<List<(int, FragmentBase, List<FragmentBase>)>>();
        readonly List<Transaction> _pending = new List<Transaction>();

        internal FragmentStack(ActivityRecord record) { _record = record; }

        internal readonly List<FragmentBase> Added = new List<FragmentBase>();
        public int BackStackEntryCount => _backStack.Count;

        public class Transaction
        {
            readonly FragmentStack _stack;
            internal readonly List<(int container, FragmentBase fragment, string tag)> Ops = new List<(int, FragmentBase, string)>();
            internal bool AddToBackStack;

            internal Transaction(FragmentStack stack) { _stack = stack; }

            internal void Replace(int container, FragmentBase fragment, string tag) => Ops.Add((container, fragment, tag));

            /// <summary>Runs on the main thread soon after, as Android does.</summary>
            internal int Commit()
            {
                _stack._pending.Add(this);
                Device.Main.Post(_stack.ExecutePending);
                return _stack._backStack.Count;
            }
        }

        internal void ExecutePending()
        {
            while (_pending.Count > 0)
            {
                var transaction = _pending[0];
                _pending.RemoveAt(0);
                // Transactions queued for a destroyed activity are dropped without a word; Android
                // throws IllegalStateException when one is committed to a destroyed activity.
                if (!_record.Destroyed)
                    Execute(transaction);
            }
        }

        void Execute(Transaction transaction)
        {
            var entry = new List<(int, FragmentBase, List<FragmentBase>)>();
            foreach (var (container, fragment, tag) in transaction.Ops)
            {
                var removed = Added.Where(f => f.ContainerId == container).ToList();
                foreach (var old in removed)
                    Remove(old, transaction.AddToBackStack);
                fragment.Tag = tag;
                Add(fragment, container);
                entry.Add((container, fragment, removed));
            }
            if (transaction.AddToBackStack)
                _backStack.Add(entry);
            _record.InvalidateMenu();
        }

        void Add(FragmentBase fragment, int container)
        {
            var activity = _record.Activity;
            fragment.ContainerId = container;
            fragment.HostActivity = activity;
            Added.Add(fragment);
            if (!fragment.Created)
            {
                fragment.Created = true;
                fragment.OnAttach(activity);
                fragment.OnCreate(null);
            }
            // A container id with no view leaves the fragment's view built but unattached, whereas
            // Android throws IllegalArgumentException for it.
            var parent = activity.FindViewById(container) as ViewGroup;
            var view = fragment.OnCreateView(activity.LayoutInflater, parent, null);
            fragment.RootView = view;
            if (view != null)
            {
                fragment.ViewOwner = new ViewLifecycleOwner();
                parent?.AddView(view);
                fragment.OnViewCreated(view, null);
            }
            if (_record.Resumed)
                Resume(fragment);
        }

        void Remove(FragmentBase fragment, bool keep)
        {
            Pause(fragment);
            DestroyView(fragment);
            Added.Remove(fragment);
            if (!keep)
                Destroy(fragment);
        }

        /// <summary>Takes the fragment's view away, with the menu providers tied to its lifecycle.</summary>
        void DestroyView(FragmentBase fragment)
        {
            if (fragment.RootView == null)
                return;
            (fragment.RootView.Parent as ViewGroup)?.RemoveView(fragment.RootView);
            fragment.OnDestroyView();
            fragment.RootView = null;
            if (_record.MenuProviders.RemoveAll(p => p.owner == fragment.ViewOwner) > 0)
                _record.InvalidateMenu();
            fragment.ViewOwner = null;
        }

        static void Resume(FragmentBase fragment)
        {
            if (fragment.Resumed)
                return;
            fragment.Resumed = true;
            fragment.OnResume();
        }

        static void Pause(FragmentBase fragment)
        {
            if (!fragment.Resumed)
                return;
            fragment.Resumed = false;
            fragment.OnPause();
        }

        void Destroy(FragmentBase fragment)
        {
            DestroyView(fragment);
            fragment.Created = false;
            // HostActivity stays set and no OnDetach follows; on Android a destroyed fragment is
            // then detached from its activity.
            fragment.OnDestroy();
        }

        /// <summary>Undoes the last back stack entry, or all of them; false when there is none.</summary>
        internal bool Pop(bool all)
        {
            ExecutePending();
            if (_backStack.Count == 0)
                return false;
            do
            {
                var entry = _backStack[_backStack.Count - 1];
                _backStack.RemoveAt(_backStack.Count - 1);
                for (int i = entry.Count - 1; i >= 0; i--)
                {
                    var (container, added, removed) = entry[i];
                    if (Added.Contains(added))
                        Remove(added, false);
                    foreach (var old in removed)
                        Add(old, container);
                }
            } while (all && _backStack.Count > 0);
            _record.InvalidateMenu();
            return true;
        }

        internal void PopLater() => Device.Main.Post(() => Pop(false));

        internal void DispatchResume()
        {
            foreach (var fragment in Added.ToList())
                Resume(fragment);
        }

        internal void DispatchPause()
        {
            foreach (var fragment in Added.ToList())
                Pause(fragment);
        }

        internal void DispatchDestroy()
        {
            foreach (var fragment in Added.ToList())
                Destroy(fragment);
        }
    }
}
