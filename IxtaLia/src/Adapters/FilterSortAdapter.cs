/*
 * Lists the sort option names in a ListView and puts a tick drawable at the end of the one row
 * whose index equals selectedSortBy, the choice given at construction.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// The sort choices of the product list's sort dialog, with the sort in use ticked.
    /// </summary>
    public class FilterSortAdapter : BaseAdapter<string>
    {
        readonly Activity context;
        readonly List<string> sortByItems;
        /// <summary>
        /// An index into sortByItems, fixed for this adapter's life, so showing a new choice needs
        /// a new adapter. A value outside the list ticks no row.
        /// </summary>
        readonly int selectedSortBy;

        public FilterSortAdapter(Activity context, List<string> sortByItems, int selectedSortBy)
        {
            this.context = context;
            this.sortByItems = sortByItems;
            this.selectedSortBy = selectedSortBy;
        }

        public override string this[int position] => sortByItems[position];

        public override int Count => sortByItems.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.listitem_countrycode, parent, false);
            TextView sortTextView = view.FindViewById<TextView>(Resource.Id.text1);
            sortTextView.Text = sortByItems[position];
            // The end drawable is set or cleared on every call, with 0 meaning none, so a recycled
            // view never keeps the tick from an earlier row.
            sortTextView.SetCompoundDrawablesWithIntrinsicBounds(0, 0, position == selectedSortBy ? Resource.Drawable.ic_tick_circle_green_24dp : 0, 0);
            return view;
        }
    }
}
