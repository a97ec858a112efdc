/*
 * Feeds an ExpandableListView in which each group is a product line and each child is a category
 * in that line's CategoryList. Both the group and child views reuse a recycled view when one is
 * given and otherwise inflate a new one. Expanding a group collapses every other group, so at most
 * one is open at a time. Items are reached only by position: GetGroup and GetChild return null,
 * and ids are the positions themselves.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Square.Picasso;
using System.Collections.Generic;

namespace IxtaLia
{
    public class SubCategoryListAdapter : BaseExpandableListAdapter
    {
        private Activity context;
        List<RalriLin.Entities.ProductLine> subCategories;

        public SubCategoryListAdapter(Activity activityContext, List<RalriLin.Entities.ProductLine> objSubCategories)
        {
            this.context = activityContext;
            subCategories = objSubCategories;
        }

        /// <summary>
        /// Both branches set the typeface, the colour and the indicator icon, so a recycled header
        /// never keeps the look of its previous state. When expanded, the header is bold and black
        /// with the "less" icon. When collapsed, it is normal weight and grey with the "more" icon.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.ParentListItem, null);
            }

            view.FindViewById<TextView>(Resource.Id.lbListHeader).Text = subCategories[groupPosition].ProductLineName;

            if (isExpanded)
            {
                view.FindViewById<TextView>(Resource.Id.lbListHeader).SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
                view.FindViewById<TextView>(Resource.Id.lbListHeader).SetTextColor(Android.Graphics.Color.Black);
                view.FindViewById<ImageView>(Resource.Id.imgIndicator).SetImageResource(Resource.Drawable.ic_expand_less_black);
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.lbListHeader).SetTextColor(Android.Graphics.Color.ParseColor("#666666"));
                view.FindViewById<TextView>(Resource.Id.lbListHeader).SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
                view.FindViewById<ImageView>(Resource.Id.imgIndicator).SetImageResource(Resource.Drawable.ic_expand_more_black);
            }

            return view;
        }

        /// <summary>
        /// The list is found by id on the activity, not passed in, so the activity's layout must
        /// hold an ExpandableListView with id list. For example, with three groups and group 1
        /// expanded, groups 0 and 2 are collapsed, and then group 1 is checked and selected.
        /// </summary>
        public override void OnGroupExpanded(int groupPosition)
        {
            ExpandableListView listView = context.FindViewById<ExpandableListView>(Resource.Id.list);
            int groupCount = this.GroupCount;
            for (int i = 0; i < groupCount; i++)
            {
                if (i != groupPosition)
                    listView.CollapseGroup(i);
            }

            listView.SetItemChecked(groupPosition, true);
            listView.SetSelectedGroup(groupPosition);
        }

        /// <summary>
        /// Reads the child straight from the product line's CategoryList by position and shows only
        /// its CategoryFriendlyName.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild,
            View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.ChildListItem, null);
            }

            var subCategory = subCategories[groupPosition].CategoryList[childPosition];


            view.FindViewById<TextView>(Resource.Id.lblListItem).Text = subCategory.CategoryFriendlyName;

            return view;
        }

        /// <summary>
        /// Requires every product line to have a non-null CategoryList. A null one would throw
        /// here.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
           
                return subCategories[groupPosition].CategoryList.Count;
         
        }

        public override int GroupCount => subCategories.Count;



        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// Ids are positions, so they stay stable only while the list's order and size do not
        /// change.
        /// </summary>
        public override bool HasStableIds => true;
    }
}
