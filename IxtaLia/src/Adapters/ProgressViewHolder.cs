using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// Row holder for the loading spinner; progressBar is null if the layout lacks progressBarId.
    /// </summary>
    public class ProgressViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        /// <summary>
        /// Gets or sets the progress bar.
        /// </summary>
        /// <value>
        /// The progress bar.
        /// </value>
        public ProgressBar progressBar { get; set; }

        public ProgressViewHolder(View itemView) : base(itemView)
        {
            progressBar = itemView.FindViewById<ProgressBar>(Resource.Id.progressBarId);
        }
    }
}
