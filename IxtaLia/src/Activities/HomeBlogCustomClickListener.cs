using Android.Content;
using Android.Views;
using IxtaLia.Activities.Content;
using IxtaLia.Helpers;
using RalriLin.EntitiesV1.Content;

namespace IxtaLia.Activities
{
    /// <summary>
    /// Opens a blog post from its teaser on the home screen, with the extras BlogActivity gives
    /// the detail screen.
    /// </summary>
    public class HomeBlogCustomClickListener : Java.Lang.Object, View.IOnClickListener
    {
        readonly BlogFeed blogData;
        readonly HomeActivity activity;

        public HomeBlogCustomClickListener(BlogFeed blogData, HomeActivity activity)
        {
            this.blogData = blogData;
            this.activity = activity;
        }

        public void OnClick(View v)
        {
            var intent = new Intent(activity, typeof(BlogDetailActivity));
            intent.PutExtra("blogId", blogData.Id);
            intent.PutExtra("blogDate", Common.StripTimeComponent(blogData.PublishedDate));
            activity.StartActivity(intent);
        }
    }
}
