/*
 * Shows address choices in a list, one styled line of text for each choice. PCAAdapter reads the
 * caller's list directly, replaces all of its contents on FeedData, and reuses rows through a
 * PCAViewHolder kept in each view's Tag. Each row's text is built as HTML, and its style depends
 * on whether the choice's Next value is "Find".
 */
using Android.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using RalriLin;
using System.Collections.Generic;
using static Android.Widget.TextView;

namespace IxtaLia.Adapters
{
    public class PCAAdapter : BaseAdapter<PCAAddressChoice>
    {
        /// <summary>
        /// This field is public and holds the caller's list by reference, so Count and GetView see
        /// direct edits; call NotifyDataSetChanged after making them.
        /// </summary>
        public List<PCAAddressChoice> items;
        private readonly Activity context;

        public PCAAdapter(Activity context, List<PCAAddressChoice> items) : base()
        {
            this.context = context;
            this.items = items;
        }
        public override long GetItemId(int position)
        {
            return position;

        }
        public override PCAAddressChoice this[int position]
        {
            get { return this.items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }

        public void ClearData()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// This replaces the contents rather than appending: the list is cleared first, so feeding
        /// three choices leaves exactly three rows.
        /// </summary>
        public void FeedData(IEnumerable<PCAAddressChoice> newData)
        {
            items.Clear();
            foreach (PCAAddressChoice addressChoice in newData)
            {
                items.Add(addressChoice);
            }

            NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            PCAViewHolder addressViewHolder = null;
            View view = convertView;

            var addressChoice = items[position];

            if (view != null)
            {
                addressViewHolder = view.Tag as PCAViewHolder;
            }

            if (addressViewHolder == null)
            {
                addressViewHolder = new PCAViewHolder();
                view = context.LayoutInflater.Inflate(Resource.Layout.pca_list_item, null);

                addressViewHolder.Name = view.FindViewById<TextView>(Resource.Id.nameText);

                view.Tag = addressViewHolder;
            }

            Java.Lang.ICharSequence objFromHtml;
            // When Next is "Find", the row shows Text followed by Description in italics, so Text
            // "North" with Description "4 results" becomes North <i>4 results</i>. Any other
            // choice shows only Text, in bold.
            if (addressChoice.Next == "Find")
            {
                objFromHtml =  Html.FromHtml(addressChoice.Text + " <i>" + addressChoice.Description + "</i>");
            }
            else
            {
                objFromHtml = Html.FromHtml("<b>" + addressChoice.Text + "</b>");
            }
            addressViewHolder.Name.SetText(objFromHtml, Android.Widget.TextView.BufferType.Normal);
            
            return view;
        }
    }
    public class PCAViewHolder : Java.Lang.Object
    {
        public TextView Name { get; set; }
    }
}
