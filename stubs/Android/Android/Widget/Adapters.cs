// Stand-in for android.widget's adapters (BaseAdapter, ArrayAdapter, BaseExpandableListAdapter):
// what a list asks for its rows. NotifyDataSetChanged makes each list that shows the adapter ask
// again (on the UI thread, as after a layout pass).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidStandIn;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    // Lists showing an adapter, told when its data changes.
    internal sealed class DataObservers
    {
        readonly List<WeakReference<AdapterView>> views = new List<WeakReference<AdapterView>>();

        public void Add(AdapterView view)
        {
            views.Add(new WeakReference<AdapterView>(view));
        }

        public void Remove(AdapterView view)
        {
            views.RemoveAll(w => !w.TryGetTarget(out var v) || v == view);
        }

        public void Changed()
        {
            foreach (var reference in views.ToArray())
            {
                if (reference.TryGetTarget(out var view))
                {
                    view.RequestRows();
                }
            }
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal readonly DataObservers Observers = new DataObservers();

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual int ViewTypeCount
        {
            get { return 1; }
        }

        public virtual int GetItemViewType(int position)
        {
            return 0;
        }

        public void NotifyDataSetChanged()
        {
            Observers.Changed();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        // The item handed to Java: itself if it is a Java object, else held in one.
        public override Java.Lang.Object GetItem(int position)
        {
            object item = this[position];
            return item as Java.Lang.Object ?? (item == null ? null : new ItemHolder(item));
        }
    }

    // A plain .NET item handed to Java (BaseAdapter<T>.GetItem).
    internal sealed class ItemHolder : Java.Lang.Object
    {
        public ItemHolder(object item)
        {
            Item = item;
        }

        public object Item { get; }

        public override string ToString()
        {
            return Item.ToString();
        }
    }

    // Rows of plain items: each row is the layout given, whose TextView (the layout's root or
    // its android:id/text1) shows the item's text.
    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly IList<object> items;
        int dropDownResource;

        internal ArrayAdapter(Context context, int resource, IList<object> items)
        {
            this.context = context;
            this.resource = resource;
            this.items = items;
            dropDownResource = resource;
        }

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId)
        {
            return new ArrayAdapter(context, textViewResId, new List<object>(context.Resources.GetStringArray(textArrayResId)));
        }

        /// <summary>
        /// The drop-down layout is stored, but GetView always inflates resource. Android's
        /// ArrayAdapter inflates the drop-down layout in getDropDownView.
        /// </summary>
        public void SetDropDownViewResource(int resource)
        {
            dropDownResource = resource;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return items[position]?.ToString();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (text == null)
            {
                // Android's ArrayAdapter throws IllegalStateException with this message; this stub
                // throws InvalidOperationException.
                throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
            }
            text.Text = items[position]?.ToString();
            return view;
        }
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }

        int GetChildrenCount(int groupPosition);

        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        void OnGroupExpanded(int groupPosition);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal readonly DataObservers Observers = new DataObservers();

        public abstract int GroupCount { get; }

        public abstract int GetChildrenCount(int groupPosition);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract bool HasStableIds { get; }

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public virtual void OnGroupExpanded(int groupPosition)
        {
        }

        public void NotifyDataSetChanged()
        {
            Observers.Changed();
        }
    }
}
