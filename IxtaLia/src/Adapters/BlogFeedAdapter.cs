using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using IxtaLia.Helpers;
using RalriLin.EntitiesV1.Content;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// The blog feed, in the row layout of the press clippings. It holds BlogActivity's list
    /// itself: FeedData is called after later pages have been appended to it.
    /// </summary>
    public class BlogFeedAdapter : BaseAdapter<BlogFeed>
    {
        readonly Activity context;
        readonly List<BlogFeed> blogFeeds;

        public BlogFeedAdapter(Activity context, List<BlogFeed> blogFeeds)
        {
            this.context = context;
            this.blogFeeds = blogFeeds;
        }

        public void FeedData()
        {
            NotifyDataSetChanged();
        }

        public override BlogFeed this[int position] => blogFeeds[position];

        public override int Count => blogFeeds != null ? blogFeeds.Count : 0;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            BlogFeed blog = blogFeeds[position];
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.PressFeedItem, null);
            view.FindViewById<TextView>(Resource.Id.txtPressTitle).Text = blog.Title;
            view.FindViewById<TextView>(Resource.Id.txtPressDate).Text = Common.StripTimeComponent(blog.PublishedDate);
            view.FindViewById<TextView>(Resource.Id.txtPressContent).Visibility = ViewStates.Gone;

            // Posts without a picture get the default one, as on the home screen.
            string image = string.IsNullOrEmpty(blog.LargeImage) ? "https://images.shop.example/images/DefaultPress.jpg" : blog.LargeImage;
            ImageLoadHelper.GetInstance().ImageLoad(image, Resource.Drawable.image_load_faild_placeholder, Resource.Drawable.loading_placeholder, view.FindViewById<ImageView>(Resource.Id.image), 2);
            return view;
        }
    }
}
