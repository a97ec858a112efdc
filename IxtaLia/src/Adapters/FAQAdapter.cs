/*
 * A RecyclerView adapter for a list of collapsible rows. Each row has a title, a detail text and a
 * divider view, and the detail and divider show only while the data item is expanded. An icon
 * switches between a plus and a minus drawable. Tapping the icon flips the item's flag and rebinds
 * that one row, so each row's look always comes from its data item. FeedData and ClearData change
 * the list held by the adapter and then refresh the whole view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Helpers;
using Java.Lang;

namespace IxtaLia.Adapters
{
    class FAQAdapter : RecyclerView.Adapter
    {
        private readonly Activity activity;
        private List<FAQData> FAQItems;


        public FAQAdapter(Activity activity, List<FAQData> FAQItems)
        {
            this.FAQItems = FAQItems;
            this.activity = activity;
        }

        public override int ItemCount => FAQItems.Count();

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as FAQViewHolder;

            vh.faqName.Text = FAQItems[position].FAQId;
            vh.faqDetails.Text = FAQItems[position].FAQDetail;
            // The holder keeps its row index so the shared click handler can find the data item
            // behind a tapped icon.
            vh.position = position;

            var expanded = FAQItems.ElementAt(position).expanded;

            vh.faqDetails.Visibility = expanded ? ViewStates.Visible : ViewStates.Gone;

            vh.view1.Visibility = expanded ? ViewStates.Visible : ViewStates.Gone;


            if (FAQItems.ElementAt(position).IsExpanded())
            {
                vh.headerImage.SetImageResource(Resource.Drawable.ic_minus);
            }
            else
            {
                vh.headerImage.SetImageResource(Resource.Drawable.ic_add);
            }
            // The Tag lets the handler get this holder back from the sender. Removing the handler
            // before adding it keeps one subscription per view, because a recycled holder is bound
            // many times.
            vh.headerImage.Tag = vh;
            vh.headerImage.Click -= OnHeaderImageClick;
            vh.headerImage.Click += OnHeaderImageClick;
        }

        private void OnHeaderImageClick(object sender, EventArgs e)
        {
            var vh = (FAQViewHolder)((View)sender).Tag;
            var faq = FAQItems.ElementAt(vh.position);
            faq.SetExpanded(!faq.IsExpanded());

            // Rebinding runs OnBindViewHolder for this row, which applies the new visibility and
            // icon.
            NotifyItemChanged(vh.position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new FAQViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.sell_item_faq_row, parent, false));
        }

        public void FeedData(IEnumerable<FAQData> faqItems)
        {
            // This is the same list object the constructor received, so the caller's list is
            // emptied and refilled too.
            FAQItems.Clear();
            foreach (var faqItem in faqItems.ToList())
            {
                FAQItems.Add(faqItem);
            }
            NotifyDataSetChanged();
        }

        public void ClearData()
        {
            FAQItems.Clear();
            NotifyDataSetChanged();
        }
    }

    public class FAQViewHolder : RecyclerView.ViewHolder
    {
        public TextView faqName { get; set; }
        public ImageView headerImage { get; set; }
        public TextView faqDetails { get; set; }
        public View view1 { get; set; }
        public int position { get; set; }

        public FAQViewHolder(View itemView) : base(itemView)
        {
            faqName = itemView.FindViewById<TextView>(Resource.Id.row_faqNameTV);
            headerImage = itemView.FindViewById<ImageView>(Resource.Id.headerImage);
            faqDetails = itemView.FindViewById<TextView>(Resource.Id.row_faqDetailsTV);
            view1 = itemView.FindViewById<View>(Resource.Id.view1);
        }
    }
}
