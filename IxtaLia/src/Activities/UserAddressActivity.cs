/*
 * Shows and edits a member's postal address, with an optional search box that suggests addresses
 * as the user types. OnCreate finds the views, then builds the adapter, the progress dialog and
 * the search settings, then loads the address for the user id in the intent and fills the form.
 * Each keystroke in the search box starts a find lookup and marks the previous one stale. Picking
 * a suggestion either drills into it with another find or retrieves the full address into the form
 * fields. Saving validates the fields for the current country and sends the address only when a
 * field differs from the loaded one. On success it stores the address in encrypted preferences and
 * in the checkout data, then closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Google.Android.Material.Snackbar;
using Android.Text;
using Android.Views;
using Android.Widget;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using RalriLin;
using RalriLin.EntitiesV1;
using Newtonsoft.Json;
using Object = Java.Lang.Object;

namespace IxtaLia.Activities
{
    #region UserAddress Activity
    [Activity(Label = "UserAddressActivity", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class UserAddressActivity : BaseActivity
    {
        #region Controls
        EditText nameEditText, street1EditText, street2EditText, townEditText, countyEditText, postcodeEditText, pcaEditText;
        TextView subTitleTextView, userCountryTextView;
        Button updateBtn;
        ProgressDialog progressDialog;
        ProgressBar progressBar;
        View overLayLayout;
        ImageView imgCancelSearch;
        LinearLayout actualLinearLayout, pcaLinearLayout;
        LinearLayout errorLinearLayout;
        TextView errorTitleTextView, errorSubTitleTextView;
        Button errorRefreshBtn;
        #endregion
        #region Variables
        /// <summary>
        /// Read from the "userID" intent extra in SetupActivity; 0 when the extra is absent, in
        /// which case OnCreate skips loading the stored address.
        /// </summary>
        int userId;
        /// <summary>
        /// Country code shown under the form and sent with the saved address; FetchActualAddress
        /// sets it again from the current application country.
        /// </summary>
        string countryInformation;
        /// <summary>
        /// Set by GetUserAddress: true when the member already has an address. It picks the save
        /// button label and the progress message.
        /// </summary>
        bool isAddressExist;
        ListView suggestListView;
        /// <summary>
        /// Backing list handed to the adapter at construction; later results go in through FeedData
        /// and ClearData rather than by replacing this field.
        /// </summary>
        List<PCAAddressChoice> pcaAddressChoiceList;
        PCAAdapter autoCompleteAdapter;
        OnEditViewFocusChangeListener onEditViewFocusChangeListener;
        /// <summary>
        /// Search settings passed to every find request. strLastId is the id of a "Find" choice the
        /// user drilled into. It is empty when the search is not scoped, and it is reset after each
        /// find response that is not stale.
        /// </summary>
        string strKey, strLanguagePref, strLastId, strCountry;
        /// <summary>
        /// True while the search box holds non-blank text. A response that arrives after the box
        /// was cleared is then not shown.
        /// </summary>
        bool suggestBoxesOn;
        /// <summary>
        /// Latest find response; OnAutoCompleteItemSelected indexes into this list, not the
        /// adapter's list, to find the tapped choice.
        /// </summary>
        PCAAddressChoiceRootResponse pcaAddressChoiceRootResponse;
        /// <summary>
        /// Replaced on every new find request; cancelling the old source makes
        /// FetchSuggestedAddress drop that request's late response.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;
        CancellationToken cancellationToken;
        /// <summary>
        /// Address loaded from the server, kept as the baseline that isFormDataUpdated compares the
        /// edited fields against.
        /// </summary>
        Address currentAddress;
        bool isPCAServiceUsed;
        ErrorLayout errorLayout;
        #endregion

        #region Fields
        protected override int layoutResource => Resource.Layout.activity_useraddress;
        protected override string screenName => "User Address Screen";
        #endregion
        #region Methods
        /// <summary>
        /// Order matters: InitVariables wires the search box, overlay and list found by
        /// FindControls, and SetupActivity reads userId, which the check below needs.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();
            SetupActivity();
            if (userId != 0)
            {
                await GetUserAddress();
            }
        }

        /// <summary>
        /// Handlers are attached here and removed in OnPause, so each one is attached exactly once
        /// while the screen is in the foreground. Without the removal, every resume would add
        /// another copy, and one tap would save twice.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (updateBtn != null)
            {
                updateBtn.Click += OnUpdateUserAddressButtonClick;
            }
            if (pcaEditText != null)
            {
                pcaEditText.TextChanged += OnAutoCompleteItemTextChange;
            }
            if (suggestListView != null)
            {
                suggestListView.ItemClick += OnAutoCompleteItemSelected;
            }
            if (overLayLayout != null)
            {
                overLayLayout.Click += OnEmptyViewClick;
            }
            if (imgCancelSearch != null)
            {
                imgCancelSearch.Click += OnCancelImageClick;
            }
            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click += OnRefreshButtonClick;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (updateBtn != null)
            {
                updateBtn.Click -= OnUpdateUserAddressButtonClick;
            }
            if (pcaEditText != null)
            {
                pcaEditText.TextChanged -= OnAutoCompleteItemTextChange;
            }
            if (suggestListView != null)
            {
                suggestListView.ItemClick -= OnAutoCompleteItemSelected;
            }
            if (overLayLayout != null)
            {
                overLayLayout.Click -= OnEmptyViewClick;
            }
            if (imgCancelSearch != null)
            {
                imgCancelSearch.Click -= OnCancelImageClick;
            }
            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click -= OnRefreshButtonClick;
            }
        }

        /// <summary>
        /// Must run before InitVariables and SetupActivity, which dereference these views without
        /// null checks.
        /// </summary>
        void FindControls()
        {
            subTitleTextView = FindViewById<TextView>(Resource.Id.useraddress_subTitleText);
            progressBar = FindViewById<ProgressBar>(Resource.Id.useraddress_progress_bar);
            nameEditText = FindViewById<EditText>(Resource.Id.useraddress_nameEdit);
            street1EditText = FindViewById<EditText>(Resource.Id.useraddress_street1Edit);
            street2EditText = FindViewById<EditText>(Resource.Id.useraddress_street2Edit);
            townEditText = FindViewById<EditText>(Resource.Id.useraddress_townEdit);
            countyEditText = FindViewById<EditText>(Resource.Id.useraddress_countyEdit);
            postcodeEditText = FindViewById<EditText>(Resource.Id.useraddress_postcodeEdit);
            updateBtn = FindViewById<Button>(Resource.Id.useraddress_updateBtn);
            userCountryTextView = FindViewById<TextView>(Resource.Id.useraddress_countryEdit);
            suggestListView = FindViewById<ListView>(Resource.Id.useraddress_suggestList);
            pcaEditText = FindViewById<EditText>(Resource.Id.useraddress_pcaEdit);
            overLayLayout = FindViewById<View>(Resource.Id.useraddress_emptyviewLayout);
            imgCancelSearch = FindViewById<ImageView>(Resource.Id.useraddress_cancelImageview);
            actualLinearLayout = FindViewById<LinearLayout>(Resource.Id.useraddress_actualLayout);
            pcaLinearLayout = FindViewById<LinearLayout>(Resource.Id.useraddress_pcaLayout);
            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.errorlayout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.errorTitle);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.errorSubtitle);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.errorRefreshBtn);
        }

        /// <summary>
        /// The focus listener gets the overlay and search box so it can react to focus on the
        /// search box.
        /// </summary>
        void InitVariables()
        {
            countryInformation = IxtaLialication.Current.CountryCode;
            onEditViewFocusChangeListener = new OnEditViewFocusChangeListener(overLayLayout, pcaEditText);
            pcaEditText.OnFocusChangeListener = onEditViewFocusChangeListener;
            pcaAddressChoiceList = new List<PCAAddressChoice>();
            autoCompleteAdapter = new PCAAdapter(this, pcaAddressChoiceList);
            suggestListView.Adapter = autoCompleteAdapter;

            // The search key depends on the application country: "IE" selects one key and every
            // other code selects the other.
            if (IxtaLialication.Current.CountryCode == "IE")
            {
                strKey = "YOUR_PCA_KEY_IE";
            }
            else
            {
                strKey = "YOUR_PCA_KEY";
            }
            strLanguagePref = Common.PCALanguagePreference(IxtaLialication.Current.CountryCode);
            strCountry = Common.PCACountryCode(IxtaLialication.Current.CountryCode);
            // Empty means the first find is not scoped to a previously chosen container.
            strLastId = "";

            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.error_progress));
            // Not cancelable, so the user cannot dismiss it with back while a save or address
            // retrieval is in progress.
            progressDialog.SetCancelable(false);
            errorLayout = new ErrorLayout();

        }

        void SetupActivity()
        {
            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.fragmentuseraddress_title);
            // Missing extra yields 0, which OnCreate treats as "no user, nothing to load".
            userId = Intent.GetIntExtra("userID", 0);
            // Tinting the refresh button background is only done on API level 21 and above.
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
            {
                errorRefreshBtn.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.SrcIn);
            }
            // The search row is shown by default and hidden again below when the application
            // settings turn IsCapturePlusEnabled off.
            pcaLinearLayout.Visibility = ViewStates.Visible;
            // Gives the error helper the views it needs, so GetUserAddress can show a failure
            // state through Common.HandlePostErrorState.
            errorLayout.MainErrorLayout = errorLinearLayout;
            errorLayout.ProgressBar = progressBar;
            errorLayout.ErrorTitle = errorTitleTextView;
            errorLayout.ErrorSubTitle = errorSubTitleTextView;
            if (!IxtaLialication.Current.AppSettings.IsCapturePlusEnabled)
            {
                pcaLinearLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Validation runs first; nothing is sent and no dialog appears when a field fails. The
        /// dialog is dismissed after UpdateUserAddress finishes, whichever path it took.
        /// </summary>
        async void OnUpdateUserAddressButtonClick(object sender, EventArgs e)
        {
            // The keyboard is hidden before validation, so the toast for an invalid field is not
            // covered by it.
            HideKeyboard(pcaEditText);
            if (ValidateInputFields())
            {
                if (isAddressExist)
                    progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.error_progress));
                else
                    progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.profileaddress_updateaddresst));
                progressDialog.Show();
                // The change check is evaluated now, against the address loaded at startup, and
                // decides whether any request is made at all.
                await UpdateUserAddress(isFormDataUpdated());
                if (progressDialog != null && progressDialog.IsShowing)
                {
                    progressDialog.Dismiss();
                }
            }
        }

        /// <summary>
        /// Dismissing a dialog that is still showing avoids leaking its window when the activity is
        /// destroyed during a save or a lookup.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (progressDialog != null && progressDialog.IsShowing)
            {
                progressDialog.Dismiss();
            }
        }

        /// <summary>
        /// The error layout is hidden before reloading; if the reload fails again, GetUserAddress
        /// shows it once more with fresh text.
        /// </summary>
        public async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            errorLinearLayout.Visibility = ViewStates.Gone;

            await GetUserAddress();
        }

        /// <summary>
        /// A tap on the dimmed overlay closes the search only when the box is blank, so a typed
        /// query is not lost by a stray tap.
        /// </summary>
        void OnEmptyViewClick(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(pcaEditText.Text.Trim()))
            {
                pcaEditText.ClearFocus();
                overLayLayout.Visibility = ViewStates.Gone;
            }
        }

        void OnCancelImageClick(object sender, EventArgs e)
        {
            // Clearing the text also raises TextChanged, which runs the blank-text branch of
            // OnAutoCompleteItemTextChange; the explicit clears below still apply when the handler
            // is not attached.
            pcaEditText.Text = "";
            pcaEditText.ClearFocus();
            autoCompleteAdapter.ClearData();
            autoCompleteAdapter.NotifyDataSetChanged();
            overLayLayout.Visibility = ViewStates.Gone;
            suggestListView.Visibility = ViewStates.Gone;
            HideKeyboard(pcaEditText);
        }

        async void OnAutoCompleteItemTextChange(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Whitespace-only text counts as empty: suggestions are cleared and hidden, and no
            // request is sent.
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

                // Cancelling the previous source does not abort its network call. It only marks
                // that response stale so FetchSuggestedAddress ignores it. For example, typing "10
                // D" then "10 Do" fires two finds, and only the "10 Do" result reaches the list.
                if (cancellationTokenSource != null)
                {
                    cancellationTokenSource.Cancel();
                }

                cancellationTokenSource = new CancellationTokenSource();

                cancellationToken = cancellationTokenSource.Token;
                await FetchSuggestedAddress(pcaEditText.Text, cancellationToken);
            }
        }

        async void OnAutoCompleteItemSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The tapped position is checked against the stored response, so a stale or shorter
            // list cannot index past its end.
            if (pcaAddressChoiceRootResponse.PCAAddressChoiceList != null && pcaAddressChoiceRootResponse.PCAAddressChoiceList.Count > 0)
            {
                if (e.Position < pcaAddressChoiceRootResponse.PCAAddressChoiceList.Count)
                {
                    PCAAddressChoice pcaAddressChoice = pcaAddressChoiceRootResponse.PCAAddressChoiceList[e.Position];
                    if (pcaAddressChoice != null)
                    {
                        // A "Find" choice groups further addresses. Its id becomes strLastId, so
                        // the next find searches inside it. A "Retrieve" choice is a single
                        // address to fetch in full.
                        if (pcaAddressChoice.Next == "Find")
                        {
                            strLastId = pcaAddressChoice.Id;
                            string selectedString = pcaAddressChoice.Text;
                            // Setting Text raises TextChanged, which starts its own find; the
                            // cancel below marks that one stale, so only the find started here
                            // updates the list.
                            pcaEditText.Text = selectedString;

                            if (cancellationTokenSource != null)
                            {
                                cancellationTokenSource.Cancel();
                            }

                            cancellationTokenSource = new CancellationTokenSource();

                            cancellationToken = cancellationTokenSource.Token;
                            await FetchSuggestedAddress(selectedString, cancellationToken);
                        }
                        else if (pcaAddressChoice.Next == "Retrieve")
                        {
                            string selectedId = pcaAddressChoice.Id;
                            // Not awaited; FetchActualAddress is async void and handles its own
                            // progress dialog and errors.
                            FetchActualAddress(selectedId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disables saving while loading. A found address fills every field, with null parts shown
        /// as empty, and records it in currentAddress as the baseline. Otherwise only the country
        /// line is set and the button reads as "add". Failures are mapped to a title and subtitle
        /// by exception type. The error layout appears only when the subtitle is non-empty; an
        /// ApplicationException with an empty message shows nothing.
        /// </summary>
        async Task GetUserAddress()
        {
            string errorTitle = "";
            string errorSubtitle = "";

            updateBtn.Enabled = false;
            progressBar.Visibility = ViewStates.Visible;
            try
            {
                // The result is dynamic, so a wrong member name on it fails only at runtime; that
                // failure lands in the generic catch.
                dynamic result = await UserSession.PerformTask("GetMemberDetails", userId, this);
                if (result != null && result.Address != null)
                {
                    currentAddress = result.Address;
                    nameEditText.SetText(result.Address.Name == null ? "" : result.Address.Name, TextView.BufferType.Normal);
                    street1EditText.SetText(result.Address.AddressLine1 == null ? "" : result.Address.AddressLine1, TextView.BufferType.Normal);
                    street2EditText.SetText(result.Address.AddressLine2 == null ? "" : result.Address.AddressLine2, TextView.BufferType.Normal);
                    townEditText.SetText(result.Address.Town == null ? "" : result.Address.Town, TextView.BufferType.Normal);
                    countyEditText.SetText(result.Address.County == null ? "" : result.Address.County, TextView.BufferType.Normal);
                    postcodeEditText.SetText(result.Address.Postcode == null ? "" : result.Address.Postcode, TextView.BufferType.Normal);
                    userCountryTextView.SetText(Common.GetStringResource(this, Resource.String.useraddress_countryInformation) + ": " + countryInformation, TextView.BufferType.Normal);
                    isAddressExist = true;
                    updateBtn.Text = Common.GetStringResource(this, Resource.String.useraddress_update);

                }
                else
                {
                    userCountryTextView.SetText(Common.GetStringResource(this, Resource.String.useraddress_countryInformation) + ": " + countryInformation, TextView.BufferType.Normal);
                    isAddressExist = false;
                    updateBtn.Text = Common.GetStringResource(this, Resource.String.useraddress_add);
                }
                // Reveals the form only after a successful load; on failure it stays as it was,
                // and the error layout is shown instead.
                RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Invisible;
                    actualLinearLayout.Visibility = ViewStates.Visible;
                    updateBtn.Visibility = ViewStates.Visible;
                });

            }
            catch (System.TimeoutException ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.NetworkErrorTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkErrorTimeoutSubtitle);
            }
            catch (System.Net.WebException ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.NetworkError404Title);
                if (await Common.IsConnectedToInternet())
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.NetworkErrorTitle);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkErrorSiteOfflineSubtitle); ;
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkError404Subtitle);
                }
            }
            catch (System.ApplicationException ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.NetworkErrorTitle);
                errorSubtitle = ex.Message;
            }
            catch (Exception)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.NetworkErrorTitle); ;
                errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkErrorGenericSubtitle);
            }
            // Runs after every outcome, so the button is usable again even when loading failed.
            updateBtn.Enabled = true;
            progressBar.Visibility = ViewStates.Invisible;
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                    Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle);
                });
            }
        }

        /// <summary>
        /// isAddressUptoDate starts true, so an unchanged form skips the request and reports
        /// nothing to update. It turns false only once a request is attempted, and back to true
        /// only when the server accepts it. A rejected request therefore reaches the failure
        /// snackbar.
        /// </summary>
        async Task UpdateUserAddress(bool isFormUpdated)
        {
            string errorMessage = "";
            bool isAddressUptoDate = true;
            try
            {
                if (isFormUpdated)
                {
                    isAddressUptoDate = false;
                    // Every field is trimmed before sending, and the country is the screen's
                    // current country, not a value the user typed.
                    UserAddressParams userAddressParams = new UserAddressParams
                    {
                        UserAddress = new Address
                        {
                            Name = nameEditText.Text.Trim(),
                            AddressLine1 = street1EditText.Text.Trim(),
                            AddressLine2 = street2EditText.Text.Trim(),
                            Town = townEditText.Text.Trim(),
                            County = countyEditText.Text.Trim(),
                            Postcode = postcodeEditText.Text.Trim(),
                            Country = countryInformation
                        },
                        UserId = userId
                    };
                    if (await UserSession.PerformTask("ChangeMemberAddress", userAddressParams, this))
                    {
                        isAddressUptoDate = true;
                        ShowToast(Common.GetStringResource(this, Resource.String.useraddress_updated));
                        // The accepted address is stored as JSON, encrypted under the
                        // "userAddress" key, and the same Address object is assigned to the
                        // checkout data.
                        string serializedAddress = JsonConvert.SerializeObject(userAddressParams.UserAddress);
                        preferenceHelper.PutEncryptedString("userAddress", serializedAddress);
                        OnBackPressed();

                        //update data in checkout object
                        IxtaLialication.Current.CheckoutData.Address = userAddressParams.UserAddress;
                        // Returning here skips the "nothing to update" branch below, which would
                        // otherwise show a second toast and call OnBackPressed again.
                        return;
                    }
                }
                if (isAddressUptoDate)
                {
                    ShowToast(Common.GetStringResource(this, Resource.String.useraddress_nothingtoupdate));
                    OnBackPressed();
                }
                else
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.useraddress_failed);
                    // The retry action only hides the snackbar; the user must tap the save button
                    // again to resend.
                    Snackbar.Make(subTitleTextView, errorMessage, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(this, Resource.String.retry), v => { Common.HideSnackBar(); }).Show();
                }
            }
            catch (System.TimeoutException ex)
            {
                errorMessage = Common.GetStringResource(this, Resource.String.NetworkErrorTimeoutSubtitle);
                Snackbar.Make(nameEditText, errorMessage, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.retry), v => { Common.HideSnackBar(); }).Show();
            }
            catch (System.Net.WebException ex)
            {
                // Chooses between a "site offline" and a "no connection" message, based on whether
                // the device is online.
                if (await Common.IsConnectedToInternet())
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.NetworkErrorSiteOfflineSubtitle);
                    Snackbar.Make(nameEditText, errorMessage, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.retry), v => { Common.HideSnackBar(); }).Show();
                }
                else
                {
                    Snackbar.Make(nameEditText, Common.GetStringResource(this, Resource.String.NetworkError404Subtitle), Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(this, Resource.String.retry), v => { Common.HideSnackBar(); }).Show();
                }
            }
            catch (System.ApplicationException ex)
            {
                errorMessage = ex.Message;
                Snackbar.Make(nameEditText, errorMessage, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.retry), v => { Common.HideSnackBar(); }).Show();
            }
            catch (Exception)
            {
                errorMessage = Common.GetStringResource(this, Resource.String.NetworkErrorGenericSubtitle);
                Snackbar.Make(nameEditText, errorMessage, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.retry), v => { Common.HideSnackBar(); }).Show();
            }
        }
        bool ValidateInputFields()
        {
            if (string.IsNullOrEmpty(nameEditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.name_empty));
                return false;
            }
            if (!System.Text.RegularExpressions.Regex.IsMatch(nameEditText.Text.Trim(), Common.GetValidNameRegex()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.useraddress_name_invalid));
                return false;
            }
            if (string.IsNullOrEmpty(street1EditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.useraddress_street_empty));
                return false;
            }
            if (!IsValidAddress(street1EditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.useraddress_invalidstreet));
                return false;
            }
            if (!IsValidAddress(street2EditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.useraddress_invalid_addressline2));
                return false;
            }
            if (string.IsNullOrEmpty(townEditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.useraddress_town_empty));
                return false;
            }
            if ((IxtaLialication.Current.CountryCode == "IN") && string.IsNullOrEmpty(countyEditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.useraddress_county_empty));
                return false;
            }
            if (string.IsNullOrEmpty(postcodeEditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.useraddress_postcode_empty));
                return false;
            }
            if (!IsValidPostCode(postcodeEditText.Text.Trim()))
            {
                ShowToast(Common.GetStringResource(this, Resource.String.useraddress_postcode_invalid));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Whitelists characters by country code. The pattern is anchored and uses *, so the whole
        /// string must consist of listed characters, and an empty string passes. For example,
        /// "Calle Núñez 5" fails the default set, because ú and ñ are not in it, but passes for
        /// "ES". "12 Main St." passes every set.
        /// </summary>
        bool IsValidAddress(string address)
        {
            if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC" || IxtaLialication.Current.CountryCode == "MX")
            {
                return Regex.IsMatch(address, @"^[ A-Za-z0-9ÁÉÍÑÓÚÜ¡¿áéíñóúü!@#$&*()_\-+[\]{}|~`<>,./*;:\'\""]*$", RegexOptions.IgnoreCase);
            }
            else if (IxtaLialication.Current.CountryCode == "PT" || IxtaLialication.Current.CountryCode == "NL")
            {
                // The "PT"/"NL" and "IT" patterns are the same character set.
                return Regex.IsMatch(address, @"^[ A-Za-z0-9\sÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõö÷øùúûüýþÿıŒœŠšŸŽž!@#$&*()_\-+[\]{}|~`<>,./*;:\'\""]*$", RegexOptions.IgnoreCase);
            }
            else if (IxtaLialication.Current.CountryCode == "IT")
            {
                return Regex.IsMatch(address, @"^[ A-Za-z0-9\sÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõö÷øùúûüýþÿıŒœŠšŸŽž!@#$&*()_\-+[\]{}|~`<>,./*;:\'\""]*$", RegexOptions.IgnoreCase);
            }
            else if (IxtaLialication.Current.CountryCode == "PL")
            {
                return Regex.IsMatch(address, @"^[ A-Za-z0-9\sÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõö÷øùúûüýþÿıŒœŠšŸŽžAaĄąBbCcĆćDdEeĘęFfGgHhIiJjKkLlŁłMmNnŃńOoÓóPpRrSsŚśTtUuWwYyZzŹźŻż!@#$&*()_\-+[\]{}|~`<>,./*;:\'\""]*$", RegexOptions.IgnoreCase);
            }
            else
            {
                return Regex.IsMatch(address, @"^[ A-Za-z0-9!@#$&*()_\-+[\]{}|~`<>,./*;:\'\""]*$", RegexOptions.IgnoreCase);
            }
        }

        /// <summary>
        /// Postcode rules by country. "IN" needs six digits not starting with 0: "560001" passes,
        /// "060001" fails. "PL" needs two digits, a hyphen and three digits, as in "00-950". "IT"
        /// needs exactly five digits, as in "00184". Any other country accepts letters, digits and
        /// spaces only, so "SW1A 1AA" passes and "AB-1" fails.
        /// </summary>
        bool IsValidPostCode(string postCode)
        {
            if (IxtaLialication.Current.CountryCode == "IN")
            {
                return Regex.IsMatch(postCode, @"^[1-9][0-9]{5}$", RegexOptions.IgnoreCase); ;
            }
            else if (IxtaLialication.Current.CountryCode == "PL")
            {
                return Regex.IsMatch(postCode, @"^[0-9]{2}[\-][0-9]{3}$", RegexOptions.IgnoreCase); ;
            }
            else if (IxtaLialication.Current.CountryCode == "PT")
            {
                // For "PT", the hyphenated form must match completely; the two digit-only patterns
                // test only how the value starts.
                if (Regex.IsMatch(postCode, @"^[0-9]{4}[\-][0-9]{3}$", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(postCode, @"^[0-9]{7}", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(postCode, @"^[0-9]{4}", RegexOptions.IgnoreCase))
                {
                    return true;
                }
                return false;
            }
            else if (IxtaLialication.Current.CountryCode == "IT")
            {
                return Regex.IsMatch(postCode, @"^[0-9]{5}$", RegexOptions.IgnoreCase);
            }
            else
            {
                return Regex.IsMatch(postCode, @"^[a-zA-Z0-9 ]*$", RegexOptions.IgnoreCase);
            }
        }

        /// <summary>
        /// Used to check whether form data has been updated or completely new values
        /// </summary>
        bool isFormDataUpdated()
        {
            // If nothing was loaded, or any stored part is null, the form counts as changed, so a
            // first address, or one with missing parts, is always sent.
            if (currentAddress == null || currentAddress.Name == null ||
                currentAddress.AddressLine1 == null ||
                currentAddress.AddressLine2 == null || currentAddress.Town == null ||
                currentAddress.County == null || currentAddress.Postcode == null)
            {
                return true;
            }
            // Both sides are trimmed before comparing. A stored town "Leeds " and a typed "Leeds"
            // count as equal; a change in case, such as "leeds", counts as a change.
            return currentAddress.Name.Trim() != nameEditText.Text.Trim() ||
                currentAddress.AddressLine1.Trim() != street1EditText.Text.Trim() ||
                currentAddress.AddressLine2.Trim() != street2EditText.Text.Trim() ||
                currentAddress.Town.Trim() != townEditText.Text.Trim() ||
                currentAddress.County.Trim() != countyEditText.Text.Trim() ||
                currentAddress.Postcode.Trim() != postcodeEditText.Text.Trim();
        }

        /// <summary>
        /// The token is checked only after the response arrives: a cancelled request returns
        /// without touching strLastId, the stored response or the list. A fresh response clears
        /// strLastId, so the next keystroke searches unscoped again. The list is shown only while
        /// suggestBoxesOn is true; typing "10 Dow" and then clearing the box hides that late
        /// result.
        /// </summary>
        async Task FetchSuggestedAddress(string searchboxText, CancellationToken token)
        {
            string errorMessage;
            try
            {
                PCAAddressChoiceRootResponse response = await PCARepository.PCAFindAddress(strKey, strLanguagePref, searchboxText, strLastId, strCountry);
                if (token.IsCancellationRequested)
                {
                    return;
                }
                // strLastId has already been sent in the request above, so clearing it now does
                // not affect this search.
                strLastId = "";
                pcaAddressChoiceRootResponse = response;

                if (pcaAddressChoiceRootResponse != null && pcaAddressChoiceRootResponse.PCAAddressChoiceList != null && pcaAddressChoiceRootResponse.PCAAddressChoiceList.Count > 0)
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
                    if (suggestBoxesOn)
                    {
                        // An empty or null result shows one placeholder row with Id "0". Next is
                        // not assigned here, and the stored response used for taps holds no
                        // choices.
                        autoCompleteAdapter.ClearData();
                        List<PCAAddressChoice> list = new List<PCAAddressChoice>();
                        PCAAddressChoice obj = new PCAAddressChoice
                        {
                            Text = "No address found",
                            Id = "0"
                        };
                        list.Add(obj);
                        autoCompleteAdapter.FeedData(list);
                        autoCompleteAdapter.NotifyDataSetChanged();
                        suggestListView.Visibility = ViewStates.Visible;
                    }
                }
            }
            catch (TaskCanceledException ex)
            {
                //nothing to do
            }
            catch (System.Net.WebException ex)
            {
                if (await Common.IsConnectedToInternet())
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.NetworkErrorSiteOfflineSubtitle);
                }
                else
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.NetworkError404Subtitle) + ", can't fetch addresses";
                }
                ShowToast(errorMessage);
            }
            catch (System.TimeoutException ex)
            {
                errorMessage = Common.GetStringResource(this, Resource.String.NetworkErrorTimeoutSubtitle);
                ShowToast(errorMessage);
            }
            catch (System.ApplicationException ex)
            {
                // Unlike the other failures, this branch records the message without showing a
                // toast.
                errorMessage = ex.Message;
            }
            catch (Exception)
            {
                errorMessage = Common.GetStringResource(this, Resource.String.NetworkErrorGenericSubtitle);
                ShowToast(errorMessage);
            }
        }

        async void FetchActualAddress(string selectedId)
        {
            string errorMessage;
            try
            {
                progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.Validate_Address));
                progressDialog.Show();
                PCAAddressRootResponse pcaAddressRootResponse = await PCARepository.PCAFindAddress(strKey, selectedId);

                // The suggestion list is cleared and hidden only when an address came back, so
                // after an empty result the list stays open for another choice.
                if (pcaAddressRootResponse != null && (pcaAddressRootResponse.PCAAddressList != null && pcaAddressRootResponse.PCAAddressList.Count > 0))
                {
                    autoCompleteAdapter.ClearData();
                    autoCompleteAdapter.NotifyDataSetChanged();
                    suggestListView.Visibility = ViewStates.Gone;
                    string address1 = "", address2 = "";
                    if (string.IsNullOrEmpty(pcaAddressRootResponse.PCAAddressList[0].Line2))
                    {
                        address1 = pcaAddressRootResponse.PCAAddressList[0].Line1;
                        address2 = "";

                    }
                    else
                    {
                        address1 = pcaAddressRootResponse.PCAAddressList[0].Line1;
                        address2 = pcaAddressRootResponse.PCAAddressList[0].Line2;
                    }
                    // The country line is refreshed from the application country before the form
                    // is filled, because FillPCAAddress displays countryInformation.
                    countryInformation = IxtaLialication.Current.CountryCode;
                    FillPCAAddress(address1, address2, pcaAddressRootResponse.PCAAddressList[0].City, pcaAddressRootResponse.PCAAddressList[0].County, pcaAddressRootResponse.PCAAddressList[0].PostalCode);
                }
                progressDialog.Hide();
            }
            catch (System.TimeoutException ex)
            {
                progressDialog.Hide();
                errorMessage = Common.GetStringResource(this, Resource.String.NetworkErrorTimeoutSubtitle);
                ShowToast(errorMessage);
            }
            catch (System.Net.WebException ex)
            {
                progressDialog.Hide();
                if (await Common.IsConnectedToInternet())
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.NetworkErrorSiteOfflineSubtitle);
                }
                else
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.NetworkError404Subtitle) + ", can't fetch address details";
                }
                ShowToast(errorMessage);
            }
            catch (System.ApplicationException ex)
            {
                progressDialog.Hide();
                errorMessage = ex.Message;
                ShowToast(errorMessage);
            }
            catch (Exception ex)
            {
                progressDialog.Hide();
                errorMessage = Common.GetStringResource(this, Resource.String.NetworkErrorGenericSubtitle);
                ShowToast(errorMessage);
            }
            HideKeyboard(pcaEditText);
        }

        /// <summary>
        /// Overwrites address lines, town, county and postcode, but leaves the name the user typed.
        /// It also closes the search overlay and sets isPCAServiceUsed.
        /// </summary>
        void FillPCAAddress(string address1, string address2, string city, string county, string pincode)
        {
            isPCAServiceUsed = true;
            pcaEditText.ClearFocus();
            overLayLayout.Visibility = ViewStates.Gone;
            street1EditText.Text = address1;
            street2EditText.Text = address2;
            townEditText.Text = city;
            countyEditText.Text = county;
            postcodeEditText.Text = pincode;
            userCountryTextView.SetText(Common.GetStringResource(this, Resource.String.useraddress_countryInformation) + ": " + countryInformation, TextView.BufferType.Normal);
        }

        /// <summary>
        /// Posts the toast to the UI thread, so it can be called from await continuations and catch
        /// blocks.
        /// </summary>
        void ShowToast(string message)
        {
            RunOnUiThread(() =>
            {
                Common.ShowToast(this, message, ToastLength.Short);
            });
        }
        #endregion
    }
    #endregion
}
