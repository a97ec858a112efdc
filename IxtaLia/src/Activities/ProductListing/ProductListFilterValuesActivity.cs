/*
 * Lets the user pick values for one product-list filter dimension: stores, categories, or the
 * values of a single attribute. On create it copies the filter state held statically by
 * ProductListFilterActivity through a JSON round trip. It then flattens the relevant part of that
 * copy into AttributeValue rows for the adapter, and search text narrows the rows shown. Store
 * rows come from a local database cache that is refetched from StoreRepository when it is more
 * than 24 hours old. Apply writes the checked flags back into the copy and hands it, serialized,
 * to ProductListFilterActivity.productListFilterActivity.UpdateFilterData before finishing.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using IxtaLia.Adapters.ProductListing;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Models;
using IxtaLia.Models;
using RalriLin.EntitiesV1.Stores;
using RalriLin.RepositoriesV1;
using GarvaNo;
using GarvaNo.Entities;
using Java.Interop;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using NearestStore = IxtaLia.Models.NearestStore;
using Store = RalriLin.EntitiesV1.Store;

namespace IxtaLia.Activities.ProductListing
{
    /// <summary>
    /// SingleTask reuses a running instance of this activity instead of stacking a new one, and the
    /// soft keyboard starts hidden.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask, WindowSoftInputMode = SoftInput.StateAlwaysHidden)]
    public class ProductListFilterValuesActivity : BaseActivity
    {
        private ProgressBar progressBar;
        private EditText searchEditView;
        private ImageView btnSearchCancel;
        private RelativeLayout mainRelativeLayout;
        private ListView genericListView;
        private Button btnApply;
        private Button btnClear;
        private TextView mainToolbarTitleTextView;
        private ProgressDialog progressDialog;

        // Variables
        private List<AttributeValue> genericList;
        /// <summary>
        /// Built over the empty list from InitVariables; later rows reach it only through FeedData,
        /// because GetAndUpdateData replaces genericList with a new instance on every load.
        /// </summary>
        private ProductListFilterValuesAdapter productListFilterValuesAdapter;
        /// <summary>
        /// Read from the intent and decides which part of intermediateFilterData is shown and
        /// edited; a value of 0 means the extra was missing, and GetIntentData rejects it.
        /// </summary>
        private EnumFilterValuesActivityTypes enumFilterValuesActivity;        
        /// <summary>
        /// Needed only in attribute mode, where a value of 0 is rejected as missing.
        /// </summary>
        private int selectedAttributeInfoID;
        /// <summary>
        /// Points into intermediateFilterData.FilterAttributeList, so UpdateItemsMarked writes its
        /// changes straight into the copy that Apply serializes.
        /// </summary>
        private FilterAttributeData selectedFilterAttributeData;
        /// <summary>
        /// Detached copy of the shared filter state; edits made here reach the parent screen only
        /// when Apply passes it back.
        /// </summary>
        private FilterData intermediateFilterData;

        //Layouts
        private ErrorLayout errorLayout;
        /// <summary>
        /// Raw error views that SetupActivity bundles into errorLayout for
        /// Common.HandlePostErrorState.
        /// </summary>
        private LinearLayout errorLinearLayout;
        private TextView errorTitleTextView;
        private TextView errorSubTitleTextView;
        private Button errorRefreshBtn;

        protected override int layoutResource { get { return Resource.Layout.activity_product_list_filter_values; } }

        protected override string screenName { get { return "Product List Filter Values Screen"; } }

        /// <summary>
        /// Order matters: controls must exist before GetIntentData can fail and finish, and the
        /// adapter and errorLayout must exist before the first load uses them.
        /// </summary>
        protected async override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            FindControls();
            GetIntentData();
            // GetIntentData calls Finish on bad input; returning here keeps SetupActivity from
            // dereferencing a null intermediateFilterData.
            if (IsFinishing)
            {
                return;
            }
            InitVariables();
            SetupActivity();
            // Runs the first load of rows in the mode taken from the intent.
            await GetAndUpdateData(enumFilterValuesActivity, intermediateFilterData);
        }

        /// <summary>
        /// Handlers are attached here and removed in OnPause, so each is registered exactly once
        /// while the screen is in the foreground, even after repeated resumes.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (btnSearchCancel != null)
            {
                btnSearchCancel.Click += OnSearchCancelImageClick;
            }
            if (searchEditView != null)
            {
#pragma warning disable XA0001 // Find issues with Android API usage
                searchEditView.TextChanged += OnSearchTextChanged;
#pragma warning restore XA0001 // Find issues with Android API usage
            }
            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click += OnRefreshButtonClick;
            }
            if (genericListView != null)
            {
                genericListView.ItemClick += OnGenericListItemClick;
            }
            if (btnApply != null)
            {
                btnApply.Click += OnbtnApply_Click;
            }
            if (btnClear != null)
            {
                btnClear.Click += OnbtnClear_Click;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (btnSearchCancel != null)
            {
                btnSearchCancel.Click -= OnSearchCancelImageClick;
            }
            if (searchEditView != null)
            {
#pragma warning disable XA0001 // Find issues with Android API usage
                searchEditView.TextChanged -= OnSearchTextChanged;
#pragma warning restore XA0001 // Find issues with Android API usage
            }
            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click -= OnRefreshButtonClick;
            }
            if (genericListView != null)
            {
                genericListView.ItemClick -= OnGenericListItemClick;
            }
            if (btnApply != null)
            {
                btnApply.Click -= OnbtnApply_Click;
            }
            if (btnClear != null)
            {
                btnClear.Click -= OnbtnClear_Click;
            }
        }

        #region Private Methods

        /// <summary>
        /// FindViewById returns null for ids absent from the layout, which is what the null checks
        /// in OnResume and OnPause guard against.
        /// </summary>
        private void FindControls()
        {
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            mainRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.mainRelativeLayout);

            searchEditView = FindViewById<EditText>(Resource.Id.searchEditView);
            btnSearchCancel = FindViewById<ImageView>(Resource.Id.btnSearchCancel);
            genericListView = FindViewById<ListView>(Resource.Id.genericListView);
            mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.mainToolbarTitleTextView);
            btnApply = FindViewById<Button>(Resource.Id.btnApply);

            // Error Layout
            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.errorLayout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.errorTitle);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.errorSubTitle);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.errorRefreshBtn);
            btnClear = FindViewById<Button>(Resource.Id.btnClear);
        }

        /// <summary>
        /// Serializing the static filter data and deserializing it into a new FilterData gives this
        /// screen its own object graph. Edits therefore leave the parent's data untouched until
        /// Apply.
        /// </summary>
        private void GetIntentData()
        {
            bool isErrorState = false;
            if (ProductListFilterActivity.intermediateFilterData != null)
            {
                string serializedFilterData = JsonConvert.SerializeObject(ProductListFilterActivity.intermediateFilterData);

                // A missing extra reads as 0, which the check below treats as an error.
                enumFilterValuesActivity = (EnumFilterValuesActivityTypes)Intent.GetIntExtra("FILTER_VALUES_ACTIVITY_TYPE", 0);
                selectedAttributeInfoID = Intent.GetIntExtra("SELECTED_ATTRIBUTE_INFO_ID", 0);

                // For example, attribute mode with SELECTED_ATTRIBUTE_INFO_ID absent gives id 0,
                // so the user sees the random-error toast and the activity finishes.
                if (string.IsNullOrEmpty(serializedFilterData) || enumFilterValuesActivity == 0 || (enumFilterValuesActivity == EnumFilterValuesActivityTypes.AttributeValueActivity && selectedAttributeInfoID == 0))
                {
                    isErrorState = true;
                }
                else
                {
                    intermediateFilterData = JsonConvert.DeserializeObject<FilterData>(serializedFilterData);
                }
            }
            else
            {
                isErrorState = true;
            }

            if (isErrorState)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.ErrorMessageForRandomError), ToastLength.Short);
                Finish();
            }
        }

        private void InitVariables()
        {
            // A non-cancelable spinner shown while Apply writes the selections back.
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.ProgressMessageDefaultString));
            progressDialog.SetCancelable(false);

            genericList = new List<AttributeValue>();
            productListFilterValuesAdapter = new ProductListFilterValuesAdapter(this, genericList, enumFilterValuesActivity);
            genericListView.Adapter = productListFilterValuesAdapter;

            errorLayout = new ErrorLayout();
        }

        private void SetupActivity()
        {
            mainToolbarTitleTextView.SetText(Common.GetStringResource(this, Resource.String.FilterToolTipString), TextView.BufferType.Normal);
            HideKeyboard(searchEditView);

            // The hint below reads this only in attribute mode; the store and category branches
            // never touch it.
            selectedFilterAttributeData = intermediateFilterData.FilterAttributeList.FirstOrDefault(attributeInfo => attributeInfo.FacetAttributeInfo.AttributeId == selectedAttributeInfoID);

            // Attribute mode builds its hint from the search prefix resource, a space and the
            // attribute's friendly name in lowercase.
            searchEditView.Hint = enumFilterValuesActivity == EnumFilterValuesActivityTypes.StoreActivity ? Common.GetStringResource(this, Resource.String.SearchForStoresString)
                                 : enumFilterValuesActivity == EnumFilterValuesActivityTypes.CategoryActivity ? Common.GetStringResource(this, Resource.String.SearchForCategoryString) : Common.GetStringResource(this, Resource.String.SearchStringPrefix) + " " + selectedFilterAttributeData.FacetAttributeInfo.AttributeFriendlyName.ToLower();

            //Error Layout
            errorLayout.MainErrorLayout = errorLinearLayout;
            errorLayout.ProgressBar = progressBar;
            errorLayout.ErrorTitle = errorTitleTextView;
            errorLayout.ErrorSubTitle = errorSubTitleTextView;
        }

        /// <summary>
        /// Matching is a case-insensitive substring test on AttributeValueName, using the trimmed
        /// query. An empty query restores the full list by passing null as the filtered list.
        /// </summary>
        private void OnSearchTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.searchEditView.Text.Trim()))
            {
                RunOnUiThread(() =>
                {
                    // The lighter gray marks empty text; the branch below switches to a darker
                    // gray once the user types.
                    this.searchEditView.SetTextColor(Color.Rgb(102, 102, 102));
                    this.btnSearchCancel.Visibility = ViewStates.Gone;

                    productListFilterValuesAdapter.ClearData();
                    productListFilterValuesAdapter.FeedData(genericList, null);
                    productListFilterValuesAdapter.NotifyDataSetChanged();
                });
            }
            else
            {
                this.searchEditView.SetTextColor(Color.Rgb(51, 51, 51));
                this.btnSearchCancel.Visibility = ViewStates.Visible;

                if (genericList != null)
                {
                    List<AttributeValue> filteredList = genericList.Where(list => list.AttributeValueName.ToLower().Contains(this.searchEditView.Text.ToLower().Trim())).ToList();

                    // In store and category modes the first row is the catch-all default. It stays
                    // pinned to the top of any search result.
                    if (enumFilterValuesActivity != EnumFilterValuesActivityTypes.AttributeValueActivity)
                    {
                        // The default row's id is -1 for stores and 1 for categories. These match
                        // the ids UpdateApplyButtonText excludes from its count.
                        int defaultID = 1;
                        if (enumFilterValuesActivity == EnumFilterValuesActivityTypes.StoreActivity)
                        {
                            defaultID = -1;
                        }

                        // For example, with stores [All(-1), Alpha, Beta] and the query "be", the
                        // filter gives [Beta]. That list lacks id -1, so genericList[0] is
                        // inserted, giving [All, Beta]. Whatever row sits at index 0 is inserted,
                        // whether or not it has the default id.
                        if (filteredList != null && genericList.Count > 0 && filteredList.FirstOrDefault(item => item.AttributeID == defaultID) == null)
                        {
                            filteredList.Insert(0, genericList[0]);
                        }
                    }

                    productListFilterValuesAdapter.ClearData();
                    // The adapter receives the full list alongside the filtered one.
                    productListFilterValuesAdapter.FeedData(genericList, filteredList);
                    productListFilterValuesAdapter.NotifyDataSetChanged();
                }
            }
        }

        /// <summary>
        /// SetText("") also raises TextChanged, so OnSearchTextChanged runs its empty branch as
        /// well as this reset.
        /// </summary>
        private void OnSearchCancelImageClick(object sender, EventArgs e)
        {
            RunOnUiThread(() =>
            {
                this.searchEditView.SetText("", TextView.BufferType.Normal);
                this.searchEditView.SetTextColor(Color.Rgb(102, 102, 102));
                this.btnSearchCancel.Visibility = ViewStates.Gone;

                productListFilterValuesAdapter.ClearData();
                productListFilterValuesAdapter.FeedData(genericList, null);
                productListFilterValuesAdapter.NotifyDataSetChanged();
            });
        }

        private void OnGenericListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// The work runs on a pool thread, so dialog, parent and Finish calls are sent to the UI
        /// thread through RunOnUiThread.
        /// </summary>
        private async void OnbtnApply_Click(object sender, EventArgs e)
        {
            await Task.Run(() =>
            {
                RunOnUiThread(() =>
                {
                    progressDialog.Show();
                });

                // Only checked rows are passed on. UpdateItemsMarked first clears every earlier
                // selection, so any row left unchecked ends up unselected.
                List<AttributeValue> markedItemList = genericList.Where(markedItem => markedItem.IsAttributeChecked).ToList();
                if (markedItemList != null)
                {
                    UpdateItemsMarked(markedItemList);
                }

                string serializedData = JsonConvert.SerializeObject(intermediateFilterData);

                RunOnUiThread(() =>
                {
                    // The mode is passed as its int value so the parent knows which part of the
                    // serialized data changed. The parent is reached through its static instance
                    // field.
                    ProductListFilterActivity.productListFilterActivity.UpdateFilterData((int)enumFilterValuesActivity, serializedData);

                    progressDialog.Hide();
                    Finish();
                });
            });
        }

        /// <summary>
        /// Changes only the on-screen rows; intermediateFilterData keeps its old selections until
        /// Apply runs UpdateItemsMarked.
        /// </summary>
        private void OnbtnClear_Click(object sender, EventArgs e)
        {
            foreach (AttributeValue attribute in genericList)
            {
                attribute.IsAttributeChecked = false;
            }

            // Outside attribute mode, the first row (the catch-all default) is checked again so
            // the list never ends with nothing selected.
            if (enumFilterValuesActivity != EnumFilterValuesActivityTypes.AttributeValueActivity && genericList.Count > 0)
            {
                genericList[0].IsAttributeChecked = true;
            }

            productListFilterValuesAdapter.NotifyDataSetChanged();

            UpdateApplyButtonText();
        }

        /// <summary>
        /// Retries the same load that OnCreate ran, with the same mode and data.
        /// </summary>
        private async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            await GetAndUpdateData(enumFilterValuesActivity, intermediateFilterData);
        }

        /// <summary>
        /// Rebuilds genericList from filterData for the requested mode and shows it. On failure it
        /// maps the exception type to an error title and subtitle. The Apply button text is
        /// refreshed in both cases.
        /// </summary>
        private async Task GetAndUpdateData(EnumFilterValuesActivityTypes enumRequestedFilterValuesActivity, FilterData filterData)
        {
            string errorTitle = "";
            string errorSubtitle = "";

            progressBar.Visibility = ViewStates.Visible;

            genericList = new List<AttributeValue>();

            try
            {
                if (enumRequestedFilterValuesActivity == EnumFilterValuesActivityTypes.StoreActivity)
                {
                    // A list holding one entry or none counts as not loaded. For example, a list
                    // with only the "all stores" row is discarded and rebuilt from GetStoreData.
                    if (intermediateFilterData.FilterStoreList == null || intermediateFilterData.FilterStoreList.Count <= 1)
                    {
                        List<Store> listStore = new List<Store>();

                        // Using Intermediate Filter List as a cache.
                        intermediateFilterData.FilterStoreList = new List<FilterStoreData>();

                        listStore = await GetStoreData();
                        if (listStore != null && listStore.Count > 0)
                        {
                            foreach (Store store in listStore)
                            {
                                // Html.FromHtml decodes markup and entities in the stored name
                                // into plain display text.
                                FilterStoreData tempStore = new FilterStoreData
                                {
                                    FacetStore = new NearestStore
                                    {
                                        StoreName = Android.Text.Html.FromHtml(store.StoreName).ToString(),
                                        StoreId = store.StoreId
                                    },
                                    IsSelected = false
                                };
                                intermediateFilterData.FilterStoreList.Add(tempStore);
                            }
                        }
                        // The catch-all row uses id -1 and starts selected. Inserting it at index
                        // 0 makes it the row that search pins and Clear re-checks.
                        FilterStoreData allData = new FilterStoreData
                        {
                            FacetStore = new NearestStore
                            {
                                StoreName = Common.GetStringResource(this, Resource.String.AllStoresSortString),
                                StoreId = -1
                            },
                            IsSelected = true
                        };
                        intermediateFilterData.FilterStoreList.Insert(0, allData);
                    }

                    // Both call sites pass intermediateFilterData as filterData, so this reads the
                    // list that may have just been built above.
                    foreach (FilterStoreData myFacetStore in filterData.FilterStoreList)
                    {
                        AttributeValue temp = new AttributeValue();
                        temp.AttributeValueName = myFacetStore.FacetStore.StoreName;
                        temp.IsAttributeChecked = myFacetStore.IsSelected;
                        temp.AttributeID = myFacetStore.FacetStore.StoreId;
                        genericList.Add(temp);
                    }
                }
                else if (enumRequestedFilterValuesActivity == EnumFilterValuesActivityTypes.CategoryActivity)
                {
                    // An absent or empty category list leaves genericList empty and shows no rows.
                    if (filterData.FilterCategoryList != null && filterData.FilterCategoryList.Count > 0)
                    {
                        foreach (FilterCategoryData eachCategory in filterData.FilterCategoryList)
                        {
                            AttributeValue temp = new AttributeValue();
                            temp.AttributeValueName = eachCategory.FacetCategory.CategoryFriendlyName;
                            temp.IsAttributeChecked = eachCategory.IsSelected;
                            temp.AttributeID = eachCategory.FacetCategory.CategoryId;
                            genericList.Add(temp);
                        }
                    }
                }
                else
                {
                    if (filterData.FilterAttributeList != null && filterData.FilterAttributeList.Count > 0)
                    {
                        // This activity is for Attribute Values
                        selectedFilterAttributeData = filterData.FilterAttributeList.FirstOrDefault(attributeInfo => attributeInfo.FacetAttributeInfo.AttributeId == selectedAttributeInfoID);

                        if (selectedFilterAttributeData != null && selectedFilterAttributeData.FacetAttributeInfo != null && selectedFilterAttributeData.FacetAttributeInfo.AttributeValuesInfo != null)
                        {
                            foreach (AttributeValuesInfoModel eachAttribute in selectedFilterAttributeData.FacetAttributeInfo.AttributeValuesInfo)
                            {
                                AttributeValue temp = new AttributeValue();
                                temp.AttributeValueName = eachAttribute.AttributeValue;
                                temp.IsAttributeChecked = eachAttribute.IsSelected;
                                temp.AttributeID = eachAttribute.AttributeValueID;
                                genericList.Add(temp);
                            }
                        }
                    }
                }

                // A null filtered list makes the adapter show every row.
                productListFilterValuesAdapter.FeedData(genericList, null);
                productListFilterValuesAdapter.NotifyDataSetChanged();

                RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Gone;
                    mainRelativeLayout.Visibility = ViewStates.Visible;
                    errorLinearLayout.Visibility = ViewStates.Gone;
                });

                HideKeyboard(searchEditView);
            }
            catch (TimeoutException timeEx)
            {
                // Timeouts get the generic title and the slow-network message.
                Common.TrackError(timeEx);
                errorTitle = Common.GetStringResource(this, Resource.String.ErrorTitleString);
                errorSubtitle = Common.GetStringResource(this, Resource.String.ErrorMessageForSlowNetwork);
            }
            catch (WebException)
            {
                // The default title stays only when the device is offline. Online, the failure is
                // reported as an API error instead.
                errorTitle = Common.GetStringResource(this, Resource.String.ErrorTitleStringDefault);

                if (await Common.IsConnectedToInternet())
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.ErrorTitleString);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.ErrorMessageForAPIFailure);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.ErrorMessageForNoInternetString);
                }
            }
            catch (ApplicationException exception)
            {
                // The exception's own message is shown to the user as the subtitle.
                Common.TrackError(exception);
                errorTitle = Common.GetStringResource(this, Resource.String.ErrorTitleString);
                errorSubtitle = exception.Message;
            }
            catch (Exception exception)
            {
                Common.TrackError(exception);
                errorTitle = Common.GetStringResource(this, Resource.String.ErrorTitleString);
                errorSubtitle = Common.GetStringResource(this, Resource.String.ErrorMessageForRandomError);
            }

            // Only the catch blocks set errorSubtitle, so a successful load skips the error state.
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle);
            }

            UpdateApplyButtonText();
        }

        /// <summary>
        /// Freshness comes from the StoreListSyncLastUpdated metadata value. For example, a sync 30
        /// hours ago gives TotalHours 30, which is over 24, so stores are refetched. Under 24 hours
        /// they come from the database. Missing or empty metadata always triggers a fetch.
        /// </summary>
        public async Task<List<Store>> GetStoreData()
        {
            List<Store> storesCombined = new List<Store>();

            JalteNorMetaData jaltenorMetaData = App.Database.GetJalteNorMetaData("StoreListSyncLastUpdated");
            if (jaltenorMetaData != null && !string.IsNullOrEmpty(jaltenorMetaData.Value))
            {
                // The timestamp was written with DateTime.Now.ToString() in UpdateStoresData and
                // is parsed back here with Convert.ToDateTime.
                TimeSpan tsp = DateTime.Now - Convert.ToDateTime(jaltenorMetaData.Value);
                if (tsp.TotalHours > 24)
                {
                    storesCombined = await UpdateStoresData();
                }
                else
                {
                    storesCombined = App.Database.GetStoresForSearchAndroid();
                }
            }
            else
            {
                storesCombined = await UpdateStoresData();
            }

            if (storesCombined != null)
            {
                // All is true when no store has id -1, and also for an empty list. So name sorting
                // applies only when no -1 row is present; a list containing one keeps its stored
                // order.
                bool hasAllStores = storesCombined.All(store => store.StoreId != -1);
                if (hasAllStores)
                {
                    storesCombined = storesCombined.OrderBy(i => i.StoreName).ToList();
                }
            }

            return storesCombined;
        }

        /// <summary>
        /// The timestamp is captured before the fetch but saved only after the stores are written.
        /// If GetAllStores throws, the metadata is not updated and the next call fetches again.
        /// </summary>
        private async Task<List<Store>> UpdateStoresData()
        {
            List<Store> storesCombined = new List<Store>();

            JalteNorMetaData mdata = new JalteNorMetaData { Key = "StoreListSyncLastUpdated", Value = DateTime.Now.ToString() };

            storesCombined = await StoreRepository.GetAllStores();

            List<Store> storesCombinedNew = new List<Store>();

            // Seven fields are copied into new Store objects, and only these reach the database
            // cache; any other Store properties are dropped.
            for (int i = 0; i < storesCombined.Count; i++)
            {
                storesCombinedNew.Add(new Store()
                {
                    StoreId = storesCombined[i].StoreId,
                    StoreName = storesCombined[i].StoreName,
                    RegionName = storesCombined[i].RegionName,
                    Latitude = storesCombined[i].Latitude,
                    Longitude = storesCombined[i].Longitude,
                    PhoneNumber = storesCombined[i].PhoneNumber,
                    SearchClicknCollectByLatlong = storesCombined[i].SearchClicknCollectByLatlong
                });
            }

            App.Database.UpdateStoresForSearchAndroid(storesCombinedNew);
            App.Database.SaveJalteNorMetaData(mdata);

            return storesCombinedNew;
        }

        /// <summary>
        /// Each mode follows the same two steps: clear every earlier selection in
        /// intermediateFilterData, then set the flag on each entry whose id matches a row in
        /// markedItemList. Ids with no matching entry are ignored.
        /// </summary>
        public void UpdateItemsMarked(List<AttributeValue> markedItemList)
        {
            if (enumFilterValuesActivity == EnumFilterValuesActivityTypes.StoreActivity)
            {
                List<FilterStoreData> previousSelectedStoreList = intermediateFilterData.FilterStoreList.Where(storeData => storeData.IsSelected).ToList();
                if (previousSelectedStoreList != null && previousSelectedStoreList.Count > 0)
                {
                    foreach (FilterStoreData tempStore in previousSelectedStoreList)
                    {
                        tempStore.IsSelected = false;
                    }
                }

                foreach (AttributeValue markedItem in markedItemList)
                {
                    // Store rows match on StoreId; entries with a null FacetStore are skipped.
                    FilterStoreData tempStore = intermediateFilterData.FilterStoreList.FirstOrDefault(item => item.FacetStore != null && item.FacetStore.StoreId == markedItem.AttributeID);
                    if (tempStore != null)
                    {
                        tempStore.IsSelected = markedItem.IsAttributeChecked;
                        // An unchecked store also loses its IsNearbyStore flag.
                        if (markedItem.IsAttributeChecked == false)
                        {
                            tempStore.IsNearbyStore = false;
                        }
                    }
                }
            }
            else if (enumFilterValuesActivity == EnumFilterValuesActivityTypes.CategoryActivity)
            {
                List<FilterCategoryData> previousSelectedCategoryList = intermediateFilterData.FilterCategoryList.Where(categoryData => categoryData.IsSelected).ToList();
                if (previousSelectedCategoryList != null && previousSelectedCategoryList.Count > 0)
                {
                    foreach (FilterCategoryData tempCategory in previousSelectedCategoryList)
                    {
                        tempCategory.IsSelected = false;
                    }
                }

                foreach (AttributeValue markedItem in markedItemList)
                {
                    FilterCategoryData tempCategory = intermediateFilterData.FilterCategoryList.FirstOrDefault(item => item.FacetCategory != null && item.FacetCategory.CategoryId == markedItem.AttributeID);
                    if (tempCategory != null)
                    {
                        tempCategory.IsSelected = markedItem.IsAttributeChecked;
                    }
                }
            }
            else
            {
                // Attribute mode edits the values of selectedFilterAttributeData, which must
                // already point into intermediateFilterData.
                List<AttributeValuesInfoModel> previouslySelectedAttributeList = selectedFilterAttributeData.FacetAttributeInfo.AttributeValuesInfo.Where(attrData => attrData.IsSelected).ToList();
                if (previouslySelectedAttributeList != null && previouslySelectedAttributeList.Count > 0)
                {
                    foreach (AttributeValuesInfoModel tempAttribute in previouslySelectedAttributeList)
                    {
                        tempAttribute.IsSelected = false;
                    }
                }

                foreach (AttributeValue markedItem in markedItemList)
                {
                    // This activity is for Attribute Values
                    AttributeValuesInfoModel attributeValue = selectedFilterAttributeData.FacetAttributeInfo.AttributeValuesInfo.FirstOrDefault(item => item.AttributeValueID == markedItem.AttributeID);

                    if (attributeValue != null)
                    {
                        if (markedItem.IsAttributeChecked)
                        {
                            // A checked value also marks its parent attribute as selected. For
                            // example, with A previously selected and only B now checked, A is
                            // cleared, B is set, and the parent stays selected.
                            selectedFilterAttributeData.IsSelected = true;
                            attributeValue.IsSelected = true;
                        }
                        else
                        {
                            attributeValue.IsSelected = false;
                        }
                    }
                }

                // Check if there are any selected attributes 
                if (!selectedFilterAttributeData.FacetAttributeInfo.AttributeValuesInfo.Any(item => item.IsSelected == true))
                {
                    // The parent attribute is deselected once none of its values remain selected,
                    // so it can't stay active with no values chosen.
                    selectedFilterAttributeData.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// The count leaves out the default row: id -1 for stores, 1 for categories and 0 for
        /// attributes. For example, in store mode with the all-stores row and two stores checked,
        /// the count is 2 and the button shows the Apply string followed by " (2)". With only the
        /// all-stores row checked, the button shows the Apply string alone.
        /// </summary>
        public void UpdateApplyButtonText()
        {
            int defaultItemId = enumFilterValuesActivity == EnumFilterValuesActivityTypes.StoreActivity ? -1 : enumFilterValuesActivity == EnumFilterValuesActivityTypes.CategoryActivity ? 1 : 0;
            int itemCount = genericList.Where(item => item != null && item.IsAttributeChecked && item.AttributeID != defaultItemId).Count();
            if (itemCount > 0)
            {
                btnApply.Text = Common.GetStringResource(this, Resource.String.ApplyString) + " (" + itemCount.ToString() + ")";
            }
            else
            {
                btnApply.Text = Common.GetStringResource(this, Resource.String.ApplyString);
            }
        }

        #endregion
    }
}
