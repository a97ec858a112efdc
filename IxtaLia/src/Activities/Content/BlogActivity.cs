/*
 * Shows a paged list of blog posts and opens a post's detail screen when one is tapped. OnCreate
 * fetches the first page through GetBlogFeed, which passes each successful page to
 * SetupListAdapter. The first page creates the adapter over tempBlogFeeds and registers the
 * activity as a scroll listener, and later pages are appended to that same list. OnScrollChanged
 * asks for the next offset when the last row comes into view, and loadMoreItems gates it so
 * requests neither overlap nor go past the end. Failures show an indefinite Snackbar whose Retry
 * action requests the last requested page number again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Widget;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using RalriLin.EntitiesV1.Content;
using RalriLin.Messages.Content;
using RalriLin.RepositoriesV1.Content;
using Google.Android.Material.Snackbar;
using Android.Content;
using Android.Views;

namespace IxtaLia.Activities.Content
{
    /// <summary>
    /// SingleTask keeps one instance in its task, so launching it again reuses that instance and
    /// OnCreate does not run again to refetch the feed.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class BlogActivity : BaseActivity, ViewTreeObserver.IOnScrollChangedListener
    {
        List<BlogFeed> blogFeeds;
        /// <summary>
        /// Accumulated rows behind the adapter; item clicks and the next page offset both read it,
        /// so it must hold every row shown, in list order.
        /// </summary>
        List<BlogFeed> tempBlogFeeds;
        BlogFeedData blogFeedData;

        TextView subTitleTextView;
        ProgressBar pbrBlogFeedProgress;
        ListView lvBlogFeeds;
        BlogFeedAdapter adapter;
        TextView noDataText;

        /// <summary>
        /// Rows requested per call; a page shorter than this ends paging in SetupListAdapter.
        /// </summary>
        int pageCount = 10;
        /// <summary>
        /// Offset of the first row to request, not a page index; it starts at 1, and RetryAction
        /// reuses whatever value was last requested.
        /// </summary>
        int startPageNumber = 1;
        bool loadMoreItems = true;

        protected override int layoutResource => Resource.Layout.activity_blog;
        protected override string screenName => "Blog Screen";

        /// <summary>
        /// FindControls must run first because SetupActivity and GetBlogFeed both use the views it
        /// looks up.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            FindControls();
            SetupActivity();

            await GetBlogFeed(startPageNumber);
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (lvBlogFeeds != null)
            {
                // The handler is attached on resume and detached on pause, so it is registered
                // once while the screen is visible and does not stack up on each return.
                lvBlogFeeds.ItemClick += OnBlogListItemClick;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (lvBlogFeeds != null)
            {
                lvBlogFeeds.ItemClick -= OnBlogListItemClick;
            }
        }

        #region Helper Methods

        /// <summary>
        /// Find controls
        /// </summary>
        private void FindControls()
        {
            subTitleTextView = FindViewById<TextView>(Resource.Id.id_title_text);
            blogFeeds = new List<BlogFeed>();
            noDataText = FindViewById<TextView>(Resource.Id.id_nodata_text);
            pbrBlogFeedProgress = FindViewById<ProgressBar>(Resource.Id.id_progress_bar);
            lvBlogFeeds = FindViewById<ListView>(Resource.Id.id_list_view);
        }

        /// <summary>
        /// Setup activity by initializing actionbar,Setting header text
        /// </summary>
        private void SetupActivity()
        {
            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.str_heading_blog);
            noDataText.Visibility = ViewStates.Gone;
        }

        private void OnBlogListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The click position indexes straight into tempBlogFeeds, so the adapter rows must
            // stay in the same order as that list.
            var blog = tempBlogFeeds[e.Position];

            Intent intent = new Intent(this, typeof(BlogDetailActivity));
            intent.PutExtra("blogId", blog.Id);

            // The detail screen receives the date as ready-made text and shows it as given.
            string blogDate = Common.StripTimeComponent(blog.PublishedDate);
            intent.PutExtra("blogDate", blogDate);
            StartActivity(intent);
        }

        /// <summary>
        /// Get blog feed
        /// </summary>
        /// <param name="getPageNumber"></param>
        /// <returns></returns>
        private async Task GetBlogFeed(int getPageNumber)
        {
            try
            {
                pbrBlogFeedProgress.Visibility = ViewStates.Visible;

                // Each fetch replaces blogFeeds instead of extending it, so it holds only the
                // latest page until SetupListAdapter copies the rows.
                blogFeedData = await ContentRepository.GetBlogFeeds(getPageNumber, pageCount);
                blogFeeds = blogFeedData.Posts;
                // On an empty page the no-data text is shown and SetupListAdapter is skipped, so
                // loadMoreItems keeps whatever value it had; the finally block still hides the
                // progress bar.
                if (blogFeeds.Count == 0)
                {
                    noDataText.Visibility = ViewStates.Visible;
                    return;
                }

                SetupListAdapter();
            }
            catch (ApplicationException appException)
            {
                // The ApplicationException message is shown to the user as it is.
                Snackbar.Make(subTitleTextView, appException.Message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.str_retry), (action) => RetryAction()).Show();
            }
            catch (WebException)
            {
                string errorSubtitle = "";

                // The WebException text depends on connectivity: str_network_error_1 when the
                // device is online, str_network_error when it is not.
                if (await Common.IsConnectedToInternet() == true)
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.str_network_error_1);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.str_network_error);
                }

                // As on other failures, loadMoreItems stays false, so the failed page loads again
                // only through Retry.
                loadMoreItems = false;
                Snackbar.Make(subTitleTextView, errorSubtitle, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.str_retry), (action) => RetryAction()).Show();
            }
            catch (TimeoutException)
            {
                Snackbar.Make(subTitleTextView, Common.GetStringResource(this, Resource.String.str_network_error_2), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.str_retry), (action) => RetryAction()).Show();
            }
            catch
            {
                Snackbar.Make(subTitleTextView, Common.GetStringResource(this, Resource.String.str_error_subtitle), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.str_retry), (action) => RetryAction()).Show();
            }
            finally
            {
                // The bar is set to Invisible rather than Gone, so it keeps its layout space.
                pbrBlogFeedProgress.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Retry action
        /// </summary>
        private async void RetryAction()
        {
            await GetBlogFeed(startPageNumber);
        }

        /// <summary>
        /// Load next page on scroll to end
        /// </summary>
        public async void OnScrollChanged()
        {
            int lastItem = 0;
            // ViewTreeObserver reports scrolls anywhere in the window, so the check only acts on a
            // list that is shown and enabled.
            if (lvBlogFeeds.Visibility == ViewStates.Visible && lvBlogFeeds.Enabled)
            {
                lastItem = lvBlogFeeds.LastVisiblePosition;
                if ((lvBlogFeeds.Count > 0) && (lastItem == lvBlogFeeds.Count - 1) && loadMoreItems == true)
                {
                    // With 10 per page, the pages requested go 1, 11, 21; the offset follows the rows
                    // already loaded, so a page that failed is requested again.
                    startPageNumber = tempBlogFeeds.Count + 1;
                    // The flag is cleared before awaiting, so further scroll callbacks during the
                    // fetch cannot start a second request for the same offset.
                    loadMoreItems = false;
                    await GetBlogFeed(startPageNumber);
                }
            }
        }

        /// <summary>
        /// Set blog feed data in adapter
        /// </summary>
        private void SetupListAdapter()
        {
            // A non-empty tempBlogFeeds means the adapter already exists and this is a later page,
            // so the rows are appended; otherwise this first page sets everything up.
            if (tempBlogFeeds != null && tempBlogFeeds.Count > 0)
            {
                for (int i = 0; i < blogFeeds.Count(); i++)
                {
                    tempBlogFeeds.Add(blogFeeds[i]);
                }

                // FeedData is called after the rows are appended to the same list object the
                // adapter was given when it was created.
                adapter.FeedData();
                loadMoreItems = true;
            }
            else
            {
                tempBlogFeeds = new List<BlogFeed>();
                tempBlogFeeds = blogFeeds;
                adapter = new BlogFeedAdapter(this, tempBlogFeeds);
                lvBlogFeeds.Adapter = adapter;
                // The scroll listener is added only here, so paging can start only after a
                // non-empty first page.
                lvBlogFeeds.ViewTreeObserver.AddOnScrollChangedListener(this);
            }

            // Paging ends when the server reports HasMore as 0, or when fewer rows than pageCount
            // arrive, for example 7 rows against 10; this runs after the append branch, so it can
            // undo the true set there.
            if (blogFeedData.HasMore == 0)
            {
                loadMoreItems = false;
            }
            else
            {
                if (blogFeeds.Count() < pageCount)
                {
                    loadMoreItems = false;
                }
            }
        }
        #endregion
    }
}
