/*
 * Binds a list of press items to list rows. Each row shows a title, a date with its time part
 * removed, the content with its tags stripped, and a thumbnail. GetView reuses a recycled row when
 * its Tag holds a PressFeedViewHolder, and otherwise inflates a new row and caches its child views
 * in a new holder. The adapter keeps the caller's list itself, so after the caller changes that
 * list, FeedData must be called to redraw.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using Java.Lang;
using RalriLin.EntitiesV1.Content;
using Square.Picasso;
using IxtaLia.Helpers;
using Android.Graphics;
using RalriLin.EntitiesV1;

namespace IxtaLia.Activities.Content
{
    public class PressFeedAdapter : BaseAdapter<PressFeed>
    {
        List<PressFeed> _PressFeeds;
        Activity _context;

        public PressFeedAdapter(Activity activityContext, List<PressFeed> objPressFeeds)
        {
            this._PressFeeds = objPressFeeds;
            this._context = activityContext;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Only signals that the data changed. It does not replace _PressFeeds.
        /// </summary>
        public void FeedData()
        {
            this.NotifyDataSetChanged();
        }

        public override PressFeed this[int position]
        {
            get { return _PressFeeds[position]; }
        }

        /// <summary>
        /// A null list counts as zero rows. The indexer and GetView index the list directly, so
        /// they rely on that count to stay in range.
        /// </summary>
        public override int Count
        {
            get
            {
                return _PressFeeds != null ? _PressFeeds.Count : 0;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            PressFeedViewHolder holder = null;
            View view = convertView;

            PressFeed pressItem = _PressFeeds[position];

            // A recycled view whose Tag is not a PressFeedViewHolder leaves holder null, so a
            // fresh row is inflated instead of reusing it.
            if (view != null)
                holder = view.Tag as PressFeedViewHolder;

            if (holder == null)
            {
                holder = new PressFeedViewHolder();

                view = this._context.LayoutInflater.Inflate(Resource.Layout.PressFeedItem, null);
                holder.Title = view.FindViewById<TextView>(Resource.Id.txtPressTitle);
                holder.Date = view.FindViewById<TextView>(Resource.Id.txtPressDate);
                holder.Description = view.FindViewById<TextView>(Resource.Id.txtPressContent);
                holder.Image = view.FindViewById<ImageView>(Resource.Id.image);
                view.Tag = holder;

            }

            // Every bound field is set on each call, so a recycled row never keeps text from the
            // item it showed before.
            holder.Title.SetText(pressItem.Title, TextView.BufferType.Normal);
            holder.Date.SetText(Common.StripTimeComponent(pressItem.PublishedDate), TextView.BufferType.Normal);
            holder.Description.SetText(Common.StripTagsRegex(pressItem.Content), TextView.BufferType.Normal);

            // Only the first thumbnail URL is used. With a null or empty thumbnail list, a fixed
            // default press image is loaded instead. Both branches pass the same two drawables and
            // the same final argument to ImageLoad.
            if (pressItem.Thumbnail != null && pressItem.Thumbnail.Count > 0)
            {
                string imageUrl = pressItem.Thumbnail[0]; ;
              ImageLoadHelper.GetInstance().ImageLoad(imageUrl, Resource.Drawable.ic_launcher_background, Resource.Drawable.no_image_holder, holder.Image, 2);

            }
            else
            {
                string imageUrl = "https://uk.m.uat.shop.example/images/DefaultPress.jpg";
              ImageLoadHelper.GetInstance().ImageLoad(imageUrl, Resource.Drawable.ic_launcher_background, Resource.Drawable.no_image_holder, holder.Image, 2);
            }

            return view;
        }


    }

    /// <summary>
    /// Caches one row's child views. It is stored as the row's Tag, which is why it derives from
    /// Java.Lang.Object.
    /// </summary>
    public class PressFeedViewHolder : Java.Lang.Object
    {
        public string title { get; set; }
        public string description { get; set; }

        public TextView Title { get; set; }
        public TextView Date { get; set; }
        public TextView Description { get; set; }
        public ImageView Image { get; set; }


    }



}
