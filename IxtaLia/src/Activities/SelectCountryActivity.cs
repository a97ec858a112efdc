/*
 * Lets the user pick a region and, when a different enabled one is chosen, resets local state and
 * relaunches the app under the new country code. OnCreate loads the stored "CountryCode" entry and
 * the manifest meta data, fills the list, and routes each click through a BackgroundWorker into
 * OnListItemClicked, which reads the clicked index from a shared field. Switching needs a
 * connection: it saves the new code, resets sync timestamps, clears basket, saved items and
 * preferences, then restarts the launch activity in a cleared task. The category and store fetch
 * helpers leave results in fields and flags that IsDataAvaiableAndUpdatedForNewCountry checks
 * before writing them.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using IxtaLia.Helpers;
using GarvaNo;
using IxtaLia.Helpers.AppAnalytics;
using Google.Android.Material.Snackbar;
using GarvaNo.Entities;
using RalriLin.EntitiesV1.Stores;
using System.Collections.Generic;
using System.Linq;
using RalriLin.RepositoriesV1;
using RalriLin.Common;
using RalriLin.Entities;
using RalriLin.Helpers.Models;
using System.ComponentModel;
using System.Threading.Tasks;
using Store = RalriLin.EntitiesV1.Store;

namespace IxtaLia.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class SelectCountryActivity : BaseActivity
    {
        /// <summary>
        /// Display name of the stored region. It stays null when no CountryCode entry exists, so
        /// every clicked item then counts as a change.
        /// </summary>
        string selectedCountry;
        ListView countryListView;
        /// <summary>
        /// countryCode holds the persisted "CountryCode" meta entry, which is changed and saved
        /// when a new region is applied.
        /// </summary>
        private JalteNorMetaData countryCode, categoryMetaData;

        /// <summary>
        /// Each flag is set to true by its fetch helper only when all of that helper's data came
        /// back non-empty, and neither helper sets it back to false.
        /// </summary>
        private bool isCategoryDataUpdated;
        private bool isStoreDataUpdated;

        private List<SuperCategory> superCatsList;
        private List<ProductLine> productLineList;
        private List<Category> categoryList;
        private List<Store> storesData;
        ProgressDialog progressDialog;
        /// <summary>
        /// Guards OnListItemClicked against re-entry. It is set on entry and cleared after the
        /// final dismiss is posted.
        /// </summary>
        bool isListItemClicked = false;
        protected override int layoutResource => Resource.Layout.activity_select_country;

        protected override string screenName => "Select Region Screen";

        /// <summary>
        /// Display names for the list. Each must match a case in GetCountryCode, or it falls back
        /// to the code "UK".
        /// </summary>
        readonly string[] availableCountries = { "Australia", "India", "UK", "Ireland", "Italy", "Canary Islands", "Spain", "Mexico", "Portugal", "Poland", "Netherlands" };
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Index of the last clicked item. The click handler writes it, and OnListItemClicked reads
        /// it on the worker thread.
        /// </summary>
        private int position;
        /// <summary>
        /// Application meta data from the manifest, holding the per-region "is&lt;code&gt;Enabled"
        /// flags and "DatabaseVer".
        /// </summary>
        private Bundle? bundle = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The field starts null, so the meta data is loaded once per instance.
            if (bundle == null)
                bundle = PackageManager.GetApplicationInfo(PackageName, PackageInfoFlags.MetaData).MetaData;

            var txtvwTitle = FindViewById<TextView>(Resource.Id.txtTitle);
            txtvwTitle.SetText(Common.GetStringResource(this, Resource.String.select_region), TextView.BufferType.Normal);

            // A stored code such as "IE" becomes the display name "Ireland" for the adapter. A
            // missing entry gets an empty value that is filled in on a switch.
            countryCode = App.Database.GetJalteNorMetaData("CountryCode");

            if (countryCode == null)
            {
                countryCode = new JalteNorMetaData()
                {
                    Key = "CountryCode",
                    Value = string.Empty
                };
            }
            else
            {
                selectedCountry = GetCountryName(countryCode.Value);
            }

            var listCountries = new List<string>();

            foreach (var country in availableCountries)
            {
                listCountries.Add(country);
            }
            // Sorting with the default comparer puts list positions in alphabetical order rather
            // than array order, and GetItemAtPosition resolves the clicked name from this sorted
            // order.
            listCountries.Sort();

            backgroundWorker = new BackgroundWorker();

            backgroundWorker.WorkerSupportsCancellation = false;

            // Clicks are handled off the UI thread, so OnListItemClicked posts every UI change
            // through RunOnUiThread.
            backgroundWorker.DoWork += UpdateDataForNewCountry;

            backgroundWorker.RunWorkerCompleted += RunWorkerCompleted;

            countryListView = FindViewById<ListView>(Resource.Id.countryListView);
            var adapter = new CountryListAdapter(this, listCountries, selectedCountry);
            countryListView.Adapter = adapter;
            countryListView.ItemClick += (sender, e) =>
            {
                position = e.Position;
                // A click that arrives while the worker is still busy is dropped, not queued.
                if (!backgroundWorker.IsBusy)
                    backgroundWorker.RunWorkerAsync();
            };
            // Created up front so the final dismiss always has an instance, even when no dialog
            // was shown for this click.
            progressDialog = new ProgressDialog(this);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
        }

        /// <summary>
        /// Does nothing on completion: every outcome is handled inside OnListItemClicked.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private async void UpdateDataForNewCountry(object sender, DoWorkEventArgs e)
        {
            await OnListItemClicked();
        }

        /// <summary>
        /// Applies the clicked region. Picking the current region closes the screen, a disabled one
        /// shows a toast, and an enabled one with no connection shows a snackbar. Otherwise the
        /// state is reset and the app restarts. In every case the dismiss is posted and the guard
        /// is reset afterwards.
        /// </summary>
        public async Task OnListItemClicked() 
        {
            if (!isListItemClicked)
            {
                isListItemClicked = true;
             
                var newSelectedCountry = countryListView.GetItemAtPosition(position);

                if (newSelectedCountry.ToString() != selectedCountry)
                {
                    // Example: "Spain" gives "ES", so the flag looked up is "isESEnabled". A
                    // missing key reads as false and leads to the toast.
                    var newCountryCode = GetCountryCode(newSelectedCountry.ToString());
                    string isCountryAvailableKey = ("is") + newCountryCode + "Enabled";
                    if (bundle.GetBoolean(isCountryAvailableKey))
                    {
                        // The dialog is not cancelable, so the user cannot interact while
                        // preferences and the database are rewritten.
                        this.RunOnUiThread(new Action(() =>
                        progressDialog = ProgressDialog.Show(this, "", Common.GetStringResource(this, Resource.String.common_msg_setting_new_region), false, false)));
                        if (Common.IsConnectedToInternetConnectiveManager())
                        {
                            // The card value and member id are captured before the preference
                            // clear below, so the card can be written back afterwards.
                            string jaltenorCardValue     = string.Empty;
                            int memberId    = 0;
                            string Userdata = preferenceHelper.GetDecryptedString("userDataSerialized", "");
                            if (!string.IsNullOrEmpty(Userdata))
                            {
                                var myDeserializedObjList = JsonConvert.DeserializeObject<Member>(Userdata);
                                if (myDeserializedObjList != null)
                                {
                                    // The card key uses the old country code, read before any
                                    // change to IxtaLialication.Current.
                                    jaltenorCardValue= PreferenceHelper.With(this).GetString(IxtaLialication.Current.CountryCode + "cexcard" +
                                       myDeserializedObjList.MemberId.ToString(), null);
                                    memberId=myDeserializedObjList.MemberId;
                                }
                            }
                            Common.UnsubscribeToFirebaseTopic(this);
                            // From here the new code is only in memory. It reaches the database at
                            // the later SaveJalteNorMetaData(countryCode) call.
                            countryCode.Value = newCountryCode;
                            IxtaLialication.Current.GlobalScreenHitsCounter = 0;

                            // One object is reused for three keys, and only its Key changes
                            // between saves. This resets the super category, category and store
                            // sync times to the earliest possible DateTime.
                            var lastUpdatedMetaDataCalalogue = new JalteNorMetaData()
                            {
                                Key = "SuperCatLastSynced",
                                Value = DateTime.MinValue.ToString()
                            };
                            App.Database.DeleteAllSaveForLaterItem();
                            App.Database.SaveJalteNorMetaData(lastUpdatedMetaDataCalalogue);

                            lastUpdatedMetaDataCalalogue.Key = "CatsLastSynced";
                            App.Database.SaveJalteNorMetaData(lastUpdatedMetaDataCalalogue);

                            App.Database.SaveJalteNorMetaData(countryCode);

                            lastUpdatedMetaDataCalalogue.Key = "StoreListSyncLastUpdated";
                            App.Database.SaveJalteNorMetaData(lastUpdatedMetaDataCalalogue);

                            // Read before Clear with a default of true. Afterwards it lives only
                            // in IxtaLialication.Current, because Clear removes it from the
                            // preferences.
                            var isLoggedFirstTime = PreferenceHelper.With(this).GetBoolean("isLoggedFirstTime", true);

                            IxtaLialication.Current.CheckoutData = new CheckoutData();
                            IxtaLialication.Current.basketData = new Helpers.Checkout.BasketData();
                            // Wipes every preference. The onboarding flags below are written back
                            // as completed, except the back-in-stock flag, which is set to false.
                            PreferenceHelper.With(this).Clear();

                            PreferenceHelper.With(this).PutBoolean("isHomeScreenOnBoardingCompleted", true);
                            PreferenceHelper.With(this).PutBoolean("isFilterScreenOnBoardingCompleted", true);
                            PreferenceHelper.With(this).PutBoolean("isHomeScreenBasketOnBoardingCompleted", true);
                            PreferenceHelper.With(this).PutBoolean("isBarcodeOnboardingCompleted", true);
                            PreferenceHelper.With(this).PutBoolean("isHomeScreenMenuOnBoardingCompleted", true);
                            PreferenceHelper.With(this).PutBoolean("isSaveforlaterBasketOnBoardingCompleted", true);
                            PreferenceHelper.With(this).PutBoolean("isHomeScreenSaveForLaterOnBoardingCompleted", true);
                            PreferenceHelper.With(this).PutBoolean("isBackInStockBoardingCompleted", false);
                            PreferenceHelper.With(this).PutBoolean("isMembershipCardOnBoardingCompleted", true);
                            // A member id of 0 means no stored user data was found, so there is no
                            // card to restore.
                            if (memberId != 0)
                            {
                                // The card is written back under a key built the same way as the
                                // read above: IxtaLialication.Current.CountryCode, then "cexcard",
                                // then the member id.
                                PreferenceHelper.With(this).PutString(IxtaLialication.Current.CountryCode + "cexcard" + memberId.ToString(), jaltenorCardValue);
                            }
                            IxtaLialication.Current.isLoggedFirstTimeCommon = isLoggedFirstTime;
                            App.Database.ClearBasket();
                            App.Database.ClearBasketItem();
                            IxtaLialication.Current.basketCount = 0;

                            // The manifest's database version is stored again because Clear
                            // removed the saved one.
                            int dbVersion = bundle.GetInt("DatabaseVer");
                            PreferenceHelper.With(this).PutInt("DatabaseVersion", dbVersion);
                            AnalyticsHelper.GetInstance(this).SetUserProperty("country_selected", countryCode.Value);

                            // ClearTask with NewTask drops this activity stack and starts the
                            // launcher activity fresh, so the app reloads with the new code.
                            var intent = this.BaseContext.PackageManager.GetLaunchIntentForPackage(this.BaseContext.PackageName);
                            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);

                            StartActivity(intent);
                        }
                        else
                        {
                            // Nothing is saved in this branch. The indefinite snackbar stays until
                            // its action hides it.
                            this.RunOnUiThread(new Action(() =>
                            Snackbar
                                   .Make(countryListView, Common.GetStringResource(this, Resource.String.app_home_connection_lost), Snackbar.LengthIndefinite)
                                   .SetAction(Common.GetStringResource(this, Resource.String.app_home_connection_retry), (v) =>
                                   {
                                       Common.HideSnackBar();
                                   })
                                   .Show()));
                        }
                    }
                    else {
                        ShowToast();
                    }
                }
                else
                {
                    // Same region as the stored one, so the screen closes without changes.
                    this.RunOnUiThread(new Action(() =>
                    {
                        base.OnBackPressed();
                    }));
                }
                // The dismiss is skipped if the activity is finishing. The guard flag is reset
                // right after posting, so it may clear before the dismiss runs.
                this.RunOnUiThread(new Action(() =>
                {
                    if (!IsFinishing && progressDialog != null)
                    {
                        progressDialog.Dismiss();
                    }
                })); isListItemClicked = false;
            }
        }

        /// <summary>
        /// Sets the app country, then fetches categories and then stores. Only when both flags are
        /// set does it write the three category lists and the stores to the database and stamp
        /// "CategoryLastUpdated" and "StoreListSyncLastUpdated" with the current time. An empty
        /// code, an incomplete fetch or any exception returns false.
        /// </summary>
        private async Task<bool> IsDataAvaiableAndUpdatedForNewCountry(string newCountryCode)
        {
            try
            {
                // en-GB fixes the timestamp pattern, with the day before the month.
                var culture = new System.Globalization.CultureInfo("en-GB");
                if (string.IsNullOrEmpty(newCountryCode))
                {
                    return false;
                }
                CountryInformation.SetCountry(newCountryCode);
                await IsDataAvaiableForCategories();
                await IsDataAvaiableForStores();

                if (isCategoryDataUpdated
                    && isStoreDataUpdated
                    )
                {
                    //INSERT TO DB
                    App.Database.UpdateSuperCategories(superCatsList);
                    App.Database.UpdateProductLines(productLineList);
                    App.Database.UpdateCategories(categoryList);
                    var lastUpdatedMetaDataSync = App.Database.GetJalteNorMetaData("CategoryLastUpdated");

                    if (lastUpdatedMetaDataSync != null)
                    {
                        lastUpdatedMetaDataSync.Value = DateTime.Now.ToString(culture.DateTimeFormat);
                        App.Database.SaveJalteNorMetaData(lastUpdatedMetaDataSync);
                    }
                    else
                    {
                        lastUpdatedMetaDataSync = new JalteNorMetaData
                        {
                            Key = "CategoryLastUpdated",
                            Value = DateTime.Now.ToString(culture.DateTimeFormat)
                        };
                    }
                    App.Database.UpdateStoresForSearchAndroid(storesData);
                    var lastUpdatedMetaData = App.Database.GetJalteNorMetaData("StoreListSyncLastUpdated");

                    if (lastUpdatedMetaData != null)
                    {
                        lastUpdatedMetaData.Value = DateTime.Now.ToString(culture.DateTimeFormat);
                        App.Database.SaveJalteNorMetaData(lastUpdatedMetaData);
                    }
                    else
                    {
                        lastUpdatedMetaData = new JalteNorMetaData
                        {
                            Key = "StoreListSyncLastUpdated",
                            Value = DateTime.Now.ToString(culture.DateTimeFormat)
                        };
                    }
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Makes three dependent requests: super category ids feed the product line request, and
        /// product line ids feed the category request. The three lists and the flag are stored only
        /// when all three responses are non-empty; otherwise the fields keep their earlier values.
        /// </summary>
        private async Task IsDataAvaiableForCategories()
        {
            var superCategoriesResponse = await CategoryRepository.GetSuperCategories();

            if (superCategoriesResponse.Response.SuperCatData.SuperCategoryList != null
                && superCategoriesResponse.Response.SuperCatData.SuperCategoryList.Count > 0)
            {
                var superCategoryIds = superCategoriesResponse.Response.SuperCatData.SuperCategoryList.Select(category => category.SuperCatId).ToList();

                if (superCategoryIds.Count > 0)
                {
                    var productLinesResponse = await CategoryRepository.GetProductLines(superCategoryIds);

                    if (productLinesResponse.Response.ProdLineData.ProductLineList != null
                        && productLinesResponse.Response.ProdLineData.ProductLineList.Count > 0)
                    {
                        var productLineIds = productLinesResponse.Response.ProdLineData.ProductLineList.Select(category => category.ProductLineId).ToList();

                        if (productLineIds.Count > 0)
                        {
                            var categoriesResponse = await CategoryRepository.GetCategories(productLineIds);

                            if (categoriesResponse.Response.CatData.CategoryList != null
                                && categoriesResponse.Response.CatData.CategoryList.Count > 0)
                            {
                                superCatsList = superCategoriesResponse.Response.SuperCatData.SuperCategoryList;
                                productLineList = productLinesResponse.Response.ProdLineData.ProductLineList;
                                categoryList = categoriesResponse.Response.CatData.CategoryList;
                                isCategoryDataUpdated = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the selected fields of each fetched store into a new Store. An empty result
        /// leaves storesData and the flag unchanged.
        /// </summary>
        private async Task IsDataAvaiableForStores()
        {
            var storesResponse = await StoreRepository.GetAllStores();
            var stores = new List<Store>();

            for (var i = 0; i < storesResponse.Count; i++)
            {
                stores.Add(new Store
                {
                    StoreId = storesResponse[i].StoreId,
                    StoreName = storesResponse[i].StoreName,
                    RegionName = storesResponse[i].RegionName,
                    Latitude = storesResponse[i].Latitude,
                    Longitude = storesResponse[i].Longitude,
                    PhoneNumber = storesResponse[i].PhoneNumber,
                    SearchClicknCollectByLatlong = storesResponse[i].SearchClicknCollectByLatlong
                });
            }

            if (stores != null && stores.Count != 0)
            {
                storesData = stores;
                isStoreDataUpdated = true;
            }
        }

        /// <summary>
        /// Maps a stored two-letter code to its list display name. Any unmatched code, "GB"
        /// included, returns "UK".
        /// </summary>
        string GetCountryName(string countryCode)
        {
            switch (countryCode)
            {
                case "GB":
                    return "UK";
                case "ES":
                    return "Spain";
                case "IE":
                    return "Ireland";
                case "IN":
                    return "India";
                case "PT":
                    return "Portugal";
                case "NL":
                    return "Netherlands";
                case "AU":
                    return "Australia";
                case "PL":
                    return "Poland";
                case "MX":
                    return "Mexico";
                case "IC":
                    return "Canary Islands";
                case "IT":
                    return "Italy";

                default:
                    return "UK";
            }
        }

        /// <summary>
        /// Maps the names in availableCountries back to codes. "UK" maps to the code "UK", and any
        /// unknown name also returns "UK".
        /// </summary>
        string GetCountryCode(string countryName)
        {
            switch (countryName)
            {
                case "UK":
                    return "UK";
                case "Spain":
                    return "ES";
                case "Ireland":
                    return "IE";
                case "India":
                    return "IN";
                case "Portugal":
                    return "PT";
                case "Netherlands":
                    return "NL";
                case "Australia":
                    return "AU";
                case "Poland":
                    return "PL";
                case "Mexico":
                    return "MX";
                case "Canary Islands":
                    return "IC";
                case "Italy":
                    return "IT";

                default:
                    return "UK";
            }
        }

        /// <summary>
        /// Posts the toast to the UI thread because it is called from the worker thread in
        /// OnListItemClicked.
        /// </summary>
        void ShowToast()
        {
            this.RunOnUiThread(new Action(() =>
            {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.feature_not_available), ToastLength.Long!);
               
            }));

        }

    }
}
