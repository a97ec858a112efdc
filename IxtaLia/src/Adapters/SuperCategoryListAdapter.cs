using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using RalriLin.Entities;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// The drawer's top level: one row per super-category, in the row layout of the sub-menu's
    /// product lines. MenuDrawerFragement opens the sub-menu for the tapped position.
    /// </summary>
    public class SuperCategoryListAdapter : BaseAdapter<SuperCategory>
    {
        readonly Activity context;
        readonly List<SuperCategory> superCategories;

        public SuperCategoryListAdapter(Activity context, List<SuperCategory> superCategories)
        {
            this.context = context;
            this.superCategories = superCategories;
        }

        public override SuperCategory this[int position] => superCategories[position];

        public override int Count => superCategories.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ParentListItem, null);
            view.FindViewById<TextView>(Resource.Id.lbListHeader).Text = superCategories[position].SuperCatFriendlyName;
            return view;
        }
    }
}
