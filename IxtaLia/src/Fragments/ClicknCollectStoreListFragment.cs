/*
 * Shows a list of click-and-collect stores near a store passed in the fragment arguments as JSON,
 * and lets the user move eligible collection items in the basket into a temporary store delivery
 * mode. OnCreateView finds the views, sets up the list and the progress dialog, then starts the
 * store load without awaiting it, so the view is returned before any results arrive. The
 * move-items handler is attached in OnResume and removed in OnPause, so it only fires while the
 * fragment is resumed. Both async paths report failures through an indefinite Snackbar anchored on
 * the store list, and both call CheckNetworkConnection for web errors.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Google.Android.Material.Snackbar;
using System.Collections.Generic;
using Android.App;
using IxtaLia.Adapters.Checkout;
using Android.Content;
using IxtaLia.Activities;
using Newtonsoft.Json;
using GarvaNo;
using RalriLin.Entities;
using IxtaLia.Helpers.OAuth;
using Newtonsoft.Json.Linq;
using RalriLin.Helpers.Models;
using static Android.App.DatePickerDialog;
using RalriLin.RepositoriesV1;
using IxtaLia.Activities.Checkout;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Stores;
using IxtaLia.Helpers;
using System.Net;
using OAuthMessages = IxtaLia.Helpers.OAuth.OAuthMessages;

namespace IxtaLia.Fragments
{
    class ClicknCollectStoreListFragment : AndroidX.Fragment.App.Fragment
    {
        View fragmentView;
        Bundle bundle;
        /// <summary>
        /// Host activity. The move handler reads its preference helper and finishes it after a
        /// successful update, so it must be assigned before the button is tapped.
        /// </summary>
        public ClicknCollectBasketStoreSelection objActvity;
        RecyclerView storeRecycleView;
        LinearLayout llNoResultFoundLayout, llSearchTextView;
        TextView txtSearchText, txtNoSearchtxt;
        RecyclerView.LayoutManager layoutManagerRecycleView;
        private ClicknCollectBasketStoreAdapter storeAdapter;
        ProgressBar progressBar;
        ProgressDialog progressDialog;
        Button btnMoveItems;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Keeps the fragment arguments the first time the fragment is created.
            if (bundle == null)
            {
                bundle = this.Arguments;
            }
        }
        /// <summary>
        /// Passes straight through to the base property with no extra behaviour.
        /// </summary>
        public override bool UserVisibleHint
        {
            get
            {
                return base.UserVisibleHint;
            }
            set
            {
                base.UserVisibleHint = value;
            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with no parent, so layout params from a container are not applied to the
            // root view.
            fragmentView = inflater.Inflate(Resource.Layout.fragment_clicknCollectStoreList, null);
            FindControls();
            setUpActivity();
            // The task is discarded rather than awaited, so getStoreListAsync must handle its own
            // errors, which it does by catching every Exception.
            _ = getStoreListAsync();
            return fragmentView;
        }
        void setUpActivity()
        {
            layoutManagerRecycleView = new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false);
            storeRecycleView.SetLayoutManager(layoutManagerRecycleView);
            // storeAdapter is still null on first creation; getStoreListAsync creates it and sets
            // it on the list once stores arrive.
            storeRecycleView.SetAdapter(storeAdapter);
            // Nested scrolling on the list is only switched on for API level 21 and later.
            if ((int)Build.VERSION.SdkInt >= 21)
                storeRecycleView.NestedScrollingEnabled = true;

            progressDialog = new ProgressDialog(Activity);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            // Not cancelable, so the user cannot dismiss it while the basket update runs; the
            // finally block in the move handler dismisses it.
            progressDialog.SetCancelable(false);
            progressDialog.SetMessage(Helpers.Common.GetStringResource(Activity, Resource.String.loading));
        }
        void FindControls()
        {
            storeRecycleView = fragmentView.FindViewById<RecyclerView>(Resource.Id.storeRecycleView);
            llNoResultFoundLayout = fragmentView.FindViewById<LinearLayout>(Resource.Id.llNoResultFoundLayout);
            txtSearchText = fragmentView.FindViewById<TextView>(Resource.Id.txtSearchText);
            txtNoSearchtxt = fragmentView.FindViewById<TextView>(Resource.Id.txtNoSearchTxt);
            btnMoveItems = fragmentView.FindViewById<Button>(Resource.Id.btnMoveitems);
            llSearchTextView = fragmentView.FindViewById<LinearLayout>(Resource.Id.llSearchTextView);
        }
        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps exactly one handler attached
            // across pause and resume cycles.
            if (btnMoveItems != null)
            {
                btnMoveItems.Click += btnMoveItemsClickAsync;
            }
        }
        public override void OnPause()
        {
            base.OnPause();
            if (btnMoveItems != null)
            {
                btnMoveItems.Click -= btnMoveItemsClickAsync;
            }
        }
        /// <summary>
        /// An async void event handler has no caller to receive errors, so every exception is
        /// caught below and turned into a Snackbar message.
        /// </summary>
        private async void btnMoveItemsClickAsync(object sender, EventArgs e)
        {
            string errorSubtitle = string.Empty;
            try
            {
                // Skips the dialog when it is already showing or the activity is closing.
                if (progressDialog != null && !progressDialog.IsShowing && !Activity.IsFinishing)
                {
                    progressDialog.Show();
                }

                bool containItemToMove = false;
                List<Dictionary<string, object>> boxList = new List<Dictionary<string, object>>();
                // Only Collection items are considered. An item is moved when its box may be sold
                // on the web and its e-commerce stock is above zero; the web-sale flag is checked
                // only when the boxes setting is enabled, otherwise it counts as allowed. Example:
                // with the setting off, an item with EcomQuantityOnHand 3 is moved, but one with 0
                // is skipped.
                for (int i = 0; i < IxtaLialication.Current.CheckoutData.WeSellData.weSellBasketItems.Count; i++)
                {
                    if (IxtaLialication.Current.CheckoutData.WeSellData.weSellBasketItems[i].DeliveryMethodId == (int)EnumDeliveryMethod.Collection)
                    {
                        bool isBoxAllowedWebSale = IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled ? IxtaLialication.Current.CheckoutData.WeSellData.weSellBasketItems[i].BoxWebSaleAllowed : true;
                        if (isBoxAllowedWebSale && IxtaLialication.Current.CheckoutData.WeSellData.weSellBasketItems[i].EcomQuantityOnHand > 0)
                        {
                            containItemToMove = true;
                            // Each moved item becomes a dictionary holding the Temp store delivery
                            // mode, the item's quantity and box id, and delivery method id 1.
                            var item = new Dictionary<string, object>()
                            {
                                { "mode", (int)RalriLin.Entities.EnumStoreDeliveryMode.Temp},
                                { "quantity",IxtaLialication.Current.CheckoutData.WeSellData.weSellBasketItems[i].Quantity },
                                { "boxId", IxtaLialication.Current.CheckoutData.WeSellData.weSellBasketItems[i].BoxId},
                                { "deliveryMethodId",1},
                            };
                            boxList.Add(item);
                        }
                    }
                }
                // When nothing qualified, no request is sent and a Snackbar asks the user to pick
                // a box instead.
                if (containItemToMove)
                {
                    var converted = JsonConvert.SerializeObject(boxList);
                    // Wraps the serialized list under a "wesellItems" key, giving
                    // {"wesellItems":[{"mode":…,"quantity":2,"boxId":…,"deliveryMethodId":1}]}.
                    var myJObj = JObject.Parse("{\"wesellItems\":" + converted + "}");
                    // The member id comes from the stored, decrypted user data. If that data is
                    // empty or deserializes to null, the handler ends with no request and no
                    // message.
                    var loginRegData = objActvity.preferenceHelper.GetDecryptedString("userDataSerialized", "");
                    if (!string.IsNullOrEmpty(loginRegData))
                    {
                        var memberDetails = JsonConvert.DeserializeObject<Member>(loginRegData);
                        if (memberDetails != null)
                        {
                            var swapItemParms = new OAuthMessages.GetBasketParms()
                            {
                                MemberId = memberDetails.MemberId,
                                BasketData = myJObj
                            };
                            // Only on success does it open BasketActivity in the WeSellOrder
                            // basket state and finish the host activity; on false this handler
                            // adds no message of its own.
                            if (await UserSession.PerformTask("UpdateBasketItemDeliveryStatus", swapItemParms, this.Activity))
                            {
                                Intent basketActivity = new Intent(objActvity, typeof(BasketActivity));
                                basketActivity.PutExtra("basketType", (int)WeSellCheckOutState.WeSellOrder);
                                this.StartActivity(basketActivity);
                                objActvity.Finish();
                            }
                        }
                    }
                }
                else
                {
                    Snackbar.Make(storeRecycleView, Helpers.Common.GetStringResource(Activity, Resource.String.msgselectBoxToTransfer), Snackbar.LengthIndefinite)
                    .SetAction(Helpers.Common.GetStringResource(Activity, Resource.String.ok), v =>
                    {
                        Helpers.Common.HideSnackBar();
                    }).Show();
                }
            }
            catch (System.TimeoutException Ex)
            {
                Helpers.Common.TrackError(Ex);
                errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.error_WebExceptionMessage);
            }
            catch (WebException)
            {
                // Internet not avaliable
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.forgotPasswordApiConnectionError);
                }
            }
            catch (ApplicationException Ex)
            {
                Helpers.Common.TrackError(Ex);
                // The exception's own message is shown to the user as-is.
                errorSubtitle = Ex.Message;
            }
            catch (Exception Ex)
            {
                Helpers.Common.TrackError(Ex);
                errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.error_WebExceptionMessage);
            }
            finally
            {
                // Runs after success and after every caught error, so the dialog is dismissed
                // before any error Snackbar is shown.
                if (progressDialog != null && progressDialog.IsShowing)
                {
                    progressDialog.Dismiss();
                }
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    Snackbar.Make(storeRecycleView, errorSubtitle, Snackbar.LengthIndefinite)
                    .SetAction(Helpers.Common.GetStringResource(Activity, Resource.String.ok), v =>
                    {
                        Helpers.Common.HideSnackBar();
                    })
                    .Show();
                }
            }
        }
        /// <summary>
        /// Reads the "StoreData" argument as Store JSON, fetches nearby click-and-collect stores
        /// for the current box list at that store's coordinates, and either fills the list or shows
        /// the no-result layout. When the argument is missing or empty, nothing is loaded and the
        /// view stays as inflated.
        /// </summary>
        private async Task getStoreListAsync()
        {
            var errorSubtitle = string.Empty;
            try
            {
                string storeData = Arguments.GetString("StoreData");

                if (!string.IsNullOrEmpty(storeData))
                {
                    storeRecycleView.Visibility = ViewStates.Visible;
                    var storeInfo = JsonConvert.DeserializeObject<Store>(storeData);

                    var store = new StoreDetails() { StoreInfo = storeInfo };

                    // A latitude/longitude search hides the search bar. Otherwise the bar shows
                    // the store name, or empty text when there is none, and showErrorLayout later
                    // picks its message from that text.
                    if (store.StoreInfo.SearchClicknCollectByLatlong)
                    {
                        // Hide search bar
                        llSearchTextView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        llSearchTextView.Visibility = ViewStates.Visible;
                        txtSearchText.Text = string.IsNullOrEmpty(store.StoreInfo.StoreName) ? "" : store.StoreInfo.StoreName;
                    }
                    // fetching nearest list
                    List<NearestStore> nearestStores = await StoreRepository.GetClicknCollectStores(IxtaLialication.Current.CheckoutData.WeSellData.ClicknCollectAllboxList.ToString(), storeInfo.Latitude, storeInfo.Longitude);
                    if (nearestStores != null && nearestStores.Count > 0)
                    {
                        // A new adapter is built for each load, replacing the one set in
                        // setUpActivity.
                        storeAdapter = new ClicknCollectBasketStoreAdapter(this.Activity, nearestStores);
                        storeRecycleView.SetAdapter(storeAdapter);

                        llNoResultFoundLayout.Visibility = ViewStates.Gone;

                        // Only a non-empty result with a store name is recorded as a recent
                        // search.
                        if (!string.IsNullOrEmpty(store.StoreInfo.StoreName))
                        {
                            // Insert store searched
                            App.Database.InsertRecentStoreSearch(store.StoreInfo.StoreName);
                        }
                    }
                    else
                    {
                        // showErrorLayout sets this same visibility again and also hides the list.
                        llNoResultFoundLayout.Visibility = ViewStates.Visible;
                        showErrorLayout();
                    }
                }
            }
            catch (System.TimeoutException Ex)
            {
                Helpers.Common.TrackError(Ex);
                errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.error_WebExceptionMessage);
            }
            catch (WebException)
            {
                // Internet not avaliable
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.error_WebExceptionMessageLoadingContent);
                }
            }
            catch (ApplicationException Ex)
            {
                Helpers.Common.TrackError(Ex);
                errorSubtitle = Ex.Message;
            }
            catch (Exception Ex)
            {
                Helpers.Common.TrackError(Ex);
                errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.error_WebExceptionMessage);
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    Snackbar.Make(storeRecycleView, errorSubtitle, Snackbar.LengthIndefinite)
                    .SetAction(Helpers.Common.GetStringResource(Activity, Resource.String.ok), action =>
                    {
                        Helpers.Common.HideSnackBar();
                    }).Show();
                }
            }
        }
        /// <summary>
        /// Returns false after showing an indefinite "unable to connect" Snackbar when
        /// Common.IsConnectedToInternet reports no connection, and true otherwise. Callers take
        /// true to mean the web error was not caused by a lost connection.
        /// </summary>
        public async Task<bool> CheckNetworkConnection()
        {
            if (!await Helpers.Common.IsConnectedToInternet())
            {
                Snackbar.Make(storeRecycleView, Helpers.Common.GetStringResource(Activity, Resource.String.errorUnableConnect), Snackbar.LengthIndefinite)
                        .SetAction(Helpers.Common.GetStringResource(Activity, Resource.String.ok), action =>
                        {
                            Helpers.Common.HideSnackBar();
                        })
                        .Show();
                return false;
            }
            return true;
        }
        public void showErrorLayout()
        {
            llNoResultFoundLayout.Visibility = ViewStates.Visible;
            storeRecycleView.Visibility = ViewStates.Gone;
            // With no search text, for example after a latitude/longitude search, a generic
            // message is shown. Otherwise the "@" in the not-found message is replaced with the
            // searched name, so a search for "Main Street" puts "Main Street" where the "@" was.
            if (string.IsNullOrEmpty(txtSearchText.Text))
            {
                txtNoSearchtxt.SetText(Helpers.Common.GetStringResource(Activity, Resource.String.msgSearchStoreFound), TextView.BufferType.Normal);
            }
            else
            {
                txtNoSearchtxt.SetText(Helpers.Common.GetStringResource(Activity, Resource.String.msgStoreNotFound).Replace("@", txtSearchText.Text), TextView.BufferType.Normal);
            }
        }
    }
}
