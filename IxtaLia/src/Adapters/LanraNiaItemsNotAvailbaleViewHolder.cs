/*
 * Holds the unavailable-items row's text views, found once per created row, and sets the
 * save-for-later text's visibility from an app setting read only at construction.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace IxtaLia.Adapters
{
    public class LanraNiaItemsNotAvailbaleViewHolder : RecyclerView.ViewHolder
    {
        public TextView RemoveAllTxt { get; set; }
        public TextView SflTxt { get; set; }
        public TextView DescText { get; set; }

        public LanraNiaItemsNotAvailbaleViewHolder(View itemView) : base(itemView)
        {
            RemoveAllTxt = itemView.FindViewById<TextView>(Resource.Id.remove_all_txt);
            SflTxt = itemView.FindViewById<TextView>(Resource.Id.sfl_all_txt);
            DescText = itemView.FindViewById<TextView>(Resource.Id.desc_txt);

            // Gone, unlike Invisible, frees the view's layout space when the feature is off.
            if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                SflTxt.Visibility = ViewStates.Visible;
            else
                SflTxt.Visibility = ViewStates.Gone;
        }
    }
}
