/*
 * Shows predictive search items, each row with its name and category. The adapter keeps the
 * ObservableCollection it is given by reference, so the caller and this adapter always see the
 * same items at the same positions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.App;
using Android.Views;
using Android.Widget;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// Predictive search suggestions. It shows the caller's collection itself, so SearchActivity's
    /// item click indexes the same rows.
    /// </summary>
    public class SuggestAdapter : BaseAdapter<PredictiveSearchItem>
    {
        readonly Activity context;
        readonly ObservableCollection<PredictiveSearchItem> items;

        public SuggestAdapter(Activity context, ObservableCollection<PredictiveSearchItem> items)
        {
            this.context = context;
            this.items = items;
        }

        public void FeedData(List<PredictiveSearchItem> newItems)
        {
            foreach (var item in newItems)
            {
                items.Add(item);
            }
        }

        public void ClearData()
        {
            // Clears the caller's collection as well, since it is the same object.
            items.Clear();
            NotifyDataSetChanged();
        }

        public override PredictiveSearchItem this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row view is reused as is; both texts are overwritten on each call, so
            // nothing from its earlier item remains.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.search_suggest_row, parent, false);
            view.FindViewById<TextView>(Resource.Id.txtSuggestName).Text = items[position].Name;
            view.FindViewById<TextView>(Resource.Id.txtSuggestCategory).Text = items[position].CategoryName;
            return view;
        }
    }
}
