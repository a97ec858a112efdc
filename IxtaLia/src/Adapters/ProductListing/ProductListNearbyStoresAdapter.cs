/*
 * Shows the stores picked on the product filter screen, one row per store with its name and a
 * remove icon. FeedData appends stores and ClearData empties the list, both notifying the list
 * view. Tapping a row's remove icon hands that row's store ID to the owning
 * ProductListFilterActivity and then asks it to refresh two tile backgrounds and a button state,
 * so removal and redrawing are left to the activity.
 */
using Android.Views;
using Android.Widget;
using IxtaLia.Activities.ProductListing;
using IxtaLia.Helpers;
using IxtaLia.Models;
using Java.Lang;
using System.Collections.Generic;
namespace IxtaLia.Adapters.ProductListing
{
    class ProductListNearbyStoresAdapter : BaseAdapter<NearestStore>
    {
        private readonly List<NearestStore> items;
        private readonly ProductListFilterActivity productListFilterActivity;

        public ProductListNearbyStoresAdapter(ProductListFilterActivity productListFilterActivity)
        {
            this.productListFilterActivity = productListFilterActivity;
            items = new List<NearestStore>();
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override NearestStore this[int position] => items[position];
        public override int Count => items.Count;

        public void ClearData()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Appends rather than replaces; to show a new set, call ClearData first or earlier stores
        /// stay in the list.
        /// </summary>
        public void FeedData(List<NearestStore> newData)
        {
            foreach (var item in newData)
            {
                items.Add(item);
            }
            NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
#pragma warning disable XA0005 // Casting a Java object to a .NET type by using Java.Lang.Object.As<>() or Java.Lang.Object.JavaCast<>() may be more efficient.
            // A recycled row is reused only if its Tag holds this adapter's holder; otherwise a
            // fresh row is inflated.
            ProductListNearbyStoresAdapterViewHolder holder = null;
            var view = convertView;
            var item = items[position];

            if (view != null)
                holder = view.Tag as ProductListNearbyStoresAdapterViewHolder;
#pragma warning restore XA0005 // Casting a Java object to a .NET type by using Java.Lang.Object.As<>() or Java.Lang.Object.JavaCast<>() may be more efficient.

            if (holder == null)
            {
                holder = new ProductListNearbyStoresAdapterViewHolder();
                view = productListFilterActivity.LayoutInflater.Inflate(Resource.Layout.list_item_store_selection, null);
                holder.PublicName = view.FindViewById<TextView>(Resource.Id.listItemStoreSelectionPublicName);
                holder.CancelItem = view.FindViewById<ImageView>(Resource.Id.removeSelectedStoreItemByUser);
                view.Tag = holder;
            }

            holder.PublicName.Text = item.StoreName;
            // The store ID is refreshed on each bind because the remove handler below is attached
            // once per view and reads the ID from the holder when tapped.
            holder.StoreID = item.StoreId;

            if (!holder.CancelItem.HasOnClickListeners)
            {
                holder.CancelItem.Click +=
                    delegate
                    {
                        // The activity first updates its selected-store data for this ID, then the
                        // tiles and button are redrawn from that updated state.
                        productListFilterActivity.UpdateSelectedStoresData(true, holder.StoreID);
                        productListFilterActivity.UpdateAvailableToBuyOnlineTileBackground();
                        productListFilterActivity.UpdateSelectedStoresTileBackground();
                        productListFilterActivity.ToogleButtonState();
                    };
            }

            return view;
        }
    }

    class ProductListNearbyStoresAdapterViewHolder : Java.Lang.Object
    {
        public TextView PublicName { get; set; }

        public ImageView CancelItem { get; set; }

        public int StoreID { get; set; }
    }
}
