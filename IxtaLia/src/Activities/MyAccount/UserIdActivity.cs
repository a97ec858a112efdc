/*
 * Android screen that loads a member's identity details from the server, lets the user pick an ID
 * type and sub-type from linked spinners, enter ID data, dates and a phone number, then validates
 * and sends the update. OnCreate finds the views, reads the intent extras and awaits
 * SetupMemberDetails, which fills the fields and the stored ids and then calls MemberIdTypes to
 * fill the type spinner. Choosing a type loads its sub-types, and choosing a sub-type can reveal a
 * second ID section when app settings require a second proof. The SpinnerValue lists are shared
 * state that spinner positions index directly. On success the identity is cached encrypted and the
 * screen closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using IxtaLia.Adapters;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using RalriLin;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Members;
using Newtonsoft.Json;
using Square.Picasso;
using Android.Views.InputMethods;
using Android.Graphics.Drawables;
using Google.Android.Material.Snackbar;

namespace IxtaLia.Activities.MyAccount

{
    /// <summary>
    /// Locked to portrait; AdjustResize lets the window shrink when the soft keyboard opens, so the
    /// lower fields and the update button can still be reached.
    /// </summary>
    [Activity(Label = "UserIdActivity", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class UserIdActivity : BaseActivity
    {

        #region Events

        /// <summary>
        /// Subtitle text view; it also anchors the snackbars shown when the update fails and is the
        /// view passed to HideKeyboard on update.
        /// </summary>
        private TextView subTitleTextView;
        /// <summary>
        /// Date-of-birth field read by ValidateInputField and OnUpdateButtonClickAsync; text is
        /// either "dd-MM-yyyy" from the server or "dd/MM/yyyy" from the picker.
        /// </summary>
        private EditText dobEditText;
        private EditText idDetails;
        private EditText telephone;
        private EditText idIssuedBy, idDetails_second, idIssuedBy_second;
        /// <summary>
        /// Picker-backed date fields; expirydate feeds IdExpiryDate only for NL when visible, while
        /// dateofbirth is written by its picker and not read by validation or the update.
        /// </summary>
        private EditText dateofbirth, expirydate;
        private ProgressDialog progressDialog;
        private ProgressBar progressBar;
        /// <summary>
        /// Assigned only in OnUpdateButtonClickAsync to build the request; SetupMemberDetails uses
        /// a local of the same name instead.
        /// </summary>
        private Member memberDetails;
        private ErrorLayout errorLayout;
        private RelativeLayout mainRelativeLayout;
        private Button UpdateBtn, errorRefreshBtn;
        /// <summary>
        /// The -1 values mean "no stored value": userIdtype and userIdValues are set from the
        /// member's saved identity, the _second pair only when a second proof is required, and the
        /// spinner code reselects stored ids only when they differ from -1.
        /// </summary>
        private int userId, userIdValues = -1, userIdtype = -1, userIdValues_second = -1, userIdtype_second = -1;
        /// <summary>
        /// isExpiryDateValid starts true so an expiry field the user never touches does not block
        /// validation; only the expiry picker sets it to false.
        /// </summary>
        private bool isFomPaymentDetails, isExpiryDateValid = true;
        private LinearLayout errorLinearLayout, mainLayout, llSecondIdLayout;
        private TextView errorTitleTextView, errorSubTitleTextView;
        private CheckBox cbTermncondition;
        private Spinner spinnerIdTypes, spinnerIdValues, spinnerIdTypes_Second, spinnerIdValues_Second;

        /// <summary>
        /// Each list backs one spinner's adapter, so SelectedItemPosition indexes the list
        /// directly. Index 0 holds a placeholder with Id 0, and validation treats position 0 as
        /// "nothing chosen".
        /// </summary>
        private List<SpinnerValue> idTypes, idValues, idTypes_Second, idValues_Second;
        private SpinnerAdapter spinnerIdTypesAdapter, spinnerIdValuesAdapter, spinnerIdTypesAdapter_Second, spinnerIdValuesAdapter_Second;
        /// <summary>
        /// Counts ItemSelected events on the sub-type spinner for the activity's lifetime; only
        /// events after the first one evaluate the document flags.
        /// </summary>
        private int check = 0;

        #endregion

        #region Defaults

        /// <summary>
        /// Layout inflated by BaseActivity for this screen.
        /// </summary>
        protected override int layoutResource
        {
            get { return Resource.Layout.activity_user_id; }
        }

        /// <summary>
        /// Screen name reported to BaseActivity, taken from the same string resource as the My
        /// Account title.
        /// </summary>
        protected override string screenName => Common.GetStringResource(this, Resource.String.title_my_account);

        AndroidX.AppCompat.Widget.Toolbar toolbar;

        /// <summary>
        /// Order matters: views must be found before InitVariables sets their text and colours, and
        /// intent data must be read before SetupMemberDetails uses userId. Being async void,
        /// OnCreate returns to Android at the first await while loading goes on.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();
            await SetupMemberDetails(this);
        }

        /// <summary>
        /// Binds every view field once; callers may rely on all of them being non-null afterwards.
        /// It also sets the starting visibility: the second ID section, error layout and update
        /// button stay hidden until data loads.
        /// </summary>
        private void FindControls()
        {
            subTitleTextView = FindViewById<TextView>(Resource.Id.subTextTextView);
            UpdateBtn = FindViewById<Button>(Resource.Id.UpdateBtn);
            dobEditText = FindViewById<EditText>(Resource.Id.dob);
            idDetails = FindViewById<EditText>(Resource.Id.id_data);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.error_layout);
            mainLayout = FindViewById<LinearLayout>(Resource.Id.main_layout);
            mainRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.relative_layout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.errorTitle);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.errorSubTitle);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.error_refresh_btn);
            spinnerIdTypes = FindViewById<Spinner>(Resource.Id.id_types);
            spinnerIdValues = FindViewById<Spinner>(Resource.Id.id_types_values);
            telephone = FindViewById<EditText>(Resource.Id.telephone);
            idIssuedBy = FindViewById<EditText>(Resource.Id.issue_by);
            llSecondIdLayout = FindViewById<LinearLayout>(Resource.Id.llSecondIdLayout);
            spinnerIdTypes_Second = FindViewById<Spinner>(Resource.Id.id_types2);
            spinnerIdValues_Second = FindViewById<Spinner>(Resource.Id.id_types_values2);
            idIssuedBy_second = FindViewById<EditText>(Resource.Id.issue_by2);
            idDetails_second = FindViewById<EditText>(Resource.Id.id_data2);
            dateofbirth = FindViewById<EditText>(Resource.Id.dateofbirth);
            expirydate = FindViewById<EditText>(Resource.Id.expirydate);
            cbTermncondition = FindViewById<CheckBox>(Resource.Id.tnc);
            toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);




            // The update button is revealed only at the end of a successful MemberIdTypes, so it
            // cannot be pressed before the type list exists.
            llSecondIdLayout.Visibility = ViewStates.Gone;
            errorLinearLayout.Visibility = ViewStates.Gone;
            UpdateBtn.Visibility = ViewStates.Gone;

            // Initial expiry visibility; the null check on CountryCode comes first so Equals is
            // not called on null. SpinnerIdTypes_ItemSelectedAsync later overrides this per
            // selected type.
            if (IxtaLialication.Current.CountryCode != null && IxtaLialication.Current.CountryCode.Equals("NL") && IxtaLialication.Current.AppSettings.IsProofOfIdRequired)
            {
                expirydate.Visibility = ViewStates.Visible;
            }
            else
            {
                expirydate.Visibility = ViewStates.Gone;
            }
            // API 21 is where status bar colouring was introduced, so the window flag and colour
            // are applied only from that level up.
            if ((int)Build.VERSION.SdkInt >= 21)
            {

                Window window = this.Window;
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.SetStatusBarColor(Color.ParseColor("#689F38"));
            }
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Color.ParseColor("#689F38"));
            }
        }

        /// <summary>
        /// Prepares the non-cancelable wait dialog used during the update, reads the intent, picks
        /// the subtitle and creates the four empty spinner lists that later loads clear and refill.
        /// </summary>
        private void InitVariables()
        {
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.wait_message));
            progressDialog.SetCancelable(false);
            errorLayout = new ErrorLayout();
            // Tints the retry button's background on API 21 and above; below that it keeps its
            // default look.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                errorRefreshBtn.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.SrcIn);
            }

            GetIntentData();
            // Chooses the subtitle by entry point: the My Account title when opened from payment
            // details, otherwise the identity verification prompt.
            if (isFomPaymentDetails)
            {
                subTitleTextView.Text = Common.GetStringResource(this, Resource.String.title_my_account);
            }
            else
            {
                subTitleTextView.Text = Common.GetStringResource(this, Resource.String.userVerifyIdentity);
            }

            idTypes = new List<SpinnerValue>();
            idValues = new List<SpinnerValue>();
            idTypes_Second = new List<SpinnerValue>();
            idValues_Second = new List<SpinnerValue>();
        }

        /// <summary>
        /// Reads the extras; a missing "userID" gives 0 and a missing "isFromPaymentDetails" gives
        /// false.
        /// </summary>
        private void GetIntentData()
        {
            userId = Intent.GetIntExtra("userID", 0);
            isFomPaymentDetails = Intent.GetBooleanExtra("isFromPaymentDetails", false);
        }

        /// <summary>
        /// Fetches the member, copies the response into a model, and on the UI thread fills phone,
        /// DOB, expiry, issuer and stored ids before awaiting MemberIdTypes, so the stored type id
        /// is known when the type spinner is populated. Any failure is turned into a title and
        /// subtitle and shown through the error layout in the finally block.
        /// </summary>
        private async Task SetupMemberDetails(Activity activity)
        {

            // Both texts start empty; the finally block shows the error layout only when
            // errorSubtitle ends up non-empty, so success and a null response leave it hidden.
            string errorTitle = "";
            string errorSubtitle = "";

            try
            {
                // The main layout is made visible again here so a retry from the error screen
                // restores it.
                progressBar.Visibility = ViewStates.Visible;
                mainLayout.Visibility = ViewStates.Visible;

                // A null response leaves every field empty and no type list loaded; the finally
                // block then only hides the progress bar, and the update button stays hidden.
                var memberDetailsResponse = await UserSession.PerformTask("GetMemberDetails", userId, this);
                if (memberDetailsResponse != null)
                {
                    // Each property is cast from the response into a
                    // RalriLin.Helpers.Models.Member; an invalid cast throws and is reported
                    // through the generic catch.
                    RalriLin.Helpers.Models.Member tempMember = new RalriLin.Helpers.Models.Member();
                    tempMember.MemberId = (int)memberDetailsResponse.MemberId;
                    tempMember.FirstName = (string)memberDetailsResponse.FirstName;
                    tempMember.Surname = (string)memberDetailsResponse.Surname;
                    tempMember.Email = (string)memberDetailsResponse.Email;
                    tempMember.BranchKey = (string)memberDetailsResponse.BranchKey;
                    tempMember.SubscribeEmail = (bool)memberDetailsResponse.SubscribeEmail;
                    tempMember.SubscribeMobile = (bool)memberDetailsResponse.SubscribeMobile;
                    tempMember.ContactNumber = (string)memberDetailsResponse.ContactNumber;
                    tempMember.Suspended = (bool)memberDetailsResponse.Suspended;
                    tempMember.Cancelled = (bool)memberDetailsResponse.Cancelled;
                    tempMember.Banned = (bool)memberDetailsResponse.Banned;
                    tempMember.Address = (Address)memberDetailsResponse.Address;
                    tempMember.MemberTitleId = (int)memberDetailsResponse.TitleId;
                    tempMember.MemberTitle = (string)memberDetailsResponse.Title;
                    tempMember.MemberTaxId = (string)memberDetailsResponse.MemberTaxId;
                    tempMember.IdentityData = (MembersIdentityData)memberDetailsResponse.IdentityData;
                    var memberDetails = tempMember;

                    // The UI work and the following type load run inside this lambda; its await of
                    // MemberIdTypes is not awaited by SetupMemberDetails, whose finally block is
                    // queued right after.
                    RunOnUiThread(async () =>
                    {
                        dobEditText.Visibility = ViewStates.Visible;
                        idDetails.Visibility = ViewStates.Visible;
                        idDetails.SetSelection(idDetails.Text.Length);
                        telephone.Visibility = ViewStates.Visible;

                        // An empty contact number leaves whatever the telephone field already
                        // holds.
                        if (!string.IsNullOrEmpty(memberDetails.ContactNumber))
                        {
                            telephone.Text = memberDetails.ContactNumber;
                        }

                        // Stored ids are taken only when identity data exists; otherwise
                        // userIdtype and userIdValues stay -1 and the spinners open on their
                        // placeholders.
                        if (memberDetails.IdentityData != null && spinnerIdTypes != null && spinnerIdValues != null)
                        {
                            userIdtype = memberDetails.IdentityData.IdTypeId;
                            userIdValues = memberDetails.IdentityData.IdModId;

                            dobEditText.Visibility = ViewStates.Visible;
                            idDetails.Visibility = ViewStates.Visible;
                            idDetails.SetSelection(idDetails.Text.Length);

                            if (memberDetails.IdentityData != null && memberDetails.IdentityData.DateOfBirth != null && memberDetails.IdentityData.IdData != null)
                            {
                                // Server dates are read by position and need at least ten
                                // characters in yyyy-MM-dd order: characters 8-9 give the day, 5-6
                                // the month and 0-3 the year, joined with dashes into dd-MM-yyyy.
                                // Validation later parses positions 0, 3 and 6, so dashes and
                                // slashes both work.
                                var dobTemp = memberDetails.IdentityData.DateOfBirth;
                                var dob = dobTemp.Substring(8, 2) + "-" + dobTemp.Substring(5, 2) + "-" + dobTemp.Substring(0, 4);

                                dobEditText.Text = dob;
                                idDetails.Text = memberDetails.IdentityData.IdData;
                                idDetails.SetSelection(idDetails.Text.Length);
                            }
                            // Expiry is filled only when ID data is also present, using the same
                            // positional rearrangement as the date of birth.
                            if (memberDetails.IdentityData != null && memberDetails.IdentityData.IdExpiryDate != null && memberDetails.IdentityData.IdData != null)
                            {
                                var expiryDateTemp = memberDetails.IdentityData.IdExpiryDate;
                                var expiryDate = expiryDateTemp.Substring(8, 2) + "-" + expiryDateTemp.Substring(5, 2) + "-" + expiryDateTemp.Substring(0, 4);
                                expirydate.Text = expiryDate;
                            }
                            if (memberDetails.IdentityData != null && memberDetails.IdentityData.IdIssuedBy != null)
                            {
                                idIssuedBy.Text = memberDetails.IdentityData.IdIssuedBy;
                            }
                            // With a second proof required, the stored second type and sub-type
                            // ids are loaded so MemberIdTypes can decide whether to show and
                            // preselect the second ID section.
                            if (IxtaLialication.Current.AppSettings.IsProofOfIdSecRequired)
                            {
                                userIdtype_second = memberDetails.IdentityData.Id2TypeId;
                                userIdValues_second = memberDetails.IdentityData.Id2ModId;

                                idIssuedBy.Text = memberDetails.IdentityData.IdIssuedBy;
                                idIssuedBy_second.Text = memberDetails.IdentityData.Id2IssuedBy;
                                idDetails_second.Text = memberDetails.IdentityData.Id2Data;
                            }
                        }
                        // Runs after the stored ids are set above, so the lookup for the
                        // preselected type sees the member's saved type.
                        await MemberIdTypes(this);
                    });
                }
            }
            catch (TimeoutException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.TimeoutErrorDescription);
            }
            catch (WebException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.NetworkErrorTitle);
                if (await Common.IsConnectedToInternet())
                {

                    errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.experiencingDifficulty);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkErrorDescription);
                }

            }
            catch (ApplicationException webApiException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = webApiException.Message;
            }
            catch (Exception)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.DefaultErrorDescription);
            }
            finally
            {
                // Posts the error display to the UI thread; the ErrorLayout is given the shared
                // views each time, and the main content and update button are hidden while an
                // error shows.
                RunOnUiThread(() =>
                {
                    if (!string.IsNullOrEmpty(errorSubtitle))
                    {
                        errorTitleTextView.Text = errorTitle;
                        errorSubTitleTextView.Text = errorSubtitle;
                        errorLayout.MainErrorLayout = errorLinearLayout;
                        errorLayout.ProgressBar = progressBar;
                        errorLayout.ErrorTitle = errorTitleTextView;
                        errorLayout.ErrorSubTitle = errorSubTitleTextView;
                        errorLayout.MainErrorLayout.Visibility = ViewStates.Visible;
                        mainLayout.Visibility = ViewStates.Gone;
                        UpdateBtn.Visibility = ViewStates.Gone;
                    }
                    progressBar.Visibility = ViewStates.Gone;
                });
            }
        }

        /// <summary>
        /// Loads all ID types into idTypes with a placeholder at index 0, binds them to the first
        /// spinner and selects the member's stored type. When a second proof is required and a real
        /// second type is stored, it builds idTypes_Second the same way and selects that type. The
        /// update button becomes visible only when this finishes without an exception.
        /// </summary>
        private async Task MemberIdTypes(Activity activity)
        {
            string errorTitle = "";
            string errorSubtitle = "";

            try
            {

                // Both lists are cleared so a retry does not append a second copy of the types.
                idTypes.Clear();
                idTypes_Second.Clear();
                var idTypeResponse = await UserSession.PerformTask("GetMemberIdTypes", null, this);

                // The placeholder is added at index 0 with Id 0; adapter position 0 therefore
                // means "nothing chosen" for validation.
                idTypes.Add(new SpinnerValue() { Id = 0, Name = Common.GetStringResource(this, Resource.String.pleaseSelect) });
                var returnObj = idTypeResponse;
                var temp = new List<Datum>(returnObj.response.data);
                for (int i = 0; i < temp.Count; i++)
                {
                    idTypes.Add(new SpinnerValue() { Id = temp[i].idTypeId, Name = temp[i].idType, DisplayExpiryDate = temp[i].displayExpiryDate });
                }
                spinnerIdTypesAdapter = new SpinnerAdapter(this, idTypes);
                if (spinnerIdTypes != null)
                {
                    spinnerIdTypes.Adapter = spinnerIdTypesAdapter;

                    if (userIdtype != -1)
                    {
                        // The stored type id is turned into a list index, which equals the adapter
                        // position because the adapter wraps this same list.
                        var obj = idTypes.Find((obj) => obj.Id == userIdtype);
                        int position = idTypes.IndexOf(obj);
                        spinnerIdTypes.SetSelection(position);
                    }
                    else
                    {
                        // Passing false selects the placeholder without an animation.
                        spinnerIdTypes.SetSelection(0, false);
                    }
                }
                // Second ID section is shown on load only for a real stored second type; -1 (none
                // loaded) and 0 (placeholder id) both keep it hidden.
                if (IxtaLialication.Current.AppSettings.IsProofOfIdSecRequired && userIdtype_second != -1 && userIdtype_second != 0)
                {
                    llSecondIdLayout.Visibility = ViewStates.Visible;

                    // idTypes_Second is a copy of idTypes with the same order, only slot 0
                    // replaced by the second placeholder text. First always finds the placeholder
                    // added at index 0, so the replacement always happens.
                    idTypes_Second.AddRange(idTypes);
                    var obj = idTypes.First(i => i.Name == Common.GetStringResource(this, Resource.String.pleaseSelect));
                    if (obj != null)
                    {
                        obj = new SpinnerValue() { Id = 0, Name = Common.GetStringResource(this, Resource.String.pleaseSelect2) };
                        idTypes_Second[0] = obj;
                    }

                    spinnerIdTypesAdapter_Second = new SpinnerAdapter(this, idTypes_Second);
                    if (spinnerIdTypes_Second != null)
                    {
                        spinnerIdTypes_Second.Adapter = spinnerIdTypesAdapter_Second;

                        // The position is looked up in idTypes; because idTypes_Second keeps the
                        // same order, the index also fits the second spinner.
                        var obj1 = idTypes.Find((obj) => obj.Id == userIdtype_second);
                        int position = idTypes.IndexOf(obj1);
                        spinnerIdTypes_Second.SetSelection(position);
                    }
                }
                else
                {
                    llSecondIdLayout.Visibility = ViewStates.Gone;
                }
                UpdateBtn.Visibility = ViewStates.Visible;


            }
            catch (TimeoutException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.TimeoutErrorDescription);
            }
            catch (WebException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.NetworkErrorTitle);
                if (await Common.IsConnectedToInternet())
                {

                    errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.experiencingDifficulty);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkErrorDescription);
                }

            }
            catch (ApplicationException webApiException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = webApiException.Message;
            }
            catch (Exception)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.DefaultErrorDescription);
            }
            finally
            {
                RunOnUiThread(() =>
                {
                    if (!string.IsNullOrEmpty(errorSubtitle))
                    {
                        errorTitleTextView.Text = errorTitle;
                        errorSubTitleTextView.Text = errorSubtitle;
                        errorLayout.MainErrorLayout = errorLinearLayout;
                        errorLayout.ProgressBar = progressBar;
                        errorLayout.ErrorTitle = errorTitleTextView;
                        errorLayout.ErrorSubTitle = errorSubTitleTextView;
                        errorLayout.MainErrorLayout.Visibility = ViewStates.Visible;
                        mainLayout.Visibility = ViewStates.Gone;
                        UpdateBtn.Visibility = ViewStates.Gone;
                    }
                    progressBar.Visibility = ViewStates.Gone;
                });
            }
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Handlers are attached here and detached in OnPause with the same method references, so
        /// each resume adds exactly one subscription and no handler fires twice.
        /// </summary>
        protected override void OnResume()
        {

            base.OnResume();
            if (UpdateBtn != null)
            {
                UpdateBtn.Click += OnUpdateButtonClickAsync;
            }
            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click += OnRefreshButtonClick;
            }
            if (dobEditText != null)
            {
                dobEditText.Click += DOBEditText_Click;
            }
            if (spinnerIdTypes != null)
            {
                spinnerIdTypes.ItemSelected += SpinnerIdTypes_ItemSelectedAsync;
            }
            if (spinnerIdValues != null)
            {
                spinnerIdValues.ItemSelected += SpinnerIdValues_ItemSelected;
            }
            if (spinnerIdTypes_Second != null)
            {
                spinnerIdTypes_Second.ItemSelected += SpinnerIdTypes_Second_ItemSelectedAsync;
            }
            if (dateofbirth != null)
            {
                dateofbirth.Click += dateofbirthClicked;
            }
            if (expirydate != null)
            {
                expirydate.Click += expirydateClicked;
            }
        }

        /// <summary>
        /// Mirrors OnResume; -= with the same method group removes the subscription added there.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (UpdateBtn != null)
            {
                UpdateBtn.Click -= OnUpdateButtonClickAsync;
            }
            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click -= OnRefreshButtonClick;
            }
            if (dobEditText != null)
            {
                dobEditText.Click -= DOBEditText_Click;
            }
            if (spinnerIdTypes != null)
            {
                spinnerIdTypes.ItemSelected -= SpinnerIdTypes_ItemSelectedAsync;
            }
            if (spinnerIdValues != null)
            {
                spinnerIdValues.ItemSelected -= SpinnerIdValues_ItemSelected;
            }
            if (spinnerIdTypes_Second != null)
            {
                spinnerIdTypes_Second.ItemSelected -= SpinnerIdTypes_Second_ItemSelectedAsync;
            }
            if (dateofbirth != null)
            {
                dateofbirth.Click -= dateofbirthClicked;
            }
            if (expirydate != null)
            {
                expirydate.Click -= expirydateClicked;
            }
        }

        /// <summary>
        /// Decides whether a second ID is needed. When the chosen sub-type has any of its five
        /// flags at 0 (address, signature, photo, name, government issued) and a second proof is
        /// required, the second section is shown and set up; otherwise it is hidden.
        /// </summary>
        private void SpinnerIdValues_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            HideKeyboard(spinnerIdValues);
            // The first ItemSelected event in the activity's lifetime only bumps the counter to 1
            // and falls to the else branch; from the second event on (counter 2 and above), a
            // non-placeholder choice is evaluated.
            check++;
            if (check > 1 && spinnerIdValues.SelectedItemPosition != 0)
            {


                // The flags are read from idValues at the selected position, which matches the
                // list that SpinnerIdTypes_ItemSelectedAsync bound to this spinner.
                int isAddressPresent = idValues[spinnerIdValues.SelectedItemPosition].isAddressPresent;
                int isSignPresent = idValues[spinnerIdValues.SelectedItemPosition].isSignPresent;
                int isPhotoPresent = idValues[spinnerIdValues.SelectedItemPosition].isPhotoPresent;
                int isNamePresent = idValues[spinnerIdValues.SelectedItemPosition].isNamePresent;
                int isGovernmentIssued = idValues[spinnerIdValues.SelectedItemPosition].isGovernmentIssued;

                if ((isAddressPresent == 0 || isSignPresent == 0 || isPhotoPresent == 0 || isNamePresent == 0 || isGovernmentIssued == 0) && IxtaLialication.Current.AppSettings.IsProofOfIdSecRequired)
                {
                    llSecondIdLayout.Visibility = ViewStates.Visible;
                    setupSecondIdDetails();
                }
                else
                {
                    llSecondIdLayout.Visibility = ViewStates.Gone;
                }
            }
            else if (IxtaLialication.Current.AppSettings.IsProofOfIdSecRequired && userIdtype_second == -1)
            {
                llSecondIdLayout.Visibility = ViewStates.Gone;
            }

        }



        /// <summary>
        /// Fills idTypes_Second from idTypes only while it is still empty, so repeated calls keep
        /// the existing list, then rebinds the second type spinner to a fresh adapter each time.
        /// </summary>
        public void setupSecondIdDetails()
        {
            if (idTypes_Second != null && idTypes_Second.Count == 0)
            {
                idTypes_Second.AddRange(idTypes);
                // First finds the placeholder that MemberIdTypes put at index 0, and slot 0 of the
                // copy is replaced with the second placeholder text.
                var obj = idTypes.First(i => i.Name == Common.GetStringResource(this, Resource.String.pleaseSelect));
                if (obj != null)
                {
                    obj = new SpinnerValue() { Id = 0, Name = Common.GetStringResource(this, Resource.String.pleaseSelect2) };
                    idTypes_Second[0] = obj;
                }
            }
            spinnerIdTypesAdapter_Second = new SpinnerAdapter(this, idTypes_Second);
            spinnerIdTypes_Second.Adapter = spinnerIdTypesAdapter_Second;

            // With a stored second type, the spinner is reset to the placeholder at position 0;
            // with none stored, no selection call is made.
            if (userIdtype_second != -1)
            {
                spinnerIdTypes_Second.SetSelection(0);
            }

        }
        /// <summary>
        /// Opens the date picker for the DOB field; the picked date is written as dd/MM/yyyy, the
        /// layout that validation and the update parse by position.
        /// </summary>
        private void DOBEditText_Click(object sender, EventArgs eventArgs)
        {
            HideKeyboard(dobEditText);
            DatePickerFragment frag = DatePickerFragment.NewInstance(delegate (DateTime time)
            {
                dobEditText.Text = time.ToString("dd/MM/yyyy");
                dobEditText.SetSelection(dobEditText.Text.Length);
            });
            frag.Show(FragmentManager, DatePickerFragment.TAG);
        }

        /// <summary>
        /// Same picker flow for the separate dateofbirth field, with the same dd/MM/yyyy text.
        /// </summary>
        private void dateofbirthClicked(object sender, EventArgs eventArgs)
        {
            HideKeyboard(dateofbirth);
            DatePickerFragment frag = DatePickerFragment.NewInstance(delegate (DateTime time)
            {
                dateofbirth.Text = time.ToString("dd/MM/yyyy");
                dateofbirth.SetSelection(dateofbirth.Text.Length);
            });
            frag.Show(FragmentManager, DatePickerFragment.TAG);
        }

        /// <summary>
        /// Writes the picked expiry as dd/MM/yyyy and records whether it lies after today in
        /// isExpiryDateValid, which ValidateInputField checks for NL types that show an expiry.
        /// </summary>
        private void expirydateClicked(object sender, EventArgs eventArgs)
        {
            HideKeyboard(expirydate);
            DatePickerFragment frag = DatePickerFragment.NewInstance(delegate (DateTime time)
            {
                expirydate.Text = time.ToString("dd/MM/yyyy");
                expirydate.SetSelection(expirydate.Text.Length);
                if (!isvalidExpirydate(time))
                {
                    isExpiryDateValid = false;
                }
                else
                {
                    isExpiryDateValid = true;
                }
            });
            frag.Show(FragmentManager, DatePickerFragment.TAG);
        }

        /// <summary>
        /// Returns false for any date on or before DateTime.Today (midnight of the current day), so
        /// picking today counts as expired and only a later day passes.
        /// </summary>
        private bool isvalidExpirydate(DateTime selectedExpiryDate)
        {
            DateTime today = DateTime.Today;
            if ((selectedExpiryDate <= today))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Runs when the first type changes: it sets expiry visibility for the type, clears
        /// idValues, fetches that type's sub-types when the type is real and binds them to the
        /// sub-type spinner. Errors go to the same error layout as the initial load.
        /// </summary>
        private async void SpinnerIdTypes_ItemSelectedAsync(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            HideKeyboard(spinnerIdTypes);
            // A real type (Id above 0) shows expiry only if the server marked it
            // DisplayExpiryDate; the placeholder falls back to showing expiry for NL only.
            if (idTypes[spinnerIdTypes.SelectedItemPosition].Id > 0)
            {
                if (idTypes[spinnerIdTypes.SelectedItemPosition].DisplayExpiryDate)
                {
                    expirydate.Visibility = ViewStates.Visible;
                }
                else
                {
                    expirydate.Visibility = ViewStates.Gone;
                }

            }
            else
            {
                if (IxtaLialication.Current.CountryCode.Equals("NL"))
                {
                    expirydate.Visibility = ViewStates.Visible;
                }
                else
                {
                    expirydate.Visibility = ViewStates.Gone;
                }
            }

            string errorTitle = "";
            string errorSubtitle = "";

            try
            {
                // Starts from an empty response object so the later response check works whether
                // or not a fetch happened.
                MemberIdentityDetailsRootReponse memberIdentityDetailsResponse = new MemberIdentityDetailsRootReponse();
                if (idValues != null)
                {
                    idValues.Clear();
                }
                // The placeholder (Id 0) causes no server call; the list then holds only the
                // "select" placeholder.
                if (idTypes.Count > 0 && idTypes[e.Position].Id > 0)
                {
                    memberIdentityDetailsResponse = await UserSession.PerformTask("GetMemberIdentityDetails", idTypes[e.Position].Id, this);
                }
                else
                {
                    idValues.Add(new SpinnerValue() { Id = 0, Name = Common.GetStringResource(this, Resource.String.selectIdTypes) });
                }
                List<IdModData> temp = null;
                if (memberIdentityDetailsResponse.response != null)
                {
                    // The placeholder is added before the sub-types so position 0 again means
                    // "nothing chosen".
                    idValues.Add(new SpinnerValue() { Id = 0, Name = Common.GetStringResource(this, Resource.String.selectIdTypes) });
                    temp = new List<IdModData>(memberIdentityDetailsResponse.response.data.idModData);
                    for (int i = 0; i < temp.Count; i++)
                    {
                        idValues.Add(new SpinnerValue() { Id = temp[i].idModId, Name = temp[i].idMod, isAddressPresent = temp[i].isAddressPresent, isSignPresent = temp[i].isSignPresent, isPhotoPresent = temp[i].isPhotoPresent, isNamePresent = temp[i].isNamePresent, isGovernmentIssued = temp[i].isGovernmentIssued });
                    }
                }
                spinnerIdValuesAdapter = new SpinnerAdapter(this, idValues);
                spinnerIdValues.Adapter = spinnerIdValuesAdapter;
                // userIdValues keeps the stored sub-type id for the activity's lifetime, so every
                // reload of this list tries to reselect it.
                if (userIdValues != -1)
                {
                    var obj = idValues.Find((obj) => obj.Id == userIdValues);
                    int position = idValues.IndexOf(obj);
                    spinnerIdValues.SetSelection(position);
                }
                else
                {
                    spinnerIdValues.SetSelection(0, false);
                }
            }
            catch (TimeoutException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.TimeoutErrorDescription);
            }
            catch (WebException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.NetworkErrorTitle);
                if (await Common.IsConnectedToInternet())
                {

                    errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.experiencingDifficulty);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkErrorDescription);
                }

            }
            catch (ApplicationException webApiException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = webApiException.Message;
            }
            catch (Exception)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.DefaultErrorDescription);
            }
            finally
            {
                RunOnUiThread(() =>
                {
                    if (!string.IsNullOrEmpty(errorSubtitle))
                    {
                        errorTitleTextView.Text = errorTitle;
                        errorSubTitleTextView.Text = errorSubtitle;
                        errorLayout.MainErrorLayout = errorLinearLayout;
                        errorLayout.ProgressBar = progressBar;
                        errorLayout.ErrorTitle = errorTitleTextView;
                        errorLayout.ErrorSubTitle = errorSubTitleTextView;
                        errorLayout.MainErrorLayout.Visibility = ViewStates.Visible;
                        mainLayout.Visibility = ViewStates.Gone;
                        UpdateBtn.Visibility = ViewStates.Gone;
                    }
                    progressBar.Visibility = ViewStates.Gone;
                });
            }
        }

        /// <summary>
        /// Same flow as the first type handler for the second ID: clears idValues_Second, fetches
        /// sub-types for a real second type and binds them, reselecting userIdValues_second when
        /// one was stored.
        /// </summary>
        private async void SpinnerIdTypes_Second_ItemSelectedAsync(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            HideKeyboard(spinnerIdTypes);
            string errorTitle = "";
            string errorSubtitle = "";

            try
            {

                MemberIdentityDetailsRootReponse memberIdentityDetailsResponse = new MemberIdentityDetailsRootReponse();
                if (idValues_Second != null)
                {
                    idValues_Second.Clear();
                }
                // The placeholder at position 0 has Id 0, so it makes no server call and leaves
                // only the second "select" placeholder in the list.
                if (idTypes_Second.Count > 0 && idTypes_Second[e.Position].Id > 0)
                {
                    memberIdentityDetailsResponse = await UserSession.PerformTask("GetMemberIdentityDetails", idTypes_Second[e.Position].Id, this);
                }
                else
                {
                    idValues_Second.Add(new SpinnerValue() { Id = 0, Name = Common.GetStringResource(this, Resource.String.selectIdTypes2) });
                }
                List<IdModData> temp = null;
                if (memberIdentityDetailsResponse.response != null)
                {
                    idValues_Second.Add(new SpinnerValue() { Id = 0, Name = Common.GetStringResource(this, Resource.String.selectIdTypes2) });
                    temp = new List<IdModData>(memberIdentityDetailsResponse.response.data.idModData);
                    for (int i = 0; i < temp.Count; i++)
                    {
                        idValues_Second.Add(new SpinnerValue() { Id = temp[i].idModId, Name = temp[i].idMod, isAddressPresent = temp[i].isAddressPresent, isSignPresent = temp[i].isSignPresent, isPhotoPresent = temp[i].isPhotoPresent, isNamePresent = temp[i].isNamePresent, isGovernmentIssued = temp[i].isGovernmentIssued });
                    }
                }
                spinnerIdValuesAdapter_Second = new SpinnerAdapter(this, idValues_Second);
                spinnerIdValues_Second.Adapter = spinnerIdValuesAdapter_Second;
                if (userIdValues_second != -1)
                {
                    var obj = idValues_Second.Find((obj) => obj.Id == userIdValues_second);
                    int position = idValues_Second.IndexOf(obj);
                    spinnerIdValues_Second.SetSelection(position);
                }
                else
                {
                    spinnerIdValues_Second.SetSelection(0);
                }
            }
            catch (TimeoutException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.TimeoutErrorDescription);
            }
            catch (WebException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.NetworkErrorTitle);
                if (await Common.IsConnectedToInternet())
                {

                    errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.experiencingDifficulty);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkErrorDescription);
                }

            }
            catch (ApplicationException webApiException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = webApiException.Message;
            }
            catch (Exception)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.TimeoutErrorTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.DefaultErrorDescription);
            }
            finally
            {
                RunOnUiThread(() =>
                {
                    if (!string.IsNullOrEmpty(errorSubtitle))
                    {
                        errorTitleTextView.Text = errorTitle;
                        errorSubTitleTextView.Text = errorSubtitle;
                        errorLayout.MainErrorLayout = errorLinearLayout;
                        errorLayout.ProgressBar = progressBar;
                        errorLayout.ErrorTitle = errorTitleTextView;
                        errorLayout.ErrorSubTitle = errorSubTitleTextView;
                        errorLayout.MainErrorLayout.Visibility = ViewStates.Visible;
                        mainLayout.Visibility = ViewStates.Gone;
                        UpdateBtn.Visibility = ViewStates.Gone;
                    }
                    progressBar.Visibility = ViewStates.Gone;
                });
            }
        }

        /// <summary>
        /// Replaces idValues_Second with the given entries, without a placeholder at index 0; a
        /// null list leaves the current entries and only rebinds. The selection position is looked
        /// up in idValues using userIdValues.
        /// </summary>
        public void SetUpSecondSpinnerTypeData(List<IdModData> idMod)
        {
            if (idMod != null)
            {
                idValues_Second.Clear();
                for (int i = 0; i < idMod.Count; i++)
                {
                    idValues_Second.Add(new SpinnerValue() { Id = idMod[i].idModId, Name = idMod[i].idMod, isAddressPresent = idMod[i].isAddressPresent, isSignPresent = idMod[i].isSignPresent, isPhotoPresent = idMod[i].isPhotoPresent, isNamePresent = idMod[i].isNamePresent, isGovernmentIssued = idMod[i].isGovernmentIssued });
                }
            }
            spinnerIdValuesAdapter_Second = new SpinnerAdapter(this, idValues_Second);
            spinnerIdValues_Second.Adapter = spinnerIdValuesAdapter_Second;
            if (userIdValues != -1)
            {
                var obj = idValues.Find((obj) => obj.Id == userIdValues);
                int position = idValues.IndexOf(obj);
                spinnerIdValues_Second.SetSelection(position);
            }
            else
            {
                spinnerIdValues_Second.SetSelection(0);
            }
        }
        /// <summary>
        /// Validates, shows the wait dialog, builds the identity from the spinners and fields,
        /// sends UpdateMemberDetails and on success caches the identity and closes the screen. Each
        /// failure shows a snackbar with a dismiss action, and the dialog is hidden afterwards in
        /// every path that reaches the end.
        /// </summary>
        private async void OnUpdateButtonClickAsync(object sender, EventArgs e)
        {
            HideKeyboard(subTitleTextView);
            var errorSubtitle = "";

            if (ValidateInputField())
            {
                try
                {
                    RunOnUiThread(() =>
                    {
                        progressDialog.Show();
                    });
                    MembersIdentityData identity;
                    // Expiry is sent only for NL while the field is visible; dates are rearranged
                    // from dd?MM?yyyy by position (characters 6-9 year, 3-4 month, 0-1 day) into
                    // yyyy-MM-dd, whatever the separator.
                    if (IxtaLialication.Current.CountryCode.Equals("NL") && expirydate.Visibility == ViewStates.Visible)
                    {
                        identity = new MembersIdentityData
                        {
                            DateOfBirth = dobEditText.Text.Substring(6, 4) + "-" + dobEditText.Text.Substring(3, 2) + "-" + dobEditText.Text.Substring(0, 2),
                            IdTypeId = idTypes[spinnerIdTypes.SelectedItemPosition].Id,
                            IdModId = idValues[spinnerIdValues.SelectedItemPosition].Id,
                            IdData = idDetails.Text,
                            IdType = idTypes[spinnerIdTypes.SelectedItemPosition].Name,
                            IdMod = idValues[spinnerIdValues.SelectedItemPosition].Name,
                            IdExpiryDate = expirydate.Text.Substring(6, 4) + "-" + expirydate.Text.Substring(3, 2) + "-" + expirydate.Text.Substring(0, 2),
                            IdIssuedBy = idIssuedBy.Text
                        };

                    }
                    else
                    {
                        identity = new MembersIdentityData
                        {
                            DateOfBirth = dobEditText.Text.Substring(6, 4) + "-" + dobEditText.Text.Substring(3, 2) + "-" + dobEditText.Text.Substring(0, 2),
                            IdTypeId = idTypes[spinnerIdTypes.SelectedItemPosition].Id,
                            IdModId = idValues[spinnerIdValues.SelectedItemPosition].Id,
                            IdData = idDetails.Text,
                            IdType = idTypes[spinnerIdTypes.SelectedItemPosition].Name,
                            IdMod = idValues[spinnerIdValues.SelectedItemPosition].Name,
                            IdIssuedBy = idIssuedBy.Text
                        };
                    }
                    // With a second proof required, the second ID is copied from the second
                    // spinners and fields when its section is visible; otherwise every second-ID
                    // value is sent as 0 or null.
                    if (IxtaLialication.Current.AppSettings.IsProofOfIdSecRequired)
                    {
                        identity.IdIssuedBy = idIssuedBy.Text;
                        if (llSecondIdLayout.Visibility == ViewStates.Visible)
                        {
                            identity.Id2TypeId = idTypes_Second[spinnerIdTypes_Second.SelectedItemPosition].Id;
                            identity.Id2Type = idTypes_Second[spinnerIdTypes_Second.SelectedItemPosition].Name;
                            identity.Id2ModId = idValues_Second[spinnerIdValues_Second.SelectedItemPosition].Id;
                            identity.Id2Mod = idValues_Second[spinnerIdValues_Second.SelectedItemPosition].Name;
                            identity.Id2IssuedBy = idIssuedBy_second.Text;
                            identity.Id2Data = idDetails_second.Text;
                        }
                        else
                        {
                            identity.Id2TypeId = 0;
                            identity.Id2Type = null;
                            identity.Id2ModId = 0;
                            identity.Id2Mod = null;
                            identity.Id2IssuedBy = null;
                            identity.Id2Data = null;
                        }
                    }

                    // The request carries only the member id, identity and phone; other member
                    // fields are left at their defaults.
                    memberDetails = new Member { MemberId = userId, IdentityData = identity, ContactNumber = telephone.Text };

                    var updateParms = new UpdateMemberParms() { Member = memberDetails };
                    var updateMemberDetails = await UserSession.PerformTask("UpdateMemberDetails", updateParms, this);

                    // On success the identity is stored as JSON in encrypted preferences under
                    // "userIdentityData" and copied into the checkout data, then the screen is
                    // left. A false result shows nothing and just hides the dialog.
                    if (updateMemberDetails)
                    {
                        string serializeObject = JsonConvert.SerializeObject(updateParms.Member.IdentityData);
                        preferenceHelper.PutEncryptedString("userIdentityData", serializeObject);
                        IxtaLialication.Current.CheckoutData.IdentityData = updateParms.Member.IdentityData;
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.updatedSuccessfully), ToastLength.Short);
                        OnBackPressed();
                        Finish();
                    }
                }

                #region Error Handling

                catch (TimeoutException)
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.TimeoutErrorDescription);
                    Snackbar snackbar = Snackbar.Make(subTitleTextView, errorSubtitle, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(this, Resource.String.DismissErrorButton), v => { Common.HideSnackBar(); });
                    snackbar.Show();
                }
                catch (WebException)
                {
                    // The network snackbar appears only when CheckNetworkConnection returns true;
                    // otherwise the WebException passes silently apart from hiding the dialog.
                    if (await CheckNetworkConnection())
                    {
                        errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkErrorDescription);
                        Snackbar snackbar = Snackbar.Make(subTitleTextView, errorSubtitle, Snackbar.LengthIndefinite)
                            .SetAction(Common.GetStringResource(this, Resource.String.DismissErrorButton), v => { Common.HideSnackBar(); });
                        snackbar.Show();
                    }
                }
                catch (ApplicationException webApiException)
                {
                    errorSubtitle = webApiException.Message;
                    Snackbar snackbar = Snackbar.Make(subTitleTextView, errorSubtitle, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(this, Resource.String.DismissErrorButton), v => { Common.HideSnackBar(); });
                    snackbar.Show();
                }
                catch (Exception)
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.DefaultErrorDescription);
                    Snackbar snackbar = Snackbar.Make(subTitleTextView, errorSubtitle, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(this, Resource.String.DismissErrorButton), v => { Common.HideSnackBar(); });
                    snackbar.Show();
                }

                #endregion

                // Reached after success or any caught failure, so the dialog is hidden in each of
                // those paths.
                RunOnUiThread(() =>
                {
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Hide();
                    }
                });
            }
        }

        /// <summary>
        /// Hides the error layout and reruns the whole load; SetupMemberDetails makes the main
        /// layout visible again.
        /// </summary>
        public async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            errorLinearLayout.Visibility = ViewStates.Gone;
            await SetupMemberDetails(this);
        }

        #endregion


        /// <summary>
        /// Full years between Dob and today. The year difference is reduced by one when the
        /// birthday has not yet come this year: born 20 June and checked on 10 June thirty years
        /// later gives 30, then Dob is after today minus 30 years, so 29.
        /// </summary>
        public int CalculateYourAge(DateTime Dob)
        {
            DateTime today = DateTime.Today;

            // Calculate the age.
            int age = today.Year - Dob.Year;

            if (Dob > today.AddYears(-age))
            {
                age--;
            }
            return age;
        }
        /// <summary>
        /// Checks fields in a fixed order and stops at the first failure with a toast, returning
        /// false. Any exception, such as a DOB too short to parse or a position outside a list, is
        /// tracked and returns false with no toast.
        /// </summary>
        private bool ValidateInputField()
        {
            try
            {
                Log.Error("spinnerIdTypesposition", "****" + spinnerIdTypes.SelectedItemPosition.ToString() + "**\n spinnerIdValuesposition:" + spinnerIdValues.SelectedItemPosition.ToString());
                // Position 0 is the placeholder in both spinners, so it means no type or sub-type
                // was chosen.
                if (spinnerIdTypes.SelectedItemPosition == 0)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.selectIdType), ToastLength.Short);

                    return false;
                }
                if (spinnerIdValues.SelectedItemPosition == 0)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.selectIdTypeWarning), ToastLength.Short);
                    return false;
                }
                if (string.IsNullOrEmpty(idDetails.Text))
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.idDetailsWarning), ToastLength.Short);
                    return false;
                }
                if (string.IsNullOrEmpty(idIssuedBy.Text))
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.idIssuedBy), ToastLength.Short);
                    return false;
                }
                if (string.IsNullOrEmpty(dobEditText.Text))
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.errorDOBIncomplete), ToastLength.Short);
                    return false;
                }
                else
                {
                    // Builds the date from the day, month and year parts of dd/MM/yyyy text, read
                    // by position. For example, "17/04/1990" gives 17 April 1990.
                    DateTime dob = new DateTime(int.Parse(dobEditText.Text.Substring(6, 4)), int.Parse(dobEditText.Text.Substring(3, 2)), int.Parse(dobEditText.Text.Substring(0, 2)));
                    int age;
                    Log.Error("idprrrofpostlogin", "**" + IxtaLialication.Current.AppSettings.IdProofAgeLimit.ToString());
                    // An age limit of 0 in the settings is treated as unset and falls back to 18;
                    // any other value is used as given.
                    if (IxtaLialication.Current.AppSettings.IdProofAgeLimit == 0)
                    {
                        age = 18;
                    }
                    else
                    {
                        age = IxtaLialication.Current.AppSettings.IdProofAgeLimit;
                    }
                    if (CalculateYourAge(dob) < age)
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.UserMinAgeVerification), ToastLength.Short);
                        return false;
                    }
                }
                // The expiry checks apply only to a real type that shows expiry, and only in NL;
                // an empty field and a date the picker marked invalid each give their own toast.
                if (idTypes[spinnerIdTypes.SelectedItemPosition].Id > 0 && idTypes[spinnerIdTypes.SelectedItemPosition].DisplayExpiryDate)
                {
                    if (IxtaLialication.Current.CountryCode.Equals("NL") && string.IsNullOrEmpty(expirydate.Text))
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.expiryDateRequired), ToastLength.Short);
                        return false;
                    }
                    else if (IxtaLialication.Current.CountryCode.Equals("NL") && !string.IsNullOrEmpty(expirydate.Text) && !isExpiryDateValid)
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.validInput), ToastLength.Short);
                        return false;
                    }
                }
                if (string.IsNullOrEmpty(telephone.Text))
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.ContactNumberRequired), ToastLength.Short);
                    return false;
                }
                if (!cbTermncondition.Checked)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.tncText), ToastLength.Short);
                    return false;
                }


                // With a second proof required, the second-ID checks apply only while its section
                // is visible, in order: type, sub-type, issuer, then ID data.
                if (IxtaLialication.Current.AppSettings.IsProofOfIdSecRequired)
                {

                    if (string.IsNullOrEmpty(idIssuedBy.Text))
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.idIssuedBy), ToastLength.Short);
                        return false;
                    }
                    if (llSecondIdLayout.Visibility == ViewStates.Visible && spinnerIdTypes_Second.SelectedItemPosition == 0)
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.selectIdType2), ToastLength.Short);
                        return false;
                    }
                    if (llSecondIdLayout.Visibility == ViewStates.Visible && spinnerIdValues_Second.SelectedItemPosition == 0)
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.selctedIdError2), ToastLength.Short);
                        return false;
                    }
                    if (llSecondIdLayout.Visibility == ViewStates.Visible && string.IsNullOrEmpty(idIssuedBy_second.Text))
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.idIssuedBy2), ToastLength.Short);
                        return false;
                    }
                    if (llSecondIdLayout.Visibility == ViewStates.Visible && string.IsNullOrEmpty(idDetails_second.Text))
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.idDetailsWarning2), ToastLength.Short);
                        return false;
                    }

                    if (llSecondIdLayout.Visibility == ViewStates.Visible)
                    {
                        // Rejects a second ID whose sub-type lacks any of the five features. The
                        // missing ones are listed in a fixed order and joined with commas, for
                        // example address and photo missing gives "Address,Photo", which replaces
                        // @X in the message when the resource contains it.
                        if (idValues_Second[spinnerIdValues_Second.SelectedItemPosition].isAddressPresent == 0 || idValues_Second[spinnerIdValues_Second.SelectedItemPosition].isGovernmentIssued == 0 || idValues_Second[spinnerIdValues_Second.SelectedItemPosition].isNamePresent == 0 || idValues_Second[spinnerIdValues_Second.SelectedItemPosition].isPhotoPresent == 0 || idValues_Second[spinnerIdValues_Second.SelectedItemPosition].isSignPresent == 0)
                        {
                            string msgToDisplay = Common.GetStringResource(this, Resource.String.selctedIdError2T2) ?? string.Empty;
                            IList<string> issues = new List<string>();
                            if (idValues_Second[spinnerIdValues_Second.SelectedItemPosition].isAddressPresent == 0)
                            {
                                issues.Add("Address");
                            }
                            if (idValues_Second[spinnerIdValues_Second.SelectedItemPosition].isNamePresent == 0)
                            {
                                issues.Add("Name");
                            }
                            if (idValues_Second[spinnerIdValues_Second.SelectedItemPosition].isSignPresent == 0)
                            {
                                issues.Add("Signature");
                            }
                            if (idValues_Second[spinnerIdValues_Second.SelectedItemPosition].isPhotoPresent == 0)
                            {
                                issues.Add("Photo");
                            }
                            if (idValues_Second[spinnerIdValues_Second.SelectedItemPosition].isGovernmentIssued == 0)
                            {
                                issues.Add("Government Issued ID");
                            }
                            string commaSeparatedString = string.Join(",", issues);
                            if (msgToDisplay.Contains("@X"))
                            {
                                msgToDisplay = msgToDisplay.Replace("@X", commaSeparatedString ?? string.Empty);
                            }
                            Common.ShowToast(this, msgToDisplay, ToastLength.Short);
                            return false;
                        }
                    }
                }




                // Every check passed; the caller may now read all selected positions and date
                // texts by position.
                return true;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                return false;
            }
        }
    }
}
