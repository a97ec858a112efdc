/*
 * Shows stores in the order they were added, with some positions marked as region headers. addItem
 * appends a store row. addSectionHeaderItem also appends a store, but records its index in
 * sectionHeaders, so that entry draws its RegionName as a header instead of a store row.
 * GetItemViewType reads that set. Because ViewTypeCount is two, the list only ever hands GetView a
 * recycled view of the same type.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// The store list grouped by region: a header row (the region) wherever the caller adds a
    /// section, then the store rows. Callers keep their own list in step row for row, so a tapped
    /// position indexes it. The stores are the data layer's.
    /// </summary>
    public class AvailableStoresAdapter : BaseAdapter<RalriLin.EntitiesV1.Store>
    {
        const int TypeItem = 0;
        const int TypeSeparator = 1;

        readonly Activity context;
        readonly List<RalriLin.EntitiesV1.Store> stores = new List<RalriLin.EntitiesV1.Store>();
        /// <summary>
        /// Holds indices into stores, not into a separate list, because a header takes a position
        /// of its own. With one header and two stores, the rows are 0 header, 1 store and 2 store.
        /// </summary>
        readonly HashSet<int> sectionHeaders = new HashSet<int>();

        public AvailableStoresAdapter(Activity context)
        {
            this.context = context;
        }

        public void addItem(RalriLin.EntitiesV1.Store store)
        {
            stores.Add(store);
            NotifyDataSetChanged();
        }

        public void addSectionHeaderItem(RalriLin.EntitiesV1.Store store)
        {
            stores.Add(store);
            // Count minus one is the index the Add just used; for example, the third entry is
            // recorded as 2.
            sectionHeaders.Add(stores.Count - 1);
            NotifyDataSetChanged();
        }

        public void ClearData()
        {
            stores.Clear();
            // Both collections are cleared together, so no stale header index can mark a row added
            // later.
            sectionHeaders.Clear();
            NotifyDataSetChanged();
        }

        public override RalriLin.EntitiesV1.Store this[int position] => stores[position];

        public override int Count => stores.Count;

        public override int ViewTypeCount => 2;

        public override int GetItemViewType(int position)
        {
            return sectionHeaders.Contains(position) ? TypeSeparator : TypeItem;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (GetItemViewType(position) == TypeSeparator)
            {
                View header = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.store_section_header_row, parent, false);
                header.FindViewById<TextView>(Resource.Id.txtRegionName).Text = stores[position].RegionName;
                return header;
            }

            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.store_list_row, parent, false);
            view.FindViewById<TextView>(Resource.Id.txtStoreName).Text = stores[position].StoreName;
            return view;
        }
    }
}
