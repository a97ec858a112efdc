// Stand-in for android.widget's adapter views (AdapterView, ListView, GridView, Spinner,
// ExpandableListView): each asks its adapter for the rows on screen (up to AdapterView.ShownRows)
// after its adapter is set or its data changes, holds them as its children, and raises its item
// events when the host taps a row (Phone.Row).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Widget
{
    public enum ChoiceMode
    {
        Single = 1
    }

    public abstract class AdapterView : ViewGroup
    {
        // How many rows a list shows at once: the rows the stand-in asks the adapter for.
        internal const int ShownRows = 50;

        public interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            internal ItemSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        bool rowsRequested;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal abstract IAdapter RawAdapter { get; }

        public int Count
        {
            // Header and footer views are left out of this count. An Android ListView with them
            // counts them too, through the adapter it wraps around the one it is given.
            get { return RawAdapter?.Count ?? 0; }
        }

        // The first row shown (the list scrolls when the host asks for a row further down).
        internal int FirstVisiblePosition { get; set; }

        public int LastVisiblePosition
        {
            get { return Math.Min(Count, FirstVisiblePosition + ShownRows) - 1; }
        }

        public virtual int SelectedItemPosition { get; protected set; } = -1;

        public Java.Lang.Object GetItemAtPosition(int position)
        {
            return RawAdapter?.GetItem(position);
        }

        // The rows are asked for on the UI thread after the current work, once however many
        // times they are requested.
        internal void RequestRows()
        {
            CheckThread();
            if (rowsRequested)
            {
                return;
            }
            rowsRequested = true;
            UiLooper.Instance.Post(() =>
            {
                rowsRequested = false;
                LayoutRows();
            }, 0, null);
        }

        internal abstract void LayoutRows();

        // The rows a person can tap, in order (the stand-in's Row and Screen use them).
        internal virtual IList<View> Rows
        {
            get { return Children.ToList(); }
        }

        internal virtual void TapRow(int row)
        {
            var view = Rows[row - FirstVisiblePosition];
            if (view.HasOnClickListeners)
            {
                view.PerformClick();
                return;
            }
            ItemClick?.Invoke(this, new ItemClickEventArgs(row + HeadersBefore));
        }

        // The header views before the rows: an item's click position counts them, as on Android.
        internal virtual int HeadersBefore
        {
            get { return 0; }
        }

        internal void FireItemSelected(int position)
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
        }

        // Scrolls so that row is on screen (a drag to it, when always: even if it is shown); scroll
        // listeners hear of it.
        internal void ScrollToShow(int row, bool always)
        {
            bool shown = row >= FirstVisiblePosition && row <= LastVisiblePosition;
            if (shown && !always)
            {
                return;
            }
            if (!shown)
            {
                FirstVisiblePosition = Math.Max(0, row - ShownRows + 1);
                LayoutRows();
            }
            Device.DispatchScrolled(this);
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T adapter;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual T Adapter
        {
            get { return adapter; }
            set
            {
                (adapter as BaseAdapter)?.Observers.Remove(this);
                adapter = value;
                (adapter as BaseAdapter)?.Observers.Add(this);
                FirstVisiblePosition = 0;
                OnAdapterSet();
                RequestRows();
            }
        }

        internal override IAdapter RawAdapter
        {
            get { return adapter; }
        }

        internal virtual void OnAdapterSet()
        {
        }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ChoiceMode ChoiceMode { get; set; }

        /// <summary>
        /// This has no effect here. On Android, setting it draws the selector above the rows.
        /// </summary>
        public void SetDrawSelectorOnTop(bool onTop)
        {
        }

        public void SetItemChecked(int position, bool value)
        {
            // Checking sets SelectedItemPosition and unchecking does nothing. Android keeps the
            // checked state apart from the selection, and only when a choice mode is set.
            if (value)
            {
                SelectedItemPosition = position;
            }
        }

        internal override void LayoutRows()
        {
            RemoveAllViews();
            var adapter = Adapter;
            if (adapter == null)
            {
                return;
            }
            int end = Math.Min(adapter.Count, FirstVisiblePosition + ShownRows);
            for (int position = FirstVisiblePosition; position < end; position++)
            {
                // convertView is always null here, so every row is built as a new view. Android
                // hands back recycled rows for reuse.
                AddView(adapter.GetView(position, null, this));
            }
        }
    }

    public class ListView : AbsListView
    {
        readonly List<View> headers = new List<View>();
        readonly List<View> footers = new List<View>();

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Drawable Divider { get; set; }

        public int DividerHeight { get; set; }

        // As on Android, a header or footer added before the adapter is set only joins the list
        // (the rows come when the adapter does), so this may happen off the UI thread.
        public void AddHeaderView(View v)
        {
            headers.Add(v);
            if (RawAdapter != null)
            {
                RequestRows();
            }
        }

        public void AddFooterView(View v)
        {
            footers.Add(v);
            if (RawAdapter != null)
            {
                RequestRows();
            }
        }

        public void SetFooterDividersEnabled(bool footerDividersEnabled)
        {
        }

        // Header views come first and footer views last; rows keep their adapter positions.
        internal override void LayoutRows()
        {
            base.LayoutRows();
            for (int i = 0; i < headers.Count; i++)
            {
                Adopt(headers[i], i);
            }
            foreach (var footer in footers)
            {
                Adopt(footer, -1);
            }
        }

        void Adopt(View view, int index)
        {
            (view.ParentGroup)?.RemoveView(view);
            AddView(view, index);
        }

        internal override int HeadersBefore
        {
            get { return headers.Count; }
        }

        internal override IList<View> Rows
        {
            get { return Children.Skip(headers.Count).Take(Children.Count - headers.Count - footers.Count).ToList(); }
        }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// defStyle is ignored here.
        /// </summary>
        public GridView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs)
        {
        }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        int notifiedPosition = -1;

        protected AbsSpinner(Context context) : base(context)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal override void OnAdapterSet()
        {
            SelectedItemPosition = Adapter != null && Adapter.Count > 0 ? 0 : -1;
            notifiedPosition = -1;
        }

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            RequestRows();
        }

        public void SetSelection(int position, bool animate)
        {
            SetSelection(position);
        }

        // The spinner shows its selected item; a new selection is announced once shown.
        internal override void LayoutRows()
        {
            RemoveAllViews();
            var adapter = Adapter;
            if (adapter == null || adapter.Count == 0)
            {
                return;
            }
            if (SelectedItemPosition < 0 || SelectedItemPosition >= adapter.Count)
            {
                SelectedItemPosition = 0;
            }
            var view = adapter.GetView(SelectedItemPosition, null, this);
            AddView(view);
            if (notifiedPosition != SelectedItemPosition)
            {
                notifiedPosition = SelectedItemPosition;
                FireItemSelected(SelectedItemPosition);
            }
        }

        // Row n of a spinner is item n of its drop-down list: choosing it selects it.
        internal override IList<View> Rows
        {
            get
            {
                var adapter = Adapter;
                var rows = new List<View>();
                for (int i = 0; adapter != null && i < adapter.Count; i++)
                {
                    rows.Add(adapter.GetView(i, null, this));
                }
                return rows;
            }
        }

        internal override void TapRow(int row)
        {
            SetSelection(row);
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ExpandableListView : ListView
    {
        public class ChildClickEventArgs : EventArgs
        {
            internal ChildClickEventArgs(int groupPosition, int childPosition)
            {
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
            }

            public int GroupPosition { get; }

            public int ChildPosition { get; }
        }

        public class GroupExpandEventArgs : EventArgs
        {
            internal GroupExpandEventArgs(int groupPosition)
            {
                GroupPosition = groupPosition;
            }

            public int GroupPosition { get; }
        }

        IExpandableListAdapter expandableAdapter;
        readonly HashSet<int> expanded = new HashSet<int>();
        // What each shown row is: a group (child -1) or a child of a group.
        readonly List<(int Group, int Child)> shown = new List<(int, int)>();

        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ChildClickEventArgs> ChildClick;

        public event EventHandler<GroupExpandEventArgs> GroupExpand;

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            (expandableAdapter as BaseExpandableListAdapter)?.Observers.Remove(this);
            expandableAdapter = adapter;
            (adapter as BaseExpandableListAdapter)?.Observers.Add(this);
            expanded.Clear();
            RequestRows();
        }

        public bool ExpandGroup(int groupPos)
        {
            if (!expanded.Add(groupPos))
            {
                return false;
            }
            expandableAdapter?.OnGroupExpanded(groupPos);
            GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPos));
            RequestRows();
            return true;
        }

        public bool CollapseGroup(int groupPos)
        {
            // A collapse is not passed to the adapter here. Android calls its onGroupCollapsed.
            if (!expanded.Remove(groupPos))
            {
                return false;
            }
            RequestRows();
            return true;
        }

        public void SetSelectedGroup(int groupPosition)
        {
            SelectedItemPosition = groupPosition;
        }

        /// <summary>
        /// Header and footer views added to this list are left out here, though Android shows them
        /// around the groups.
        /// </summary>
        internal override void LayoutRows()
        {
            RemoveAllViews();
            shown.Clear();
            var adapter = expandableAdapter;
            if (adapter == null)
            {
                return;
            }
            for (int group = 0; group < adapter.GroupCount && shown.Count < ShownRows; group++)
            {
                bool isExpanded = expanded.Contains(group);
                AddView(adapter.GetGroupView(group, isExpanded, null, this));
                shown.Add((group, -1));
                if (!isExpanded)
                {
                    continue;
                }
                int count = adapter.GetChildrenCount(group);
                for (int child = 0; child < count && shown.Count < ShownRows; child++)
                {
                    AddView(adapter.GetChildView(group, child, child == count - 1, null, this));
                    shown.Add((group, child));
                }
            }
        }

        internal override IList<View> Rows
        {
            get { return Children.ToList(); }
        }

        internal string RowKind(int row)
        {
            var (group, child) = shown[row];
            return child < 0 ? "group " + group + (expanded.Contains(group) ? " expanded" : "") : "child " + group + "." + child;
        }

        // A group row opens or closes the group; a child row is a child click.
        internal override void TapRow(int row)
        {
            var (group, child) = shown[row];
            if (child < 0)
            {
                if (expanded.Contains(group))
                {
                    CollapseGroup(group);
                }
                else
                {
                    ExpandGroup(group);
                }
                return;
            }
            ChildClick?.Invoke(this, new ChildClickEventArgs(group, child));
        }
    }
}
