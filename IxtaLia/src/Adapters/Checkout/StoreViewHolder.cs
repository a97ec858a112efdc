/*
 * Holds one store row's views, looked up once when the holder is created. It also holds the store
 * id, name and collection stock that the adapter writes on every bind. The row's tap handler reads
 * these, so it acts on the store currently shown.
 */
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using RalriLin.EntitiesV1.Stores;

namespace IxtaLia.Adapters.Checkout
{
    public class StoreViewHolder : RecyclerView.ViewHolder
    {
        #region Content
        public TextView tvStoreName
        {
            get; set;
        }
        public TextView tvStoreDistance
        {
            get; set;
        }
        public TextView tvCollectionAvailable
        {
            get; set;
        }
        public TextView tvCollectiontiming
        {
            get; set;
        }
        public RelativeLayout rlParentLayout
        {
            get; set;
        }
        /// <summary>
        /// Rewritten on each bind; the tap handler reads these values rather than the adapter's
        /// list.
        /// </summary>
        public int storeId
        {
            get; set;
        }
        public string storeName
        {
            get; set;
        }
        public CollectionStock[] CollectionStock
        {
            get; set;
        }
        #endregion Content

        #region Constructor
        /// <summary>
        /// A view id missing from the inflated layout leaves its property null.
        /// </summary>
        public StoreViewHolder(Android.Views.View itemView) : base(itemView)
        {
            tvStoreName = itemView.FindViewById<TextView>(Resource.Id.tvStoreName);
            tvStoreDistance = itemView.FindViewById<TextView>(Resource.Id.tvDistance);
            tvCollectionAvailable = itemView.FindViewById<TextView>(Resource.Id.tvCollectionAvailable);
            tvCollectiontiming = itemView.FindViewById<TextView>(Resource.Id.tvTiming);
            rlParentLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.store_parent_layout);
        }
        #endregion Content
    }
}
