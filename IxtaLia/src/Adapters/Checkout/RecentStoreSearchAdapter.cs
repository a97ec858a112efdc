/*
 * Shows the store searches in a list, one row per entry in the collection it was given, and hands
 * a tapped row's name to the fragment's OpenStoreListFromSuggestionList. FeedData appends and
 * ClearData empties the collection, and both then refresh the list. The collection is kept by
 * reference, so these changes also show in the caller's own instance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.App;
using Android.Views;
using Android.Widget;
using IxtaLia.Fragments;
using RalriLin.EntitiesV1.Stores;

namespace IxtaLia.Adapters.Checkout
{
    /// <summary>
    /// The places searched before for a click and collect store, newest first. Tapping one
    /// searches it again through the fragment.
    /// </summary>
    internal class RecentStoreSearchAdapter : BaseAdapter<RecentStore>
    {
        readonly Activity context;
        readonly ClicknCollectSelectStoreFragment fragment;
        readonly ObservableCollection<RecentStore> items;

        public RecentStoreSearchAdapter(Activity context, ClicknCollectSelectStoreFragment fragment, ObservableCollection<RecentStore> items)
        {
            this.context = context;
            this.fragment = fragment;
            this.items = items;
        }

        /// <summary>
        /// Items are appended in the order given, with no duplicate check.
        /// </summary>
        public void FeedData(List<RecentStore> newItems)
        {
            foreach (var item in newItems)
            {
                items.Add(item);
            }
            NotifyDataSetChanged();
        }

        public void ClearData()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        public override RecentStore this[int position] => items[position];

        public override int Count => items.Count;

        /// <summary>
        /// Ids are just positions, so they shift whenever the list is cleared or refilled.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Rows are not recycled, so each row's handler holds its own place name.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = context.LayoutInflater.Inflate(Resource.Layout.listitem_countrycode, parent, false);
            string storeName = items[position].StoreName;
            view.FindViewById<TextView>(Resource.Id.text1).Text = storeName;
            // storeName is captured when the row is built, so a tap sends the name that row shows
            // even if items changes later.
            view.Click += (sender, e) => fragment.OpenStoreListFromSuggestionList(storeName);
            return view;
        }
    }
}
