/*
 * Backs a filter screen's list of checkable attribute values, such as stores or categories, and
 * applies the selection rules when a checkbox is tapped. The adapter keeps two lists: items holds
 * the rows currently shown, which may be a filtered subset, and actualItems is the full list,
 * shared by reference with the caller, on which selection flags are read and written. GetView
 * binds each row's checkbox from an item's IsAttributeChecked flag. A tap updates flags in
 * actualItems, asks the activity to refresh its apply button, and calls NotifyDataSetChanged so
 * every visible checkbox is rebound from the flags.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities.ProductListing;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Models;
using Java.Lang;
using System.Collections.Generic;
using System.Linq;

namespace IxtaLia.Adapters.ProductListing
{
    public class ProductListFilterValuesAdapter : BaseAdapter<AttributeValue>
    {
        /// <summary>
        /// Rows currently displayed; the indexer, Count and GetView all read from this list, so it
        /// may hold only a filtered subset.
        /// </summary>
        private List<AttributeValue> items;
        /// <summary>
        /// Full set of values; the click handler looks items up here by AttributeID and treats
        /// index 0 as the default entry, so the list must be non-empty when a click arrives.
        /// </summary>
        private List<AttributeValue> actualItems;
        private readonly ProductListFilterValuesActivity context;
        private readonly EnumFilterValuesActivityTypes enumFilterValuesActivity;

        public ProductListFilterValuesAdapter(ProductListFilterValuesActivity context,
            List<AttributeValue> actualItems, EnumFilterValuesActivityTypes enumFilterValuesActivity)
        {
            this.context = context;
            // Stored by reference, so flag changes made in the click handler are visible to
            // whoever passed the list in.
            this.actualItems = actualItems;
            this.enumFilterValuesActivity = enumFilterValuesActivity;
            items = new List<AttributeValue>();
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override AttributeValue this[int position] => items[position];
        public override int Count => items.Count;
        
        public void ClearData()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Appends to items without clearing, so callers use ClearData first to replace the rows.
        /// When filteredData is given, only items grows and actualItems keeps every value for the
        /// selection rules; with only actualData, each value goes into both lists.
        /// </summary>
        public void FeedData(IEnumerable<AttributeValue> actualData, IEnumerable<AttributeValue> filteredData)
        {
            if (filteredData != null)
            {
                foreach (var item in filteredData)
                {
                    items.Add(item);
                }
            }
            else if (actualData != null)
                {

                foreach (var item in actualData)
                {
                    actualItems.Add(item);
                    items.Add(item);
                }
            }
                
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ProductListFilterValuesAdapterViewHolder holder = null;
            var view = convertView;
            var item = items[position];

            if (view != null)
                holder = view.Tag as ProductListFilterValuesAdapterViewHolder;

            if (holder == null)
            {
                holder = new ProductListFilterValuesAdapterViewHolder();
                view = context.LayoutInflater.Inflate(Resource.Layout.list_item_filtering_attributes, null);
                holder.AttributeValueCheckBox = view.FindViewById<CheckBox>(Resource.Id.filterAttribueValueCheckBox);
                view.Tag = holder;
            }

            // Row state is taken from the model on every bind, so a recycled view never keeps a
            // stale check mark.
            holder.AttributeValueCheckBox.Text = item.AttributeValueName;
            holder.AttributeValueCheckBox.Checked = item.IsAttributeChecked;
            // The holder keeps the bound item's ID because the click handler below is attached
            // once per view and must find whichever item that view shows now.
            holder.AttributeID = item.AttributeID;
            
            // The guard stops handlers piling up when convertView is reused; the captured holder
            // is the same object the view's Tag points to.
            if (!holder.AttributeValueCheckBox.HasOnClickListeners)
            {
                holder.AttributeValueCheckBox.Click +=
                    delegate (object sender, System.EventArgs e) { OnAttributeValueCheckBoxClick(sender, e, holder); };
            }

            return view;
        }
        private void OnAttributeValueCheckBoxClick(object sender, System.EventArgs e, ProductListFilterValuesAdapterViewHolder holder)
        {
            // Looks the item up by ID rather than by position, so it works when items is a
            // filtered subset; the first match wins if IDs repeat.
            var clickedItem = actualItems.FirstOrDefault(item => item.AttributeID == holder.AttributeID);

            // For store and category lists, the first item excludes all other selections
            if (enumFilterValuesActivity == EnumFilterValuesActivityTypes.StoreActivity ||
                enumFilterValuesActivity == EnumFilterValuesActivityTypes.CategoryActivity)
            {
                // The default "all" entry is identified by ID, 1 for categories and -1 for stores,
                // and is expected at actualItems[0].
                var defaultID = 1;
                if (enumFilterValuesActivity == EnumFilterValuesActivityTypes.StoreActivity)
                {
                    defaultID = -1;
                }

                if (holder.AttributeID != defaultID)
                {
                    if (clickedItem.IsAttributeChecked)
                    {
                        clickedItem.IsAttributeChecked = false;

                        // Unchecking the last selected value falls back to the default entry, so
                        // the list is never left with nothing selected.
                        var checkedItemExists = actualItems.FirstOrDefault(item => item.IsAttributeChecked);
                        if (checkedItemExists == null)
                        {
                            actualItems[0].IsAttributeChecked = true;
                        }

                    }
                    else
                    {
                        //Limit the number of selectable stores
                        if (actualItems[0].AttributeValueName == Common.GetStringResource(context, Resource.String.label_all_stores))
                        {
                            // Counts every checked value in actualItems, not only visible rows; if
                            // the limit were 3 and three stores were already checked, the tap is
                            // undone on the checkbox itself and the method returns before the
                            // apply button or list refresh.
                            if (actualItems.Where(markedItem => markedItem.IsAttributeChecked).ToList().Count >= IxtaLialication.Current.AppSettings.StoreSelectionLimitOnFilter)
                            {
                                holder.AttributeValueCheckBox.Checked = false;
                                Common.ShowToast(context, Common.GetStringResource(context, Resource.String.msg_storeselectionLimitFilter), ToastLength.Long);
                                return;
                            }
                        }

                        clickedItem.IsAttributeChecked = true;
                        // Choosing a specific value clears the default entry, keeping the two
                        // mutually exclusive.
                        actualItems[0].IsAttributeChecked = false;
                    }
                }
                else
                {
                    // Tapping the default clears any specific selections, then the default is
                    // checked again even if it was already on, so it cannot be toggled off.
                    var isAnyCheckedExists = actualItems.FirstOrDefault(item => item.IsAttributeChecked && item != null && item.AttributeID != defaultID);
                    if (isAnyCheckedExists != null)
                    {
                        foreach (var item in actualItems)
                        {
                            item.IsAttributeChecked = false;
                        }
                    }

                    actualItems[0].IsAttributeChecked = true;
                }
            }
            else
            {
              // Other list types use a plain multi-select toggle with no default entry or limit.
              clickedItem.IsAttributeChecked = !clickedItem.IsAttributeChecked;
            }
            
          
            context?.UpdateApplyButtonText();

            // Rebinds visible rows so checkboxes reflect flags changed on other items, such as the
            // one at index 0.
            NotifyDataSetChanged();
        }
    }
    class ProductListFilterValuesAdapterViewHolder : Java.Lang.Object
    {
        public CheckBox AttributeValueCheckBox { get; set; }
        public int AttributeID { get; set; }
    }
}
