/*
 * An Android activity that shows the click-and-collect basket for one chosen store and submits the
 * customer's changes to it. OnCreate reads a collection stock list, a store name and a store id
 * from the launching intent. It then fetches the store details and builds a sectioned row list
 * from the checkout basket: collection items under one header, then delivery or void items the
 * store has enough stock for under a second header, then a footer row. The adapter records which
 * items change delivery method and which are to be deleted. The submit button sends those changes
 * through two user-session tasks and, when both succeed, saves the store details to the checkout
 * data and reopens the basket screen. A failure in loading or submitting shows an indefinite
 * snackbar with a retry action.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Adapters.Checkout;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Models;
using IxtaLia.Helpers.OAuth;
using RalriLin.EntitiesV1.Stores;
using RalriLin.Helpers.Models;
using RalriLin.Messages.Stores;
using RalriLin.RepositoriesV1;
using Google.Android.Material.Snackbar;
using Android.Widget;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace IxtaLia.Activities.Checkout
{

    /// <summary>
    /// Portrait-only screen whose soft keyboard starts hidden.
    /// </summary>
    [Activity(Label = "ClicknCollectBasketStoreDetails", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.StateHidden)]
    class ClicknCollectBasketStoreDetails : BaseActivity
    {
        private TextView subTitleTextView;
        private ProgressDialog progressDialog;
        private ProgressBar progressBar;
        /// <summary>
        /// Rows handed to the adapter: real basket items plus synthetic rows, namely a header with
        /// BoxId "-2", a header with BoxId "-1" and a final row whose BoxName is "FOOTER".
        /// </summary>
        private List<BasketItem> tempWeSellBasketItems;
        /// <summary>
        /// Reused each time a synthetic header or footer row is created; it holds only the last one
        /// built.
        /// </summary>
        private BasketItem tempheaderItem = null;
        private RecyclerView storeRecycleView;
        private RecyclerView.LayoutManager layoutManagerRecycleView;
        /// <summary>
        /// Created only at the end of a successful SetupBasketDetails; the submit handler reads its
        /// change lists and its delete dictionary.
        /// </summary>
        ClicknCollectBasketStoreDetailsAdapter storeAdapter;
        /// <summary>
        /// Per-box collection quantities taken from the intent; it stays null when that extra is
        /// missing or empty, and then no delivery item qualifies for the list.
        /// </summary>
        private List<CollectionStock> collectionBoxList;
        List<BasketItem> selectedDeliveryBoxList;
        private Button btnSubmit;
        private string getStoreName;
        /// <summary>
        /// Store id from the intent, 0 when the extra is absent; it is used both for the details
        /// fetch and for the saved store.
        /// </summary>
        private int storeId;
        /// <summary>
        /// Fetched in SetupBasketDetails and written into the checkout data on a successful submit.
        /// </summary>
        private StoreDetailsData storeDetails;
        private LinearLayout llBottomLayout;

        protected override int layoutResource => Resource.Layout.layout_cnc_basket_store_details;
        protected override string screenName => "ClicknCollectBasketStoreDetails Screen";
        /// <summary>
        /// Order matters: the views must be found before InitVariables uses them, and InitVariables
        /// must read the intent before SetupBasketDetails uses storeId and collectionBoxList.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();
            await SetupBasketDetails(this);

        }
        #region Private Methods
        private void FindControls()
        {
            subTitleTextView = (TextView)FindViewById(Resource.Id.txtSubTitle);
            storeRecycleView = FindViewById<RecyclerView>(Resource.Id.deliveryCollectionRecycler);
            progressBar = (ProgressBar)FindViewById(Resource.Id.favProgressbar);
            btnSubmit = (Button)FindViewById(Resource.Id.btnSubmit);
            llBottomLayout = (LinearLayout)FindViewById(Resource.Id.llBottomLayout);
        }

        private void InitVariables()
        {
            // Non-cancellable spinner shown while the store details load and while submit calls
            // are running.
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.loading));
            progressDialog.SetCancelable(false);
            tempWeSellBasketItems = new List<BasketItem>();
            selectedDeliveryBoxList = new List<BasketItem>();
            layoutManagerRecycleView = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            storeRecycleView.SetLayoutManager(layoutManagerRecycleView);
            // At this point storeAdapter has not been created; SetupBasketDetails sets the
            // populated adapter later.
            storeRecycleView.SetAdapter(storeAdapter);
            try
            {
                // The extra holds a JSON array of CollectionStock objects.
                string jsonCollectionList = Intent.GetStringExtra("PassHAsgCollectionList");
                if(!string.IsNullOrEmpty(jsonCollectionList))
                {
                    collectionBoxList = JsonConvert.DeserializeObject<List<CollectionStock>>(jsonCollectionList);
                    getStoreName = Intent.GetStringExtra("PassStoreName");
                    // The store name is rendered through Html.FromHtml, so markup in it is
                    // applied; a null name becomes empty text.
                    subTitleTextView.SetText(Html.FromHtml(getStoreName ?? ""), TextView.BufferType.Normal);
                }
            
                // The store id is read outside the check above, so it is set even when no
                // collection list was passed.
                storeId = Intent.GetIntExtra("PassStoreId", 0);
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// The click handler is attached on resume and detached on pause, so it is registered once
        /// per visible period instead of piling up across resume cycles.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (btnSubmit != null)
            {
                btnSubmit.Click += OnSubmitBtnClickedAsync;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (btnSubmit != null)
            {
                btnSubmit.Click -= OnSubmitBtnClickedAsync;
            }
        }
        /// <summary>
        /// Sends the adapter's delivery-method changes first, then its deletions, and moves on to
        /// the basket only when both report success. A false result without an exception just
        /// dismisses the dialog and leaves the screen open with no message.
        /// </summary>
        private async void OnSubmitBtnClickedAsync(object s, EventArgs e)
        {
            string errorSubtitle = "";
            progressDialog.Show();
            bool moveToDelivery = false;
            bool delItems = false;
            try
            {
                //We need to get both delivery and collection moveItems 
                //check if we have to convert delivery items type to collection first
                storeAdapter.ListItemsCollectionChangeMethodId.AddRange(storeAdapter.ListItemsDeliveryChangeMethodId);
                //Delivery Items type converting to collection
                if (storeAdapter.ListItemsCollectionChangeMethodId!=null && storeAdapter.ListItemsCollectionChangeMethodId.Count > 0)
                {
                    // The list sent here holds the collection-change items with the
                    // delivery-change items appended just above, so both kinds go out in one
                    // request.
                    moveToDelivery = await MoveItemsToDeliveryAsyncNew(storeAdapter.ListItemsCollectionChangeMethodId);
                }
                else
                {
                    // Having nothing to move counts as success, so the deletion step still decides
                    // the outcome.
                    moveToDelivery = true;
                }
       
                if (storeAdapter.DictItemsTobeDeleted != null && storeAdapter.DictItemsTobeDeleted.Count > 0)
                {
                    // Only the dictionary's keys, which are box ids, are sent.
                    delItems = await MoveItemsToDeleteAsync(storeAdapter.DictItemsTobeDeleted);
                }
                else
                {
                    delItems = true;
                }
                // Both flags must be true. For example, if the move succeeds but the delete
                // returns false, the user stays here.
                if (moveToDelivery && delItems)
                {
               
                    //Save the selected store object
                    storeDetails.Store.StoreId = storeId;
                    // Store details are saved with the intent's store id written into them on the
                    // line above.
                    IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails = storeDetails;

                    //open up cnc store basket
                    Intent intent = new Intent(this, typeof(BasketActivity));
                    intent.PutExtra("basketType", (int)WeSellCheckOutState.WeSellOrder);
                    // ClearTop brings an existing basket activity forward and removes the
                    // activities stacked above it.
                    intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                    StartActivity(intent);
                    Finish();
                }
                // The finally block repeats this dismissal; the IsShowing check makes the second
                // call do nothing.
                RunOnUiThread(() =>
                {
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Dismiss();
                    }
                });

            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.something_wrong);

            }
            catch (WebException ex)
            {
                // A message is set only when CheckNetworkConnection returns true; otherwise no
                // snackbar appears. This branch does not call TrackError.
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.internet_reachability_error);
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                // The exception's own message is shown to the user as it is.
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.unexpected_error_message);

            }
            finally
            {
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    // The indefinite snackbar stays until acted on; retry reloads the basket
                    // details and does not resubmit.
                    Snackbar.Make(storeRecycleView, errorSubtitle, Snackbar.LengthIndefinite)
                            .SetAction(Common.GetStringResource(this, Resource.String.retry), v =>
                            {
                                RetryStoreSearch();
                            })
                             .Show();
                }
                RunOnUiThread(() =>
                {
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Dismiss();
                    }
                });
            }
        }

        /// <summary>
        /// Reruns the whole load with the same storeId and stock list.
        /// </summary>
        private async Task RetryStoreSearch()
        {
            await SetupBasketDetails(this);
        }

        /// <summary>
        /// Builds one entry per item with mode 2, quantity, boxId and deliveryMethodId and wraps
        /// the entries as {"wesellItems":[...]}. For example, two items give an array of two
        /// objects. Returns false without a request when no stored member data is found; otherwise
        /// it returns the session task's result.
        /// </summary>
        public async Task<bool> MoveItemsToDeliveryAsyncNew(List<BasketItem> listItemsTobeMovetoDelivery)
        {
            // Create a list to hold dictionaries
            List<Dictionary<string, object>> dataList = new List<Dictionary<string, object>>();

            // Iterate through the list of basket items

            foreach (var item in listItemsTobeMovetoDelivery)
            {
                // Create a dictionary to hold the data for this item
                Dictionary<string, object> itemData = new Dictionary<string, object>
                {
                    { "mode", 2 },
                    { "quantity", item.Quantity },
                    { "boxId", item.BoxId },
                    { "deliveryMethodId", item.DeliveryMethodId }
                };

                // Add the dictionary to the list
                dataList.Add(itemData);
            }

            // Serialize the list of dictionaries to JSON
            string jsonData = JsonConvert.SerializeObject(dataList);
            // jsonData is a serialized array, so the concatenation forms a valid object with a
            // single wesellItems property.
            JObject wesellItem = JObject.Parse("{\"wesellItems\":" + jsonData + "}");


            // Member data comes from encrypted preferences; the empty default leads to false.
            string postUserDataString = preferenceHelper.GetDecryptedString("userDataSerialized", "");
            if (!string.IsNullOrEmpty(postUserDataString))
            {
                Member mem = JsonConvert.DeserializeObject<Member>(postUserDataString);
                if (mem != null)
                {
                    IxtaLia.Helpers.OAuth.OAuthMessages.GetBasketParms getBasketsParms = new IxtaLia.Helpers.OAuth.OAuthMessages.GetBasketParms();
                    getBasketsParms.MemberId = mem.MemberId;
                    getBasketsParms.BasketData = wesellItem;
                    // The built JObject is passed as BasketData, unlike the delete call, which
                    // passes a string.
                    if (await UserSession.PerformTask("UpdateBasketItemDeliveryStatus", getBasketsParms, this))
                    {
                        return true;
                    }
                    return false;
                }
                else return false;

            }
            else return false;


        }
        /// <summary>
        /// Opens the basket screen without the clear-top flags and closes this activity; it is used
        /// as the retry action after a failed load.
        /// </summary>
        private async Task RetrySearch()
        {
            //open up delivery basket
            Intent intent = new Intent(this, typeof(BasketActivity));
            intent.PutExtra("basketType", (int)WeSellCheckOutState.WeSellOrder);
            StartActivity(intent);
            Finish();
        }
        /// <summary>
        /// Only the box ids, taken from the dictionary keys, are sent; the int values are ignored.
        /// For example, keys "A" and "B" serialize to {"wesellCollectionItems":["A","B"]}. Returns
        /// false without a request when member data is missing.
        /// </summary>
        public async Task<bool> MoveItemsToDeleteAsync(Dictionary<string, int> dictItemsTobeDeleted)
        {
            List<string> boxIdList = new List<string>();
            foreach (var item in dictItemsTobeDeleted)
            {
                boxIdList.Add(item.Key);
            }

            string jsonData = JsonConvert.SerializeObject(new { wesellCollectionItems = boxIdList });
            string postUserDataString = preferenceHelper.GetDecryptedString("userDataSerialized", "");
            if (!string.IsNullOrEmpty(postUserDataString))
            {
                Member mem = JsonConvert.DeserializeObject<Member>(postUserDataString);
                if (mem != null)
                {
                    IxtaLia.Helpers.OAuth.OAuthMessages.GetBasketParms getBasketsParms = new IxtaLia.Helpers.OAuth.OAuthMessages.GetBasketParms();
                    getBasketsParms.MemberId = mem.MemberId;
                    // Sent as a JSON string in BulkItemData.
                    getBasketsParms.BulkItemData = jsonData;
                    if (await UserSession.PerformTask("DeleteBulkClickAndCollectBasketItems", getBasketsParms, this))
                    {
                        return true;
                    }
                    return false;
                }
                else return false;

            }
            else return false;


        }
        /// <summary>
        /// Fetches the store details, then makes two passes over the checkout basket: collection
        /// items first, then delivery or void items the store can stock. It appends a footer,
        /// installs a new adapter and reveals the submit area. Any exception leaves the previous
        /// adapter in place and shows a snackbar.
        /// </summary>
        private async Task SetupBasketDetails(Activity activity)
        {
            string errorSubtitle = "";
            progressDialog.Show();
            BasketData basketData = new BasketData();
            basketData.BasketItems = new List<BasketItem>();
            try
            {

                // With no store id extra, this fetch uses 0.
                storeDetails = await StoreRepository.GetStoreDetails(storeId);

                //get the wesell items
                List<BasketItem> weSellList = IxtaLialication.Current.CheckoutData.WeSellData.weSellBasketItems;
                // Cleared so that a retry rebuilds the rows instead of appending to old ones.
                tempWeSellBasketItems.Clear();
                //FIrst add 'FOR COLLECTION' items
                for (int i = 0; i < weSellList.Count; i++)
                {
                    if (weSellList[i].DeliveryMethodId == (int)JalteNor_EcomDeliveryMethod.ClicknCollect)
                    {
                        // The "-2" header is created on the first collection item only. The list
                        // is empty at that moment, so inserting at index 0 puts the header first,
                        // followed by the item.
                        if (tempWeSellBasketItems.Find(x => x.BoxId == "-2") == null)
                        {
                            tempheaderItem = new BasketItem();
                            tempheaderItem.BoxName = Common.GetStringResource(this, Resource.String.collection_items);
                            tempheaderItem.BoxId = "-2";
                            tempWeSellBasketItems.Insert(0, tempheaderItem);
                            tempWeSellBasketItems.Add(weSellList[i]);

                        }
                        else
                        {
                            tempWeSellBasketItems.Add(weSellList[i]);

                        }
                    }

                }
                //Then add 'OTHER ITEMS' items
                for (int index = 0; index < weSellList.Count; index++)
                {
                    // Delivery items and items whose method is Void are both candidates for the
                    // second section.
                    if (weSellList[index].DeliveryMethodId == (int)JalteNor_EcomDeliveryMethod.Delivery
                        || weSellList[index].DeliveryMethodId == (int)JalteNor_EcomDeliveryMethod.Void)
                    {
                        //check if adequate stock is available
                        CollectionStock boxFromStock = collectionBoxList?.Find(x => x.BoxId == weSellList[index].BoxId);
                        // The same box already listed for collection uses up part of the store's
                        // stock.
                        BasketItem tempItem = tempWeSellBasketItems.Find(x => x.BoxId == weSellList[index].BoxId && x.DeliveryMethodId == (int)JalteNor_EcomDeliveryMethod.ClicknCollect);
                        int currentHasAddedItems = (tempItem != null) ? tempItem.Quantity : 0;
                        // Stock must cover both quantities. Example: CollectionQuantity 5,
                        // collection quantity 2 and delivery quantity 3 gives 5 >= 5, so the item
                        // is included; a delivery quantity of 4 needs 6 and is left out. Boxes
                        // with no stock entry are left out.
                        if (boxFromStock != null && boxFromStock.CollectionQuantity >= ((weSellList[index].Quantity) + currentHasAddedItems))
                        {
                            // The "-1" header is appended once, just before the first qualifying
                            // delivery item.
                            if (tempWeSellBasketItems.Find(x => x.BoxId == "-1") == null)
                            {
                                tempheaderItem = new BasketItem();
                                tempheaderItem.BoxName = Common.GetStringResource(this, Resource.String.deliver_items);
                                tempheaderItem.BoxId = "-1";
                                tempWeSellBasketItems.Add(tempheaderItem);
                                tempWeSellBasketItems.Add(weSellList[index]);
                                // Records each delivery item that was placed in the list.
                                selectedDeliveryBoxList.Add(weSellList[index]);

                            }
                            else
                            {
                                tempWeSellBasketItems.Add(weSellList[index]);
                                selectedDeliveryBoxList.Add(weSellList[index]);

                            }
                        }
                    }

                }
                // The footer row has no BoxId and is always the last row.
                tempheaderItem = new BasketItem();
                tempheaderItem.BoxName = "FOOTER";
                tempWeSellBasketItems.Add(tempheaderItem);
                // The adapter receives the rows, the store details and the stock list.
                storeAdapter = new ClicknCollectBasketStoreDetailsAdapter(this, tempWeSellBasketItems, storeDetails, collectionBoxList);
                storeRecycleView.SetAdapter(storeAdapter);
                // The bottom layout and submit button are shown only after a successful build.
                progressBar.Visibility = ViewStates.Gone;
                llBottomLayout.Visibility = ViewStates.Visible;
                btnSubmit.Visibility = ViewStates.Visible;

            }

            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.something_wrong);

            }
            catch (WebException ex)
            {
                // As in the submit handler, a message appears only when CheckNetworkConnection
                // returns true.
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.internet_reachability_error);
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.unexpected_error_message);
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    // The retry here leaves for the basket screen instead of reloading this one.
                    Snackbar.Make(storeRecycleView, errorSubtitle, Snackbar.LengthIndefinite)
                            .SetAction(Common.GetStringResource(this, Resource.String.retry), v =>
                            {
                                RetrySearch();
                            })
                             .Show();
                }
                RunOnUiThread(() =>
                {
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Dismiss();
                    }
                });
            }
        }

        #endregion
    }
}
