/*
 * Finds nearby stores for a searched place name, postcode or "lat,long" pair, and lets a user send
 * a click-and-collect request to one of them. OnCreate finds the views and reads the intent
 * extras. It then binds an adapter to a list that starts empty, and either geocodes the query or
 * splits it into coordinates before asking the store or stock repository for results. Tapping a
 * row or the store-name link opens store details with the store passed as JSON. The
 * click-and-collect dialog validates phone and email, then sends the request either directly or
 * after a hidden WebView returns a reCAPTCHA token, which a BackgroundWorker hands to the send
 * step. The fields clicknCollectGlobalBeta and globalContentData carry the pending request and the
 * loaded headings between those steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Text;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using IxtaLia.Helpers.AppAnalytics;
using IxtaLia.Helpers.Models;
using IxtaLia.Models;
using RalriLin;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Content;
using RalriLin.Helpers.Models;
using RalriLin.RepositoriesV1;
using RalriLin.RepositoriesV1.Content;
using RalriLin.RepositoriesV1.Stock;
using Google.Android.Material.Snackbar;
using Newtonsoft.Json;
using StoreDetail = RalriLin.EntitiesV1.Stores.StoreDetail;


namespace IxtaLia.Activities
{
 /// <summary>
 /// SingleTop means a new search intent aimed at an instance already on top is not passed to
 /// OnCreate, so the search only runs on the first creation.
 /// </summary>
 [Activity(Label = "",
    ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]

    public class NearestStoresActivity : BaseActivity
    {

        /// <summary>
        /// Shown with the not-found message when the search yields no coordinates, no stores, or an
        /// error message containing "1005".
        /// </summary>
        TextView textSearchMessage;
        TextView subTitleTextView;
        ProgressBar progressBar;
        /// <summary>
        /// Filled only in the click-and-collect dialog when a signed-in user's details load, and
        /// stays null for guests.
        /// </summary>
        RalriLin.Member memberDetails;
        /// <summary>
        /// The raw query from the intent, which RetrySearch reuses unchanged. It is free text
        /// unless searchedByLatLong is set, in which case it is expected to be "lat,long".
        /// </summary>
        string searchedLocation;
        bool searchedByLatLong;
        /// <summary>
        /// Null or empty means a plain store search. Any other value switches the search to stock
        /// lookup, puts the adapter in item-stock mode, and is sent as BoxId in each
        /// click-and-collect request.
        /// </summary>
        string boxID = null;
        string boxName;
        protected override int layoutResource => Resource.Layout.activity_nearest_stores;

        string errorSubtitle;
        /// <summary>
        /// The click handlers index this list by row position. It is the list object handed to the
        /// adapter at setup, so the rows shown and these positions are expected to line up.
        /// </summary>
        List<NearestStore> nearestStoresResult;
        ListView nearestStoresListView;
        NearestStoresAdapter nearestStoresAdapter;

        //InvisibleRecaptcha webview
        WebView invisibleRecaptcha;

        /// <summary>
        /// A new client is created on each reCAPTCHA submission, and it holds the current dialog
        /// and the worker.
        /// </summary>
        RecaptchaWebViewClient recaptchaWebViewClient;
        ProgressDialog progressDialog;
        /// <summary>
        /// Created once in SetupActivity. RecaptchaWebViewClient starts it with the token string,
        /// and its DoWork handler is ReservedItem.
        /// </summary>
        BackgroundWorker backgroundWorker;
        /// <summary>
        /// Read from the "BoxWeSellPrice" extra, which defaults to 0 when missing, and copied into
        /// every request as WesellPrice.
        /// </summary>
        double getWeSellValue;
        /// <summary>
        /// The pending request. SubmitClickAndCollectRequestAsync sets it before the reCAPTCHA page
        /// loads, and ReservedItem later writes the token into it.
        /// </summary>
        ClicknCollectBeta clicknCollectGlobalBeta;
        /// <summary>
        /// Holds the last non-null content list from ShowClicknCollectDialogAsync. It is what the
        /// send step passes on to the thank-you screen.
        /// </summary>
        List<RalriLin.EntitiesV1.Content.Content> globalContentData;
        protected override string screenName => "Nearest Stores Screen";
        /// <summary>
        /// Because this is async void, OnCreate returns at the await and the screen is already
        /// visible with an empty list while stores load.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Views must be bound before SetupActivity, which writes the subtitle and attaches the
            // adapter to the list view.
            FindControls();
            SetupActivity();
            // With no searched location the list stays empty and no search runs.
            if (!string.IsNullOrEmpty(searchedLocation))
            {
                // boxID is passed so that the search runs as a stock lookup whenever an item id
                // came with the intent.
                await GetNearestStoresByNameOrPostcode(searchedLocation, boxID);
            }


        }
        protected override void OnResume()
        {
            base.OnResume();
            if (nearestStoresListView != null)
            {
                // The item-click handler is attached while the activity is visible and detached on
                // pause, so it is never added twice.
                nearestStoresListView.ItemClick += OnNearestStoreListItemClick;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (nearestStoresListView != null)
            {
                nearestStoresListView.ItemClick -= OnNearestStoreListItemClick;
            }
        }
        /// <summary>
        /// Binds every view that later methods use without null checks, so each id must exist in
        /// activity_nearest_stores.
        /// </summary>
        void FindControls()
        {

            subTitleTextView = FindViewById<TextView>(Resource.Id.text_subtitle);
            textSearchMessage = FindViewById<TextView>(Resource.Id.textSearchMessage);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            nearestStoresListView = FindViewById<ListView>(Resource.Id.listViewNestestStores);

            //Invisible Recaptcha Webview binding
            invisibleRecaptcha = FindViewById<WebView>(Resource.Id.invisible_recaptcha);
        }

        private void SetupActivity()
        {
            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.nearby_stores_title);

            // Must run before the adapter is built, because the adapter's mode and label come from
            // boxID and boxName.
            GetIntentData();
            // The list starts empty and stays that way until the search feeds results through the
            // adapter.
            nearestStoresResult = new List<NearestStore>();

            // The adapter switches to its item-stock mode whenever a box id was passed in.
            nearestStoresAdapter = new NearestStoresAdapter(this, nearestStoresResult, this.ApplicationContext, IxtaLialication.Current.CountryCode, (!string.IsNullOrEmpty(boxID)), boxName);

            nearestStoresListView.Adapter = nearestStoresAdapter;
            // Keeps the soft keyboard hidden when the screen opens.
            this.Window.SetSoftInputMode(SoftInput.StateHidden);

            // Progress Dialog Initialisation
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            // With cancel disabled, the back key cannot close the spinner; only the code paths
            // that call Dismiss or Hide close it.
            progressDialog.SetCancelable(false);
            progressDialog.SetMessage("Loading");

            // Initiate the Background Worker
            backgroundWorker = new BackgroundWorker();
            // Cancellation is not supported, so a started submission runs to the end.
            backgroundWorker.WorkerSupportsCancellation = false;
            // RecaptchaWebViewClient calls RunWorkerAsync with the token, which runs ReservedItem
            // with that token as e.Argument.
            backgroundWorker.DoWork += new DoWorkEventHandler(ReservedItem);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);

        }

        /// <summary>
        /// Does nothing on completion. The send step closes the spinner and navigates on its own.
        /// </summary>
        void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// This runs when the background worker starts with the reCAPTCHA token as its argument. It
        /// attaches the token to the pending request, then sends it.
        /// </summary>
        private async void ReservedItem(object sender, DoWorkEventArgs e)
        {

            // The argument is the text after the first "=" in the token URL that
            // RecaptchaWebViewClient intercepted.
            string captcha_text = (string)e.Argument;
            // clicknCollectGlobalBeta must already hold the request.
            // SubmitClickAndCollectRequestAsync assigns it before the reCAPTCHA page is loaded, so
            // it is set by the time a token arrives.
            clicknCollectGlobalBeta.ReCaptchaToken = captcha_text;
            // This sends globalContentData rather than the dialog's own content list. The two
            // match unless the last content load returned null.
            await sendClicknCollectDetails(clicknCollectGlobalBeta, globalContentData);
        }

        /// <summary>
        /// Missing extras come back as null strings, false for SearchedByLatLong and 0 for
        /// BoxWeSellPrice.
        /// </summary>
        void GetIntentData()
        {
            searchedLocation = Intent.GetStringExtra("SearchedLocation");
            searchedByLatLong = Intent.GetBooleanExtra("SearchedByLatLong", false);
            // A missing "BoxID" extra leaves boxID null, which selects the plain store search.
            boxID = Intent.GetStringExtra("BoxID") ?? null;
            boxName = Intent.GetStringExtra("BoxName");
            getWeSellValue = Intent.GetDoubleExtra("BoxWeSellPrice", 0);
        }

        /// <summary>
        /// Attached in OnResume and detached in OnPause, so it fires only while the screen is in
        /// front.
        /// </summary>
        protected void OnNearestStoreListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position is used directly as an index into the backing list.
            var nearestStore = nearestStoresResult[e.Position];
            // Only rows with a positive store id open details, so a row whose StoreId is zero or
            // negative ignores the tap.
            if (nearestStore.StoreId > 0)
            {
                // The store name is flattened from HTML to plain text before it is serialized,
                // because StoreDetailsActivity receives it as JSON. This overwrites the list entry
                // in place, so decoding it a second time works on text that is already plain.
                nearestStore.StoreName = Html.FromHtml(nearestStore.StoreName).ToString();
                Intent storeDetailsIntent = new Intent(this, typeof(StoreDetailsActivity));
                var nearestStoreJSON = JsonConvert.SerializeObject(nearestStore);
                // StoreNameClickableSpan uses the same "StoreData" key, but there the JSON is a
                // Store that has only an id and a name.
                storeDetailsIntent.PutExtra("StoreData", nearestStoreJSON);
                StartActivity(storeDetailsIntent);
            }
        }

        /// <summary>
        /// Does the same as OnNearestStoreListItemClick but takes the row position as an int
        /// instead of click event args. It is public so any holder of this activity can open a
        /// row's details.
        /// </summary>
        public void OnNearestStoreListItemNewClick(int pos)
        {
            var nearestStore = nearestStoresResult[pos];
            if (nearestStore.StoreId > 0)
            {
                nearestStore.StoreName = Html.FromHtml(nearestStore.StoreName).ToString();
                Intent storeDetailsIntent = new Intent(this, typeof(StoreDetailsActivity));
                var nearestStoreJSON = JsonConvert.SerializeObject(nearestStore);
                storeDetailsIntent.PutExtra("StoreData", nearestStoreJSON);
                StartActivity(storeDetailsIntent);
            }
        }


        // Collection Beta Feature
        public async Task ShowClicknCollectDialogAsync(string storename, int storeId)
        {
            // This local shadows the field of the same name. The submit handler's lambda captures
            // it too, and a non-empty value in finally marks a failure.
            string errorSubtitle = "";
            // The spinner covers the content and member-detail loading. It is closed just before
            // the dialog appears, or in finally on failure.
            if (progressDialog != null && !progressDialog.IsShowing)
            {
                progressDialog.Show();
            }
            try
            {
                // Sixteen keys: five guest headings, five signed-in headings and six info
                // headings. displayCMSData reads only the guest and signed-in keys. The info
                // entries travel on in globalContentData to the thank-you screen.
                var contentKeys = new List<string> { "pdp/clickandcollectbeta/popup/guest/heading-1-1",
                                "pdp/clickandcollectbeta/popup/guest/heading-1-1-1",
                                "pdp/clickandcollectbeta/popup/guest/heading-1-1-2",
                                "pdp/clickandcollectbeta/popup/guest/heading-1-2",
                                "pdp/clickandcollectbeta/popup/guest/heading-2-1",
                                "pdp/clickandcollectbeta/popup/auth/heading-1-1",
                                "pdp/clickandcollectbeta/popup/auth/heading-1-1-1",
                                "pdp/clickandcollectbeta/popup/auth/heading-1-1-2",
                                "pdp/clickandcollectbeta/popup/auth/heading-1-2",
                                "pdp/clickandcollectbeta/popup/auth/heading-2-1",
                                "pdp/clickandcollectbeta/popup/info/heading-3-1",
                                "pdp/clickandcollectbeta/popup/info/heading-3-2",
                                "pdp/clickandcollectbeta/popup/info/heading-3-3",
                                "pdp/clickandcollectbeta/popup/info/heading-3-4",
                                "pdp/clickandcollectbeta/popup/info/heading-3-5",
                                "pdp/clickandcollectbeta/popup/info/heading-3-6"};
                // Keys are requested from the SiteStrings content category. A WebException or
                // TimeoutException from this call ends in a toast and no dialog.
                var contentData = await ContentRepository.GetContent(contentKeys, (int)ContentCategory.SiteStrings);
                if (contentData != null)
                {
                    globalContentData = contentData;
                }
                // The dialog can open even if loading the content fails, because a null
                // contentData leaves the previous globalContentData in place.
                View alertDialogLayout = this.LayoutInflater.Inflate(Resource.Layout.clicknCollect_dialog_layout_beta, null);
                // The dialog's root view is disabled. The click handlers below are attached to
                // child views.
                alertDialogLayout.Enabled = false;
                // A new dialog and freshly inflated views are built on each call, so every store
                // row gets its own dialog instance.
                AlertDialog alert = new AlertDialog.Builder(this).Create();
                TextView txtTitle = alertDialogLayout.FindViewById<TextView>(Resource.Id.txt_subheader2);
                TextView txtStoreName = alertDialogLayout.FindViewById<TextView>(Resource.Id.txtSatoshi);
                TextView txtEmailText = alertDialogLayout.FindViewById<TextView>(Resource.Id.txtEmailText);
                EditText edContactNo = alertDialogLayout.FindViewById<EditText>(Resource.Id.contactET);
                EditText edEmailId = alertDialogLayout.FindViewById<EditText>(Resource.Id.EmailIdET);
                Button btnSubmit = alertDialogLayout.FindViewById<Button>(Resource.Id.btnClicknCollect);
                ImageView imgClose = alertDialogLayout.FindViewById<ImageView>(Resource.Id.imgClose);
                TextView txtHeader1 = alertDialogLayout.FindViewById<TextView>(Resource.Id.text_header1);
                TextView txtHeader2 = alertDialogLayout.FindViewById<TextView>(Resource.Id.text_header2);
                // The back key cannot close the dialog. Outside taps are handled further down,
                // where SetCanceledOnTouchOutside is set.
                alert.SetCancelable(false);
                // txtStoreName shows the item (box) name, while the tapped store's name goes into
                // the clickable title.
                txtStoreName.Text = boxName;

                // Only the store-name part of the title, after " - ", is made clickable and white.
                string firstText = Common.GetStringResource(this, Resource.String.pick_up_in_store_boxdetails) + " - ";
                string secondText = storename;
                string collectionMethod = firstText + secondText;
                StoreNameClickableSpan span = new StoreNameClickableSpan(this, storeId, storename);
                SpannableString spannableText = new SpannableString(collectionMethod);
                // Both spans run from the end of the prefix to the end of the text. For example, a
                // 10-character prefix plus " - " makes firstText 13 long, and with a 5-character
                // store name both spans cover indexes 13 to 18.
                spannableText.SetSpan(span, firstText.Length, collectionMethod.Length, SpanTypes.InclusiveInclusive);
                spannableText.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ffffff")), firstText.Length, collectionMethod.Length, SpanTypes.InclusiveInclusive);
                txtTitle.SetText(spannableText, TextView.BufferType.Normal);
                // ClickableSpan only receives taps when the TextView uses LinkMovementMethod.
                txtTitle.MovementMethod = LinkMovementMethod.Instance;


                // A signed-in user is identified by the serialized member held in encrypted
                // preferences. When member details load, the user's email is shown as fixed text
                // and the email field is hidden, so validation skips the email field.
                var userData = preferenceHelper.GetDecryptedString("userDataSerialized", "");
                // Guests keep userId 0 and an empty Uemail. The request then carries MemberId 0
                // and the email typed into the form.
                int userId = 0;
                string Uemail = "";

                if (!string.IsNullOrEmpty(userData))
                {
                    // If the stored JSON deserializes to null, the guest layout and guest headings
                    // are used.
                    var member = JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(userData);
                    if (member != null)
                    {
                        // When the details fail to load, the form falls back to asking for both
                        // fields. The signed-in headings are still used, because the stored member
                        // was parsed.
                        memberDetails = await UserSession.PerformTask("GetMemberDetails", member.MemberId, this);

                        if (memberDetails != null)
                        {
                            txtEmailText.Visibility = ViewStates.Visible;
                            edEmailId.Visibility = ViewStates.Gone;
                            txtEmailText.Text = memberDetails.Email;
                            Uemail = memberDetails.Email;
                            userId = memberDetails.MemberId;
                            // The contact field is always shown for signed-in users, and prefilled
                            // only when a stored number exists.
                            edContactNo.Visibility = ViewStates.Visible;
                            if (!string.IsNullOrEmpty(memberDetails.ContactNumber))
                            {
                                edContactNo.Visibility = ViewStates.Visible;
                                edContactNo.Text = memberDetails.ContactNumber ?? "";
                            }

                        }
                        else
                        {
                            // When the details fail to load, both inputs are shown so the user can
                            // type the email and number.
                            edContactNo.Visibility = ViewStates.Visible;
                            edEmailId.Visibility = ViewStates.Visible;
                            txtEmailText.Visibility = ViewStates.Gone;
                        }

                        // contentData is passed here, not globalContentData, so the headings come
                        // from this call's load only.
                        displayCMSData(contentData, isLoginUser: true, txtHeader1: txtHeader1, txtHeader2: txtHeader2);
                    }
                    else
                    {
                        displayCMSData(contentData, isLoginUser: false, txtHeader1: txtHeader1, txtHeader2: txtHeader2);
                        edContactNo.Visibility = ViewStates.Visible;
                        edEmailId.Visibility = ViewStates.Visible;
                        txtEmailText.Visibility = ViewStates.Gone;
                    }

                }
                else
                {
                    displayCMSData(contentData, isLoginUser: false, txtHeader1: txtHeader1, txtHeader2: txtHeader2);
                    edContactNo.Visibility = ViewStates.Visible;
                    edEmailId.Visibility = ViewStates.Visible;
                    txtEmailText.Visibility = ViewStates.Gone;
                }

                // The listener checks keep handlers from being added twice to the same view.
                if (!imgClose.HasOnClickListeners)
                {
                    // Closing dismisses the dialog, logs the close event with the box and store
                    // ids, and hides the keyboard for the contact field.
                    imgClose.Click += (senderr, er) =>
                    {
                        alert.Dismiss();
                        AnalyticsHelper.GetInstance(this).LogEventClicknCollectBetaPopupClose(boxID, storeId);
                        HideKeyboard(edContactNo);
                    };
                }
                if (!btnSubmit.HasOnClickListeners)
                {
                    btnSubmit.Click += async (senderr, er) =>
                    {

                        // Checks run in this order, and the first failure shows a toast and keeps
                        // the dialog open: contact empty, contact shorter than 10 characters,
                        // email empty, email invalid. For example, "12345" fails on length. Email
                        // checks apply only when the email field is visible.
                        if (edContactNo.Visibility == ViewStates.Visible && string.IsNullOrEmpty(edContactNo.Text))
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.valid_phoneno_message1), ToastLength.Short);
                            return;
                        }
                        else if (edContactNo.Visibility == ViewStates.Visible && edContactNo.Text.Length < 10)
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.valid_phoneno_length_message), ToastLength.Short);
                            return;
                        }
                        else if (edEmailId.Visibility == ViewStates.Visible && string.IsNullOrEmpty(edEmailId.Text))
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.valid_email_message1), ToastLength.Short);
                            return;
                        }
                        else if (edEmailId.Visibility == ViewStates.Visible && !Common.isValidEmail(edEmailId.Text.Trim()))
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.valid_email_message2), ToastLength.Short);
                            return;
                        }
                        else
                        {
                            // The loaded member email takes precedence. Otherwise the typed email
                            // is used. storeId, storename and boxID come from the row and intent
                            // that opened this dialog.
                            ClicknCollectBeta clicknCollectBeta = new ClicknCollectBeta
                            {
                                Email = string.IsNullOrEmpty(Uemail) ? edEmailId.Text : Uemail,
                                Contactno = edContactNo.Text,
                                MemberId = userId,
                                CollectionBetaStoreId = storeId,
                                BoxId = boxID,
                                Storename = storename,
                                WesellPrice = this.getWeSellValue,
                            };
                            HideKeyboard(edContactNo);
                            // Connectivity is checked before submitting, so an offline tap shows a
                            // toast and leaves the dialog open for another try.
                            if (await Common.IsConnectedToInternet())
                            {
                                // The call is not awaited, so the handler returns while the
                                // submission continues. The reCAPTCHA branch and the send step
                                // each catch their own errors.
                                SubmitClickAndCollectRequestAsync(alert, clicknCollectBeta, contentData);
                            }
                            else
                            {
                                // The message is shown and then cleared, so this captured local
                                // does not leave a stale error behind.
                                errorSubtitle = Common.GetStringResource(this, Resource.String.no_network_connection_popup_message);
                                Common.ShowToast(this, errorSubtitle, ToastLength.Long);
                                errorSubtitle = "";
                            }
                        }
                    };
                }
                // The spinner is closed just before the dialog is shown.
                RunOnUiThread(() => {
                    // Posting to the UI thread keeps the Dismiss call on the thread that owns the
                    // dialog.
                    progressDialog.Dismiss(); //Close progress dialog   
                });
                // On Android, setCanceledOnTouchOutside(true) also makes the dialog cancelable, so
                // an outside tap can close it despite SetCancelable(false) above.
                alert.SetCanceledOnTouchOutside(true);
                alert.SetView(alertDialogLayout);
                alert.Show();
                // Logged only after the dialog is shown. An exception before this point skips the
                // event.
                AnalyticsHelper.GetInstance(this).LogEventClicknCollectBetaCTA_StoreList(boxID, storeId);
            }
            catch (TimeoutException)
            {
                // A timeout while loading content or member details ends with a toast instead of
                // the dialog.
                errorSubtitle = Common.GetStringResource(this, Resource.String.default_network_timeout_error);
            }
            catch (WebException)
            {
                // For a WebException, connectivity is checked again to choose between the API
                // error and the no-network message.
                if (await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.default_api_error);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.no_network_connection_popup_message);
                }
            }
            catch (ApplicationException ex)
            {
                // An ApplicationException's own message is shown to the user as is.
                errorSubtitle = ex.Message;
            }
            catch (Exception)
            {
                errorSubtitle = Common.GetStringResource(this, Resource.String.default_error);
            }
            finally
            {
                // Errors are shown as a toast and the spinner is closed, so the dialog never opens
                // after a failure.
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    // The toast uses the chosen message, then the local is cleared and the spinner
                    // is closed.
                    Common.ShowToast(this, errorSubtitle, ToastLength.Long);
                    errorSubtitle = "";
                    RunOnUiThread(() => {
                        progressDialog.Dismiss(); //Close progress dialog   
                    });
                }

            }

        }

        /// <summary>
        /// This builds the two dialog headers from the content items for either the guest or the
        /// signed-in variant. The keys are matched exactly, and they are joined in the order the
        /// content was returned, with bullet lines between them.
        /// </summary>
        public void displayCMSData(List<RalriLin.EntitiesV1.Content.Content> contentData, bool isLoginUser, TextView txtHeader1, TextView txtHeader2)
        {
            // The txthdr values collect the guest headings, and the hdr values collect the
            // signed-in headings. Only the pair matching isLoginUser is shown.
            string txthdr1 = "";
            string txthdr2 = "";
            string hdr1a = "";
            string hdr2a = "";
            // contentData must be non-null, because Count is read without a check. An empty list
            // leaves both headers empty.
            for (int i = 0; i < contentData.Count; i++)
            {
                // Prefix matching keeps only this variant's items, and the exact-key checks then
                // drop any other key with that prefix.
                if (contentData[i].contentKey.Contains("pdp/clickandcollectbeta/popup/guest") && !isLoginUser)
                {
                    if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/guest/heading-1-1"))
                    {
                        txthdr1 += contentData[i].content.ToString();
                    }
                    else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/guest/heading-1-1-1"))
                    {
                        // Guest example: items heading-1-1 "A", 1-1-1 "B", 1-1-2 "C" and 1-2 "D",
                        // returned in that order, give "A\n • B\n • C\nD".
                        txthdr1 += "\n • " + contentData[i].content.ToString();
                    }
                    else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/guest/heading-1-1-2"))
                    {
                        txthdr1 += "\n • " + contentData[i].content.ToString();
                    }
                    else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/guest/heading-1-2"))
                    {
                        txthdr1 += "\n" + contentData[i].content.ToString();
                    }
                    else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/guest/heading-2-1"))
                    {
                        txthdr2 += contentData[i].content.ToString();
                    }
                }

                // With bool operands the non-short-circuit & gives the same result as &&, and
                // Contains has no side effects.
                if (contentData[i].contentKey.Contains("pdp/clickandcollectbeta/popup/auth") & isLoginUser)
                {
                    if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/auth/heading-1-1"))
                    {
                        hdr1a += contentData[i].content.ToString();
                    }
                    else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/auth/heading-1-1-1"))
                    {
                        // Signed-in bullets are joined as "\n •" with no space after the bullet,
                        // unlike the guest form.
                        hdr1a += "\n •" + contentData[i].content.ToString();
                    }
                    else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/auth/heading-1-1-2"))
                    {
                        hdr1a += "\n •" + contentData[i].content.ToString();
                    }
                    else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/auth/heading-1-2"))
                    {
                        hdr1a += "\n" + contentData[i].content.ToString();
                    }
                    else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/auth/heading-2-1"))
                    {
                        hdr2a += contentData[i].content.ToString();
                    }
                }

            }
            // Both headers are made visible even when their text ends up empty.
            txtHeader1.Visibility = ViewStates.Visible;
            txtHeader2.Visibility = ViewStates.Visible;
            // Header 1 is assigned as plain text, so any markup in its content appears literally.
            txtHeader1.Text = (isLoginUser ? hdr1a : txthdr1);
            // The second header is converted from HTML to plain text. A null result becomes empty.
            var richTxtHdr2 = HtmlCompat.FromHtml(isLoginUser ? hdr2a : txthdr2, HtmlCompat.FromHtmlModeLegacy)?.ToString() ?? "";
            // Only the first "Support Team" in the text becomes a link, which opens whichever
            // support screen is enabled.
            if (richTxtHdr2.Contains("Support Team"))
            {
                // Tapping the link opens a support screen through SupportClickableSpan.
                SupportClickableSpan span = new SupportClickableSpan(this);
                SpannableString spannableText = new SpannableString(richTxtHdr2);
                //emailStart index tells the startIndex from where the clickable Email has to start... emailEnd index tells the end of clickable email text 
                int emailStart = richTxtHdr2.IndexOf("Support Team");
                // Example: in "Contact our Support Team today", IndexOf returns 12 and the end is
                // 12 + 12 = 24, so the span covers "Support Team".
                int emailEnd = richTxtHdr2.IndexOf("Support Team") + "Support Team".Length;
                // ExclusiveExclusive spans do not grow when text is inserted at their edges.
                spannableText.SetSpan(span, emailStart, emailEnd, SpanTypes.ExclusiveExclusive);
                spannableText.SetSpan(new ForegroundColorSpan(Color.Rgb(0, 0, 255)), emailStart, emailEnd, SpanTypes.ExclusiveExclusive);
                txtHeader2.SetText(spannableText, TextView.BufferType.Normal);
                txtHeader2.MovementMethod = LinkMovementMethod.Instance;
            }
            else
            {
                // Without "Support Team" the decoded text is set with no link or colour.
                txtHeader2.SetText(richTxtHdr2, TextView.BufferType.Normal);
            }
        }

        /// <summary>
        /// Shows the spinner, stores the request for the token callback, then either loads the
        /// hidden reCAPTCHA page or sends at once. In the reCAPTCHA branch, this method returns
        /// once the page starts loading. The actual send happens later, in ReservedItem.
        /// </summary>
        public async Task SubmitClickAndCollectRequestAsync(AlertDialog alert, ClicknCollectBeta clicknCollectBeta, List<RalriLin.EntitiesV1.Content.Content> contentData)
        {
            if (progressDialog != null && !progressDialog.IsShowing)
            {
                progressDialog.Show();
            }
            // The request is kept in a field because ReservedItem only receives the token and has
            // to read the rest of the request from here.
            clicknCollectGlobalBeta = clicknCollectBeta;
            // When reCAPTCHA is enabled, submission waits for the token callback, which goes
            // through ReservedItem. When it is disabled, the details are sent straight away with a
            // null token.
            if (IxtaLialication.Current.AppSettings.IsReCaptchaOnClickAndCollectBetaEnabled)
            {
                string errorSubtitle = "";
                try
                {

                    // The widget script needs JavaScript and DOM storage. Multiple-window support
                    // and automatic window opening let it open its challenge window.
                    invisibleRecaptcha.Settings.JavaScriptEnabled = true;
                    invisibleRecaptcha.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                    invisibleRecaptcha.Settings.DomStorageEnabled = true;
                    invisibleRecaptcha.Settings.SetSupportMultipleWindows(true);
                    invisibleRecaptcha.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                    invisibleRecaptcha.NestedScrollingEnabled = true;
                    invisibleRecaptcha.VerticalScrollBarEnabled = true;

                    // Third-party cookies must be allowed for the reCAPTCHA frame, which is served
                    // from a different domain than the base URL.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        CookieManager.Instance.SetAcceptThirdPartyCookies(invisibleRecaptcha, true);
                    }

                    // The page loads the reCAPTCHA API with explicit rendering. onLoad renders an
                    // invisible widget and runs it straight away. On success, onSubmit navigates
                    // to a token-carrying URL that ShouldOverrideUrlLoading intercepts, then
                    // resets the widget.
                    string strRecaptchaHTML = "<html> <head> \r\n" +
                        "                        <script src = \"https://www.google.com/recaptcha/api.js?onload=onLoad&render=explicit \" async defer></script>\r\n" +
                        "                                <script>\r\n" +
                        "                                var widgetId\r\n" +
                        "                                function clicktoShowCaptcha()\r\n" +
                        "                                 {  \r\n" +
                        " \r\n" +
                        "                                   grecaptcha.execute(widgetId);\r\n" +
                        "                                 }\r\n" +
                        "                                function onSubmit(response)\r\n" +
                        "                                 {\r\n" +
                        "                               window.location =\"https://gotrecaptchatoken?token=\"+response;\r\n" +
                        " \r\n" +
                        "                               grecaptcha.reset(widgetId);\r\n" +
                        "                                 } \r\n" +
                        "                            var onLoad = function() { \r\n" +
                        "                            widgetId = grecaptcha.render({ \r\n" +
                        "                           'sitekey' : '$SITEKEY$',\r\n" +
                        "                           'callback' : onSubmit,\r\n" +
                        "                           'badge': 'bottomleft',\r\n" +
                        "                            'size': 'invisible'\r\n" +
                        "                           });\r\n" +
                        "                           grecaptcha.execute(widgetId);\r\n" +
                        "                            \r\n" +
                        "                            }\r\n" +
                        "                        function onClose() {\r\n    " +
                        "if(!grecaptcha.getResponse()) {\r\n        " +
                        "console.log('recaptcha window has been closed')\r\n    }\r\n" +
                        "}\r\n" +
                        "                       </script>\r\n" +
                        "                                \r\n                                \r\n" +
                        "                       </head>\r\n" +
                        "                       </html> ";
                    // The site key is injected in place of the $SITEKEY$ placeholder in the page
                    // script.
                    strRecaptchaHTML = strRecaptchaHTML.Replace("$SITEKEY$", IxtaLialication.Current.AppSettings.ReCaptchaSiteKey);
                    // A transparent background keeps the WebView from hiding the screen behind it.
                    invisibleRecaptcha.SetBackgroundColor(Color.Transparent);
                    // The client receives the background worker so that the token can be submitted
                    // off the WebView callback. It also receives the dialog so it can close it
                    // when the challenge appears.
                    recaptchaWebViewClient = new RecaptchaWebViewClient(this, backgroundWorker, progressDialog, null, invisibleRecaptcha, alert);
                    invisibleRecaptcha.SetWebViewClient(recaptchaWebViewClient);
                    // The page is loaded against the country-specific base URL rather than
                    // about:blank. The reCAPTCHA widget checks the page origin against the domain
                    // registered for the site key.
                    invisibleRecaptcha.LoadDataWithBaseURL(GetBaseURL(), strRecaptchaHTML, "text/html", "utf-8", "");
                    // The WebView is made visible so that a challenge, if one is raised, can be
                    // seen and answered.
                    invisibleRecaptcha.Visibility = ViewStates.Visible;
                }
                catch (TimeoutException)
                {
                    // These handlers mostly cover failures while configuring and loading the
                    // WebView. Any message ends in a toast and a closed spinner.
                    errorSubtitle = Common.GetStringResource(this, Resource.String.default_network_timeout_error);
                }
                catch (WebException)
                {
                    if (await Common.IsConnectedToInternet())
                    {
                        errorSubtitle = Common.GetStringResource(this, Resource.String.default_api_error);
                    }
                    else
                    {
                        errorSubtitle = Common.GetStringResource(this, Resource.String.no_network_connection_popup_message);
                    }
                }
                catch (ApplicationException ex)
                {
                    errorSubtitle = ex.Message;
                }
                catch (Exception)
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.default_error);
                }
                finally
                {
                    if (!string.IsNullOrEmpty(errorSubtitle))
                    {
                        Common.ShowToast(this, errorSubtitle, ToastLength.Long);
                        RunOnUiThread(() => {
                            progressDialog.Dismiss(); //Close progress dialog   
                        });
                    }

                }
            }
            else
            {
                // With reCAPTCHA off, the request goes out immediately with the token left as set
                // on the request object.
                await sendClicknCollectDetails(clicknCollectGlobalBeta, globalContentData);
            }
        }

        /// <summary>
        /// Posts the request and, on a non-zero result, moves to the thank-you screen. Errors
        /// become a toast, and the spinner is hidden either way.
        /// </summary>
        private async Task sendClicknCollectDetails(ClicknCollectBeta clicknCollectBeta, List<RalriLin.EntitiesV1.Content.Content> contentData)
        {
            string errorSubtitle = "";
            try
            {
                // Only the token, member id, contact, email, store id and box id go to the
                // repository. Storename is used for the next screen, and the whole object goes to
                // analytics.
                int response = await StockRepository.sendClicknCollectDetails(clicknCollectBeta.ReCaptchaToken, clicknCollectBeta.MemberId,
                    clicknCollectBeta.Contactno, clicknCollectBeta.Email, clicknCollectBeta.CollectionBetaStoreId, clicknCollectBeta.BoxId);
                // A non-zero response is taken as the server's collection id, and the thank-you
                // screen is opened. A response of zero leaves the user on this screen with no
                // message.
                if (response != 0)
                {
                    Intent intent = new Intent(this, typeof(Activities.Checkout.ClicknCollectBetaThankyouActivity));
                    // The full content list, including the info headings this screen never
                    // displays, is passed as JSON.
                    intent.PutExtra("PassContent", JsonConvert.SerializeObject(contentData));
                    intent.PutExtra("StoreName", clicknCollectBeta.Storename);
                    // The integer response is forwarded as ServerCollectionId, together with the
                    // store name and id.
                    intent.PutExtra("ServerCollectionId", response);
                    intent.PutExtra("StoreId", clicknCollectBeta.CollectionBetaStoreId);
                    // This screen is finished after the thank-you screen is started, so going back
                    // skips it. The analytics event is logged afterwards.
                    base.StartActivity(intent);
                    this.Finish();
                    AnalyticsHelper.GetInstance(this).LogEventClicknCollectBetaRequest(clicknCollectBeta);
                }
            }
            catch (TimeoutException)
            {
                errorSubtitle = Common.GetStringResource(this, Resource.String.default_network_timeout_error);
            }
            catch (WebException)
            {
                if (await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.default_api_error);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.no_network_connection_popup_message);
                }
            }
            catch (ApplicationException ex)
            {
                errorSubtitle = ex.Message;
            }
            catch (Exception)
            {
                errorSubtitle = Common.GetStringResource(this, Resource.String.default_error);
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    // The toast is posted to the UI thread because this method can start on the
                    // BackgroundWorker's thread through ReservedItem.
                    RunOnUiThread(() => {
                        Common.ShowToast(this, errorSubtitle, ToastLength.Long);
                    });
                }
                // The spinner is always hidden, whether the request succeeded or failed.
                RunOnUiThread(() => {
                    // Posted to the UI thread for the same reason, since the worker thread may be
                    // the caller.
                    progressDialog.Hide(); //Close progress dialog   
                });
            }
        }

        /// <summary>
        /// Builds an https origin whose subdomain is the current country code, on a fixed host.
        /// Each country therefore gets its own base URL for the reCAPTCHA page.
        /// </summary>
        private string GetBaseURL()
        {
            return @"https://" + IxtaLialication.Current.CountryCode + ".retailer.example";
        }

        private async Task GetNearestStoresByNameOrPostcode(string query, string boxId)
        {
            // WebException (type 1) and other unexpected exceptions (type 2) are stored and
            // handled after the try, where the checks can be awaited. 0 means nothing is left to
            // handle.
            Exception exception = null;
            var message = "";
            var exceptionType = 0;
            try
            {
                StoreDetail storeData;
                if (!searchedByLatLong)
                {
                    // The geocoder runs only for name or postcode searches. Coordinate searches
                    // skip it.
                    var geocoder = new Geocoder(this);
                    // When offline, the WebException thrown here is handled as type 1, so
                    // CheckNetworkConnection shows the no-network retry bar.
                    if (Common.IsConnectedToInternetConnectiveManager())
                    {
                        // The country's full name is appended to the query so that geocoding stays
                        // inside the current country. Only the best match is used, and no match
                        // leaves both coordinates empty, which shows the not-found message.
                        var addressList = await geocoder.GetFromLocationNameAsync(query + "," + Common.GetFullCountryName(IxtaLialication.Current.CountryCode), 1);
                        // Coordinates come from double.ToString, which follows the current
                        // culture, so in some locales they contain a decimal comma that is
                        // normalised below.
                        storeData = new StoreDetail()
                        {
                            Latitude = addressList.Count > 0 ? addressList[0].Latitude.ToString() : "",
                            Longitude = addressList.Count > 0 ? addressList[0].Longitude.ToString() : ""
                        };
                    }
                    else
                    {
                        throw new WebException(Common.GetStringResource(this, Resource.String.default_api_error));
                    }
                }
                else
                {
                    // A coordinate search expects the query as "lat,long". Anything after the
                    // second comma is ignored.
                    var queryParts = query.Split(',');
                    // A query with fewer than two comma-separated parts throws
                    // IndexOutOfRangeException, which goes to the generic catch as type 2.
                    storeData = new StoreDetail()
                    {
                        Latitude = queryParts[0],
                        Longitude = queryParts[1]
                    };
                }


                // Coordinates written with a comma as the decimal separator are normalised to a
                // dot before they are sent. For example, "51,5" becomes "51.5".
                if (!string.IsNullOrEmpty(storeData.Latitude) && !string.IsNullOrEmpty(storeData.Longitude))
                {
                    // Replace changes every comma, not just the first one.
                    if (storeData.Latitude.Contains(","))
                    {
                        storeData.Latitude = storeData.Latitude.Replace(",", ".");
                    }
                    if (storeData.Longitude.Contains(","))
                    {
                        storeData.Longitude = storeData.Longitude.Replace(",", ".");
                    }

                    // Results are built into a new list first, so the adapter is only touched when
                    // there is something to show.
                    var storesList = new List<NearestStore>();
                    // With a box id, only shops that stock that item are listed, together with
                    // their quantity on hand. Without one, every nearby shop is listed with its
                    // location and opening hours.
                    if (!string.IsNullOrEmpty(boxId))
                    {
                        // Stock results carry QuantityOnHand but no coordinates or opening times.
                        var nearestStoresByBoxId = await StockRepository.GetNearestStoresByBoxID(storeData.Latitude, storeData.Longitude, boxId);
                        foreach (var item in nearestStoresByBoxId)
                        {
                            // Names are decoded from HTML here, so the later decode in the click
                            // handlers works on text that is already plain.
                            var nearestStore = new NearestStore()
                            {
                                StoreName = Html.FromHtml(item.StoreName).ToString(),
                                StoreId = item.StoreId,
                                Distance = item.Distance,
                                StoreImageUrls = item.StoreImageUrls,
                                QuantityOnHand = item.QuantityOnHand,
                                IsAvailableForCollectionBeta = item.IsAvailableForCollectionBeta
                            };
                            storesList.Add(nearestStore);
                        }
                    }
                    else
                    {
                        // Plain results carry coordinates and timings but no stock quantity.
                        var nearestStores = await StoreRepository.GetNearestStores(storeData.Latitude, storeData.Longitude);
                        foreach (var item in nearestStores)
                        {
                            var nearestStore = new NearestStore()
                            {
                                StoreName = Html.FromHtml(item.StoreName).ToString(),
                                StoreId = item.StoreId,
                                Distance = item.Distance,
                                StoreImageUrls = item.StoreImageUrls,
                                Latitude = item.Latitude,
                                Longitude = item.Longitude,
                                Timings = item.Timings,
                                IsAvailableForCollectionBeta = item.IsAvailableForCollectionBeta
                            };
                            storesList.Add(nearestStore);
                        }
                    }

                    // Existing rows are cleared only when new ones arrived. An empty result keeps
                    // any earlier rows and shows the not-found message.
                    if (storesList.Count > 0)
                    {
                        // The adapter is cleared, then fed, and each step is followed by a
                        // NotifyDataSetChanged posted to the UI thread.
                        nearestStoresAdapter.ClearData();
                        RunOnUiThread(() => {
                            nearestStoresAdapter.NotifyDataSetChanged();
                        });
                        nearestStoresAdapter.FeedData(storesList);
                        RunOnUiThread(() => {
                            nearestStoresAdapter.NotifyDataSetChanged();
                        });
                    }
                    else
                    {
                        textSearchMessage.Visibility = ViewStates.Visible;
                        textSearchMessage.Text = Common.GetStringResource(this, Resource.String.notfound_message);
                    }

                }
                else
                {
                    // Reached when geocoding found no address, so there are no coordinates to
                    // search with.
                    textSearchMessage.Visibility = ViewStates.Visible;
                    textSearchMessage.Text = Common.GetStringResource(this, Resource.String.notfound_message);
                }

            }
            catch (TimeoutException e)
            {
                // A timeout offers an indefinite retry bar, and tapping Retry runs the same search
                // again.
                Common.TrackError(e);
                message = Common.GetStringResource(this, Resource.String.default_network_timeout_error);
                Snackbar.Make(nearestStoresListView, message, Snackbar.LengthIndefinite).
                        SetAction(Common.GetStringResource(this, Resource.String.retry), delegate (View v) {
                            RetrySearch();
                        }).Show();
            }
            catch (WebException e)
            {
                // Deferred to the switch below as type 1.
                exception = e;
                exceptionType = 1;
            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);
                // The message from an ApplicationException is shown as is unless it contains
                // "1005".
                message = e.Message;
                // An error message containing "1005" is treated as "no stores found" rather than
                // as a failure, so no retry bar is shown.
                if (message.Contains("1005"))
                {
                    textSearchMessage.Visibility = ViewStates.Visible;
                    textSearchMessage.Text = Common.GetStringResource(this, Resource.String.notfound_message);
                }
                else
                {
                    Snackbar.Make(nearestStoresListView, message, Snackbar.LengthIndefinite).
                        SetAction(Common.GetStringResource(this, Resource.String.retry), delegate (View v) {
                            RetrySearch();
                        }).Show();
                }
            }
            catch (Exception e)
            {
                // Any other exception is deferred as type 2 and reported after a connectivity
                // check.
                exception = e;
                exceptionType = 2;
            }
            // Type 1 relies on CheckNetworkConnection to handle the offline case. Type 2 shows the
            // API error when online and the generic error when offline. Both offer a retry.
            switch (exceptionType)
            {
                case 1:
                    var webEx = (WebException)exception;
                    Common.TrackError(webEx);
                    // When there is no network, CheckNetworkConnection shows its own retry bar and
                    // hides the progress bar, so nothing more is shown here.
                    if (await CheckNetworkConnection())
                    {
                        message = Common.GetStringResource(this, Resource.String.default_api_error);
                        Snackbar.Make(nearestStoresListView, message, Snackbar.LengthIndefinite).
                            SetAction(Common.GetStringResource(this, Resource.String.retry), delegate (View v) {
                                RetrySearch();
                            }).Show();
                    }
                    break;

                case 2:
                    if (await Common.IsConnectedToInternet())
                    {
                        Common.TrackError(exception);
                        message = Common.GetStringResource(this, Resource.String.default_api_error);
                        Snackbar.Make(nearestStoresListView, message, Snackbar.LengthIndefinite).
                            SetAction(Common.GetStringResource(this, Resource.String.retry), delegate (View v) {
                                RetrySearch();
                            }).Show();
                    }
                    else
                    {
                        Common.TrackError(exception);
                        message = Common.GetStringResource(this, Resource.String.default_error);
                        Snackbar.Make(nearestStoresListView, message, Snackbar.LengthIndefinite).
                            SetAction(Common.GetStringResource(this, Resource.String.retry), delegate (View v) {
                                RetrySearch();
                            }).Show();
                    }
                    break;
            }
            // The progress bar is hidden on every path, including after errors.
            progressBar.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Started from a Snackbar action. It shows the progress bar again and reruns the stored
        /// query with the same box id.
        /// </summary>
        private async void RetrySearch()
        {
            progressBar.Visibility = ViewStates.Visible;
            await GetNearestStoresByNameOrPostcode(searchedLocation, boxID);
        }

        /// <summary>
        /// Returns true when online. When offline it shows its own retry bar, hides the progress
        /// bar and returns false, so callers show nothing more.
        /// </summary>
        private async Task<bool> CheckNetworkConnection()
        {
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            else
            {
                Snackbar.Make(nearestStoresListView, Common.GetStringResource(this, Resource.String.no_network_connection_popup_message), Snackbar.LengthIndefinite).
                       SetAction(Common.GetStringResource(this, Resource.String.retry), delegate (View action) {
                           RetrySearch();
                       }).Show();
                progressBar.Visibility = ViewStates.Invisible;
                return false;
            }
        }

        /**
        * Custom Clickable span class
        */
        class StoreNameClickableSpan : ClickableSpan
        {
            /// <summary>
            /// Captures the activity, store id and name when the span is built, because OnClick
            /// receives only the tapped view.
            /// </summary>
            Activity activityInstance;
            int storeId;
            string storeName;
            public StoreNameClickableSpan(Activity activityInstance, int storeId, string storeName)
            {
                this.activityInstance = activityInstance;
                this.storeId = storeId;
                this.storeName = storeName;
            }
            /// <summary>
            /// Opens store details with a Store holding only the id and name, under the same
            /// "StoreData" key the list rows use.
            /// </summary>
            public override void OnClick(View widget)
            {
                Intent storeDetailsIntent = new Intent(activityInstance, typeof(StoreDetailsActivity));
                var storeJSON = JsonConvert.SerializeObject(new RalriLin.EntitiesV1.Store { StoreId = storeId, StoreName = storeName });
                storeDetailsIntent.PutExtra("StoreData", storeJSON);
                activityInstance.StartActivity(storeDetailsIntent);
            }
            /// <summary>
            /// Drawn white and underlined, matching the white ForegroundColorSpan applied to the
            /// same range.
            /// </summary>
            public override void UpdateDrawState(TextPaint ds)
            {
                base.UpdateDrawState(ds);
                //set the style,size here for span 
                ds.Color = Color.ParseColor("#ffffff");
                ds.UnderlineText = true;
            }
        }

        /// <summary>
        /// Link span for "Support Team" in the dialog's second header. It needs only the activity
        /// to start a screen.
        /// </summary>
        class SupportClickableSpan : ClickableSpan
        {
            Activity activityInstance;
            public SupportClickableSpan(Activity activityInstance)
            {
                this.activityInstance = activityInstance;
            }
            public override void OnClick(View widget)
            {
                // An app setting chooses between the FreshDesk support screen and the main support
                // screen.
                if (IxtaLialication.Current.AppSettings.isFreshDeskSupportEnabled)
                {
                    // The intent is built with the application context but started from the
                    // activity, so no new-task flag is needed.
                    var intent = new Intent(Android.App.Application.Context, typeof(IxtaLia.Activities.Content.SupportFreshDeskActivity));
                    activityInstance.StartActivity(intent);
                }
                else
                {
                    var intent = new Intent(Android.App.Application.Context, typeof(SupportMainActivity));
                    activityInstance.StartActivity(intent);
                }
            }
            public override void UpdateDrawState(TextPaint ds)
            {
                base.UpdateDrawState(ds);
                //set the style,size here for span 
                ds.Color = Color.ParseColor("#ffffff");
                // Drawn white with no underline.
                ds.UnderlineText = false;
            }
        }


        /// <summary>
        /// Watches the hidden reCAPTCHA page. It pulls the token out of an intercepted navigation
        /// and hands it to the worker, and it closes or reopens the spinner and dialog as challenge
        /// resources load.
        /// </summary>
        public class RecaptchaWebViewClient : WebViewClient
        {
            Activity activity;
            BackgroundWorker backgroundWorker;
            ProgressDialog progressDialog;
            View backgroundView;
            WebView webview;
            AlertDialog alert;

            public RecaptchaWebViewClient(Activity act, BackgroundWorker backgroundWorker, ProgressDialog progressDialog,
                View backgroundView, WebView webview, AlertDialog alert)
            {
                activity = act;
                this.backgroundWorker = backgroundWorker;
                this.progressDialog = progressDialog;
                this.backgroundView = backgroundView;
                this.webview = webview;
                this.alert = alert;
            }
            /// <summary>
            /// Key events get the default handling.
            /// </summary>
            public override bool ShouldOverrideKeyEvent(WebView view, KeyEvent e)
            {
                return base.ShouldOverrideKeyEvent(view, e);
            }

            /// <summary>
            /// The reCAPTCHA page reports success by navigating to a URL that contains
            /// "gotrecaptchatoken". Any other navigation is left to the WebView, and the spinner is
            /// closed first.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                if (url.Contains("gotrecaptchatoken"))
                {
                    // Takes everything after the first "=" in the URL. For a URL ending in
                    // "?token=abc123", the result is "abc123".
                    string captchaResponse = url.ToString().Substring(url.ToString().IndexOf("=", StringComparison.InvariantCultureIgnoreCase) + 1);
                    // The same worker may be handed a second token while it is still busy. That
                    // token is dropped, so only one submission runs at a time.
                    if (!backgroundWorker.IsBusy)
                    {
                        // The token becomes e.Argument in ReservedItem, which attaches it to the
                        // pending request and sends it.
                        backgroundWorker.RunWorkerAsync(captchaResponse);
                    }
                    // Returning true stops the WebView from navigating to the token URL. That URL
                    // exists only to carry the token out of the page.
                    return true;
                }
                else
                {
                    // Any other navigation closes the spinner and returns false, so the WebView
                    // loads the page itself.
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Dismiss();
                    }
                    return false;
                }
            }

            /// <summary>
            /// Runs for each resource the page loads. URL substrings choose whether to clear the
            /// screen for a challenge or show the spinner during verification.
            /// </summary>
            public override void OnLoadResource(WebView view, string url)
            {
                try
                {
                    // When a loaded resource URL contains "payload", the click-and-collect dialog
                    // and the keyboard are closed, because the reCAPTCHA challenge needs the
                    // screen. Exceptions are only tracked, so a failure here never breaks the page
                    // load.
                    if (url.Contains("payload"))
                    {
                        if (progressDialog != null && progressDialog.IsShowing)
                        {
                            progressDialog.Dismiss();
                        }
                        // alert is dismissed without a null check. The only construction shown
                        // always passes the click-and-collect dialog.
                        alert.Dismiss();
                        HideKeyboard();
                    }
                    // When a loaded resource URL contains "userverify", the spinner is shown again
                    // while the token is being checked.
                    if (url.Contains("userverify"))
                    {
                        if (progressDialog != null && !progressDialog.IsShowing)
                        {
                            progressDialog.Show();
                        }
                    }

                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);
                }
            }
            public void HideKeyboard()
            {
                // This expects the activity to have a focused view. CurrentFocus is dereferenced
                // without a null check.
                InputMethodManager imm = activity.GetSystemService("input_method") as InputMethodManager;
                imm.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, 0);
            }
            /// <summary>
            /// Default page-start handling.
            /// </summary>
            public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
            }

            /// <summary>
            /// HTTP errors get only the default handling.
            /// </summary>
            public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
            {
                base.OnReceivedHttpError(view, request, errorResponse);
            }

            public override async void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
            {
            }
        }
    }

}
