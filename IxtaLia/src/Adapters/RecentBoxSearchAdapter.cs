using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities;
using RalriLin.Entities;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// The remembered searches, newest first as SearchActivity feeds them. Tapping a row puts the
    /// search back in the box; its cross removes it. Both go to the activity by row position.
    /// </summary>
    public class RecentBoxSearchAdapter : BaseAdapter<RecentBox>
    {
        readonly SearchActivity context;
        readonly ObservableCollection<RecentBox> items;

        public RecentBoxSearchAdapter(SearchActivity context, ObservableCollection<RecentBox> items)
        {
            this.context = context;
            this.items = items;
        }

        public void FeedData(List<RecentBox> newItems)
        {
            foreach (var item in newItems)
            {
                items.Add(item);
            }
        }

        public void ClearData()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        public override RecentBox this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Rows are not recycled, so each row's handlers hold its own position.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = context.LayoutInflater.Inflate(Resource.Layout.recent_search_row, parent, false);
            TextView nameTextView = view.FindViewById<TextView>(Resource.Id.txtRecentSearch);
            nameTextView.Text = items[position].BoxName;
            nameTextView.Click += (sender, e) => context.OnRecentBoxItemClick(position);
            view.FindViewById<ImageView>(Resource.Id.imgRemoveRecentSearch).Click += (sender, e) => context.OnRemoveBoxItemClick(position);
            return view;
        }
    }
}
