// Stand-in for androidx.fragment.app.FragmentManager and FragmentTransaction: the fragments of an
// activity. A committed transaction runs on the UI thread after the current work (as on Android);
// its fragments are brought to the activity's state (attached, created, their view made and put in
// the container, started, resumed) and removed ones are taken down. A transaction added to the back
// stack is undone by PopBackStack (and by Back). The app's transactions replace what a container
// holds.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidStandIn;

namespace AndroidX.Fragment.App
{
    public class FragmentManager : Java.Lang.Object
    {
        sealed class Op
        {
            public bool Add;
            public Fragment Fragment;
            public int ContainerId;
            public string Tag;
        }

        // A committed transaction as it ran: what it added and removed, to be undone on pop.
        sealed class Record
        {
            public readonly List<Op> Done = new List<Op>();
            public string Name;
        }

        readonly FragmentActivity activity;
        readonly List<Fragment> added = new List<Fragment>();
        readonly List<Record> backStack = new List<Record>();
        readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        // Containers given directly (a pager's pages), not found in the activity's views.
        readonly Dictionary<Fragment, ViewGroup> containers = new Dictionary<Fragment, ViewGroup>();
        bool executionPosted;

        internal FragmentManager(FragmentActivity activity)
        {
            this.activity = activity;
        }

        public int BackStackEntryCount
        {
            get { return backStack.Count; }
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        internal void Enqueue(FragmentTransaction transaction)
        {
            pending.Add(transaction);
            if (!executionPosted)
            {
                executionPosted = true;
                UiLooper.Instance.Post(ExecutePending, 0, this);
            }
        }

        internal void ExecutePending()
        {
            executionPosted = false;
            while (pending.Count > 0)
            {
                var transaction = pending[0];
                pending.RemoveAt(0);
                Run(transaction);
            }
        }

        void Run(FragmentTransaction transaction)
        {
            if (activity.LifeState == Android.App.Activity.State.Destroyed)
            {
                return;
            }
            var record = new Record { Name = transaction.BackStackName };
            foreach (var op in transaction.Ops)
            {
                foreach (var old in added.Where(f => f.Id == op.ContainerId).ToList())
                {
                    Detach(old, transaction.AddedToBackStack);
                    record.Done.Add(new Op { Add = false, Fragment = old, ContainerId = old.Id, Tag = old.Tag });
                }
                Attach(op.Fragment, op.ContainerId, null);
                record.Done.Add(new Op { Add = true, Fragment = op.Fragment, ContainerId = op.ContainerId });
            }
            if (transaction.AddedToBackStack)
            {
                backStack.Add(record);
            }
        }

        // Undoes the last back stack entry (after the pending transactions have run).
        public void PopBackStack()
        {
            UiLooper.Instance.Post(() => PopNow(), 0, this);
        }

        internal bool PopNow()
        {
            ExecutePending();
            if (backStack.Count == 0)
            {
                return false;
            }
            var record = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            for (int i = record.Done.Count - 1; i >= 0; i--)
            {
                var op = record.Done[i];
                if (op.Add)
                {
                    Detach(op.Fragment, false);
                }
                else
                {
                    Attach(op.Fragment, op.ContainerId, op.Tag);
                }
            }
            return true;
        }

        // Adds a fragment now, in its container, brought to the activity's state.
        internal void Attach(Fragment fragment, int containerId, string tag)
        {
            Attach(fragment, containerId, tag, null);
        }

        // A pager adapter adds its page fragments into the pager itself.
        internal void Attach(Fragment fragment, int containerId, string tag, ViewGroup container)
        {
            if (container != null)
            {
                containers[fragment] = container;
            }
            if (added.Contains(fragment))
            {
                // Throws InvalidOperationException here, where AndroidX throws
                // IllegalStateException.
                throw new InvalidOperationException("Fragment already added: " + fragment.GetType().Name);
            }
            fragment.Activity = activity;
            fragment.FragmentManager = this;
            fragment.Id = containerId;
            fragment.Tag = tag;
            fragment.IsAdded = true;
            added.Add(fragment);
            MoveTo(fragment, Target);
        }

        // Removes a fragment; one kept on the back stack keeps its state, only its view goes.
        internal void Detach(Fragment fragment, bool keep)
        {
            MoveTo(fragment, Fragment.State.Created);
            DestroyView(fragment);
            if (!keep)
            {
                fragment.OnDestroy();
                fragment.LifeState = Fragment.State.Initial;
            }
            fragment.IsAdded = false;
            added.Remove(fragment);
            containers.Remove(fragment);
        }

        // The state the activity's fragments are in.
        Fragment.State Target
        {
            get
            {
                switch (activity.LifeState)
                {
                    case Android.App.Activity.State.Resumed:
                        return Fragment.State.Resumed;
                    case Android.App.Activity.State.Started:
                    case Android.App.Activity.State.Paused:
                        return Fragment.State.Started;
                    case Android.App.Activity.State.Created:
                    case Android.App.Activity.State.Stopped:
                        return Fragment.State.ViewCreated;
                    default:
                        return Fragment.State.Created;
                }
            }
        }

        // The activity moved: its fragments follow (on the way up, after the activity; on the way
        // down, before it).
        internal void DispatchState()
        {
            ExecutePending();
            foreach (var fragment in added.ToList())
            {
                MoveTo(fragment, Target);
            }
        }

        internal void DispatchDestroy()
        {
            foreach (var fragment in added.ToList())
            {
                Detach(fragment, false);
            }
            backStack.Clear();
            pending.Clear();
        }

        internal IEnumerable<Fragment> Added
        {
            get { return added; }
        }

        void MoveTo(Fragment f, Fragment.State target)
        {
            while (f.LifeState < target)
            {
                switch (f.LifeState)
                {
                    case Fragment.State.Initial:
                        f.LifeState = Fragment.State.Created;
                        // Saved state is never handed back, because the argument is always null
                        // here. AndroidX passes in what the fragment saved when it is recreated.
                        f.OnCreate(null);
                        break;
                    case Fragment.State.Created:
                        f.LifeState = Fragment.State.ViewCreated;
                        CreateView(f);
                        break;
                    case Fragment.State.ViewCreated:
                        // No callback runs on reaching Started, and none runs after the view is
                        // made. AndroidX calls onStart and onViewCreated at these points.
                        f.LifeState = Fragment.State.Started;
                        break;
                    case Fragment.State.Started:
                        f.LifeState = Fragment.State.Resumed;
                        f.OnResume();
                        break;
                }
            }
            while (f.LifeState > target && f.LifeState > Fragment.State.ViewCreated)
            {
                if (f.LifeState == Fragment.State.Resumed)
                {
                    f.LifeState = Fragment.State.Started;
                    f.OnPause();
                }
                else
                {
                    f.LifeState = Fragment.State.ViewCreated;
                    f.OnStop();
                }
            }
        }

        void CreateView(Fragment f)
        {
            if (!containers.TryGetValue(f, out var container))
            {
                container = activity.FindViewById(f.Id) as ViewGroup;
            }
            var view = f.OnCreateView(LayoutInflater.From(activity), container, null);
            f.View = view;
            if (view != null)
            {
                if (container == null)
                {
                    throw new InvalidOperationException("No view found for id 0x" + f.Id.ToString("x") + " (" + Device.Resources.NameOf(f.Id) + ") for fragment " + f.GetType().Name);
                }
                if (view.ParentGroup == null)
                {
                    container.AddView(view);
                }
            }
        }

        void DestroyView(Fragment f)
        {
            if (f.LifeState < Fragment.State.ViewCreated)
            {
                return;
            }
            f.OnDestroyView();
            f.View?.ParentGroup?.RemoveView(f.View);
            f.View = null;
            f.LifeState = Fragment.State.Created;
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        // A fragment to put in a container (in place of what it holds).
        internal sealed class Op
        {
            public Fragment Fragment;
            public int ContainerId;
        }

        readonly FragmentManager manager;
        internal readonly List<Op> Ops = new List<Op>();
        bool committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        internal bool AddedToBackStack { get; private set; }

        internal string BackStackName { get; private set; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            Ops.Add(new Op { Fragment = fragment, ContainerId = containerViewId });
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            AddedToBackStack = true;
            BackStackName = name;
            return this;
        }

        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit)
        {
            // The animations are ignored, and views are swapped with no transition.
            return this;
        }

        public int Commit()
        {
            // Only a second commit is refused. Unlike AndroidX, a commit after the activity has
            // saved its state does not throw.
            if (committed)
            {
                throw new InvalidOperationException("commit already called");
            }
            committed = true;
            manager.Enqueue(this);
            // Always returns 0, whether or not the transaction went on the back stack. AndroidX
            // returns the back stack entry's id, or a negative number when there is none.
            return 0;
        }
    }
}
