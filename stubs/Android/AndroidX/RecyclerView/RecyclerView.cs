// Stand-in for androidx.recyclerview.widget: a list whose adapter makes view holders and binds
// them to positions. The list binds the rows on screen (up to RecyclerView.ShownRows from the first
// visible one) after its adapter or layout manager is set or its data changes, reusing holders of
// the same view type as Android does; the host scrolling it (Phone.Row past the rows shown) tells
// its scroll listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        internal const int ShownRows = 50;
        public const int ScrollStateIdle = 0;

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentException("itemView may not be null");
            }

            public View ItemView { get; set; }

            internal int ItemViewType { get; set; }

            // A holder that may not be recycled is made anew for each bind.
            public bool IsRecyclable { get; set; } = true;

            public int LayoutPosition { get; internal set; } = -1;

            public int Position
            {
                get { return LayoutPosition; }
            }

            public int AdapterPosition
            {
                get { return LayoutPosition; }
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Observers = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

            public virtual long GetItemId(int position)
            {
                return -1;
            }

            public void NotifyDataSetChanged()
            {
                Changed();
            }

            public void NotifyItemChanged(int position)
            {
                Changed();
            }

            public void NotifyItemInserted(int position)
            {
                Changed();
            }

            public void NotifyItemRemoved(int position)
            {
                Changed();
            }

            public void NotifyItemRangeChanged(int positionStart, int itemCount)
            {
                Changed();
            }

            void Changed()
            {
                foreach (var view in Observers.ToArray())
                {
                    view.RequestRows();
                }
            }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView Owner { get; set; }
        }

        public class State : Java.Lang.Object
        {
            internal State()
            {
            }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
            }

            public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
            {
            }

            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }

            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
        }

        Adapter adapter;
        LayoutManager layoutManager;
        bool rowsRequested;
        readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
        // Holders bound last time, reused for the same view type.
        readonly List<ViewHolder> holders = new List<ViewHolder>();

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool HasFixedSize { get; set; }

        // The first position bound (the list scrolls when the host asks for a row further down).
        internal int FirstPosition { get; private set; }

        internal int LastPosition
        {
            get { return Math.Min(adapter?.ItemCount ?? 0, FirstPosition + ShownRows) - 1; }
        }

        public void SetAdapter(Adapter adapter)
        {
            this.adapter?.Observers.Remove(this);
            this.adapter = adapter;
            adapter?.Observers.Add(this);
            holders.Clear();
            RemoveAllViews();
            FirstPosition = 0;
            RequestRows();
        }

        public Adapter GetAdapter()
        {
            return adapter;
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            layoutManager = layout;
            if (layout != null)
            {
                layout.Owner = this;
            }
            RequestRows();
        }

        public LayoutManager GetLayoutManager()
        {
            return layoutManager;
        }

        /// <summary>
        /// Ignored here; AndroidX keeps up to size detached rows for reuse.
        /// </summary>
        public void SetItemViewCacheSize(int size)
        {
        }

        /// <summary>
        /// Ignored here, so item changes are not animated as they are in AndroidX.
        /// </summary>
        public void SetItemAnimator(ItemAnimator animator)
        {
        }

        // Decorations draw; nothing is drawn on the stand-in's screen.
        public void AddItemDecoration(ItemDecoration decor)
        {
        }

        public void AddOnScrollListener(OnScrollListener listener)
        {
            scrollListeners.Add(listener);
        }

        /// <summary>
        /// Jumps at once here, with no animation; AndroidX animates the scroll, and with no layout
        /// manager it only logs an error.
        /// </summary>
        public void SmoothScrollToPosition(int position)
        {
            ScrollToShow(position, false);
        }

        public int GetChildAdapterPosition(View child)
        {
            return holders.FirstOrDefault(h => h.ItemView == child)?.LayoutPosition ?? -1;
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(LayoutAttributes attrs)
        {
            return attrs.LayoutParams(new LayoutParams(0, 0));
        }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        void RequestRows()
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

        // Binds the rows on screen; nothing is shown without both an adapter and a layout manager.
        void LayoutRows()
        {
            var spare = holders.ToList();
            holders.Clear();
            RemoveAllViews();
            if (adapter == null || layoutManager == null)
            {
                return;
            }
            int count = adapter.ItemCount;
            FirstPosition = Math.Max(0, Math.Min(FirstPosition, count - 1));
            for (int position = FirstPosition; position <= LastPosition; position++)
            {
                int type = adapter.GetItemViewType(position);
                var holder = spare.FirstOrDefault(h => h.ItemViewType == type && h.IsRecyclable);
                if (holder != null)
                {
                    spare.Remove(holder);
                }
                else
                {
                    holder = adapter.OnCreateViewHolder(this, type);
                    holder.ItemViewType = type;
                }
                holder.LayoutPosition = position;
                adapter.OnBindViewHolder(holder, position);
                holder.ItemView.ParentGroup?.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
                holders.Add(holder);
            }
        }

        // The rows shown, by adapter position.
        internal IReadOnlyList<ViewHolder> Holders
        {
            get { return holders; }
        }

        // Scrolls so that position is bound (a drag to it, when always: even if it is shown); the
        // scroll listeners hear of it.
        internal void ScrollToShow(int position, bool always)
        {
            bool shown = position >= FirstPosition && position <= LastPosition;
            if (shown && !always)
            {
                return;
            }
            int before = FirstPosition;
            if (!shown)
            {
                FirstPosition = Math.Max(0, position - ShownRows + 1);
                LayoutRows();
            }
            foreach (var listener in scrollListeners.ToArray())
            {
                listener.OnScrollStateChanged(this, 1);
                listener.OnScrolled(this, 0, Math.Max(1, FirstPosition - before));
                listener.OnScrollStateChanged(this, ScrollStateIdle);
            }
            Device.DispatchScrolled(this);
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        /// <summary>
        /// Orientation and reverseLayout are ignored here, so rows are always bound in adapter
        /// order.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
        }

        public int FindFirstVisibleItemPosition()
        {
            return Owner == null || Owner.Holders.Count == 0 ? -1 : Owner.FirstPosition;
        }

        /// <summary>
        /// Same as the first visible position here; in AndroidX a partly hidden first row makes
        /// this a later position.
        /// </summary>
        public int FindFirstCompletelyVisibleItemPosition()
        {
            return FindFirstVisibleItemPosition();
        }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }

        /// <summary>
        /// spanCount is ignored here, so each position binds as one row, as in a plain list.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
        }

        /// <summary>
        /// Ignored here; AndroidX asks the lookup how many spans each position takes.
        /// </summary>
        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup)
        {
        }
    }

    public class DefaultItemAnimator : RecyclerView.ItemAnimator
    {
    }
}
