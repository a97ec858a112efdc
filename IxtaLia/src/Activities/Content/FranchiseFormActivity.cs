/*
 * Shows a country-specific franchise enquiry screen: a web content area at the top, an application
 * form inflated from a per-country stub, and a terms row whose links open dialogs. OnCreate finds
 * the views and starts the asynchronous "how did you hear about us" load. It then configures the
 * web view, fills the spinners and loads the page content, either directly or after fetching store
 * counts for UK, IE and ES. Each load either shows the form or swaps in an error layout, and Retry
 * repeats both loads. Submitting validates the fields in a fixed order and builds a request from
 * the text boxes and from spinner positions, which index into the lists behind those spinners.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using RalriLin;
using RalriLin.Messages.Content.Franchises;
using RalriLin.RepositoriesV1.Content;
using Google.Android.Material.Snackbar;
using SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using static IxtaLia.Helpers.Common;

namespace IxtaLia.Activities.Content
{
    /// <summary>
    /// Portrait-only, single-instance activity; AdjustPan moves the window so the focused form
    /// field stays visible above the soft keyboard instead of resizing the layout.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance, HardwareAccelerated = true, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class FranchiseFormActivity : BaseActivity
    {
        /// <summary>
        /// Fields for optional inputs (age group, state, city, budget, employment, skills) are null
        /// when the inflated form layout for the current country lacks that id, which is why later
        /// code checks them before use.
        /// </summary>
        private Spinner spnAgeGroup;
        private Spinner spnHearFrom;
        private Spinner spnState;
        private EditText txtFirstName;
        private EditText txtSurname;
        private EditText txtEmail;
        private EditText txtConfirmEmail;
        private EditText txtPhoneFixed;
        private EditText txtPhoneMobile;
        private EditText txtPhoneWork;
        private EditText txtCity;
        private EditText txtPriority1;
        private EditText txtPriority2;
        private EditText txtPriority3;
        private EditText txtAvailableBudget;
        private EditText txtCurrentEmployment;
        private EditText txtSkills;
        private EditText txtAttractions;
        private EditText txtHearFromOther;
        private string FranchisePageContent;
        private Button btnSubmit;
        private Button btnRetry;
        /// <summary>
        /// Holds the most recently shown submit error bar; each failure replaces it with a new
        /// Snackbar.
        /// </summary>
        private Snackbar snackBar;
        private WebView wvFranchiseContent;
        private ProgressBar pbProgressBar;
        ProgressDialog progressDialog;
        TextView subTitleTextView;
        private TextView txtFormTitle;
        private LinearLayout mainLayout;
        private LinearLayout llTermsCondition;
        private ViewStub applicationForm;
        private CheckBox cbTermsCondition;
        private TextView txtTerms;
        private LinearLayout errorLayout;
        private LinearLayout llLinearLayout;
        /// <summary>
        /// Set by showConfidentialTermsAndAgreement and read by ValidateInput to choose which
        /// checkbox rule and message apply.
        /// </summary>
        private bool isConfidentialityAggrement;
        private bool isGdprPolicy;
        private WebView wvAddress;
        private ImageView imgAddressLogo;
        List<string> hearArray;
        /// <summary>
        /// Each list backs one spinner, so a spinner's SelectedItemPosition is used directly as an
        /// index into the matching list when the request is built.
        /// </summary>
        List<SpinnerValue> ageGroupList;
        List<SpinnerValue> hearFromList;
        List<SpinnerValue> cityList;
        protected override int layoutResource => Resource.Layout.activity_franchise_form;
        protected override string screenName => "Franchise Form Screen";

        string para1;
        string para2;
        string para3;
        string para4;

        /// <summary>
        /// Startup order matters: FindControls inflates the form and starts the hear-from load,
        /// InitVariables creates the lists and dialog, and SetupActivity fills the spinners and
        /// loads content.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // LoadHearFormDataAsync, started here, touches hearFromList only after its first
            // await, so the list created in InitVariables has to exist by the time the repository
            // call returns.
            FindControls();
            InitVariables();
            SetupActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Handlers are attached here and detached in OnPause in matching pairs, so each resume
            // adds exactly one subscription per view and paused screens do not react.
            if (btnSubmit != null)
                btnSubmit.Click += SubmitForm;

            if (btnRetry != null)
                btnRetry.Click += RetryHearForm;

            if (spnAgeGroup != null)
                spnAgeGroup.ItemSelected += OnSpinnerAgeGroupClick;

            if (spnState != null)
                spnState.ItemSelected += OnSpinnerSpnStateClick;

            if (spnHearFrom != null)
                spnHearFrom.ItemSelected += OnSpinnerHearFromClick;

        }

        protected override void OnPause()
        {
            base.OnPause();

            // Removes exactly the delegates OnResume added; a handler subscribed anywhere else
            // would keep firing while paused.
            if (btnSubmit != null)
                btnSubmit.Click -= SubmitForm;

            if (btnRetry != null)
                btnRetry.Click -= RetryHearForm;

            if (spnAgeGroup != null)
                spnAgeGroup.ItemSelected -= OnSpinnerAgeGroupClick;

            if (spnState != null)
                spnState.ItemSelected -= OnSpinnerSpnStateClick;

            if (spnHearFrom != null)
                spnHearFrom.ItemSelected -= OnSpinnerHearFromClick;
        }

        private void FindControls()
        {
            // The stub's layout must be chosen before Inflate; IN and ES get their own form
            // layouts and every other country gets the default one.
            applicationForm = FindViewById<ViewStub>(Resource.Id.applicationForm);

            if (IxtaLialication.Current.CountryCode == "IN")
                applicationForm.LayoutResource = Resource.Layout.include_franchiseform_india;
            else if (IxtaLialication.Current.CountryCode == "ES")
                applicationForm.LayoutResource = Resource.Layout.include_franchiseform_esp;
            else
                applicationForm.LayoutResource = Resource.Layout.include_franchiseform;

            // A ViewStub can be inflated only once. After this call the form's views are in the
            // hierarchy and can be found below, and visibility set on the stub passes on to the
            // inflated form.
            applicationForm.Inflate();

            subTitleTextView = FindViewById<TextView>(Resource.Id.screenSubTitleTextView);
            pbProgressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            mainLayout = FindViewById<LinearLayout>(Resource.Id.mainLayout);
            wvFranchiseContent = FindViewById<WebView>(Resource.Id.webView);
            txtFirstName = FindViewById<EditText>(Resource.Id.txtFirstName);
            txtSurname = FindViewById<EditText>(Resource.Id.txtSurname);
            txtEmail = FindViewById<EditText>(Resource.Id.txtEmail);
            txtConfirmEmail = FindViewById<EditText>(Resource.Id.txtConfirmEmail);
            txtPhoneFixed = FindViewById<EditText>(Resource.Id.txtPhoneFixed);
            txtPhoneMobile = FindViewById<EditText>(Resource.Id.txtPhoneMobile);
            txtPhoneWork = FindViewById<EditText>(Resource.Id.txtPhoneWork);
            txtCity = FindViewById<EditText>(Resource.Id.txtCity);
            spnState = FindViewById<Spinner>(Resource.Id.spnState);
            txtPriority1 = FindViewById<EditText>(Resource.Id.txtPriority1);
            txtPriority2 = FindViewById<EditText>(Resource.Id.txtPriority2);
            txtPriority3 = FindViewById<EditText>(Resource.Id.txtPriority3);
            txtAvailableBudget = FindViewById<EditText>(Resource.Id.txtAvailableBudget);
            txtCurrentEmployment = FindViewById<EditText>(Resource.Id.txtCurrentEmployment);
            txtSkills = FindViewById<EditText>(Resource.Id.txtSkills);
            txtAttractions = FindViewById<EditText>(Resource.Id.txtAttractions);
            txtHearFromOther = FindViewById<EditText>(Resource.Id.txtHearFromOther);
            spnHearFrom = FindViewById<Spinner>(Resource.Id.spnHearFrom);
            btnSubmit = FindViewById<Button>(Resource.Id.btnSubmit);
            btnRetry = FindViewById<Button>(Resource.Id.btnRetry);
            txtFormTitle = FindViewById<TextView>(Resource.Id.txtFormTitle);
            spnAgeGroup = FindViewById<Spinner>(Resource.Id.spnAgeGroup);
            llTermsCondition = FindViewById<LinearLayout>(Resource.Id.llTermsCondition);
            errorLayout = FindViewById<LinearLayout>(Resource.Id.errorLayout);
            cbTermsCondition = FindViewById<CheckBox>(Resource.Id.cbTermsCondition);
            txtTerms = FindViewById<TextView>(Resource.Id.txtTerms);
            wvAddress = FindViewById<WebView>(Resource.Id.wvAddress);
            imgAddressLogo = FindViewById<ImageView>(Resource.Id.imgAddressLogo);

            // Starts the hear-from load without awaiting it, so the rest of OnCreate continues
            // while the repository call is in flight.
            LoadHearFormData();
        }

        private void InitVariables()
        {
            // JavaScript and the single-column layout apply to the main content view only;
            // wvAddress keeps default settings apart from its client.
            wvFranchiseContent.VerticalScrollBarEnabled = false;
            // The custom client receives the main, progress, form and error views so it can act on
            // them while the page loads.
            wvFranchiseContent.SetWebViewClient(new FranchiseWebViewClient(mainLayout, pbProgressBar, applicationForm, errorLayout));
            wvFranchiseContent.SetWebChromeClient(new WebChromeClient());
            wvFranchiseContent.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            wvFranchiseContent.Settings.SetPluginState(WebSettings.PluginState.On);
            wvFranchiseContent.Settings.DefaultTextEncodingName = "utf-8";
            wvFranchiseContent.HorizontalScrollBarEnabled = false;
            wvFranchiseContent.Settings.SetPluginState(WebSettings.PluginState.On);
            wvFranchiseContent.Settings.JavaScriptEnabled = true;
            wvFranchiseContent.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
            // The dialog is non-cancelable and shown only during a submit; SubmitForm dismisses it
            // in its finally block.
            progressDialog = new ProgressDialog(this) { Indeterminate = false };
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Helpers.Common.GetStringResource(this, Resource.String.GeneralTextPleaseWait));

            progressDialog.SetCancelable(false);
            // Fresh empty lists; SetupActivity and LoadHearFormDataAsync fill them, and SubmitForm
            // indexes them by spinner position.
            ageGroupList = new List<SpinnerValue>();
            hearFromList = new List<SpinnerValue>();
            cityList = new List<SpinnerValue>();

            if (txtAvailableBudget != null)
            {
                // Appends the app's currency symbol to the budget hint; with a symbol of £ the
                // hint ends in "(£)".
                txtAvailableBudget.Hint = Helpers.Common.GetStringResource(this, Resource.String.HintAvalibleBudgetLabel) + "(" + IxtaLialication.Current.CurrencySymbol + ")";
            }
        }

        private void SetupActivity()
        {
            subTitleTextView.Text = Helpers.Common.GetStringResource(this, Resource.String.ScreenTitleFranchised);
            // The form stays hidden until the hear-from load succeeds and makes it visible again.
            applicationForm.Visibility = ViewStates.Gone;

            // Top content loads first; the spinners are filled afterwards from local string
            // arrays, which needs no network.
            loadWebContent();
            // Entries come from a string array in order; ValidateInput rejects position 0, so the
            // first array entry serves as the prompt row.
            foreach (var itemCollection in Resources.GetStringArray(Resource.Array.ageGroupList).ToList())
            {
                int id = 0;
                ageGroupList.Add(new SpinnerValue { Id = id, Name = itemCollection });
                id++;
            }

            var spnAgeGroupAdapter = new Adapters.SpinnerAdapter(this, ageGroupList);
            if (spnAgeGroup != null)
            {
                spnAgeGroup.Adapter = spnAgeGroupAdapter;
                spnAgeGroup.SetOnTouchListener(new MyOnTouchListner(spnAgeGroup, this));
            }

            // This local list shadows the field of the same name; the field, written as
            // this.cityList, is the one that backs the state spinner.
            List<string> cityList = null;
            // Only ES loads a city array, so for other countries the state spinner's list stays
            // empty.
            if (IxtaLialication.Current.CountryCode == "ES")
                cityList = Resources.GetStringArray(Resource.Array.listCities).ToList();

            if (cityList != null)
            {
                foreach (var itemCollection in cityList)
                {
                    int id = 0;
                    this.cityList.Add(new SpinnerValue { Id = id, Name = itemCollection });
                }
            }

            Adapters.SpinnerAdapter spnStateAdapter = null;
            if (this.cityList != null || this.cityList.Count < 0)
                spnStateAdapter = new Adapters.SpinnerAdapter(this, this.cityList);

             if (spnState != null)
            {
                spnState.Adapter = spnStateAdapter;
                spnState.SetOnTouchListener(new MyOnTouchListner(spnState, this));
            }
          // Builds the terms row now; it is rebuilt after the hear-from load succeeds, because the
          // error layout path hides this row.
          showConfidentialTermsAndAgreement();

            // Only the ES layout shows the company address block and logo.
            if (IxtaLialication.Current.CountryCode == "ES")
            {
                ShowESAddressData();
            }
        }

        private void ShowESAddressData()
        {
            // Fixed HTML shown as-is in the address web view.
            string AddressESContent = @"<html><body><div style = ""float: left; padding-left: 0px;"" ><font color='#666666'><strong> Sociedad franquiciadora:</strong><br> Ejemplo Tiendas, S. L. <br> C/ Calle Ejemplo, 1 bajo <br>00000 Ciudad Ejemplo<br>CIF: B-00000000 <br> Teléfono:<a href='tel:00 000 0000'>00 000 0000</a> <br>E-mail:franquicias@shop.example<br><br>Datos Registro Mercantil en Ciudad Ejemplo:<br><li>Tomo 00000, folio 00, hoja B000000, inscripción 1<br>Datos inscripción Registro Franquiciadores:<br><li>Nifra: 00000000000000000|F <br>Datos de registro de la marca: n.E0000000</font></div></body></html>";
            string base64 = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + AddressESContent;
            // Loading with the asset folder as base URL lets the relative stylesheet link in the
            // HTML resolve against the app's bundled assets.
            wvAddress.LoadDataWithBaseURL("file:///android_asset/", base64, "text/html", "utf-8", null);
            wvAddress.SetWebViewClient(new CustomWebViewClient(this));
            string logoUrl = "https://es.static.shop.example/images/logos/aef_es.jpg";
            // The image loader fills imgAddressLogo asynchronously, with placeholder drawables
            // used while loading and on failure.
            ImageLoadHelper.GetInstance().ImageLoad(logoUrl, Resource.Drawable.logo_placeholder, Resource.Drawable.tile_placeholder, imgAddressLogo, 1);
        }

        string getWebContent;
        string getContentTitle;
        string contentKey;
        private BackgroundWorker backgroundWorker;

        private void loadWebContent()
        {
            // The lower-cased country code is prefixed to this suffix to form the host of the page
            // that HTMLHandler loads.
            getWebContent = ".shop.example/franchise";

            // NL, IT and PL read the content under the mobile body key; every other country uses
            // the plain body key.
            if (IxtaLialication.Current.CountryCode == "NL" || IxtaLialication.Current.CountryCode == "IT" || IxtaLialication.Current.CountryCode == "PL")
            {
                contentKey = "franchise/mobile-body";
            }
            else
            {
                contentKey = "franchise/body";
            }

            // UK, IE and ES first fetch store counts and inject a generated HTML summary; the
            // other countries load the page straight away.
            if (IxtaLialication.Current.CountryCode == "UK" || IxtaLialication.Current.CountryCode == "IE" || IxtaLialication.Current.CountryCode == "ES")
            {
                GetStoresCount();
            }
            else
            {
                var HTMLHandler = new HTMLHandler(this, @"https://" + IxtaLialication.Current.CountryCode.ToLower() + getWebContent, 0, wvFranchiseContent, pbProgressBar, subTitleTextView, contentKey);
                HTMLHandler.LoadHTMLData();
            }
        }

        /// <summary>
        /// Fire-and-forget: callers do not await it, so every failure is caught here and turned
        /// into the error layout instead of propagating.
        /// </summary>
        public async void GetStoresCount()
        {
            string errorTitle = "";
            string errorSubtitle = "";

            try
            {
                int franchiseStores = 0;
                int companyStores = 0;
                string innerBodyContent = "";
                // Returns one entry per country; the counts for the current country and the
                // worldwide totals both come from this single list.
                var getStoresCount = await ContentRepository.GetStoresCount();

                // On a null or empty list, or when no entry matches the country, nothing is loaded
                // and no error is set, so the content view is left as it was.
                if (getStoresCount != null && getStoresCount.Count > 0)
                {
                    // Entries are matched against the lower-cased country code, so "UK" matches an
                    // entry whose Country is "uk"; the comparison is case-sensitive.
                    var nextGenStores = getStoresCount.FirstOrDefault(strcount => strcount.Country.Equals(IxtaLialication.Current.CountryCode.ToLower()));

                    if (nextGenStores != null)
                    {
                        franchiseStores = nextGenStores.FranchiseStoreCount;
                        // companyStores is the country total, company plus franchise stores; for
                        // an entry with 200 company and 50 franchise stores the text shows 250
                        // stores in the country and 50 franchised.
                        companyStores = nextGenStores.CompanyStoreCount + franchiseStores;

                        // Worldwide total is summed across every entry; entries (200, 50) and
                        // (100, 30) give 380 stores worldwide.
                        int totalCompanyStoresCount = getStoresCount.Sum(strcount => strcount.CompanyStoreCount);
                        int totalFranchiseStoresCount = getStoresCount.Sum(strcount => strcount.FranchiseStoreCount);

                        string totalStoresCount = (totalCompanyStoresCount + totalFranchiseStoresCount).ToString();

                        if (IxtaLialication.Current.CountryCode == "UK")
                            innerBodyContent = "<p>JalteNor is the gadget lover's dream franchise that brings unrivalled returns </p><ul><li>" + totalStoresCount + " stores Worldwide</li><li>" + companyStores.ToString() + " stores in UK</li><li>" + franchiseStores.ToString() + " franchised stores in UK</li><li>26 year's experience</li><li>Recession-proof sector</li><li>Huge potential market</li></ul>";
                        else if (IxtaLialication.Current.CountryCode == "ES")
                            innerBodyContent = "<p>JalteNor es la franquicia para los amantes de los gadgets con beneficios inigualables </p><ul><li>" + totalStoresCount + " Tiendas en todo el mundo</li><li>" + companyStores.ToString() + " Tiendas en España</li><li>" + franchiseStores.ToString() + " Franquicias en España</li><li>26 Años de experiencia en el Reino Unido y 11 años en España</li><li>Sector a prueba de crisis</li><li>Enorme potencial de mercado</li></ul>";
                        else
                            innerBodyContent = "<p>JalteNor is the gadget lover's dream franchise that brings unrivalled returns </p><ul><li>" + totalStoresCount + " stores Worldwide</li><li>" + companyStores.ToString() + " stores in Ireland</li><li>" + franchiseStores.ToString() + " franchised stores in Ireland</li><li>26 year's experience</li><li>Recession-proof sector</li><li>Huge potential market</li></ul>";

                        // Same page and key as the direct path, plus the generated summary HTML
                        // passed through as extra body content.
                        var HTMLHandler = new HTMLHandler(this, @"https://" + IxtaLialication.Current.CountryCode.ToLower() + getWebContent, 0, wvFranchiseContent, pbProgressBar, subTitleTextView, contentKey, false, null, innerBodyContent);
                        HTMLHandler.LoadHTMLData();
                    }
                }
            }
            catch (TimeoutException tex)
            {
                // Timeouts are tracked and reported as no response; the error view is shown in
                // finally.
                Helpers.Common.TrackError(tex);
                errorTitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorTitleNoResponse);
                errorSubtitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorSubTitleSlowOrNoResponse);
            }
            catch (System.Net.WebException wex)
            {
                errorTitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorTitleOops);
                // A web failure is tracked only when the device is online; offline, the user just
                // sees the no-internet message.
                bool connectedInternet = await IxtaLia.Helpers.Common.IsConnectedToInternet();


                if (!connectedInternet)
                {
                    errorSubtitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorSubTitleNoInternet);
                }
                else
                {
                    Helpers.Common.TrackError(wex);
                    errorSubtitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorSubTitleSomethingWentSorry);
                }
            }
            catch (ApplicationException ex)
            {
                Helpers.Common.TrackError(ex);
                errorTitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorTitleOops);
                // Application exceptions show their own message as the subtitle.
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Helpers.Common.TrackError(ex);
                errorTitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorTitleOops);
                errorSubtitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorGeneralTextWrongWeb);
            }
            finally
            {
                // Every catch branch above sets a subtitle from a resource or an exception
                // message; on success it stays empty and the error view is not shown.
                if (!String.IsNullOrEmpty(errorSubtitle))
                {
                    // Marshals to the UI thread because the code after an await may not be running
                    // there.
                    RunOnUiThread(() => { HandlePostErrorState(errorTitle, errorSubtitle); });
                }
            }
        }

        public void showConfidentialTermsAndAgreement()
        {
            // The confidentiality agreement applies only to UK, ES and IE; the GDPR flag below
            // comes from app settings, independent of country.
            if (IxtaLialication.Current.CountryCode == "UK" || IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IE")
            {
                isConfidentialityAggrement = true;
            }
            else
            {
                isConfidentialityAggrement = false;
            }

            // The row is made visible first and hidden again in the final else, which is also how
            // a retry restores it after the error view hid it.
            llTermsCondition.Visibility = ViewStates.Visible;

            if (IxtaLialication.Current.AppSettings.IsFranchiseGDPREnabled)
            {
                isGdprPolicy = true;
            }
            else
            {
                isGdprPolicy = false;
            }

            // With neither flag set this empty text is applied and the row is hidden.
            SpannableString spannableText = new SpannableString("");
            // Three cases pick three different resource strings, and each one places its links at
            // its own character offsets.
            if (isConfidentialityAggrement && isGdprPolicy)
            {
                var fullText = Helpers.Common.GetStringResource(this, Resource.String.ValidationTermsText);
                spannableText = new SpannableString(fullText);
                ConfidentialityClickableSpan confidentialityClick = new ConfidentialityClickableSpan(this);
                PrivacyClickableSpan privacyClick = new PrivacyClickableSpan(this);

                // ES strings are worded differently, so their link offsets differ; a span end of
                // fullText.Length makes the link run to the end of the text.
                if (IxtaLialication.Current.CountryCode == "ES")
                {
                    spannableText.SetSpan(privacyClick, 10, 23, SpanTypes.ExclusiveExclusive);
                    spannableText.SetSpan(new ForegroundColorSpan(Color.Blue), 10, 23, SpanTypes.ExclusiveExclusive);

                    // Offsets are fixed character positions in the localized text; if the wording
                    // changes they must be updated, and SetSpan throws when an end offset exceeds
                    // the string length.
                    spannableText.SetSpan(confidentialityClick, 25, fullText.Length, SpanTypes.ExclusiveExclusive);
                    spannableText.SetSpan(new ForegroundColorSpan(Color.Blue), 25, fullText.Length, SpanTypes.ExclusiveExclusive);
                }
                else
                {
                    spannableText.SetSpan(privacyClick, 11, 22, SpanTypes.ExclusiveExclusive);
                    spannableText.SetSpan(new ForegroundColorSpan(Color.Blue), 11, 22, SpanTypes.ExclusiveExclusive);

                    spannableText.SetSpan(confidentialityClick, 25, 50, SpanTypes.ExclusiveExclusive);
                    spannableText.SetSpan(new ForegroundColorSpan(Color.Blue), 25, 50, SpanTypes.ExclusiveExclusive);
                }
            }
            else if (isConfidentialityAggrement && !isGdprPolicy)
            {
                // Confidentiality only: one link, starting at a country-specific offset and
                // running to the end of the text.
                var fullText = Helpers.Common.GetStringResource(this, Resource.String.ValidationTerms2Text);
                spannableText = new SpannableString(fullText);
                ConfidentialityClickableSpan confidentialityClick = new ConfidentialityClickableSpan(this);

                if (IxtaLialication.Current.CountryCode == "ES")
                {
                    spannableText.SetSpan(confidentialityClick, 24, fullText.Length, SpanTypes.ExclusiveExclusive);
                    spannableText.SetSpan(new ForegroundColorSpan(Color.Blue), 24, fullText.Length, SpanTypes.ExclusiveExclusive);
                }
                else
                {
                    spannableText.SetSpan(confidentialityClick, 11, fullText.Length, SpanTypes.ExclusiveExclusive);
                    spannableText.SetSpan(new ForegroundColorSpan(Color.Blue), 11, fullText.Length, SpanTypes.ExclusiveExclusive);
                }

            }
            else if (isGdprPolicy && !isConfidentialityAggrement)
            {
                // GDPR only: one privacy link, using the same offsets as in the combined text.
                var fullText = Helpers.Common.GetStringResource(this, Resource.String.ValidationTerms3Text);
                spannableText = new SpannableString(fullText);
                PrivacyClickableSpan privacyClick = new PrivacyClickableSpan(this);

                if (IxtaLialication.Current.CountryCode == "ES")
                {
                    spannableText.SetSpan(privacyClick, 10, 23, SpanTypes.ExclusiveExclusive);
                    spannableText.SetSpan(new ForegroundColorSpan(Color.Blue), 10, 23, SpanTypes.ExclusiveExclusive);
                }
                else
                {
                    spannableText.SetSpan(privacyClick, 11, 22, SpanTypes.ExclusiveExclusive);
                    spannableText.SetSpan(new ForegroundColorSpan(Color.Blue), 11, 22, SpanTypes.ExclusiveExclusive);
                }
            }
            else
            {
                // Neither agreement applies, so the row and its checkbox are hidden.
                llTermsCondition.Visibility = ViewStates.Gone;
            }
            // LinkMovementMethod is needed for the ClickableSpans to receive taps; without it the
            // coloured text is inert.
            txtTerms.SetText(spannableText, TextView.BufferType.Normal);
            txtTerms.MovementMethod = LinkMovementMethod.Instance;
            txtTerms.SetTextColor(Color.Black);
        }

        /// <summary>
        /// Link span that opens the confidentiality agreement in a dialog built from the shared
        /// terms layout.
        /// </summary>
        private class ConfidentialityClickableSpan : ClickableSpan
        {
            Activity activityInstance;
            public ConfidentialityClickableSpan(Activity activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            public override void OnClick(View widget)
            {
                try
                {
                    // Inflating with a null root is enough here because the dialog's SetView
                    // supplies the parent.
                    var view = activityInstance.LayoutInflater.Inflate(Resource.Layout.dialog_confidential_terms, null);
                    AlertDialog alertDialog = new AlertDialog.Builder(activityInstance).Create();
                    alertDialog.SetView(view);
                    alertDialog.SetCanceledOnTouchOutside(true);
                    alertDialog.SetCancelable(true);
                    // Transparent window background lets the inflated layout's own background and
                    // shape show instead of the default dialog frame.
                    alertDialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtTermsTitle);
                    TextView txtContent = view.FindViewById<TextView>(Resource.Id.txtContent);
                    txtTitle.Text = Helpers.Common.GetStringResource(activityInstance, Resource.String.ConfirmationAgreeTitle);
                    txtContent.Text = Helpers.Common.GetStringResource(activityInstance, Resource.String.ConfirmationAgreeText);
                    // Sets a scrolling movement method on the title view.
                    txtTitle.MovementMethod = new ScrollingMovementMethod();
                    alertDialog.Show();
                }
                catch (Exception)
                {
                    // Any failure while building or showing the dialog becomes a short generic
                    // toast, not a crash.
                    Toast.MakeText(Application.Context, "Something went wrong", ToastLength.Short).Show();
                }
            }

        }
        /// <summary>
        /// Link span that opens the privacy text in the same dialog layout, with the title and
        /// content views used the other way round.
        /// </summary>
        private class PrivacyClickableSpan : ClickableSpan
        {
            Activity activityInstance;
            public PrivacyClickableSpan(Activity activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            public override void OnClick(View widget)
            {
                try
                {
                    var view = activityInstance.LayoutInflater.Inflate(Resource.Layout.dialog_confidential_terms, null);
                    AlertDialog alertDialog = new AlertDialog.Builder(activityInstance).Create();
                    alertDialog.SetView(view);
                    alertDialog.SetCanceledOnTouchOutside(true);
                    alertDialog.SetCancelable(true);
                    alertDialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    // The content view receives the full agreement text, and the title view below
                    // receives the privacy text.
                    TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtContent);
                    txtTitle.Text = Helpers.Common.GetStringResource(activityInstance, Resource.String.ConfirmationAgreefullText);
                    TextView txtTerms = view.FindViewById<TextView>(Resource.Id.txtTermsTitle);
                    // Span offsets 974 to 991 are fixed positions in this resource string; SetSpan
                    // throws if the string is shorter than that.
                    SpannableString spannableText = new SpannableString(Helpers.Common.GetStringResource(activityInstance, Resource.String.ConfirmationAgreePrivacy));
                    var mail = new mailToClickableSpan(activityInstance);

                    spannableText.SetSpan(mail, 974, 991, SpanTypes.ExclusiveExclusive);
                    spannableText.SetSpan(new ForegroundColorSpan(Color.Blue), 974, 991, SpanTypes.ExclusiveExclusive);
                    txtTerms.SetText(spannableText, TextView.BufferType.Normal);
                    alertDialog.Show();
                    // Set after Show, but it must be set for the mail link span to be clickable.
                    txtTerms.MovementMethod = LinkMovementMethod.Instance;

                }
                catch (Exception)
                {
                    Toast.MakeText(Application.Context, "Something went wrong", ToastLength.Short).Show();
                }
            }
        }
        /// <summary>
        /// Span that opens an email composer addressed to the privacy mailbox.
        /// </summary>
        private class mailToClickableSpan : ClickableSpan
        {
            Activity activityInstance;
            public mailToClickableSpan(Activity activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            public override void OnClick(View widget)
            {
                try
                {
                    // ActionSend with an ExtraEmail array and type message/rfc822 targets apps
                    // that handle email messages.
                    Intent intent = new Intent(Intent.ActionSend);
                    intent.PutExtra(Intent.ExtraEmail, new[] { "privacy@shop.example" });
                    intent.SetType("message/rfc822");
                    // When no app can handle the intent StartActivity throws, and the catch below
                    // shows a toast instead.
                    activityInstance.StartActivity(intent);
                }
                catch (Exception)
                {
                    Toast.MakeText(Application.Context, "Something went wrong", ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Fills the hear-from spinner and, on success, reveals the content, form and terms row; on
        /// failure it shows the error view through the same title and subtitle mapping used by
        /// GetStoresCount.
        /// </summary>
        public async Task LoadHearFormDataAsync()
        {
            string errorTitle = "";
            string errorSubtitle = "";

            try
            {
                // Runs before the list is touched; a failure here skips the rest of the try block,
                // so the previous spinner contents stay.
                var hearFromResults = await ContentRepository.GetHearFrom();
                // Clearing before adding means repeated loads, such as a retry, do not duplicate
                // rows.
                hearFromList.Clear();

                // Prompt row with Id -1 sits at position 0, which ValidateInput rejects. The last
                // row is treated as "other" by position, so with 4 results the list has 5 rows and
                // position 4 reveals the free-text field.
                hearFromList.Add(new SpinnerValue() { Id = -1, Name = Helpers.Common.GetStringResource(this, Resource.String.GeneralTitleHowyoufindus) });
                foreach (var itemCollection in hearFromResults)
                {
                    hearFromList.Add(new SpinnerValue { Id = itemCollection.Id, Name = itemCollection.Value });
                }

                // The adapter is built from the list after it is fully filled; the spinner reads
                // the same list instance that SubmitForm later indexes.
                var hearFromAdapter = new Adapters.SpinnerAdapter(this, hearFromList);

                // The adapter is attached on the UI thread because the code after the await may
                // not be running there.
                RunOnUiThread(() =>
                {
                    if (spnHearFrom != null)
                    {
                        spnHearFrom.Adapter = hearFromAdapter;
                        spnHearFrom.SetOnTouchListener(new MyOnTouchListner(spnHearFrom, this));
                    }
                });

                mainLayout.Visibility = ViewStates.Visible;
                // Rebuilds the terms row so it becomes visible again after an earlier error view
                // hid it.
                showConfidentialTermsAndAgreement();
                applicationForm.Visibility = ViewStates.Visible;
                wvFranchiseContent.Visibility = ViewStates.Visible;
                errorLayout.Visibility = ViewStates.Gone;
            }
            catch (TimeoutException tex)
            {
                // Error mapping matches GetStoresCount except that an online web failure uses the
                // retry-form subtitle.
                Helpers.Common.TrackError(tex);
                errorTitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorTitleNoResponse);
                errorSubtitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorSubTitleSlowOrNoResponse);
            }
            catch (System.Net.WebException wex)
            {
                errorTitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorTitleOops);
                bool connectedInternet = await IxtaLia.Helpers.Common.IsConnectedToInternet();

                if (!connectedInternet)
                {
                    errorSubtitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorSubTitleNoInternet);
                }
                else
                {
                    Helpers.Common.TrackError(wex);
                    errorTitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorTitleOops);
                    errorSubtitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorSubTitleRetryForm);
                }
            }
            catch (ApplicationException ex)
            {
                Helpers.Common.TrackError(ex);
                errorTitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorTitleOops);
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Helpers.Common.TrackError(ex);
                errorTitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorTitleOops);
                errorSubtitle = Helpers.Common.GetStringResource(this, Resource.String.ErrorGeneralTextWrongWeb);
            }
            finally
            {
                // The error view is shown only when a catch branch set a subtitle; on success it
                // stays empty.
                if (!String.IsNullOrEmpty(errorSubtitle))
                {
                    RunOnUiThread(() => { HandlePostErrorState(errorTitle, errorSubtitle); });
                }
            }
        }

        /// <summary>
        /// Replaces the whole screen with the error view: stops the spinner, fills the error texts
        /// and hides the content, form and terms. LoadHearFormDataAsync reverses this on a
        /// successful load.
        /// </summary>
        private void HandlePostErrorState(string title, string subTitle)
        {
            if (pbProgressBar != null)
            {
                pbProgressBar.Visibility = ViewStates.Gone;
            }

            // The error title and subtitle views are looked up on each call rather than stored in
            // fields.
            TextView txtErrorTitle = FindViewById<TextView>(Resource.Id.txtTitle);
            TextView txtErrorSubtitle = FindViewById<TextView>(Resource.Id.txtSubTitle);
            txtErrorTitle.Text = title;
            txtErrorSubtitle.Text = subTitle;

            mainLayout.Visibility = ViewStates.Gone;
            wvFranchiseContent.Visibility = ViewStates.Gone;
            applicationForm.Visibility = ViewStates.Gone;
            llTermsCondition.Visibility = ViewStates.Gone;
            errorLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Selection handlers only hide the keyboard; the selected values are read from the
        /// spinners when the form is submitted.
        /// </summary>
        private void OnSpinnerAgeGroupClick(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            HideKeyboard(spnAgeGroup);
        }

        private void OnSpinnerSpnStateClick(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            HideKeyboard(spnState);
        }

        private void OnSpinnerHearFromClick(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The last list position is the "other" option, so choosing it shows the free-text
            // box; the box's text is kept when another option is chosen and is still sent if not
            // empty.
            if (e.Position == hearFromList.Count - 1)
            {
                txtHearFromOther.Visibility = ViewStates.Visible;
                HideKeyboard(spnHearFrom);
            }
            else
            {
                txtHearFromOther.Visibility = ViewStates.Gone;
                HideKeyboard(spnHearFrom);
            }
        }
        public static void removeErrorLayout()
        {
          
        }

        private async void GetHearFrom()
        {
           
        }

        /// <summary>
        /// Event-handler bridge: async void is required by the Click signature and forwards to the
        /// awaitable SubmitForm.
        /// </summary>
        private async void SubmitForm(object sender, EventArgs e)
        {
            await SubmitForm();
        }

        /// <summary>
        /// Fire-and-forget wrapper so non-async callers can start the load; LoadHearFormDataAsync
        /// catches its own errors.
        /// </summary>
        public async void LoadHearFormData()
        {
            await LoadHearFormDataAsync();
        }

        private async void RetryHearForm(object sender, EventArgs e)
        {
            // Reloads the top content exactly as at startup, including the store-count path for
            // UK, IE and ES.
            loadWebContent();
            // Retry repeats both loads. The new load clears hearFromList before adding the prompt
            // row and the results, so a retry does not add a second copy of them.
            LoadHearFormData();
        }

        /// <summary>
        /// Validates, sends the enquiry and reports the outcome; invalid input stops at the first
        /// failing check with a toast and sends nothing.
        /// </summary>
        private async Task SubmitForm()
        {
            // Hides the keyboard first so the toast or snackbar that follows is not covered by it.
            HideKeyboard(btnSubmit);
            
            if (ValidateInput())
            {
                // The blocking dialog is shown only after validation passes and is dismissed in
                // finally on every outcome.
                progressDialog.Show();
                try
                {
                    // Spinner positions index the lists behind them, so the age group, state and
                    // hear-from values are the names at the selected rows. HearFromID comes from
                    // the same row, and AcceptGDPR follows the app setting rather than the
                    // checkbox.
                    bool sendFranchise = await ContentRepository.SendFranchiseEnquiryAndroid(new FranchiseFormRequest()
                    {
                        FirstName = txtFirstName.Text,
                        Surname = txtSurname.Text,
                        AgeGroup = spnAgeGroup != null ? ageGroupList[spnAgeGroup.SelectedItemPosition].Name : string.Empty,
                        Email = txtEmail.Text,
                        RetypeEmail = txtConfirmEmail.Text,
                        PhoneFixed = txtPhoneFixed.Text,
                        PhoneMobile = txtPhoneMobile.Text,
                        PhoneWork = txtPhoneWork.Text,
                        City = txtCity != null ? txtCity.Text : string.Empty,
                        State = spnState != null ? cityList[spnState.SelectedItemPosition].Name : string.Empty,
                        HearFrom = hearFromList[spnHearFrom.SelectedItemPosition].Name,
                        HearFromOther = string.IsNullOrEmpty(txtHearFromOther.Text) ? string.Empty : txtHearFromOther.Text,
                        CityChoise1 = txtPriority1.Text,
                        CityChoise2 = txtPriority2.Text,
                        CityChoise3 = txtPriority3.Text,
                        AvailableBudget = txtAvailableBudget != null ? txtAvailableBudget.Text : string.Empty,
                        CurrentEmployment = txtCurrentEmployment != null ? txtCurrentEmployment.Text : string.Empty,
                        SpecificSkills = txtSkills != null ? txtSkills.Text : string.Empty,
                        Attract = txtAttractions.Text,
                        HearFromID = hearFromList[spnHearFrom.SelectedItemPosition].Id,
                        AcceptGDPR = IxtaLialication.Current.AppSettings.IsFranchiseGDPREnabled ? true : false
                    });

                    // A false result from the repository shows no message; the dialog is simply
                    // dismissed and the form keeps its contents.
                    if (sendFranchise)
                    {
                        // The form is cleared only on success, before the confirmation toast.
                        clearAllViews();
                        ShowToast(Helpers.Common.GetStringResource(this, Resource.String.AlertFranchiseSubmitted));
                    }
                }
                catch (TimeoutException)
                {
                    // A timeout gives an indefinite snackbar that only closes through its OK
                    // action.
                    snackBar = Snackbar.Make(txtFirstName, Helpers.Common.GetStringResource(this, Resource.String.ErrorSubTitleSlowOrNoResponse), Snackbar.LengthIndefinite).
                        SetAction(Helpers.Common.GetStringResource(this, Resource.String.ButtonTextOK), (action) =>
                        {
                            Helpers.Common.HideSnackBar();
                        });
                    snackBar.Show();
                }
                catch (WebException)
                {
                    // After a web failure, connectivity decides the message. The action offers a
                    // retry instead of OK.
                    string msg = "";
                    bool connectedInternet = await IxtaLia.Helpers.Common.IsConnectedToInternet();

                    if (connectedInternet)
                    {
                        msg = Helpers.Common.GetStringResource(this, Resource.String.ErrorSubTitleSomethingWentSorry);
                    }
                    else
                    {
                        msg = Helpers.Common.GetStringResource(this, Resource.String.ErrorSubTitleNoInternet);
                    }

                    snackBar = Snackbar.Make(subTitleTextView, msg, Snackbar.LengthIndefinite)
                     .SetAction(Helpers.Common.GetStringResource(this, Resource.String.GeneralButtonTextTryAgain), (action) =>
                     {
                         // Retry reruns the whole submit, including validation, with whatever is
                         // in the form now.
                         RetryAction(this);
                     });
                    snackBar.Show();
                }
                catch (ApplicationException ex)
                {
                    // Server-side application errors show their own message text.
                    snackBar = Snackbar.Make(txtFirstName, ex.Message, Snackbar.LengthIndefinite).
                        SetAction(Helpers.Common.GetStringResource(this, Resource.String.ButtonTextOK), (action) =>
                        {
                            Helpers.Common.HideSnackBar();
                        });
                    snackBar.Show();
                }
                catch (Exception)
                {
                    snackBar = Snackbar.Make(txtFirstName, Helpers.Common.GetStringResource(this, Resource.String.ErrorGeneralTextWrongWeb), Snackbar.LengthIndefinite).
                    SetAction(Helpers.Common.GetStringResource(this, Resource.String.ButtonTextOK), (action) =>
                    {
                        Helpers.Common.HideSnackBar();
                    });
                    snackBar.Show();
                }

                finally
                {
                    // Checks IsShowing before Dismiss, so an exit where the dialog is no longer
                    // showing skips the call.
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Dismiss();
                    }
                }
            }
        }

        /// <summary>
        /// Resets the form after a successful submit: text fields are emptied, spinners go back to
        /// position 0 (the prompt rows) and the terms checkbox is unchecked.
        /// </summary>
        public void clearAllViews()
        {
            txtFirstName.Text = "";
            txtSurname.Text = "";
            txtEmail.Text = "";
            txtConfirmEmail.Text = "";
            txtPhoneFixed.Text = "";
            txtPhoneMobile.Text = "";
            txtPhoneWork.Text = "";
            txtCity.Text = "";
            txtPriority1.Text = "";
            txtPriority2.Text = "";
            txtPriority3.Text = "";

            if (txtAvailableBudget != null || txtCurrentEmployment != null || txtSkills != null || spnAgeGroup != null)
            {
                txtAvailableBudget.Text = "";
                txtCurrentEmployment.Text = "";
                txtSkills.Text = "";
                spnAgeGroup.SetSelection(0);
            }

            if (spnState != null)
            {
                spnState.SetSelection(0);
            }

            txtAttractions.Text = "";
            txtHearFromOther.Text = "";
            spnHearFrom.SetSelection(0);
            cbTermsCondition.Checked = false;
        }

        /// <summary>
        /// Static helper that gives the snackbar action an instance to resubmit on; the await runs
        /// inside an async void method.
        /// </summary>
        private static async void RetryAction(FranchiseFormActivity instance)
        {
            await instance.SubmitForm();
        }

        /// <summary>
        /// Checks run in display order and the first failure shows its toast and returns false, so
        /// the user sees one problem at a time. Checks for fields missing from the country's layout
        /// are skipped.
        /// </summary>
        private bool ValidateInput()
        {
            bool isValid = true;

            // IsNullOrEmpty does not trim, so a name of only spaces passes.
            if (string.IsNullOrEmpty(txtFirstName.Text))
            {
                ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationFirstName));
                return false;
            }

            if (string.IsNullOrEmpty(txtSurname.Text))
            {
                ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationSurName));
                return false;
            }

            // Position 0 of the age group array acts as the prompt and counts as no selection.
            if (spnAgeGroup != null)
            {
                if (spnAgeGroup.SelectedItemPosition == 0)
                {
                    ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationAgeGroup));
                    return false;
                }
            }

            if (string.IsNullOrEmpty(txtEmail.Text))
            {
                ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationEmail));
                return false;
            }
            else
            {
                if (!Helpers.Common.isValidEmail(txtEmail.Text))
                {
                    ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationInvalidEmail));
                    return false;
                }
            }

            if (string.IsNullOrEmpty(txtConfirmEmail.Text))
            {
                ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationConfirmEmail));
                return false;
            }

            if (!String.Equals(txtEmail.Text, txtConfirmEmail.Text, StringComparison.CurrentCultureIgnoreCase))
            {
                ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationMismatchEmail));
                return false;
            }

            // At least one of the three phone numbers is required; each one given must then pass
            // IsPhoneNumber on its own.
            if (string.IsNullOrEmpty(txtPhoneFixed.Text) && string.IsNullOrEmpty(txtPhoneMobile.Text) && string.IsNullOrEmpty(txtPhoneWork.Text))
            {
                ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationTelephone));
                return false;
            }

            if (!string.IsNullOrEmpty(txtPhoneFixed.Text) && !IsPhoneNumber(txtPhoneFixed.Text))
            {
                ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationInvalidTelephone));
                return false;
            }

            if (!string.IsNullOrEmpty(txtPhoneMobile.Text) && !IsPhoneNumber(txtPhoneMobile.Text))
            {
                ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationInvalidTelephone));
                return false;
            }

            if (!string.IsNullOrEmpty(txtPhoneWork.Text) && !IsPhoneNumber(txtPhoneWork.Text))
            {
                ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationInvalidTelephone));
                return false;
            }

            // City is required only where the layout has the field; the same pattern applies to
            // the other optional fields below.
            if (txtCity != null)
            {
                if (string.IsNullOrEmpty(txtCity.Text))
                {
                    ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationCity));
                    return false;
                }
            }

            if (spnState != null)
            {
                if (spnState.SelectedItemPosition == 0)
                {
                    ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationState));
                    return false;
                }
            }

            // Position 0 is the prompt row added by LoadHearFormDataAsync.
            if (spnHearFrom != null)
            {
                if (spnHearFrom.SelectedItemPosition == 0)
                {
                    ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationHearFrom));
                    return false;
                }
            }

            // The last row is "other" and requires the free-text field; with 5 rows, position 4
            // and an empty box fails here.
            if (spnHearFrom.SelectedItemPosition == hearFromList.Count - 1 && string.IsNullOrEmpty(txtHearFromOther.Text))
            {
                ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationFranchiseOtherhearFrom));
                return false;
            }

            if (txtPriority1 != null)
            {
                if (string.IsNullOrEmpty(txtPriority1.Text))
                {
                    ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationPriority1));
                    return false;
                }
            }

            if (txtAvailableBudget != null)
            {
                if (string.IsNullOrEmpty(txtAvailableBudget.Text))
                {
                    ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationAvailableBudget));
                    return false;
                }
            }

            // TryParse runs first, so Convert.ToDecimal is reached only for parseable text; "0"
            // and "-5" fail the greater-than-zero test, "abc" fails parsing and "1500" passes.
            if (txtAvailableBudget != null)
            {
                decimal val;
                if (!decimal.TryParse(txtAvailableBudget.Text, out val) || Convert.ToDecimal(txtAvailableBudget.Text) <= decimal.Zero)
                {
                    ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationInvalidNumber));
                    return false;
                }
            }

            if (txtCurrentEmployment != null)
            {
                if (string.IsNullOrEmpty(txtCurrentEmployment.Text))
                {
                    ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationEmployment));
                    return false;
                }
            }

            if (txtSkills != null)
            {
                if (string.IsNullOrEmpty(txtSkills.Text))
                {
                    ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationSkillsAndInterests));
                    return false;
                }
            }

            if (string.IsNullOrEmpty(txtAttractions.Text))
            {
                ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationAttractions));
                return false;
            }

            // In UK, IE and ES the checkbox is always required, whichever links it shows.
            if (IxtaLialication.Current.CountryCode == "UK" || IxtaLialication.Current.CountryCode == "IE" || IxtaLialication.Current.CountryCode == "ES")
            {
                if (!cbTermsCondition.Checked)
                {
                    ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationTerms));
                    return false;
                }
            }
            else
            {
                // For other countries isConfidentialityAggrement is false, so the checkbox is
                // required only when the GDPR setting is on.
                if (isConfidentialityAggrement && !isGdprPolicy)
                {
                    if (!cbTermsCondition.Checked)
                    {
                        ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationTermsOnly));
                        return false;
                    }
                }
                else if (!isConfidentialityAggrement && isGdprPolicy)
                {
                    if (!cbTermsCondition.Checked)
                    {
                        ShowToast(Helpers.Common.GetStringResource(this, Resource.String.ValidationTermsPrivacyOnly));
                        return false;
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Both checks must pass, and every character must be a digit.
        /// </summary>
        private bool IsPhoneNumber(string number)
        {
            // Combined, the checks accept only 8 to 25 digits: "07700900123" passes, while "0770
            // 090 0123" fails the digit check even though the pattern allows spaces, brackets and
            // hyphens.
            if (number.All(char.IsDigit) && System.Text.RegularExpressions.Regex.IsMatch(number, @"^([0-9 ()-]{8,25})$"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Long toast through the shared helper; used for every validation message above.
        /// </summary>
        private void ShowToast(string text)
        {
            Helpers.Common.ShowToast(this, text, ToastLength.Long);
        }
    }
}
