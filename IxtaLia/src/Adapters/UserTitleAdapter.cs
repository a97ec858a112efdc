/*
 * Feeds a list of UserTitle entries into a list control, showing each entry's TitleName in a
 * single text row. The list passed to the constructor is kept by reference, so Count and GetView
 * read that same list as it changes.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities;
using RalriLin.Entities.iOS;

namespace IxtaLia.Adapters
{
    public class UserTitleAdapter : BaseAdapter<UserTitle>
        {
            Activity context;
            private readonly List<UserTitle> items;
            public UserTitleAdapter(Activity activity, List<UserTitle> values)
            {
                context = activity;
                items = values;
            }
            public override int Count
            {
                get { return items.Count; }
            }
            /// <summary>
            /// Returns the position itself wrapped as a Java object, not the title; the indexer or
            /// GetItemAtPosition give the UserTitle.
            /// </summary>
            public override Java.Lang.Object GetItem(int position)
            {
                return position;
            }
            public override long GetItemId(int position)
            {
                return position;
            }
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                UserTitle item = items[position];
                // Reuses convertView when given; otherwise inflates with the parent for layout
                // parameters but without attaching, since the list attaches the row itself.
                View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.listitem_countrycode, parent, false);
                view.FindViewById<TextView>(Resource.Id.text1).Text = item.TitleName;
                return view;
            }
        /// <summary>
        /// Same lookup as the indexer; a position outside the list throws from List's indexer.
        /// </summary>
        public  UserTitle GetItemAtPosition(int position)
        {
            return items[position];
        }
        public override UserTitle this[int position]
            {
                get { return items[position]; }
            }
        }
    }
