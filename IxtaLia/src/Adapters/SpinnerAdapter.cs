/*
 * Binds a list of SpinnerValue entries to a spinner and shows each entry's Name in a row inflated
 * from spinner_list, reusing the view Android passes back when there is one.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace IxtaLia.Adapters
{
    public class SpinnerAdapter : BaseAdapter<SpinnerValue>
    {
        private Activity context = null;
        private readonly List<SpinnerValue> items;

        public SpinnerAdapter(Activity activity, List<SpinnerValue> values)
        {
            context = activity;
            items = values;
        }
        public override int Count => items.Count;

        /// <summary>
        /// This returns the position wrapped as a Java object, not the SpinnerValue; use the
        /// indexer or GetItemAtPosition to get the entry itself.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            SpinnerValue spinnervalue = items[position];

            if (view == null)
            {
                // Inflating against parent with attachToRoot false applies the parent's layout
                // parameters without adding the view, which the spinner does itself.
                view = context.LayoutInflater.Inflate(Resource.Layout.spinner_list, parent, false);
            }
            TextView name = view.FindViewById<TextView>(Resource.Id.nameTextView);
            name.Text = spinnervalue.Name;

            return view;
        }

        public override SpinnerValue this[int position] =>  items[position];
        public SpinnerValue GetItemAtPosition(int position)
        {
            return items[position];
        }
    }
}
