/*
 * Shows an editable shipping address form for checkout, filled either from the member's stored
 * details, which are loaded when the screen is created, or from an address passed in the intent
 * when the screen is opened from an order detail. An optional lookup box sends the typed text to
 * PCARepository, lists the returned choices, and on a tap either searches again inside a "Find"
 * choice or retrieves a full "Retrieve" address to fill the form. Pressing next validates the
 * fields against country-code rules and then saves through UserSession, either as a member address
 * change or, in order-detail mode, as an order address change whose result is handed back to the
 * caller as JSON. Event handlers are attached in OnResume and detached in OnPause. A fresh
 * CancellationTokenSource per search means only the latest search response is kept.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using RalriLin;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using Google.Android.Material.Snackbar;
using Newtonsoft.Json;

namespace IxtaLia.Activities
{
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class CheckoutAddressActivity : BaseActivity
    {
        protected override int layoutResource => Resource.Layout.activity_checkout_address;

        protected override string screenName { get { return "Checkout Address Screen"; } }

        private EditText nameEditText;
        private EditText street1EditText;
        private EditText street2EditText;
        private EditText townEditText;
        private EditText countyEditText;
        private EditText postcodeEditText;
        private EditText pcaEditText;
        private Button nextButton;
        private ProgressDialog progressDialog;
        private ProgressBar progressBar;
        private View overLayLayout;
        private ImageView imgCancelSearch;

        private LinearLayout actualLinearLayout;
        private LinearLayout pcaLinearLayout;

        private string jsonBasket;
        private Helpers.Models.BasketData intentBasket;
        private string countryInformation;
        /// <summary>
        /// Set while a save started from the next button is awaited, so a second tap cannot start a
        /// parallel save; it is cleared once that save returns.
        /// </summary>
        private bool isNextButtonClicked;
        /// <summary>
        /// The last search response that was kept; OnAutoCompleteItemSelected indexes its choice
        /// list by the tapped row position.
        /// </summary>
        private PCAAddressChoiceRootResponse pcaAddressChoiceRootResponse;
        /// <summary>
        /// Replaced on every new search; cancelling the previous source marks the older search so
        /// its response is dropped when it arrives.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private CancellationToken cancellationToken;
        private ErrorLayout errorLayout;
        private LinearLayout errorLinearLayout;
        private TextView errorTitleTextView;
        private TextView errorSubTitleTextView;

        private TextView mainToolbarTitleTextView;
        private Button errorRefreshBtn;
        /// <summary>
        /// True when GetUserAddress found a stored address; it picks the progress message shown
        /// while saving.
        /// </summary>
        private bool isAddressExist;

        /// <summary>
        /// Set when the form has been filled from a retrieved lookup address.
        /// </summary>
        private bool isPCAServiceUsed;

        private ListView suggestListView;
        private List<PCAAddressChoice> pcaAddressChoiceList;
        private PCAAdapter autoCompleteAdapter;
        private OnEditViewFocusChangeListener onEditViewFocusChangeListener;
        /// <summary>
        /// Lookup key chosen in InitVariables from the country code and passed to both lookup
        /// calls.
        /// </summary>
        private string strKey;
        private string strLanguagePref;
        /// <summary>
        /// Id of a "Find" choice to search inside; sent with the next search only and reset to
        /// empty once that search's response is kept.
        /// </summary>
        private string strLastId;
        private string strCountry;
        /// <summary>
        /// True while the lookup box holds non-blank text; search results are shown only while it
        /// is true, so a response that arrives after the box is cleared stays hidden.
        /// </summary>
        private bool suggestBoxesOn;
        private RalriLin.EntitiesV1.Checkout.GenerateOrderData generateOrderResponse;
        private UserAddressParams userAddressParams;
        private string errorTitle;
        private string errorSubtitle;

        /// <summary>
        /// Read from the "fromorderdetail" extra; it routes saves to the order address call and
        /// skips the member address load.
        /// </summary>
        private bool mIsFromOrderDetail = false;
        /// <summary>
        /// Order number from the intent, sent as the AddressId of an order address change.
        /// </summary>
        private int webOrderNumber;
        private int userid;
        /// <summary>
        /// Address decoded from the JSON "result" extra; shown directly when the member address is
        /// not loaded.
        /// </summary>
        private Address userAddressData;
        /// <summary>
        /// Address last loaded from the member details; isFormDataUpdated compares the form against
        /// it.
        /// </summary>
        private Address currentAddress;

        /// <summary>
        /// Creation order matters: the theme is set before base.OnCreate, because Android applies a
        /// theme only if it is set before views are created; InitVariables builds errorLayout,
        /// which SetupActivity then fills; and SetupActivity reads mIsFromOrderDetail and userid
        /// from the intent before the branch below uses them.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            GetIntentDataAndSetTheme();
            base.OnCreate(savedInstanceState);         

            FindControls();
            InitVariables();
            SetupActivity();
            // A logged-in checkout user outside order-detail mode has the stored address loaded
            // from the server. Otherwise an address passed in the intent fills the form at once,
            // without any network call.
            if (IxtaLialication.Current.CheckoutData.UserId != 0 && !mIsFromOrderDetail)
            { 
            await GetUserAddress(userid);
            }
            else
            {
                if (userAddressData != null)
                {
                    progressBar.Visibility = ViewStates.Gone;
                    actualLinearLayout.Visibility = ViewStates.Visible;
                    nextButton.Visibility = ViewStates.Visible;
                    errorLinearLayout.Visibility = ViewStates.Gone;
                    setOrderAddress(userAddressData);
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Each handler added here is removed in OnPause. Without that pairing, every pause and
            // resume would add another copy, and one tap would run the handler several times.
            if (nextButton != null)
                nextButton.Click += OnNextButtonClick;
            if (pcaEditText != null)
                pcaEditText.TextChanged += OnAutoCompleteItemTextChange;
            if (suggestListView != null)
                suggestListView.ItemClick += OnAutoCompleteItemSelected;

            if (overLayLayout != null)
                overLayLayout.Click += OnEmptyViewClick;
            if (imgCancelSearch != null)
                imgCancelSearch.Click += OnCancelImageClick;
            if (errorRefreshBtn != null)
                errorRefreshBtn.Click += OnRefreshButtonClick;
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Mirrors OnResume one for one, so the handlers are detached while the activity is not
            // in the foreground.
            if (nextButton != null)
                nextButton.Click -= OnNextButtonClick;
            if (pcaEditText != null)
                pcaEditText.TextChanged -= OnAutoCompleteItemTextChange;
            if (suggestListView != null)
                suggestListView.ItemClick -= OnAutoCompleteItemSelected;
            if (overLayLayout != null)
                overLayLayout.Click -= OnEmptyViewClick;
            if (imgCancelSearch != null)
                imgCancelSearch.Click -= OnCancelImageClick;
            if (errorRefreshBtn != null)
                errorRefreshBtn.Click -= OnRefreshButtonClick;
        }

        
        private void GetIntentDataAndSetTheme()
        {
            
            // Only Ireland and UK order types get the transparent window theme; every other order
            // type keeps the default theme.
            if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.Ireland ||
               IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.UK)
            {
                SetTheme(Resource.Style.Theme_TransparentWindow);
            }
            
        }

        private void FindControls()
        {
            mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.mainToolbarTitleTextView);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            nameEditText = FindViewById<EditText>(Resource.Id.nameEditText);
            street1EditText = FindViewById<EditText>(Resource.Id.street1EditText);
            street2EditText = FindViewById<EditText>(Resource.Id.street2EditText);
            townEditText = FindViewById<EditText>(Resource.Id.townEditText);
            countyEditText = FindViewById<EditText>(Resource.Id.countyEditText);
            postcodeEditText = FindViewById<EditText>(Resource.Id.postcodeEditText);
            nextButton = FindViewById<Button>(Resource.Id.nextButton);
            suggestListView = FindViewById<ListView>(Resource.Id.SuggestListView);
            pcaEditText = FindViewById<EditText>(Resource.Id.pcaEditText);
            overLayLayout = FindViewById<View>(Resource.Id.overLayLayout);
            imgCancelSearch = FindViewById<ImageView>(Resource.Id.imgCancelSearch);
            actualLinearLayout = FindViewById<LinearLayout>(Resource.Id.acutalLinearLayout);
            pcaLinearLayout = FindViewById<LinearLayout>(Resource.Id.pcaLinearLayout);
            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.errorLinearLayout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.errorTitleTextView);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.errorSubTitleTextView);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.errorRefreshBtn);
        }

        private void InitVariables()
        {
            countryInformation = IxtaLialication.Current.CountryCode;
            // The focus listener is given the overlay and the lookup box; OnEmptyViewClick and
            // FillPCAAddress later hide that same overlay.
            onEditViewFocusChangeListener = new OnEditViewFocusChangeListener(overLayLayout, pcaEditText);
            pcaEditText.OnFocusChangeListener = onEditViewFocusChangeListener;

            pcaAddressChoiceList = new List<PCAAddressChoice>();
            // The adapter is built over pcaAddressChoiceList, and FeedData and ClearData later
            // change what it shows.
            autoCompleteAdapter = new PCAAdapter(this, pcaAddressChoiceList);
            suggestListView.Adapter = autoCompleteAdapter;

            // "IE" selects one lookup key and every other country code selects the other; language
            // and country values for the lookup come from Common helpers given the same code.
            if (IxtaLialication.Current.CountryCode == "IE")
            {
                strKey = "YOUR_PCA_KEY_IRELAND";
            }
            else
            {
                strKey = "YOUR_PCA_KEY_UK";
            }

            strLanguagePref = Common.PCALanguagePreference(IxtaLialication.Current.CountryCode);
            strCountry = Common.PCACountryCode(IxtaLialication.Current.CountryCode);
            strLastId = "";
            // The spinner dialog cannot be cancelled by the user, so it stays up until code hides
            // or dismisses it after a save or lookup.
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.progress_dialog_waiting));
            progressDialog.SetCancelable(false);
            errorLayout = new ErrorLayout();
        }

        private void SetupActivity()
        {
            // Each extra is read only if present. With no "UserID" extra, userid falls back to the
            // checkout user id.
            if(this.Intent.HasExtra("fromorderdetail"))
            {
                mIsFromOrderDetail = this.Intent.GetBooleanExtra("fromorderdetail", false); 
                    
            }
            if(this.Intent.HasExtra("result"))
            {
                userAddressData = new Address();
                var result = this.Intent.GetStringExtra("result");
                 userAddressData = JsonConvert.DeserializeObject<Address>(result);
            }
            if (this.Intent.HasExtra("ordernumber"))
            {
                webOrderNumber = this.Intent.GetIntExtra("ordernumber", 0);
            }
            if (this.Intent.HasExtra("UserID"))
            {
                userid = this.Intent.GetIntExtra("UserID", 0);
            }
            else
            {
                userid = IxtaLialication.Current.CheckoutData.UserId;
            }
            // The colour filter on the refresh button background is applied only on API level 21
            // and above.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                errorRefreshBtn.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.SrcIn);
            }

            mainToolbarTitleTextView.SetText(Common.GetStringResource(this, Resource.String.hmbCheckoutLbl), TextView.BufferType.Normal);
            
            pcaLinearLayout.Visibility = ViewStates.Visible;
            // Wires the error panel views into errorLayout, which Common.HandlePostErrorState
            // receives in GetUserAddress.
            errorLayout.MainErrorLayout = errorLinearLayout;
            errorLayout.ProgressBar = progressBar;
            errorLayout.ErrorTitle = errorTitleTextView;
            errorLayout.ErrorSubTitle = errorSubTitleTextView;

            // With the capture-plus setting off, the lookup row is hidden and only manual entry
            // remains.
            if (!IxtaLialication.Current.AppSettings.IsCapturePlusEnabled)
                pcaLinearLayout.Visibility = ViewStates.Gone;
            

        }

        /// <summary>
        /// The re-entry flag is set only after validation passes, so a tap on an invalid form shows
        /// its toast without locking the button. isFormDataUpdated is evaluated against
        /// currentAddress at the moment of the tap, and its result is passed to whichever update
        /// method runs.
        /// </summary>
        private async void OnNextButtonClick(object sender, EventArgs e)
        {
            if (!isNextButtonClicked)
            {
                if (ValidateFields())
                {
                    isNextButtonClicked = true;
                    // An existing address gets the plain waiting message; a missing one gets the
                    // message about a mandatory address update.
                    if (isAddressExist)
                    {
                        progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.progress_dialog_waiting));
                    }
                    else
                    {
                        progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.progress_dialog_mandatory_address_update));
                    }
                    progressDialog.Show();
                    if (mIsFromOrderDetail == true)
                    {
                        await UpdateUserOrderAddress(isFormDataUpdated());
                    }
                    else { 
                    await UpdateUserAddress(isFormDataUpdated());
                    }

                    // The dismiss is skipped when the activity is finishing, because a successful
                    // save has already called Finish.
                    if (!IsFinishing && progressDialog != null)
                        progressDialog.Dismiss();
                    isNextButtonClicked = false;
                }
            }  
        }

        /// <summary>
        /// Hides the error panel and repeats the member address load for the same userid.
        /// </summary>
        public async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            errorLinearLayout.Visibility = ViewStates.Gone;
            await GetUserAddress(userid);
        }

        /// <summary>
        /// A tap on the overlay closes the lookup only when the box is empty or whitespace; if text
        /// is present, the overlay and its suggestion list stay open.
        /// </summary>
        private void OnEmptyViewClick(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(pcaEditText.Text.Trim()))
            {
                pcaEditText.ClearFocus();
                overLayLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Setting the text to empty raises TextChanged, whose empty branch also hides the cancel
        /// icon and clears suggestBoxesOn, so this method does not repeat those steps.
        /// </summary>
        private void OnCancelImageClick(object sender, EventArgs e)
        {
            pcaEditText.Text = "";
            pcaEditText.ClearFocus();
            autoCompleteAdapter.ClearData();
            autoCompleteAdapter.NotifyDataSetChanged();
            overLayLayout.Visibility = ViewStates.Gone;
            suggestListView.Visibility = ViewStates.Gone;
            HideKeyboard(pcaEditText);
        }

        /// <summary>
        /// Every text change starts a new search and cancels the previous source. Typing "S", "W",
        /// "1" starts three searches; the first two tokens are cancelled, so only the response to
        /// "SW1" is stored and shown, even if an earlier request finishes later.
        /// </summary>
        private async void OnAutoCompleteItemTextChange(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(pcaEditText.Text.Trim()))
            {
                suggestBoxesOn = false;
                imgCancelSearch.Visibility = ViewStates.Gone;
                autoCompleteAdapter.ClearData();
                autoCompleteAdapter.NotifyDataSetChanged();
                suggestListView.Visibility = ViewStates.Gone;
            }
            else
            {
                suggestBoxesOn = true;
                imgCancelSearch.Visibility = ViewStates.Visible;
                // The token is not passed to the repository call, so a cancelled request still
                // completes; FetchSuggestedAddress drops its response afterwards.
                if (cancellationTokenSource != null)
                {
                    cancellationTokenSource.Cancel();
                }
                cancellationTokenSource = new CancellationTokenSource();
                cancellationToken = cancellationTokenSource.Token;
                await FetchSuggestedAddress(pcaEditText.Text, cancellationToken);
            }
        }

        /// <summary>
        /// The tapped position indexes the stored response, not the adapter list. When no response
        /// has been stored yet, the property access throws and the catch passes the exception to
        /// Common.TrackError.
        /// </summary>
        private async void OnAutoCompleteItemSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                if (pcaAddressChoiceRootResponse.PCAAddressChoiceList != null
                    && pcaAddressChoiceRootResponse.PCAAddressChoiceList.Count > 0
                    && e.Position <= pcaAddressChoiceRootResponse.PCAAddressChoiceList.Count)
                {
                    var pcaAddressChoice = pcaAddressChoiceRootResponse.PCAAddressChoiceList[e.Position];
                    if (pcaAddressChoice != null)
                    {
                        // A "Find" choice is a group to search inside: its id goes into strLastId
                        // for the next search and its text replaces the box. That assignment
                        // raises TextChanged, which starts a search of its own; the source created
                        // here then cancels it, so only the search started on the following lines
                        // is kept.
                        if (pcaAddressChoice.Next == "Find")
                        {
                            strLastId = pcaAddressChoice.Id;
                            string searchBoxTextValue = pcaAddressChoice.Text;
                            pcaEditText.Text = searchBoxTextValue;
                            if (cancellationTokenSource != null)
                            {
                                cancellationTokenSource.Cancel();
                            }
                            cancellationTokenSource = new CancellationTokenSource();
                            cancellationToken = cancellationTokenSource.Token;
                            await FetchSuggestedAddress(searchBoxTextValue, cancellationToken);
                        }
                        else if (pcaAddressChoice.Next == "Retrieve")
                        {
                            string selectedId = pcaAddressChoice.Id;
                            FetchActualAddress(selectedId);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Disables next while loading and clears both error strings, so a subtitle left from an
        /// earlier failure cannot bring up the error panel after a successful retry.
        /// </summary>
        private async Task GetUserAddress(int memberId)
        {
            nextButton.Enabled = false;
            progressBar.Visibility = ViewStates.Visible;
            errorTitle = "";
            errorSubtitle = "";
            
            try
            {
                var data = await UserSession.PerformTask("GetMemberDetails", memberId, this);
                
                // A missing record or missing address counts as no stored address: the fields stay
                // as they are and the button shows the save label instead of next.
                if (data != null && (data.Address != null))
                {
                    this.isAddressExist = true;
                    this.currentAddress = data.Address;

                    var name = data.Address.Name;
                    // Each null field becomes an empty string before it is shown, and
                    // currentAddress keeps the loaded values as the baseline for change detection.
                    nameEditText.SetText(name != null ? name : "", TextView.BufferType.Normal);
                    var address = data.Address;
                    street1EditText.SetText(address.AddressLine1 != null ? address.AddressLine1 : "", TextView.BufferType.Normal);
                    street2EditText.SetText(address.AddressLine2 != null ? address.AddressLine2 : "", TextView.BufferType.Normal);
                    townEditText.SetText(address.Town != null ? address.Town : "", TextView.BufferType.Normal);
                    countyEditText.SetText(address.County != null ? address.County : "", TextView.BufferType.Normal);
                    postcodeEditText.SetText(address.Postcode != null ? address.Postcode : "", TextView.BufferType.Normal);
                    nextButton.Text = Common.GetStringResource(this, Resource.String.checkoutNextLbl);
                }
                else
                {
                    this.isAddressExist = false;
                    nextButton.Text = Common.GetStringResource(this, Resource.String.tagSaveAddressBtn);
                }
                RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Gone;
                    actualLinearLayout.Visibility = ViewStates.Visible;
                    nextButton.Visibility = ViewStates.Visible;
                    errorLinearLayout.Visibility = ViewStates.Gone;
                });


            }
            catch (TimeoutException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                errorSubtitle = Common.GetStringResource(this, Resource.String.requestTimeoutMessage);
            }
            catch (WebException)
            {
                      errorTitle = Common.GetStringResource(this, Resource.String.webErrorMainMessage);

                        // A WebException is reported as no internet when the connectivity check
                        // fails; otherwise it is reported with the timeout title and subtitle.
                        if (!await Common.IsConnectedToInternet())
                        {
                            errorSubtitle = Common.GetStringResource(this, Resource.String.noInternet);
                           
                        }
                        else
                        {
                            errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                            errorSubtitle = Common.GetStringResource(this, Resource.String.webResponseTimeoutSubtitle);
                           
                        }
            }
            catch (ApplicationException ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                errorSubtitle = ex.Message;
            }
            catch (Exception)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                errorSubtitle = Common.GetStringResource(this, Resource.String.unknown_error);
              
            }
            
            // Runs after success and after every caught failure, so the button is enabled again
            // and the spinner hidden in both cases. The error state is shown only when some catch
            // set a subtitle.
            nextButton.Enabled = true;
            progressBar.Visibility = ViewStates.Gone;
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                    Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle);
                });
            }

        }

        /// <summary>
        /// Saves the form as the address of the order given by webOrderNumber, under userid. The
        /// local errorSubtitle is separate from the field of the same name, so only failures inside
        /// this call produce the snackbar in the finally block.
        /// </summary>
        private async Task UpdateUserOrderAddress(bool isFormUpdated)
        {
            HideKeyboard(pcaEditText);
            string errorSubtitle = "";
           

            if (progressDialog != null)
                progressDialog.Show();
            try
            {
                userAddressParams = new UserAddressParams();
                // Every field is trimmed before it is sent; the country is the app country code,
                // and AddressId carries the order number instead of an address id.
                userAddressParams.UserAddress = new RalriLin.EntitiesV1.Address
                {
                    Name = nameEditText.Text.Trim(),
                    AddressLine1 = street1EditText.Text.Trim(),
                    AddressLine2 = street2EditText.Text.Trim(),
                    Town = townEditText.Text.Trim(),
                    County = countyEditText.Text.Trim(),
                    Postcode = postcodeEditText.Text.Trim(),
                    Country = countryInformation,
                    AddressId = webOrderNumber
                    
                };
                userAddressParams.UserId = userid;
               
                // On success the submitted address is serialised into a "result" extra and
                // returned with Result.Ok; that is the same key SetupActivity reads. On a false
                // result only a toast is shown and the screen stays open.
                if (await UserSession.PerformTask("ChangeMemberOrderAddress", userAddressParams, this))
                {
                    var result = JsonConvert.SerializeObject(userAddressParams.UserAddress);
                    var intent = new Intent();
                    intent.PutExtra("result", result);
                    SetResult(Result.Ok, intent);

                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.shippingAddressUpdated), ToastLength.Short);
                    this.Finish();
                }
                else
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.webResponseTimeoutSubtitle), ToastLength.Short);
                }
            }
            catch (TimeoutException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                errorSubtitle = Common.GetStringResource(this, Resource.String.requestTimeoutMessage);
            }
            catch (WebException)
            {

                errorTitle = Common.GetStringResource(this, Resource.String.webErrorMainMessage);
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.noInternet);
                }
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.webResponseTimeoutSubtitle);
                }
            }
            catch (ApplicationException ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                errorSubtitle = ex.Message;
            }
            catch (Exception)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                errorSubtitle = Common.GetStringResource(this, Resource.String.unknown_error);

            }
            finally
            {
                // Always runs, so the dialog is closed after success, after a false result and
                // after each exception, except when the activity is finishing.
                if (!IsFinishing && progressDialog != null)
                    progressDialog.Dismiss();
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    Snackbar.Make(progressBar, errorSubtitle, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.webResponseActionButton), v =>
                    {
                        Common.HideSnackBar();
                    }).Show();
                }
            }
        }

        /// <summary>
        /// Saves the form as the checkout member's address. The user id sent is the checkout user
        /// id, not the userid read from the intent.
        /// </summary>
        private async Task UpdateUserAddress(bool isFormUpdated)
        {
            HideKeyboard(pcaEditText);
            string errorSubtitle = "";
            bool isSuccess = true;

            if (progressDialog != null)
                progressDialog.Show();
            try
            {
                userAddressParams = new UserAddressParams();
                userAddressParams.UserAddress = new Address
                {
                    Name = nameEditText.Text.Trim(),
                    AddressLine1 = street1EditText.Text.Trim(),
                    AddressLine2 = street2EditText.Text.Trim(),
                    Town = townEditText.Text.Trim(),
                    County = countyEditText.Text.Trim(),
                    Postcode = postcodeEditText.Text.Trim(),
                    Country = countryInformation
                    
                };

                userAddressParams.UserId = IxtaLialication.Current.CheckoutData.UserId;
                isSuccess = false;
                // isSuccess mirrors the boolean returned by the "ChangeMemberAddress" task.
                if (await UserSession.PerformTask("ChangeMemberAddress", userAddressParams, this))
                {
                    isSuccess = true;
                }
                else
                {
                    isSuccess = false;
                }
                IxtaLialication.Current.CheckoutData.Address = userAddressParams.UserAddress;
                if (isSuccess)
                {
                    // On success the address is stored as JSON under "userAddress" through
                    // preferenceHelper's encrypted write, the app-wide checkout address is set,
                    // and the screen closes.
                    var result = JsonConvert.SerializeObject(userAddressParams.UserAddress);

                    preferenceHelper.PutEncryptedString("userAddress", result);
                    IxtaLialication.Current.CheckoutData.Address = userAddressParams.UserAddress;
                    this.Finish();
                }
                else
                {
                    // On a false result the error text is shown in a snackbar anchored to the
                    // second street field and the screen stays open.
                    errorSubtitle = Common.GetStringResource(this, Resource.String.errorUpdatingAddress);
                    Snackbar.Make(street2EditText, errorSubtitle, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.webResponseActionButton), v =>
                    {
                        Common.HideSnackBar();
                    }).Show();
                }
            }
            catch (TimeoutException)
            {
               errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                errorSubtitle = Common.GetStringResource(this, Resource.String.requestTimeoutMessage);
            }
            catch (WebException)
            {
                
                errorTitle = Common.GetStringResource(this, Resource.String.webErrorMainMessage);
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.noInternet);
                }
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.webResponseTimeoutSubtitle);
                }
            }
            catch (ApplicationException ex)
            {
               errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                errorSubtitle = ex.Message;
            }
            catch (Exception)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                errorSubtitle = Common.GetStringResource(this, Resource.String.unknown_error);

            }
            finally
            {
                // Any subtitle set by a catch, or by the false-result branch above, is shown in an
                // indefinite snackbar whose action button calls Common.HideSnackBar.
                if (!IsFinishing && progressDialog != null)
                    progressDialog.Dismiss();
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    Snackbar.Make(progressBar, errorSubtitle, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.webResponseActionButton), v =>
                    {
                        Common.HideSnackBar();
                    }).Show();
                }
            }
        }

        private bool ValidateFields()
        {
            if (string.IsNullOrEmpty(nameEditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.checkout_toast_full_name));
                return false;
            }
            if (!Regex.IsMatch(nameEditText.Text.Trim(), Common.GetValidNameRegex()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.checkout_toast_full_name_valid));
                return false;
            }
            if (string.IsNullOrEmpty(street1EditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.checkout_toast_street));
                return false;
            }
            if (!IsValidAddress(street1EditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.checkout_toast_street_invalid));
                return false;
            }
            if (!IsValidAddress(street2EditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.checkout_toast_street2_invalid));
                return false;
            }
            if (string.IsNullOrEmpty(townEditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.checkout_toast_town));
                return false;
            }
            if (IxtaLialication.Current.CountryCode == "IN" && string.IsNullOrEmpty(countyEditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.checkout_toast_county));
                return false;
            }
            if (string.IsNullOrEmpty(postcodeEditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.checkout_toast_postCode));
                return false;
            }
            if (!IsValidPostCode(postcodeEditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.checkout_toast_postCode_valid));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Whitelist check on the whole string: the pattern uses the * quantifier between ^ and $,
        /// so an empty string passes. "ES", "IC" and "MX" add Spanish accented letters and inverted
        /// marks; "PT", "NL" and "IT" add a wide range of accented Latin letters; "PL" adds Polish
        /// letters on top of that range.
        /// </summary>
        private bool IsValidAddress(string address)
        {
           if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC" || IxtaLialication.Current.CountryCode == "MX")
            {
                return Regex.IsMatch(address, "^[ A-Za-z0-9ÁÉÍÑÓÚÜ¡¿áéíñóúü!@#$&*()_\\-+[\\]{}|~`<>,./*;:\\'\"]*$", RegexOptions.IgnoreCase);
            }
            else if(IxtaLialication.Current.CountryCode == "PT" || IxtaLialication.Current.CountryCode == "NL" || IxtaLialication.Current.CountryCode == "IT")
            {
                return Regex.IsMatch(address, "^[ A-Za-z0-9\\sÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõö÷øùúûüýþÿıŒœŠšŸŽž!@#$&*()_\\-+[\\]{}|~`<>,./*;:\\'\"]*$", RegexOptions.IgnoreCase); 
            }
            else if(IxtaLialication.Current.CountryCode == "PL")
            {
                return Regex.IsMatch(address, "^[ A-Za-z0-9\\sÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõö÷øùúûüýþÿıŒœŠšŸŽžAaĄąBbCcĆćDdEeĘęFfGgHhIiJjKkLlŁłMmNnŃńOoÓóPpRrSsŚśTtUuWwYyZzŹźŻż!@#$&*()_\\-+[\\]{}|~`<>,./*;:\\'\"]*$", RegexOptions.IgnoreCase);
            }
            // Every other country allows only ASCII letters, digits, space and the listed
            // punctuation. "Flat 2, 10 High St." passes, while "50% Road" fails on % and "Straße"
            // fails on ß.
            return Regex.IsMatch(address, "^[ A-Za-z0-9!@#$&*()_\\-+[\\]{}|~`<>,./*;:\\'\"]*$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Postcode rules by country code; ValidateFields has already rejected an empty value
        /// before this runs.
        /// </summary>
        private bool IsValidPostCode(string postCode)
        {
            if (IxtaLialication.Current.CountryCode == "IN")
            {
                // Six digits with a non-zero first digit: "110001" passes, while "011001" and
                // "11001" fail.
                return Regex.IsMatch(postCode, "^[1-9][0-9]{5}$", RegexOptions.IgnoreCase);
            }
            else if (IxtaLialication.Current.CountryCode == "PL")
            {
              // Two digits, a hyphen, then three digits, as in "00-950".
              return  Regex.IsMatch(postCode, "^[0-9]{2}[\\-][0-9]{3}$", RegexOptions.IgnoreCase);         
            }
            else if(IxtaLialication.Current.CountryCode == "PT")
            {
                // Passes "1000-001", seven digits, or four digits. The last two patterns have no $
                // anchor, so any text that starts with four digits, such as "1000 Lisboa", also
                // passes.
                if(Regex.IsMatch(postCode, "^[0-9]{4}[\\-][0-9]{3}$", RegexOptions.IgnoreCase) || Regex.IsMatch(postCode, "^[0-9]{7}", RegexOptions.IgnoreCase) || Regex.IsMatch(postCode, "^[0-9]{4}", RegexOptions.IgnoreCase))
                {
                    return true;
                }
                return false;
            }
            else if (IxtaLialication.Current.CountryCode == "IT")
            {
                // Exactly five digits, as in "00184".
                return Regex.IsMatch(postCode, "^[0-9]{5}$", RegexOptions.IgnoreCase);
            }

            // Every other country allows letters, digits and spaces of any length: "SW1A 1AA"
            // passes, while "D02-X285" fails because of the hyphen.
            return Regex.IsMatch(postCode, "^[a-zA-Z0-9 ]*$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// With no loaded address, the form counts as updated only when name, street 1, town and
        /// postcode are all non-empty.
        /// </summary>
        private bool isFormDataUpdated()
        {
            if (this.currentAddress == null)
            {
                if (!string.IsNullOrEmpty(nameEditText.Text)
                   && !string.IsNullOrEmpty(street1EditText.Text)
                   && !string.IsNullOrEmpty(townEditText.Text)
                   && !string.IsNullOrEmpty(postcodeEditText.Text))
                    return true;
            }
            else if ((string.IsNullOrEmpty(this.currentAddress.Name) == true ?
                        !string.IsNullOrEmpty(nameEditText.Text) : this.currentAddress.Name.Trim() != nameEditText.Text.Trim())
                || (string.IsNullOrEmpty(this.currentAddress.AddressLine1) == true ? !string.IsNullOrEmpty(street1EditText.Text)
                    : this.currentAddress.AddressLine1.Trim() != street1EditText.Text.Trim())
                || (string.IsNullOrEmpty(this.currentAddress.AddressLine2) == true ? !string.IsNullOrEmpty(street2EditText.Text)
                    : this.currentAddress.AddressLine2.Trim() != street2EditText.Text.Trim())
                || (string.IsNullOrEmpty(this.currentAddress.Town) == true ? !string.IsNullOrEmpty(townEditText.Text)
                    : this.currentAddress.Town.Trim() != townEditText.Text.Trim())
                || (string.IsNullOrEmpty(this.currentAddress.County) == true ? !string.IsNullOrEmpty(countyEditText.Text)
                    : this.currentAddress.County.Trim() != countyEditText.Text.Trim())
                || (string.IsNullOrEmpty(this.currentAddress.Postcode) == true ? !string.IsNullOrEmpty(postcodeEditText.Text)
                    : this.currentAddress.Postcode.Trim() != postcodeEditText.Text.Trim())              
                )
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Returns true when Common.IsConnectedToInternet reports a connection; otherwise it shows
        /// an indefinite no-internet snackbar and returns false.
        /// </summary>
        private async Task<bool> CheckNetworkConnection()
        {
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            Snackbar.Make(street2EditText, Common.GetStringResource(this, Resource.String.noInternet), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.webResponseActionButton), action =>
            {
                Common.HideSnackBar();
            }).Show();
            return false;
        }

        private async Task FetchSuggestedAddress(string searchboxText, CancellationToken token)
        {
            string errorSubtitle;
            try
            {
                // The response is stored in a field only after the cancellation check. A cancelled
                // search therefore cannot replace the list that OnAutoCompleteItemSelected
                // indexes into.
                var response = await PCARepository.PCAFindAddress(strKey, strLanguagePref, searchboxText, strLastId, strCountry);
                if (token.IsCancellationRequested)
                {
                    return;
                }
                pcaAddressChoiceRootResponse = response;
                // The group id is used for one search only, so later typing searches the whole
                // country again.
                strLastId = "";
                if (pcaAddressChoiceRootResponse != null && pcaAddressChoiceRootResponse.PCAAddressChoiceList != null
                    && pcaAddressChoiceRootResponse.PCAAddressChoiceList.Count > 0)
                {
                    if (suggestBoxesOn)
                    {
                        autoCompleteAdapter.FeedData(pcaAddressChoiceRootResponse.PCAAddressChoiceList);
                        autoCompleteAdapter.NotifyDataSetChanged();
                        suggestListView.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    // An empty or missing result list is shown as a single "No address found" row
                    // with Id "0". That row exists only in the adapter; a tap on it indexes the
                    // stored response, whose list is empty, so the guard in
                    // OnAutoCompleteItemSelected ignores it.
                    if (suggestBoxesOn)
                    {
                        autoCompleteAdapter.ClearData();
                        List<PCAAddressChoice> pcaAddressChoiceList = new List<PCAAddressChoice>();
                        PCAAddressChoice pcaAddressChoice = new PCAAddressChoice();
                        pcaAddressChoice.Text = "No address found";
                        pcaAddressChoice.Id = "0";
                        pcaAddressChoiceList.Add(pcaAddressChoice);
                        autoCompleteAdapter.FeedData(pcaAddressChoiceList);
                        autoCompleteAdapter.NotifyDataSetChanged();
                        suggestListView.Visibility = ViewStates.Visible;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                return;
            }
            catch (TimeoutException)
            {
                errorSubtitle = Common.GetStringResource(this, Resource.String.requestTimeoutMessage);
                ShowToast(errorSubtitle);
            }
            catch (WebException)
            {
                // Network failures are reported as no internet, with a note that addresses could
                // not be fetched, or else with the timeout subtitle. An ApplicationException only
                // sets its message, without showing a toast.
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.noInternet) + ", can't fetch addresses";
                }
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.webResponseTimeoutSubtitle);
                }
                ShowToast(errorSubtitle);
            }
            catch (ApplicationException ex)
            {
                errorSubtitle = ex.Message;
            }
            catch (Exception)
            {
                errorSubtitle = Common.GetStringResource(this, Resource.String.unknown_error);
                ShowToast(errorSubtitle);
            }
        }

        /// <summary>
        /// Called without await from the selection handler, so the selection handler returns before
        /// the address arrives. The dialog is hidden on success and in every catch, and the
        /// keyboard is hidden afterwards whatever the outcome.
        /// </summary>
        private async void FetchActualAddress(string selectedId)
        {
            string errorSubtitle;
            try
            {
                progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.progress_dialog_fetching_address));
                progressDialog.Show();
                PCAAddressRootResponse pcaAddressRootResponse = await PCARepository.PCAFindAddress(strKey, selectedId);
                if (pcaAddressRootResponse != null && pcaAddressRootResponse.PCAAddressList != null
                    && pcaAddressRootResponse.PCAAddressList.Count > 0)
                {
                    // Only the first returned address is used; the suggestion list is cleared and
                    // hidden before the form is filled.
                    autoCompleteAdapter.ClearData();
                    autoCompleteAdapter.NotifyDataSetChanged();
                    suggestListView.Visibility = ViewStates.Gone;
                    string line1;
                    string line2;
                    if (string.IsNullOrEmpty(pcaAddressRootResponse.PCAAddressList[0].Line2))
                    {
                        line1 = pcaAddressRootResponse.PCAAddressList[0].Line1;
                        line2 = "";
                    }
                    else
                    {
                        line1 = pcaAddressRootResponse.PCAAddressList[0].Line1;
                        line2 = pcaAddressRootResponse.PCAAddressList[0].Line2;
                    }
                    // The country sent on the next save is reset to the app country code, whatever
                    // the lookup returned.
                    countryInformation = IxtaLialication.Current.CountryCode;
                    FillPCAAddress(line1, line2,
                  pcaAddressRootResponse.PCAAddressList[0].City,
                  pcaAddressRootResponse.PCAAddressList[0].County,
                  pcaAddressRootResponse.PCAAddressList[0].PostalCode);
                }
                progressDialog.Hide();
            }
            catch (TimeoutException)
            {
                progressDialog.Hide();
                errorSubtitle = Common.GetStringResource(this, Resource.String.requestTimeoutMessage);
                ShowToast(errorSubtitle);
            }
            catch (WebException)
            {
                progressDialog.Hide();
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.noInternet) + ", can't fetch address details";
                }
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.webResponseTimeout);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.webResponseTimeoutSubtitle);
                }
                ShowToast(errorSubtitle);
            }
            catch (ApplicationException ex)
            {
                progressDialog.Hide();
                errorSubtitle = ex.Message;
                ShowToast(errorSubtitle);
            }
            catch (Exception)
            {
                progressDialog.Hide();
                errorSubtitle = Common.GetStringResource(this, Resource.String.unknown_error);
                ShowToast(errorSubtitle);
            }
            HideKeyboard(pcaEditText);
        }

        /// <summary>
        /// Dismisses a dialog still showing when the activity is destroyed, unless the activity is
        /// finishing.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (progressDialog != null && progressDialog.IsShowing)
            {
                if (!IsFinishing && progressDialog != null)
                    progressDialog.Dismiss();
            }
        }

        /// <summary>
        /// Overwrites street, town, county and postcode with the lookup values and leaves the name
        /// as typed. It also clears the lookup box's focus and hides the overlay.
        /// </summary>
        private void FillPCAAddress(string address1, string address2, string city, string county, string pincode)
        {
            isPCAServiceUsed = true;
            pcaEditText.ClearFocus();
            overLayLayout.Visibility = ViewStates.Gone;

            street1EditText.Text = address1;
            street2EditText.Text = address2;
            townEditText.Text = city;
            countyEditText.Text = county;
            postcodeEditText.Text = pincode;
        }

        /// <summary>
        /// Long toasts are used for validation and lookup messages; the order save uses short
        /// toasts through Common directly.
        /// </summary>
        private void ShowToast(string message)
        {
            Common.ShowToast(this, message, ToastLength.Long);
        }
        /// <summary>
        /// Fills every field, including the name, from an address passed in the intent; null and
        /// empty values both become "". The button gets the next label, whether or not a member
        /// address exists.
        /// </summary>
        void setOrderAddress(Address address)
        {
            nameEditText.SetText(!string.IsNullOrEmpty(address.Name) ? address.Name : "", TextView.BufferType.Normal);
            street1EditText.SetText(!string.IsNullOrEmpty(address.AddressLine1) ? address.AddressLine1 : "", TextView.BufferType.Normal);
            street2EditText.SetText(!string.IsNullOrEmpty(address.AddressLine2) ? address.AddressLine2 : "", TextView.BufferType.Normal);
            townEditText.SetText(!string.IsNullOrEmpty(address.Town) ? address.Town : "", TextView.BufferType.Normal);
            countyEditText.SetText(!string.IsNullOrEmpty(address.County) ? address.County : "", TextView.BufferType.Normal);
            postcodeEditText.SetText(!string.IsNullOrEmpty(address.Postcode) ? address.Postcode : "", TextView.BufferType.Normal);
            nextButton.Text = Common.GetStringResource(this, Resource.String.checkoutNextLbl);

        }
    }
}
