/*
 * Lists press clippings page by page in a ListView and opens the detail screen for a tapped row.
 * OnCreate fetches the first page. SetupListAdapter builds the adapter over the first non-empty
 * result, registers this activity as a scroll listener, and appends later pages to that same list
 * before refreshing the adapter. OnScrollChanged asks for the next page when the last row is
 * visible and loadMoreItems is set. That flag is cleared while a request is in flight and when a
 * page comes back shorter than pageCount. Failures show an indefinite snackbar whose retry reloads
 * at the current startPageNumber.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxtaLia.Helpers;
using RalriLin.Common;
using Google.Android.Material.Snackbar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace IxtaLia.Activities.Content
{
	[Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
	public class PressFeedActivity : BaseActivity, ViewTreeObserver.IOnScrollChangedListener
	{
		List<RalriLin.EntitiesV1.Content.PressFeed> pressClippings;
		List<RalriLin.EntitiesV1.Content.PressFeed> tempPressClippings;
		List<RalriLin.EntitiesV1.Content.PressFeed> tempFeeds;

		ProgressBar pbrPressClippingProgress;
		TextView subTitleTextView;
		ListView lvPressClippings;
		TextView noDataText;

		PressFeedAdapter adapter;

		/// <summary>
		/// pageCount is the size requested per call. startPageNumber is passed as the first
		/// argument and moves up by 10 on each scroll load, giving 1, 11, 21 and so on.
		/// </summary>
		int pageCount = 10,
			startPageNumber = 1;

		bool loadMoreItems = true;

		protected override int layoutResource { get { return Resource.Layout.activity_press_feed; } }

		protected override string screenName { get { return "Press Feed Screen"; } }

		protected override async void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			FindControls();

			SetupActivity();
			await GetPressClippings(startPageNumber);
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (lvPressClippings != null)
			{
				// The handler is added in OnResume and removed in OnPause, so it is attached once
				// while the screen is in front.
				lvPressClippings.ItemClick += OnPressClippingItemClick;
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
			if (lvPressClippings != null)
			{
				lvPressClippings.ItemClick -= OnPressClippingItemClick;
			}
		}

		private void FindControls()
		{
			subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
			pressClippings = new List<RalriLin.EntitiesV1.Content.PressFeed>();
			noDataText = FindViewById<TextView>(Resource.Id.txtNoPress);
			pbrPressClippingProgress = FindViewById<ProgressBar>(Resource.Id.pbrPressClippingProgress);
			lvPressClippings = FindViewById<ListView>(Resource.Id.lvPressClippings);
		}

		private void SetupActivity()
		{
			subTitleTextView.Text = Common.GetStringResource(this, Resource.String.pressClippingText);
			noDataText.Visibility = ViewStates.Gone;
		}

		private void OnPressClippingItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// Positions index tempPressClippings, the list the adapter was built from, so they
			// line up with the displayed rows.
			var selectedClip = tempPressClippings[e.Position];
			var intent = new Intent(this, typeof(PressClippingDetailActivity));
			intent.PutExtra("clipId", selectedClip.Id);
			StartActivity(intent);
		}

		private async Task GetPressClippings(int getPageNumber)
		{
			try
			{
				pbrPressClippingProgress.Visibility = ViewStates.Visible;
				// pressClippings holds only the latest page; SetupListAdapter merges it into the
				// displayed list.
				pressClippings = await RalriLin.RepositoriesV1.Content.ContentRepository.GetPressClippings(getPageNumber, pageCount);
				SetupListAdapter();
			}
			catch (ApplicationException ex)
			{
				Snackbar.Make(lvPressClippings,
					ex.Message,
					Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.retryText),
					action => { RetryAction(); })
					.Show();
			}
			catch (WebException wex)
			{
				var errorSubtitle = "";
				if (await Common.IsConnectedToInternet())
				{
					errorSubtitle = Common.GetStringResource(this, Resource.String.connectionFailedText);
				}
				else
				{
					errorSubtitle = Common.GetStringResource(this, Resource.String.NoInternetConnection);
				}
				// The flag stays cleared after a network failure so the failed page is loaded
				// again only through the retry action.
				loadMoreItems = false;
				Snackbar.Make(lvPressClippings,
					errorSubtitle,
					Snackbar.LengthIndefinite)
					.SetAction(Common.GetStringResource(this,
					Resource.String.retryText),
					action => { RetryAction(); })
					.Show();
			}
			catch (TimeoutException)
			{
				Snackbar.Make(lvPressClippings,
					Common.GetStringResource(this, Resource.String.errorMessageTimedOutPressClipping),
					Snackbar.LengthIndefinite)
					.SetAction(Common.GetStringResource(this, Resource.String.retryText),
					action => { RetryAction(); })
					.Show();
			}
			catch (Exception ex)
			{
				Snackbar.Make(lvPressClippings,
				   Common.GetStringResource(this, Resource.String.errorMessageFailedPressClipping),
				   Snackbar.LengthIndefinite)
				   .SetAction(Common.GetStringResource(this, Resource.String.retryText),
				   action => { RetryAction(); }).Show();
			}
			finally
			{
				// Invisible, unlike Gone, keeps the progress bar's layout space.
				pbrPressClippingProgress.Visibility = ViewStates.Invisible;
			}
		}

		private async void RetryAction()
		{
			// Retry reuses startPageNumber, which OnScrollChanged has already advanced when a
			// later page failed, so the same page is requested again.
			await GetPressClippings(startPageNumber);
		}

		/// <summary>
		/// This runs on every scroll of the view tree. For example, with 10 rows,
		/// LastVisiblePosition 9 equals Count - 1, and if loadMoreItems is set the next page is
		/// requested.
		/// </summary>
		public async void OnScrollChanged()
		{
			var lastItemPosition = 0;
			if (lvPressClippings.Visibility == ViewStates.Visible && lvPressClippings.Enabled)
			{
				lastItemPosition = lvPressClippings.LastVisiblePosition;
				if (lvPressClippings.Count > 0 && lastItemPosition == lvPressClippings.Count - 1 && loadMoreItems)
				{
					startPageNumber = startPageNumber + 10;
					// The flag is cleared before awaiting, so scroll events during the request
					// start no second load. SetupListAdapter sets it back after appending.
					loadMoreItems = false;
					await GetPressClippings(startPageNumber);
				}
			}
		}

		public void SetupListAdapter()
		{
			// The append branch runs only once the displayed list has rows. An empty first page
			// leaves it empty, so the next result is handled as the first again.
			if (tempPressClippings != null && tempPressClippings.Count > 0)
			{
				for (int i = 0; i < pressClippings.Count(); i++)
				{
					tempPressClippings.Add(pressClippings[i]);
				}
				adapter.FeedData();
				loadMoreItems = true;
			}
			else
			{
				tempPressClippings = new List<RalriLin.EntitiesV1.Content.PressFeed>();
				// tempPressClippings becomes the first fetched list itself, and that list is what
				// the adapter is given.
				tempPressClippings = pressClippings;
				adapter = new PressFeedAdapter(this, tempPressClippings);
				lvPressClippings.Adapter = adapter;
				// The scroll listener is registered each time this branch runs.
				lvPressClippings.ViewTreeObserver.AddOnScrollChangedListener(this);
			}
			// A short page, for example 7 of 10, marks the end of the data. This overrides the
			// true set by the append branch and stops further scroll loads.
			if (pressClippings.Count() < pageCount)
			{
				loadMoreItems = false;
			}
		}
	}
}
