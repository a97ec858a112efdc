/*
 * Caches the ProgressBar of a loading row for a RecyclerView adapter.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace IxtaLia.ViewHolders
{
    public class ProgressViewHolder : RecyclerView.ViewHolder
    {
        public ProgressBar progressBar { get; set; }

        public ProgressViewHolder(View itemView) : base(itemView)
        {
            // FindViewById gives null if the inflated layout has no progress_box view.
            progressBar = itemView.FindViewById<ProgressBar>(Resource.Id.progress_box);
        }
    }
}
