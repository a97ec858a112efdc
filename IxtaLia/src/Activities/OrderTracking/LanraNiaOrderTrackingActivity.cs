using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Wrappers;
using Newtonsoft.Json;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.Helpers.Models;
using RalriLin.Messages.OrderTracking;

namespace IxtaLia.Activities.OrderTracking
{
    /// <summary>
    /// The member's sell orders alone, opened from My Account when click and collect is on (the
    /// buy orders then have WeSellOrderTrackingActivity). It fills the same fragment as the
    /// LanraNia tab of OrderTrackingActivity, which pages further itself.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class LanraNiaOrderTrackingActivity : BaseActivity
    {
        /// <summary>
        /// The order group whose "load more" row was tapped last.
        /// </summary>
        public static int previousGroup = 0;

        const int pageSize = 10;

        TextView subTitleText;
        ProgressBar progressBar;
        LanraNiaOrderTrackingFragment lanraNiaOrderTrackingFragment;
        List<MemberOrderWrapper> memberOrderWrapperList;
        int userID;

        protected override int layoutResource => Resource.Layout.lanrania_order_tracking_screen;
        protected override string screenName => "LanraNia Order Tracking Screen";

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            subTitleText = FindViewById<TextView>(Resource.Id.txtSubtitle);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            subTitleText.Text = Resources.GetString(Resource.String.LANRANIA);

            userID = Intent.GetIntExtra("userID", 0);
            if (userID == 0)
            {
                var storedMember = PreferenceHelper.With(this).GetDecryptedString("userDataSerialized", "");
                if (!string.IsNullOrEmpty(storedMember))
                {
                    userID = JsonConvert.DeserializeObject<Member>(storedMember).MemberId;
                }
            }

            // The fragment opens the group of OrderTrackingActivity.previousGroup: the first.
            OrderTrackingActivity.previousGroup = 0;
            LanraNiaOrderTrackingFragment.lanraNiaActivePageNumber = 1;
            LanraNiaOrderTrackingFragment.lanraNiaCompletedPageNumber = 1;
            LanraNiaOrderTrackingFragment.lanraNiaDropAndGoActivePageNumber = 1;

            memberOrderWrapperList = new List<MemberOrderWrapper>();
            lanraNiaOrderTrackingFragment = new LanraNiaOrderTrackingFragment(userID, memberOrderWrapperList, pageSize);
            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.lanraNiaOrdersContainer, lanraNiaOrderTrackingFragment)
                .Commit();

            await GetMemberOrders();
        }

        /// <summary>
        /// Loads the first page of each group. The list given to the fragment is refilled in place,
        /// as OrderTrackingActivity does, so the fragment's paging appends to the same groups.
        /// </summary>
        async Task GetMemberOrders()
        {
            string message = "";
            progressBar.Visibility = ViewStates.Visible;
            try
            {
                var groups = new List<string> { "active", "completed" };
                if (IxtaLialication.Current.AppSettings.IsTestDropEnabled)
                {
                    groups.Add("dropOrders");
                }

                var wrappers = new List<MemberOrderWrapper>();
                foreach (var trackingStatus in groups)
                {
                    var memberOrderParams = new MemberOrderParams
                    {
                        MemberId = userID,
                        FirstRecord = 0,
                        OrderCount = pageSize,
                        // Mode 4 asks for the drop-off orders, mode 1 for the sell orders.
                        Mode = trackingStatus == "dropOrders" ? 4 : 1,
                        TrackingStatus = trackingStatus,
                        SortBy = "",
                        SortOrder = ""
                    };
                    var memberOrderData = (MemberOrderData)await UserSession.PerformTask("GetMemberOrders", memberOrderParams, this);
                    List<MemberOrder> orders = trackingStatus == "dropOrders" ? memberOrderData.DropOrders : memberOrderData.LanraniaOrders;

                    // An empty group gets the "Dummy Order" row; a group with orders ends with the
                    // -1 row that the fragment replaces when it loads the next page.
                    if (orders != null)
                    {
                        if (orders.Count == 0)
                        {
                            orders.Add(new MemberOrder { WebOrderNumber = 0, OrderStatus = "Dummy Order" });
                        }
                        else
                        {
                            orders.Add(new MemberOrder { WebOrderNumber = -1, TrackingStatus = trackingStatus, OrderType = EnumOrderType.LanraNiaOrder });
                        }
                    }
                    wrappers.Add(new MemberOrderWrapper { TrackingStatus = trackingStatus, MemberOrders = orders });
                }

                memberOrderWrapperList.Clear();
                memberOrderWrapperList.AddRange(wrappers);
                lanraNiaOrderTrackingFragment.UpdateAdapterData();
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                message = GetResource(Resource.String.message_internet_issue);
            }
            catch (System.Net.WebException ex)
            {
                Common.TrackError(ex);
                message = await Common.IsConnectedToInternet() ? GetResource(Resource.String.Please_try_again_later) : GetResource(Resource.String.error_NoNetwork);
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                message = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                message = GetResource(Resource.String.error_generalMessage);
            }
            progressBar.Visibility = ViewStates.Gone;

            if (!string.IsNullOrEmpty(message))
            {
                Snackbar.Make(subTitleText, message, Snackbar.LengthIndefinite).SetAction(GetResource(Resource.String.btn_retry), async v => { await GetMemberOrders(); }).Show();
            }
        }
    }
}
