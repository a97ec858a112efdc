/*
 * Shows the outcome of a finished checkout and, for LanraNia and DropOff orders, lets the user get
 * a send-in label or pick a shipping option. OnCreate sets the theme and binds the views, then
 * awaits ProcessAndDisplayOrderData. That method generates and processes a WeSell order, reads a
 * WeSell order's stored third-party payment status, or places a LanraNia order, and keeps the
 * outcome in paymentDetails. ShowResults then picks the layouts, lowers the basket badge and
 * builds per-country address and order-number text, and DisplayPaymentData finishes with the
 * clickable order number or the failure wording. Failures go to ShowError, except one numeric
 * status code, which is shown as a success. The label flow runs from the select button through two
 * checkboxes, the storage permission and callGenerateShippingLableAPi, with errorCount deciding
 * how failures look, and back or continue shopping clears the shared checkout data in
 * IxtaLialication.Current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using IxtaLia.Helpers;
using IxtaLia.Helpers.AppAnalytics;
using IxtaLia.Helpers.Checkout;
using IxtaLia.Helpers.Models;
using IxtaLia.Wrappers;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Checkout;
using RalriLin.EntitiesV1.Content;
using RalriLin.EntitiesV1.Settings;
using RalriLin.Helpers.Models;
using RalriLin.Messages.Checkout;
using RalriLin.Messages.Checkout.LanraniaOrders;
using RalriLin.Messages.Stores;
using RalriLin.RepositoriesV1;
using RalriLin.RepositoriesV1.Content;
using RalriLin.RepositoriesV1.Settings;
using Newtonsoft.Json;
using Square.Picasso;

namespace IxtaLia.Activities.Checkout
{
    /// <summary>
    /// The screen is portrait only, and AdjustPan makes the window pan rather than resize when the
    /// keyboard opens. SingleTask keeps at most one instance of this screen in its task, so a
    /// repeated launch reaches the existing instance instead of creating a second one.
    /// </summary>
    [Activity(Label = "",
              ScreenOrientation = ScreenOrientation.Portrait,
              WindowSoftInputMode = Android.Views.SoftInput.AdjustPan,
              LaunchMode = LaunchMode.SingleTask
              )]
    public class PaymentResultActivity : BaseActivity
    {
        /// <summary>
        /// The view fields below stay null until FindControls runs in OnCreate, so no member that
        /// reads them may run earlier. OnResume and OnPause null-check only the views that get
        /// click handlers.
        /// </summary>
        private TextView txtPaymentReferenceText, weborderNumberTextView, weborderPlacedTextView, txtThankYou, weborderNumberLanraniaTextView, lanraNiaAddress, tvErrorHeading, tvErrorDescription, txtShippingOptions, returnLinkTxt, lanraNiaMoreInfoText, tvProgressText, tvErrorText, tvTextInsuredNote;
        private WebView firstMessageWebView, secondMessageWebView, lanraNiaFirstPaymentResultMessageWebView, cncPaymentResultMessageWV, collectPlusInstructionWebView, royalMailInstructionWebview, whatTodoWebView;
        private Button btnContinueShopping, btnRetry, btnRoyalmailSelect, btnGenerateLable, btnRetryShippingLabel, collectplusSelectbutton;
        private ImageView imgResult, imgRoyalMail, imgCollectPlus, imgAnPost;
        private TextView royalMailInsuredUptoText, collectPlusInsuredUptoText, anPostInsuredUptoText, RoyalMailLogoText, CollectPlusLogoText;
        private LinearLayout mainLinearLayout, weSellLinearLayout, lanraNiaLinearLayout, lanraNiaUKLinearLayout, lanraNiaIELinearLayout, errorLayout, LinearLayout, llAditionalDetails, llAdditionalDetailsErrorMessage, llShipingOptionsContainer, llProgressBarContainer, llWhatTodo, llShippingLabelErrorContainer;
        private ScrollView svPageScroll;
        private ProgressBar labelprogressBar;
        private CheckBox cbFirstInstruction, cbSecondInstruction;
        /// <summary>
        /// Result of the order step. It stays null until ProcessAndDisplayOrderData assigns it.
        /// ShowResults, DisplayPaymentData, SetLayoutVisiblity and OnContinueShoppingClick read it
        /// without a null check, so they rely on that assignment having happened.
        /// </summary>
        private PaymentResult paymentDetails;
        /// <summary>
        /// Only ShowProgressDialog creates this dialog. ProcessAndDisplayOrderData and
        /// CheckNetworkConnection hide it only when it exists, while HideProgressDialog assumes
        /// that it does.
        /// </summary>
        private ProgressDialog progressDialog;
        /// <summary>
        /// Built once in InitVariables and then handed to every image load in
        /// DownloadAndAttachImages.
        /// </summary>
        private PaymentResultPicassoCallback picassoCallback;
        private string fileName;
        /// <summary>
        /// These content texts are filled by getContentData from their content keys. Each stays
        /// null when its key is missing from the response or the request fails.
        /// </summary>
        private string royalmailWeightDetailText;
        private string royalmailDimensionText;
        private string royalmailProcessStepsText;
        private string collectPlusStepsText;
        /// <summary>
        /// First line of the dynamic send-in address built in ShowResults. Because getContentData
        /// is not awaited, it can still be null when the address is built, and string concatenation
        /// then turns it into an empty first line.
        /// </summary>
        private string addressCompanyName;
        /// <summary>
        /// The joined address text, rebuilt by each country section of ShowResults whenever all
        /// five dynamic parts are present.
        /// </summary>
        private string dynamicAddressText;
        /// <summary>
        /// GetDynamicAddress sets these five parts from the configured branch. ShowResults uses
        /// them only if every one is non-empty, so a store with no second address line falls back
        /// to the fixed address.
        /// </summary>
        private string dynamicAddressLine1Text;
        private string dynamicAddressLine2Text;
        private string dynamicAddressCountryText;
        private string dynamicAddressCityText;
        private string dynamicAddressPostcodeText;
        private Android.Net.Uri imageUri;
        /// <summary>
        /// Parsed from the LanraNia order response in ProcessAndDisplayOrderData. It keys both the
        /// label request and the PDF file name, and stays 0 when no LanraNia order was placed.
        /// </summary>
        private int lanraniaOrderNumber;
        /// <summary>
        /// The file createPdfFile last wrote the label to; openPdfFile receives it to build the
        /// viewer intent.
        /// </summary>
        private Java.IO.File pdfFilepath;
        /// <summary>
        /// Request code that ties RequestPermissions in askWritePermission to the matching case in
        /// OnRequestPermissionsResult.
        /// </summary>
        public const int RequestWritePermissionResultCode = 1;
        /// <summary>
        /// Number of failed label attempts in this activity instance. updateErrorLayout raises it,
        /// and callGenerateShippingLableAPi only shows the progress panel while it is 0. Nothing
        /// here resets it, so it keeps counting across retries.
        /// </summary>
        private int errorCount = 0;

        /// <summary>
        /// The layout resource this screen gives BaseActivity; OnContinueShoppingClick also
        /// compares it with the basket layout when choosing intent flags.
        /// </summary>
        protected override int layoutResource => Resource.Layout.activity_payment_result;

        protected override string screenName => "Payment Result Screen";

        /// <summary>
        /// Runs as async void. The framework regains control at the first unfinished await, and the
        /// order processing and result drawing finish afterwards, while the screen is already
        /// visible. Theme, views, variables and setup must all be done before that await, because
        /// every later step reads the fields they set.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // The LanraNia theme must be set before base.OnCreate inflates the layout, or it has no
            // effect.
            GetIntentDataAndSetTheme();
            base.OnCreate(savedInstanceState);
            // Gives the static Checkout helper a reference to this activity before GenerateOrder,
            // ProcessOrder or PlaceLanraNiaOrder are called further down.
            IxtaLia.Helpers.Checkout.Checkout.objActivity = this;
            // FindControls must come before SetupActivity and ProcessAndDisplayOrderData. Both
            // write straight to the view fields it fills and would throw on null references
            // otherwise.
            FindControls();
            InitVariables();
            SetupActivity();
            // Started without waiting, so the store address may arrive after the results are
            // drawn, in which case the fallback address is shown.
            if (IxtaLialication.Current.AppSettings.iswebuyaddressdynamic)
            {
                GetDynamicAddress();
            }
            // Awaited so that ShowResults and DisplayPaymentData run only after paymentDetails has
            // been decided. The store address lookup above is not part of this wait.
            await ProcessAndDisplayOrderData();
        }
        /// <summary>
        /// Attaches the click handlers each time the screen comes to the foreground. No handler is
        /// attached in OnCreate, so the buttons only respond once the first resume has run.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Handlers are attached here and removed in OnPause, so each resume adds exactly one
            // subscription.
            if (btnRetry != null)
            {
                btnRetry.Click += OkBtnClick;
            }
            if (btnContinueShopping != null)
            {
                btnContinueShopping.Click += OnContinueShoppingClick;
            }
            if (lanraNiaMoreInfoText != null)
            {
                lanraNiaMoreInfoText.Click += LanraNiaMoreInfoText_Click;
            }
            if (imgAnPost != null)
            {
                imgAnPost.Click += ImgAnPost_Click;
            }
            if (btnRoyalmailSelect != null)
            {
                btnRoyalmailSelect.Click += ShowAdditionalDetailsCheckbox;
            }
            if (btnGenerateLable != null)
            {
                btnGenerateLable.Click += GenerateLableClicked;
            }
            if (btnRetryShippingLabel != null)
            {
                btnRetryShippingLabel.Click += retryButtonClicked;
            }
            if (imgCollectPlus != null)
            {
                imgCollectPlus.Click += imgCollectPlusClicked;
            }
            // imgCollectPlus and collectplusSelectbutton share imgCollectPlusClicked, so either
            // one opens the same fixed returns page.
            if (collectplusSelectbutton != null)
            {
                collectplusSelectbutton.Click += imgCollectPlusClicked;
            }
        }

        /// <summary>
        /// Returns a Task that OnCreate does not await. Its results only count if they arrive
        /// before ShowResults builds the address; otherwise the fixed address stays on screen,
        /// because nothing redraws the address afterwards.
        /// </summary>
        private async Task GetDynamicAddress()
        {
            // Looks up the configured branch and keeps its address parts for the send-in address.
            // If the lookup returns nothing, the fields stay null and the fixed address resources
            // are used.
            var store = await StoreRepository.GetStoreDetails(IxtaLialication.Current.AppSettings.webuyaddressbranchid);
            // The response and its Store must both be non-null. A store with some parts empty
            // still fills all five fields, but ShowResults then rejects the set and uses the fixed
            // address.
            if (store != null && store.Store != null)
            {
                dynamicAddressLine1Text = store.Store.AddressLine1;
                dynamicAddressLine2Text = store.Store.AddressLine2;
                dynamicAddressCountryText = store.Store.Country;
                dynamicAddressCityText = store.Store.City;
                dynamicAddressPostcodeText = store.Store.Postcode;
            }

        }

        /// <summary>
        /// Opens the IE carrier's fixed returns page through a view intent, so the system picks
        /// which app handles it. OnResume attaches this handler and OnPause removes it.
        /// </summary>
        private void ImgAnPost_Click(object sender, EventArgs e)
        {
            var showMoreLinkintent = new Intent(Intent.ActionView,
                         Android.Net.Uri.Parse("https://www.anpost.com/Post-Parcels/Click-and-Post/Returns"));
            StartActivity(showMoreLinkintent);
        }

        private void ShowAdditionalDetailsCheckbox(object sender, System.EventArgs e)
        {
            // With shipping labels enabled, the in-app label flow is shown; otherwise the Royal
            // Mail page opens in the browser, using the fixed URL when the setting is empty.
            if (IxtaLialication.Current.AppSettings.IsLanraniaOrderShippingLabelEnabled)
            {
                lanraNiaUKLinearLayout.Visibility = ViewStates.Gone;
                // The panel revealed here holds the two confirmation checkboxes that
                // GenerateLableClicked checks before a label is requested.
                llAditionalDetails.Visibility = ViewStates.Visible;

            }
            else
            {
                var uri = String.IsNullOrEmpty(IxtaLialication.Current.AppSettings.RoyalMailUrl)
                ? "https://www.royalmail.com/track-my-return/create/1726" : IxtaLialication.Current.AppSettings.RoyalMailUrl;
                var intent = new Intent(Intent.ActionView,
                             Android.Net.Uri.Parse(uri));
                StartActivity(intent);
            }

        }

        /// <summary>
        /// Requests the label for lanraniaOrderNumber and routes the outcome. On success,
        /// createPdfFile decodes, saves and opens the PDF. Every failure shows a toast and calls
        /// updateErrorLayout, except a WebException while offline, which is left to
        /// CheckNetworkConnection. Callers do not await this method, so the awaits inside it finish
        /// after the click handler has returned.
        /// </summary>
        private async Task callGenerateShippingLableAPi()
        {
            try
            {
                // The progress view is only shown on the first attempt; retries after an error
                // keep the error container visible.
                if (errorCount==0)
                {
                    showProgress();
                }
                // Sends the checkout user id as memberId and the number parsed when the LanraNia
                // order was placed. If no LanraNia order was placed, that number is still 0.
                ShippingLableRequestParam requestParams = new ShippingLableRequestParam
                {
                    memberId = IxtaLialication.Current.CheckoutData.UserId,
                    LanraNiaOrderId = lanraniaOrderNumber
                };

                LanraniaGenerateShippingLableResponse generateFile = await UserSession.PerformTask("GenerateShippingLabel", requestParams, this);
                // Ack is read before the null check on generateFile, so a null response fails here
                // and is reported by the general catch below.
                if (generateFile.Ack.Equals("Success"))
                {
                    // The null checks on Data and PdfBytes matter on their own. A response whose
                    // Ack is Success but that carries no PDF text still counts as a failure and
                    // raises errorCount.
                    if (generateFile != null && generateFile.Data != null && generateFile.Data.PdfBytes!=null)
                    {
                        createPdfFile(generateFile.Data.PdfBytes);
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(this, GetString(Resource.String.errorCouldNotGenerate), ToastLength.Short).Show();
                        updateErrorLayout();
                    }
                }
                else
                {
                    Android.Widget.Toast.MakeText(this, GetString(Resource.String.errorCouldNotGenerate), ToastLength.Short).Show();
                    updateErrorLayout();
                }

            }
            catch (TimeoutException ex)
            {
                // Every catch branch ends in updateErrorLayout, so timeouts, server errors and
                // local file errors all count the same toward the second-failure message.
                Common.TrackError(ex);
                Android.Widget.Toast.MakeText(this, GetString(Resource.String.errorTimedOut), ToastLength.Short).Show();
                updateErrorLayout();

            }
            catch (WebException ex)
            {
                Common.TrackError(ex);
                // When the device is offline, the network check shows the full error layout
                // instead, and the retry counter is not increased.
                if (await CheckNetworkConnection())
                {
                    Android.Widget.Toast.MakeText(this, GetString(Resource.String.networkError), ToastLength.Short).Show();
                    updateErrorLayout();

                }
            }
            catch (ApplicationException ex)
            {
                // An ApplicationException carries its own message text, so that Message is shown
                // as the toast instead of a fixed resource string.
                Common.TrackError(ex);
                Android.Widget.Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                updateErrorLayout();

            }
            catch (Exception ex)
            {
                // This also catches exceptions thrown by createPdfFile and openPdfFile, such as a
                // failed file write or text that is not valid Base64, because both run inside the
                // try.
                Common.TrackError(ex);
                Android.Widget.Toast.MakeText(this, GetString(Resource.String.errorCouldNotGenerate), ToastLength.Short).Show();
                updateErrorLayout();

            }
        }

        /// <summary>
        /// Counts label failures. The first shows the retry container; the second replaces the
        /// message with a link for manual creation and hides the retry button.
        /// </summary>
        private void updateErrorLayout()
        {
            errorCount++;
            // Only counts 1 and 2 change the screen. The first failure swaps the progress panel
            // for the retry container. A failed retry makes the count 2 and shows the manual link.
            // Any later failure only raises the count.
            if (errorCount == 1) 
            { 
                llProgressBarContainer.Visibility = ViewStates.Gone;
                llShippingLabelErrorContainer.Visibility = ViewStates.Visible;
            }
            else if (errorCount == 2) 
            {
                // Html.FromHtml turns the anchor into a link span. The LinkMovementMethod set next
                // is what lets a tap on that span open the page.
                var spanned = new SpannableString(Html.FromHtml("Sorry, Your shipping lable cannot be \n generated automatically. Please <a href=\"https://www.royalmail.com/track-my-return/create/1726\">click here </a> to \n generate it manually."));
                tvErrorText.SetText(spanned, TextView.BufferType.Normal);
                tvErrorText.MovementMethod = LinkMovementMethod.Instance;
                // With the retry button hidden, the manual link is the only action left in the
                // label panel.
                btnRetryShippingLabel.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Called from callGenerateShippingLableAPi inside its try block, so a decode or write
        /// failure is caught there and counted as a failed label attempt.
        /// </summary>
        private void createPdfFile(String pdfText)
        {
            // The file goes to the public Downloads folder, named after the LanraNia order number,
            // for example Tracked_Returns_label_123456.pdf. An existing file with that name is
            // overwritten because append is false.
            pdfFilepath = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads) +
                        "/"+ "Tracked_Returns" + "_" + "label" + "_" + lanraniaOrderNumber + ".pdf");
            // The server sends the PDF as Base64 text, which is decoded to raw bytes before
            // writing.
            byte[] pdfDecodedBytes = Base64.Decode(pdfText, Base64Flags.Default);
            // Write, Flush and Close run one after another on the same stream. If Write throws,
            // the remaining calls are skipped and the exception goes to the caller's catch.
            Java.IO.FileOutputStream os = new Java.IO.FileOutputStream(pdfFilepath,false);
            os.Write(pdfDecodedBytes);
            os.Flush();
            os.Close();
            // The progress panel is hidden before the viewer chooser opens, so it is already gone
            // when the user comes back to this screen.
            HideProgress();
            openPdfFile(pdfFilepath);
        }

        /// <summary>
        /// Replaces the checkbox panel with the progress panel. HideProgress only hides progress;
        /// what appears next depends on the outcome: the next-steps text after a saved PDF, or the
        /// error container after a failure.
        /// </summary>
        private void showProgress()
        {
            llAditionalDetails.Visibility = ViewStates.Gone;
            llProgressBarContainer.Visibility = ViewStates.Visible;
        }

        private void HideProgress()
        {
            llProgressBarContainer.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// From API 24, a file URI shared with another app is rejected, so a FileProvider content
        /// URI is built instead. Its authority is the package name plus .provider and has to match
        /// a provider declared in the manifest. Older versions pass the file URI directly.
        /// </summary>
        private void openPdfFile(Java.IO.File pdffile)
        {

            Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView);

            if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
            {
                Android.Net.Uri path = AndroidX.Core.Content.FileProvider.GetUriForFile(this, this.ApplicationContext.PackageName + ".provider", pdffile);
                intent.SetDataAndType(path, "application/pdf");
            }
            else
            {
                intent.SetFlags(Android.Content.ActivityFlags.NoHistory);
                intent.SetDataAndType(Android.Net.Uri.FromFile(pdffile), "application/pdf");
            }

            // SetFlags replaces the NoHistory flag set on older devices; only the read grant is
            // kept.
            intent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.SetAction(Android.Content.Intent.ActionView);
            // The chooser always asks the user to pick a viewer, under the given title, instead of
            // opening a remembered default.
            var chooserIntent = Intent.CreateChooser(intent, "Open PDF With:");

            try
            {
                // With no PDF viewer installed, a toast is shown, and the next-steps panel below
                // still replaces the shipping options.
                StartActivity(chooserIntent);
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                Android.Widget.Toast.MakeText(this, "Unable to open PDF. Please, install a PDF reader app.", ToastLength.Short).Show();
            }
            // These three visibility changes run whether or not a viewer was found. After a saved
            // label, the shipping options stay replaced by the next-steps panel for the rest of
            // this screen's life.
            llShipingOptionsContainer.Visibility = ViewStates.Gone;
            llWhatTodo.Visibility = ViewStates.Visible;
            whatTodoWebView.Visibility = ViewStates.Visible;
            var messageContent = "<p><strong>What to do next?</strong></p><p>You can print the label at home.</p><ul><li>Please print & apply the label to your package. Please do not place any tape over the barcode so it can be easily scanned.</li><li> You can drop off your package at a Post Office branch or Royal Mail Customer Service Point and you’ll receive proof of posting.</li></ul><p><strong>No printer at home?</strong></p><p>You can use Royal mail's free label printing service.</p><ul><li>Please show the QR code on your mobile phone at a Post Office branch or Royal Mail Customer Service Point. The QR code can be found in the email sent by Royal Mail.</li><li>The staff will scan the QR code and print a label for you. You can also drop your package off at the same time and you’ll receive proof of posting.</li></ul><p><strong>Arrange a collection!</strong></p><p>You can also get your item(s) collected from your doorstep<a href=\"https://send.royalmail.com/collect/youritems\"> here</a>. Make sure you have attached your returns label to the parcel.</p><p>There may be a small charge for this service.</p>";
            var consolidatedContent = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + messageContent;
            // The asset base URL lets the relative stylesheet link resolve to the app's assets, so
            // the fixed HTML above is styled like the other message views.
            whatTodoWebView.LoadDataWithBaseURL("file:///android_asset/", consolidatedContent, "text/html", "utf-8", null);
            whatTodoWebView.SetWebViewClient(new CustomWebViewClient(this));
        }

        /// <summary>
        /// Opens a fixed returns page through a view intent without checking any setting. Both the
        /// logo image and the select button use this handler.
        /// </summary>
        private void imgCollectPlusClicked(object sender, System.EventArgs e)
        {
            var uri = "https://www.collectplus.co.uk/returns/new/lanrania";
            var intent = new Intent(Intent.ActionView,
                         Android.Net.Uri.Parse(uri));
            StartActivity(intent);
        }

        /// <summary>
        /// The task is not awaited, and no permission check runs here. The retry button only
        /// appears after a request has already run with the permission granted.
        /// </summary>
        private void retryButtonClicked(object sender, System.EventArgs e)
        {
            callGenerateShippingLableAPi();
        }

        private void GenerateLableClicked(object sender, System.EventArgs e)
        {
            // Both confirmation boxes must be ticked before the label is requested; otherwise the
            // error message is shown.
            if (cbFirstInstruction.Checked == true && cbSecondInstruction.Checked == true)
            {
                llAdditionalDetailsErrorMessage.Visibility = ViewStates.Gone;
                // The permission check comes first. The label request itself starts from
                // askWritePermission or from the permission result callback.
                askWritePermission();
                

            }
            else
            {
                llAdditionalDetailsErrorMessage.Visibility = ViewStates.Visible;
            }

        }

        /// <summary>
        /// Asks for WriteExternalStorage only, so OnRequestPermissionsResult reads just the first
        /// entry of its result array.
        /// </summary>
        private void askWritePermission()
        {
            String[] permissionString = { Android.Manifest.Permission.WriteExternalStorage };
            // Writing to public Downloads needs the storage write permission. Without it, the
            // request continues in OnRequestPermissionsResult.
            if (CheckSelfPermission(permissionString[0]) == (int)Permission.Granted)
            {
                callGenerateShippingLableAPi();
            }
            else
            {
                RequestPermissions(permissionString, PaymentResultActivity.RequestWritePermissionResultCode);
            }
        }

        /// <summary>
        /// Only the write-permission request code is handled; results for any other code fall
        /// through the switch with no action.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, String[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            switch (requestCode)
            {
                case PaymentResultActivity.RequestWritePermissionResultCode:
                    {
                        // An empty result array happens when the request is interrupted and is
                        // treated as denied.
                        if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                        {
                            callGenerateShippingLableAPi();
                        }
                        else
                        {
                            // After a denial the label panel stays open, and tapping Generate
                            // again repeats the permission check.
                            Common.ShowToast(this, "Storage permission is denied, please enable it through app settings ", ToastLength.Long);
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Builds a small Store from checkout data, with the id from DropStoreId and the name and
        /// coordinates from storeDetails, and sends it to StoreDetailsActivity as JSON under the
        /// StoreData extra. The link is only made visible for DropOff orders, where ShowResults
        /// already reads storeDetails.
        /// </summary>
        private void LanraNiaMoreInfoText_Click(object sender, EventArgs e)
        {

            var intent = new Intent(this, typeof(StoreDetailsActivity));
            var store = new Store()
            {
                StoreId = IxtaLialication.Current.CheckoutData.DropStoreId,
                StoreName = IxtaLialication.Current.CheckoutData.storeDetails.Store.StoreName,
                Latitude = IxtaLialication.Current.CheckoutData.storeDetails.Store.Latitude,
                Longitude = IxtaLialication.Current.CheckoutData.storeDetails.Store.Longitude
            };

            var serializedCurrentObject = JsonConvert.SerializeObject(store);
            intent.PutExtra("StoreData", serializedCurrentObject);
            StartActivity(intent);
        }

        /// <summary>
        /// Removes every handler attached in OnResume. C# matches a removed delegate by its target
        /// and method, so each -= takes off exactly the method group added there.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (btnRetry != null)
            {
                btnRetry.Click -= OkBtnClick;
            }

            if (btnContinueShopping != null)
            {
                btnContinueShopping.Click -= OnContinueShoppingClick;
            }

            if (lanraNiaMoreInfoText != null)
            {
                lanraNiaMoreInfoText.Click -= LanraNiaMoreInfoText_Click;
            }

            if (imgAnPost != null)
            {
                imgAnPost.Click -= ImgAnPost_Click;

            }
            if (btnRoyalmailSelect != null)
            {
                btnRoyalmailSelect.Click -= ShowAdditionalDetailsCheckbox;
            }

            if (btnGenerateLable != null)
            {
                btnGenerateLable.Click -= GenerateLableClicked;
            }
            if (btnRetryShippingLabel != null)
            {
                btnRetryShippingLabel.Click -= retryButtonClicked;
            }
            if (imgCollectPlus != null) 
            {
                imgCollectPlus.Click -= imgCollectPlusClicked;

            }
            if(collectplusSelectbutton != null)
            {
                collectplusSelectbutton.Click -= imgCollectPlusClicked;
            }
        }
        public override void OnBackPressed()
        {

            // Going back always clears the processed flag. After a successful order the matching
            // checkout data is dropped and the user goes home; otherwise the user returns to the
            // basket.
            IxtaLialication.Current.CheckoutData.OrderProcessed = false;

            // paymentDetails is null when the order step ended in an error before assigning it.
            // That case and any failed payment both fall to the basket branch.
            if (paymentDetails != null && paymentDetails.PaymentSuccess)
            {
                // A LanraNia success drops only LanraNiaData. Other order types drop WeSellData
                // and the click-and-collect store, and always clear the PayPal token.
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia)
                {
                    IxtaLialication.Current.CheckoutData.LanraNiaData = null;
                }
                else
                {
                    if (paymentDetails.PaymentSuccess)
                    {
                        IxtaLialication.Current.CheckoutData.WeSellData = null;
                        Common.clearClicknCollectStoreData();
                    }
                    IxtaLialication.Current.objPayPalToken = null;
                }

                var intent = new Intent(Application.Context, typeof(HomeActivity));
                // ClearTask removes this screen and the checkout screens below it, so back cannot
                // return to a finished order.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
            }
            else
            {
                // The basket also opens as a fresh task, so the payment result screen is not left
                // behind it.
                var intent = new Intent(Application.Context, typeof(BasketActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
            }

        }
        /// <summary>
        /// Unlike OnBackPressed, this clears LanraNia data even when payment failed, and for other
        /// order types it clears the PayPal token on failure too. WeSell data and the
        /// click-and-collect store are kept on failure.
        /// </summary>
        public void OnContinueShoppingClick(object sender, System.EventArgs e)
        {
            IxtaLialication.Current.CheckoutData.OrderProcessed = false;

            if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia)
            {
                IxtaLialication.Current.CheckoutData.LanraNiaData = null;
            }
            else
            {
                // paymentDetails must be non-null here, unlike in OnBackPressed, which checks for
                // null.
                if (paymentDetails.PaymentSuccess)
                {
                    IxtaLialication.Current.CheckoutData.WeSellData = null;
                    Common.clearClicknCollectStoreData();
                }
                IxtaLialication.Current.objPayPalToken = null;
            }

            Intent intent;

            // Success goes home and failure goes to the basket. On failure, DisplayPaymentData has
            // already relabelled this button as pay again.
            if (paymentDetails.PaymentSuccess)
                intent = new Intent(Application.Context, typeof(HomeActivity));
            else
                intent = new Intent(Application.Context, typeof(BasketActivity));

            // The layout is never the basket layout here, so the flags are always set.
            if (layoutResource != Resource.Layout.activity_basket)
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(intent);
        }

        /// <summary>
        /// Reads the order type from the shared checkout data, not from the launching intent.
        /// WeSell and any other type keep the default theme.
        /// </summary>
        private void GetIntentDataAndSetTheme()
        {
            if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia
                || IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.DropOff)
            {
                SetTheme(Resource.Style.Theme_LanraNia);
            }
        }

        private void FindControls()
        {
            // weborderPlacedTextView and tvErrorHeading are bound to the same view id. The
            // failed-payment heading in DisplayPaymentData and the title set in ShowError
            // therefore change one and the same view.
            weborderPlacedTextView = FindViewById<TextView>(Resource.Id.paymentresult_errorheading);
            weborderNumberTextView = FindViewById<TextView>(Resource.Id.paymentresult_ordernumber);
            txtPaymentReferenceText = FindViewById<TextView>(Resource.Id.txtPaymentReference);
            txtThankYou = FindViewById<TextView>(Resource.Id.txtThankYou);
            weborderNumberLanraniaTextView = FindViewById<TextView>(Resource.Id.paymentresult_webuyordernumber);
            lanraNiaAddress = FindViewById<TextView>(Resource.Id.paymentresult_weBuyaddress);
            tvErrorHeading = FindViewById<TextView>(Resource.Id.paymentresult_errorheading);
            tvErrorDescription = FindViewById<TextView>(Resource.Id.paymentresult_errordescription);
            txtShippingOptions = FindViewById<TextView>(Resource.Id.paymentresult_shippingoptions);
            returnLinkTxt = FindViewById<TextView>(Resource.Id.paymentresult_returnlink);
            firstMessageWebView = FindViewById<WebView>(Resource.Id.paymentresult_webview);
            secondMessageWebView = FindViewById<WebView>(Resource.Id.paymentresult_messagewebviewsecost);
            cncPaymentResultMessageWV = FindViewById<WebView>(Resource.Id.cncpaymentresult_messagewebview);
            lanraNiaFirstPaymentResultMessageWebView = FindViewById<WebView>(Resource.Id.webuypaymentresult_messagewebview);
            btnContinueShopping = FindViewById<Button>(Resource.Id.paymentresult_continueshoppingbutton);
            btnRetry = FindViewById<Button>(Resource.Id.paymentresult_retrybutton);
            // The retry button is relabelled "Ok" and only returns to the basket.
            btnRetry.Text = "Ok";
            mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.paymentresult_mainlayout);
            weSellLinearLayout = FindViewById<LinearLayout>(Resource.Id.weselllayout);
            lanraNiaLinearLayout = FindViewById<LinearLayout>(Resource.Id.wesellweBuylayout);
            lanraNiaUKLinearLayout = FindViewById<LinearLayout>(Resource.Id.webuyukinstructions);
            lanraNiaIELinearLayout = FindViewById<LinearLayout>(Resource.Id.webuyieinstructions);
            errorLayout = FindViewById<LinearLayout>(Resource.Id.paymentresult_errorlayout);
            // This field has the same name as its type, LinearLayout. It holds the result
            // container that ShowError hides and SetLayoutVisiblity shows.
            LinearLayout = FindViewById<LinearLayout>(Resource.Id.paymentresult_layout);
            // Each shipping option pairs a logo image with an insured-amount text, which
            // SetInsuredAmt fills.
            imgRoyalMail = FindViewById<ImageView>(Resource.Id.img_ukshippingoption1);
            royalMailInsuredUptoText = FindViewById<TextView>(Resource.Id.tv_royalmail_insured);
            imgCollectPlus = FindViewById<ImageView>(Resource.Id.img_ukshippingoption2);
            collectPlusInsuredUptoText = FindViewById<TextView>(Resource.Id.tv_collectplus_insured);
            imgAnPost = FindViewById<ImageView>(Resource.Id.img_ieshippingoption1);
            anPostInsuredUptoText = FindViewById<TextView>(Resource.Id.tv_anpost_insured);
            imgResult = FindViewById<ImageView>(Resource.Id.paymentresult_resultimage);

            svPageScroll = FindViewById<ScrollView>(Resource.Id.svPageScroll);
            lanraNiaMoreInfoText = FindViewById<TextView>(Resource.Id.paymentresult_lanraniaLanraNiaMoreInfo);
            royalMailInstructionWebview = FindViewById<WebView>(Resource.Id.royalMailInstructionswebview);
            collectPlusInstructionWebView = FindViewById<WebView>(Resource.Id.collectPlusInstructionswebview);
            llAditionalDetails = FindViewById<LinearLayout>(Resource.Id.llAditionalDetails);
            btnRoyalmailSelect = FindViewById<Button>(Resource.Id.btnRoyalmailSelect);
            collectplusSelectbutton = FindViewById<Button>(Resource.Id.btnCollectplusSelect);
            cbFirstInstruction = FindViewById<CheckBox>(Resource.Id.cbFirstInstruction);
            cbSecondInstruction = FindViewById<CheckBox>(Resource.Id.cbSecondInstruction);
            btnGenerateLable = FindViewById<Button>(Resource.Id.btnGenerateLable);
            llAdditionalDetailsErrorMessage = FindViewById<LinearLayout>(Resource.Id.llAdditionalDetailsErrorMessage);
            llShipingOptionsContainer = FindViewById<LinearLayout>(Resource.Id.llShipingOptionsContainer);
            whatTodoWebView = FindViewById<WebView>(Resource.Id.whatTodoWebView);
            llWhatTodo = FindViewById<LinearLayout>(Resource.Id.llWhatTodo);
            llProgressBarContainer = FindViewById<LinearLayout>(Resource.Id.llProgressBarContainer);
            labelprogressBar = FindViewById<ProgressBar>(Resource.Id.labelProgress);
            tvProgressText = FindViewById<TextView>(Resource.Id.paymentresult_progressbarTxt);
            llShippingLabelErrorContainer = FindViewById<LinearLayout>(Resource.Id.llShippingLabelErrorContainer);
            tvErrorText = FindViewById<TextView>(Resource.Id.tvErrorText);
            btnRetryShippingLabel = FindViewById<Button>(Resource.Id.btnRetryShippingLabel);
            CollectPlusLogoText = FindViewById<TextView>(Resource.Id.clickCollectMessage);
            RoyalMailLogoText = FindViewById<TextView>(Resource.Id.RoyalMailText);
            tvTextInsuredNote = FindViewById<TextView>(Resource.Id.tv_insurednote);
            // The insured-amount note is shown only for UK and IE, the two countries that show
            // insured amounts.
            if (IxtaLialication.Current.CountryCode == "UK" || IxtaLialication.Current.CountryCode == "IE")
            {
                tvTextInsuredNote.Visibility = ViewStates.Visible;
            }
            else
            {
                tvTextInsuredNote.Visibility = ViewStates.Gone;
            }
        }


        private void InitVariables()
        {
            // One callback object is reused for every image load; DownloadAndAttachImages changes
            // its image view before each load.
            picassoCallback = new PaymentResultPicassoCallback();
        }

        /// <summary>
        /// Sets the two shipping-option captions, with Html.FromHtml rendering their b tags as
        /// bold. Both captions are set only when both text views were found.
        /// </summary>
        private void SetupActivity()
        {
            string royalMailMessage = "Click the 'Select' button above to download a <b>Royal Mail</b> shipping label or <b>Arrange a Doorstep Collection</b>";
            string collectPlusMessage = "Click the 'Select' button above to arrange shipping via <b>Collect+</b>";

            if (RoyalMailLogoText != null && CollectPlusLogoText != null)
            {
                RoyalMailLogoText.SetText(Html.FromHtml(royalMailMessage), TextView.BufferType.Normal);
                CollectPlusLogoText.SetText(Html.FromHtml(collectPlusMessage), TextView.BufferType.Normal);
            }
        }
        /// <summary>
        /// Decides paymentDetails by one of three routes and then calls ShowResults. A WeSell order
        /// without a number is generated and processed, a WeSell order with a number uses its
        /// stored payment status, and every other type places a LanraNia order. An exception skips
        /// ShowResults and lands in a catch block that tracks the error first, waits briefly and
        /// then shows the error view, apart from the cases each branch handles itself.
        /// </summary>
        private async Task ProcessAndDisplayOrderData()
        {
            // Set only in the catch blocks, to choose the text handed to ShowError.
            String errorMessage = "";
            try
            {


                #region ProcessOrder
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
                {
                    // A zero WebOrderNumber means no order has been generated for this WeSell
                    // checkout yet. Otherwise the stored third-party payment status decides the
                    // result without generating a new order.
                    if (IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber == 0)
                    {
                        GenerateOrderData generateOrderObject = await IxtaLia.Helpers.Checkout.Checkout.GenerateOrder();
                        // The order is only processed when generation returns a positive order
                        // number. Otherwise paymentDetails stays null for this path.
                        if (generateOrderObject != null && generateOrderObject.WebOrderNumber > 0)
                        {
                            IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber = generateOrderObject.WebOrderNumber;
                            IxtaLialication.Current.CheckoutData.WeSellData.WebOrderExpiry = generateOrderObject.WebOrderExpiry;
                            // The status is set to Completed before ProcessOrder runs, so a later
                            // pass through this screen takes the Completed branch instead of
                            // generating a second order.
                            IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Completed;
                            // If ProcessOrder returns false, no result is built here, even though
                            // the order number and the Completed status are already stored.
                            if (await IxtaLia.Helpers.Checkout.Checkout.ProcessOrder())
                            {
                                paymentDetails = new PaymentResult
                                {
                                    WebOrderNumber = generateOrderObject.WebOrderNumber,
                                    PaymentSuccess = true,
                                    OrderType = (int)IxtaLialication.Current.CheckoutData.OrderType,
                                    PaymentReference = "1234"
                                };
                            }
                        }
                        generateOrderObject = null;
                    }
                    else
                    {
                        // A status not listed here leaves paymentDetails unset.
                        switch (IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus)
                        {
                            // Completed means the payment was already taken. ProcessOrder runs
                            // again for the stored order, and the payment service reference
                            // becomes the payment reference.
                            case ThirdPartyPaymentStatus.Completed:
                                if (await IxtaLia.Helpers.Checkout.Checkout.ProcessOrder())
                                {
                                    paymentDetails = new PaymentResult
                                    {
                                        WebOrderNumber = IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber,
                                        PaymentSuccess = true,
                                        OrderType = (int)IxtaLialication.Current.CheckoutData.OrderType,
                                        PaymentReference = IxtaLialication.Current.CheckoutData.WeSellData.PspReference
                                    };
                                }
                                break;
                            // Pending builds a failed result with no error message.
                            // DisplayPaymentData later shows the pending icon and puts the
                            // reference into the payment reference text.
                            case ThirdPartyPaymentStatus.Pending:
                                paymentDetails = new PaymentResult
                                {
                                    WebOrderNumber = IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber,
                                    PaymentSuccess = false,
                                    OrderType = (int)IxtaLialication.Current.CheckoutData.OrderType,
                                    PaymentReference = IxtaLialication.Current.CheckoutData.WeSellData.PspReference
                                };
                                break;
                            // Refused and Error build identical failed results carrying the
                            // cancelled-payment message. DisplayPaymentData shows that message in
                            // place of the order number, under the error icon.
                            case ThirdPartyPaymentStatus.Refused:
                                paymentDetails = new PaymentResult
                                {
                                    WebOrderNumber = IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber,
                                    PaymentSuccess = false,
                                    ErrorMessage = GetString(Resource.String.paymentwasCancelled),
                                    OrderType = (int)IxtaLialication.Current.CheckoutData.OrderType,
                                    PaymentReference = IxtaLialication.Current.CheckoutData.WeSellData.PspReference
                                };
                                break;



                            case ThirdPartyPaymentStatus.Error:
                                paymentDetails = new PaymentResult
                                {
                                    WebOrderNumber = IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber,
                                    PaymentSuccess = false,
                                    ErrorMessage = GetString(Resource.String.paymentwasCancelled),
                                    OrderType = (int)IxtaLialication.Current.CheckoutData.OrderType,
                                    PaymentReference = IxtaLialication.Current.CheckoutData.WeSellData.PspReference
                                };
                                break;
                        }
                    }
                }
                else
                {
                    // The payment reference line is only used for WeSell payments, so it is hidden
                    // before the LanraNia order call.
                    txtPaymentReferenceText.Visibility = ViewStates.Gone;

                    // Both LanraNia and DropOff orders go through this branch. The order number comes
                    // back as a string and is converted to an int; Convert.ToInt32 throws on
                    // non-numeric text, and that is caught below as a general error.
                    LanraNiaCheckoutRootResponse lanraniaReturn = await IxtaLia.Helpers.Checkout.Checkout.PlaceLanraNiaOrder();

                    // If the response or any nested level is null, paymentDetails stays unset.
                    if (lanraniaReturn != null && lanraniaReturn.Response != null && lanraniaReturn.Response.Data != null)
                    {
                        // Kept in a field because the shipping label request and the PDF file name
                        // both use it.
                        lanraniaOrderNumber = Convert.ToInt32(lanraniaReturn.Response.Data.WebOrderNumber);
                        // The same string is parsed again for the result, while PaymentReference
                        // keeps the original text. For example, "123456" becomes the number 123456
                        // and stays "123456" as the reference.
                        paymentDetails = new PaymentResult
                        {
                            WebOrderNumber = Convert.ToInt32(lanraniaReturn.Response.Data.WebOrderNumber),
                            PaymentSuccess = true,
                            OrderType = (int)IxtaLialication.Current.CheckoutData.OrderType,
                            PaymentReference = lanraniaReturn.Response.Data.WebOrderNumber

                        };
                    }

                }
                #endregion
                // Reached only when nothing above threw. Results built inside the catch blocks
                // call ShowResults separately.
                ShowResults();
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                errorMessage = GetString(Resource.String.errorTimedOut);
                // The short delay before showing an error comes before ShowError on each failure
                // path in this method.
                await Task.Delay(500);
                ShowError(errorMessage);
            }
            catch (WebException ex)
            {
                Common.TrackError(ex);
                await Task.Delay(500);
                // When the device is offline, CheckNetworkConnection shows its own network error,
                // so this only shows a message when a connection exists.
                if (await CheckNetworkConnection())
                {
                    errorMessage = GetString(Resource.String.networkError);
                    ShowError(errorMessage);
                }
            }
            catch (ApplicationException ex)
            {
                // Numeric messages are tested with All(char.IsDigit). For example, "42" passes the
                // test and is compared as the number 42 with the UnableToAuthoriseOrCaptureFund
                // value, while "Card declined" goes to the else branch and is shown as it is.
                Common.TrackError(ex);
                // A message made only of digits is treated as a numeric status code from the order
                // call. Any other message is shown to the user as the error text.
                if (ex.Message.All(char.IsDigit))
                {
                    // This code is shown as a successful order result using the WeSell order
                    // number, so ShowResults draws the success layout rather than the error
                    // layout.
                    if (int.Parse(ex.Message) == (int)Common.FiveWObsessions.UnableToAuthoriseOrCaptureFund)
                    {
                        // OrderType and PaymentReference keep their defaults here. The layout and
                        // analytics choices in ShowResults therefore compare against the default
                        // OrderType value, not the checkout's order type.
                        paymentDetails = new PaymentResult
                        {
                            PaymentSuccess = true,
                            WebOrderNumber = IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber
                        };
                        ShowResults();
                    }
                    else
                    {
                        await Task.Delay(500);
                        // Any other numeric code shows the generic could-not-generate text; the
                        // code itself is passed only as the second ShowError argument.
                        errorMessage = GetString(Resource.String.errorCouldNotGenerate);
                        ShowError(errorMessage, ex.Message);
                    }
                }
                else
                {
                    await Task.Delay(500);
                    // A non-numeric message is treated as text for the user and becomes the error
                    // description directly.
                    errorMessage = ex.Message;
                    ShowError(errorMessage, ex.Message);
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                // The same status code can also arrive wrapped as the inner exception's message.
                // Here it only selects the "could not authorise" wording, and the error layout is
                // still shown.
                if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message) && ex.InnerException.Message == ((int)Common.FiveWObsessions.UnableToAuthoriseOrCaptureFund).ToString())
                {
                    errorMessage = GetString(Resource.String.errorCouldNotAuthorise);
                }
                else
                {
                    errorMessage = GetString(Resource.String.errorCouldNotGenerate);
                }
                await Task.Delay(500);
                ShowError(errorMessage, ex.StackTrace);
            }
            finally
            {
                // The progress dialog is only hidden if it was created earlier.
                if (progressDialog != null)
                    progressDialog.Hide();
            }
        }
        private async void RetryOrder(object sender, EventArgs e)
        {
            await ProcessAndDisplayOrderData();
        }


        /// <summary>
        /// Handler for btnRetry, which FindControls relabels Ok. It opens the basket in a fresh
        /// task and leaves the checkout data as it is.
        /// </summary>
        private void OkBtnClick(object sender, System.EventArgs e)
        {
            var intent = new Intent(Application.Context, typeof(BasketActivity));
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(intent);
        }

        private void ShowResults()
        {
            // Reaching this point requires paymentDetails to be non-null; each catch branch and
            // the try path must set it before calling here.
            if (paymentDetails.PaymentSuccess == true)
            {
                // Shows the result layout for the order type before the content below is written
                // into it.
                SetLayoutVisiblity();

                #region Decrement Badge count

                // The basket badge is reduced by the total quantity of the ordered items. For
                // example, a badge of 5 with items of quantity 2 and 1 becomes 2.
                int currentBadgeValue = preferenceHelper.GetInt("basketItemCount", 0);

                // Basket and its items must be present, because Sum is called on them without a
                // null check. The difference is passed to SetBasketCount exactly as computed.
                int totalitems = IxtaLialication.Current.CheckoutData.Basket.BasketItems.Sum(itm => itm.Quantity);

                currentBadgeValue = currentBadgeValue - totalitems;

                Common.SetBasketCount(this, currentBadgeValue);

                #endregion

                // Only WeSell results get the WeSell messages and purchase event. Every other
                // order type takes the LanraNia branch with its per-country sections.
                if (paymentDetails.OrderType == (int)EnumOrderType.WeSell)
                {
                    AnalyticsHelper.GetInstance(this).LogEventEcommercePurchaseWeSell();

                    // The stylesheet link is put in front of the resource HTML. The second-message
                    // resource fills firstMessageWebView, and the third fills
                    // secondMessageWebView.
                    var consolidatedSecondMessageContent = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + Common.GetStringResource(this, Resource.String.paymentresultsecondmessage);
                    firstMessageWebView.LoadDataWithBaseURL("file:///android_asset/", consolidatedSecondMessageContent, "text/html", "utf-8", null);
                    firstMessageWebView.SetWebViewClient(new CustomWebViewClient(this));

                    var consolidatedThirdMessageContent = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + Common.GetStringResource(this, Resource.String.paymentresultthirdmessage);
                    secondMessageWebView.LoadDataWithBaseURL("file:///android_asset/", consolidatedThirdMessageContent, "text/html", "utf-8", null);
                    secondMessageWebView.SetWebViewClient(new CustomWebViewClient(this));

                    // The click-and-collect message is only loaded when that feature is on and a
                    // collection store was chosen.
                    if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null)
                    {
                        // ClicknCollectStoreDetails itself is dereferenced once the feature flag
                        // is on. It must therefore be set whenever click and collect is enabled,
                        // even if no store was chosen.
                        var consolidatedCNCMessageContent = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + Common.GetStringResource(this, Resource.String.paymentresultCNCmessage);
                        cncPaymentResultMessageWV.LoadDataWithBaseURL("file:///android_asset/", consolidatedCNCMessageContent, "text/html", "utf-8", null);
                        cncPaymentResultMessageWV.SetWebViewClient(new CustomWebViewClient(this));
                    }
                }
                else
                {
                    // Content loading is started without waiting for it. The instruction web views
                    // and the company name used in the address fill in when the call completes,
                    // which may be after the address below has already been built.
                    getContentData();


                    var consolidatedSecondMessageContent = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + Common.GetStringResource(this, Resource.String.paymentresultWebuysecondmessage);
                    lanraNiaFirstPaymentResultMessageWebView.LoadDataWithBaseURL("file:///android_asset/", consolidatedSecondMessageContent, "text/html", "utf-8", null);
                    lanraNiaFirstPaymentResultMessageWebView.SetWebViewClient(new CustomWebViewClient(this));
                    // Order type value 2 is logged as the drop-off purchase event; every other
                    // LanraNia type is logged as a standard LanraNia purchase.
                    if (2 == paymentDetails.OrderType)
                        AnalyticsHelper.GetInstance(this).LogEventEcommercePurchaseLanraNiaDropnGo(paymentDetails.WebOrderNumber);
                    else
                        AnalyticsHelper.GetInstance(this).LogEventEcommercePurchaseLanraNia(paymentDetails.WebOrderNumber);


                    #region AU section

                    // The country sections test CountryCode independently, and each writes the
                    // address and order-number views for its own country. A code that matches none
                    // leaves those views as laid out.
                    if (IxtaLialication.Current.CountryCode == "AU")
                    {
                        // AU shows no send-in address. It gets the order number link and a
                        // return-instructions link instead.
                        lanraNiaAddress.Visibility = ViewStates.Gone;

                        string message = Common.GetStringResource(this, Resource.String.ordernumbercolon) + " " + paymentDetails.WebOrderNumber.ToString();
                        ClickableSpanText clickableSpanText1 = new ClickableSpanText(this, IxtaLialication.Current.CheckoutData.UserId, IxtaLialication.Current.CheckoutData.OrderType, paymentDetails.WebOrderNumber);
                        SpannableString ss = new SpannableString(message);
                        // The link on the order number begins at a fixed offset of 13 characters
                        // into the "order number:" text.
                        var startIndex = 13;
                        ss.SetSpan(clickableSpanText1, startIndex, message.Length, SpanTypes.ExclusiveExclusive);
                        weborderNumberLanraniaTextView.SetText(ss, TextView.BufferType.Normal);
                        weborderNumberLanraniaTextView.MovementMethod = LinkMovementMethod.Instance;
                        weborderNumberLanraniaTextView.ClearFocus();

                        var msg1 = Common.GetStringResource(this, Resource.String.pleasevisit);
                        var msg2 = Common.GetStringResource(this, Resource.String.here);
                        var msg3 = Common.GetStringResource(this, Resource.String.forreturninstructions);

                        var linkText = msg1 + " " + msg2 + " " + msg3;
                        ClickableRetunLinkSpanText clickableSpanText = new ClickableRetunLinkSpanText(this);
                        SpannableString span = new SpannableString(linkText);
                        var index1Start = msg1.Length;
                        // The end of the "here" link is the length of msg1 plus the length of
                        // msg2, plus one for the joining space.
                        var index2Start = index1Start + msg2.Length + 1;
                        // The start is startIndex, 13, reused from the order-number text. With a
                        // 12-character msg1 and a 4-character msg2, index2Start is 12 + 4 + 1 =
                        // 17, so the range 13 to 17 covers exactly msg2 after its space.
                        span.SetSpan(clickableSpanText, startIndex, index2Start, SpanTypes.ExclusiveExclusive);
                        returnLinkTxt.SetText(span, TextView.BufferType.Normal);
                        returnLinkTxt.MovementMethod = LinkMovementMethod.Instance;
                        returnLinkTxt.ClearFocus();
                    }

                    #endregion

                    #region UK section

                    // UK shows the shipping options panel, a send-in address, the order number
                    // link, and the downloaded carrier logos with their insured amounts.
                    if (IxtaLialication.Current.CountryCode == "UK")
                    {
                        txtShippingOptions.Visibility = ViewStates.Visible;
                        lanraNiaUKLinearLayout.Visibility = ViewStates.Visible;


                        // The store address fetched at startup is used only when all five parts
                        // are non-empty. Otherwise the fixed address resource is shown.
                        if (!string.IsNullOrEmpty(dynamicAddressLine1Text) && !string.IsNullOrEmpty(dynamicAddressLine2Text) && !string.IsNullOrEmpty(dynamicAddressCountryText) && !string.IsNullOrEmpty(dynamicAddressCityText) && !string.IsNullOrEmpty(dynamicAddressPostcodeText))
                        {
                            // Lines are joined in this order: company name, line 1, line 2,
                            // country, city, postcode. The company name comes from content and may
                            // not have loaded yet.
                            dynamicAddressText = addressCompanyName + "\n" + dynamicAddressLine1Text + "\n" + dynamicAddressLine2Text + "\n" + dynamicAddressCountryText + "\n" + dynamicAddressCityText + "\n" + dynamicAddressPostcodeText;
                            lanraNiaAddress.SetText(dynamicAddressText, TextView.BufferType.Normal);

                        }
                        else
                        {
                            lanraNiaAddress.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.webuyaddress)), TextView.BufferType.Normal);
                        }
                        // The order number link here starts at a fixed offset of 13, the same as
                        // in the AU section.
                        string message3 = Common.GetStringResource(this, Resource.String.ordernumbercolon) + " " + paymentDetails.WebOrderNumber.ToString();
                        ClickableSpanText clickableSpanText2 = new ClickableSpanText(this, IxtaLialication.Current.CheckoutData.UserId, IxtaLialication.Current.CheckoutData.OrderType, paymentDetails.WebOrderNumber);
                        SpannableString span2 = new SpannableString(message3);
                        var index1Start2 = 13;
                        span2.SetSpan(clickableSpanText2, index1Start2, message3.Length, SpanTypes.ExclusiveExclusive);
                        weborderNumberLanraniaTextView.SetText(span2, TextView.BufferType.Normal);
                        weborderNumberLanraniaTextView.MovementMethod = LinkMovementMethod.Instance;
                        weborderNumberLanraniaTextView.ClearFocus();

                        // Each shipping option pairs an image view with a logo URL and a web page
                        // that opens on tap. The Royal Mail page falls back to a fixed URL when
                        // the setting is empty.
                        var shippingOptions = new List<LanraniaCheckoutImage>{
                                new LanraniaCheckoutImage
                                {
                                    ServiceType = "RoyalMail",
                                    ImageUrl = "https://uk.static.retailer.example/images/logos/royal-mail-logo.png",
                                    NavigationUrl= string.IsNullOrEmpty(IxtaLialication.Current.AppSettings.RoyalMailUrl)
                                    ? "https://www.royalmail.com/track-my-return/create/1726" : IxtaLialication.Current.AppSettings.RoyalMailUrl,
                                    ImageView = imgRoyalMail
                                },
                                new LanraniaCheckoutImage
                                {
                                    ServiceType = "CollectPlus",
                                    ImageUrl = "https://uk.static.retailer.example/images/interface/uk_CollectPlus.png",
                                    NavigationUrl = "https://www.collectplus.co.uk/returns/new/lanrania",
                                    ImageView = imgCollectPlus
                                }
                        };
                        // Downloads both logos and wires each image to its navigation page.
                        DownloadAndAttachImages(shippingOptions);
                        // SetInsuredAmt is async void and not awaited, so the insured amounts
                        // appear whenever the settings request finishes.
                        SetInsuredAmt();
                    }

                    #endregion

                    #region ES-IC section
                    // ES and IC hide the shipping panel and show the order number inside the
                    // send-in address text.
                    if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC")
                    {
                        txtShippingOptions.Visibility = ViewStates.Gone;
                        lanraNiaUKLinearLayout.Visibility = ViewStates.Gone;

                        ClickableSpanText clickableSpanText2 = new ClickableSpanText(this, IxtaLialication.Current.CheckoutData.UserId, IxtaLialication.Current.CheckoutData.OrderType, paymentDetails.WebOrderNumber);
                        // Joining the result of Html.FromHtml to a string keeps only its plain
                        // text, so the second address line shows without HTML styling.
                        string message1 = Common.GetStringResource(this, Resource.String.lanraNiaAddressLine1) + "[" + paymentDetails.WebOrderNumber.ToString() + "]\n" + Html.FromHtml(Common.GetStringResource(this, Resource.String.lanraNiaAddressLine2));

                        SpannableString span1 = new SpannableString(message1);

                        // The order-number link starts one character after the address line label,
                        // past the "[", and its length equals the number of digits in the order
                        // number. For example, a 10-character label and order 123456 give the
                        // range 11 to 17.
                        var index1Start = Common.GetStringResource(this, Resource.String.lanraNiaAddressLine1).Length + 1;
                        var index2Start = index1Start + paymentDetails.WebOrderNumber.ToString().Length;
                        span1.SetSpan(clickableSpanText2, index1Start, index2Start, SpanTypes.ExclusiveExclusive);

                        if (!string.IsNullOrEmpty(dynamicAddressLine1Text) && !string.IsNullOrEmpty(dynamicAddressLine2Text) && !string.IsNullOrEmpty(dynamicAddressCountryText) && !string.IsNullOrEmpty(dynamicAddressCityText) && !string.IsNullOrEmpty(dynamicAddressPostcodeText))
                        {
                            dynamicAddressText = addressCompanyName + "\n" + dynamicAddressLine1Text + "\n" + dynamicAddressLine2Text + "\n" + dynamicAddressCountryText + "\n" + dynamicAddressCityText + "\n" + dynamicAddressPostcodeText;
                            lanraNiaAddress.SetText(dynamicAddressText, TextView.BufferType.Normal);
                        }
                        else
                        {
                            lanraNiaAddress.SetText(span1, TextView.BufferType.Normal);
                        }

                        // LinkMovementMethod makes the spans clickable, and a transparent
                        // highlight hides the tap flash.
                        lanraNiaAddress.MovementMethod = LinkMovementMethod.Instance;
                        lanraNiaAddress.SetHighlightColor(Android.Graphics.Color.Transparent);
                        if (!string.IsNullOrEmpty(dynamicAddressLine1Text) && !string.IsNullOrEmpty(dynamicAddressLine2Text) && !string.IsNullOrEmpty(dynamicAddressCountryText) && !string.IsNullOrEmpty(dynamicAddressCityText) && !string.IsNullOrEmpty(dynamicAddressPostcodeText))
                        {
                            dynamicAddressText = addressCompanyName + "\n" + dynamicAddressLine1Text + "\n" + dynamicAddressLine2Text + "\n" + dynamicAddressCountryText + "\n" + dynamicAddressCityText + "\n" + dynamicAddressPostcodeText;
                            lanraNiaAddress.SetText(dynamicAddressText, TextView.BufferType.Normal);
                        }
                        else
                        {
                            lanraNiaAddress.SetText(span1, TextView.BufferType.Normal);
                            lanraNiaAddress.MovementMethod = LinkMovementMethod.Instance;
                            lanraNiaAddress.SetHighlightColor(Android.Graphics.Color.Transparent);
                        }
                        // The order number link in weborderNumberLanraniaTextView starts at
                        // msg2.Length, right after the label. For example, a 13-character label
                        // puts the span on the space and the digits that follow it.
                        string message3 = Common.GetStringResource(this, Resource.String.ordernumbercolon) + " " + paymentDetails.WebOrderNumber.ToString();

                        var msg2 = Common.GetStringResource(this, Resource.String.ordernumbercolon);

                        SpannableString span3 = new SpannableString(message3);
                        var ind1 = msg2.Length;
                        // A span set on a SpannableString after SetText does not change what is
                        // already displayed, because the TextView holds its own copy.
                        span3.SetSpan(message3, ind1, message3.Length, SpanTypes.ExclusiveExclusive);
                        weborderNumberLanraniaTextView.SetText(span3, TextView.BufferType.Normal);
                        weborderNumberLanraniaTextView.MovementMethod = LinkMovementMethod.Instance;
                        weborderNumberLanraniaTextView.SetHighlightColor(Android.Graphics.Color.Transparent);
                        span3.SetSpan(clickableSpanText2, ind1, message3.Length, SpanTypes.ExclusiveExclusive);
                    }

                    #endregion

                    #region PT section

                    // PT hides the shipping panel, shows either the dynamic address or the fixed
                    // PT address, and links the order number from a fixed offset of 18.
                    if (IxtaLialication.Current.CountryCode == "PT")
                    {
                        txtShippingOptions.Visibility = ViewStates.Gone;
                        lanraNiaUKLinearLayout.Visibility = ViewStates.Gone;

                        if (!string.IsNullOrEmpty(dynamicAddressLine1Text) && !string.IsNullOrEmpty(dynamicAddressLine2Text) && !string.IsNullOrEmpty(dynamicAddressCountryText) && !string.IsNullOrEmpty(dynamicAddressCityText) && !string.IsNullOrEmpty(dynamicAddressPostcodeText))
                        {
                            dynamicAddressText = addressCompanyName + "\n" + dynamicAddressLine1Text + "\n" + dynamicAddressLine2Text + "\n" + dynamicAddressCountryText + "\n" + dynamicAddressCityText + "\n" + dynamicAddressPostcodeText;
                            lanraNiaAddress.SetText(dynamicAddressText, TextView.BufferType.Normal);
                        }
                        else
                        {
                            lanraNiaAddress.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.lanraNiaAddress)), TextView.BufferType.Normal);
                        }
                        ClickableSpanText clickableSpanText2 = new ClickableSpanText(this, IxtaLialication.Current.CheckoutData.UserId, IxtaLialication.Current.CheckoutData.OrderType, paymentDetails.WebOrderNumber);
                        string message = Common.GetStringResource(this, Resource.String.ordernumbercolon) + " " + paymentDetails.WebOrderNumber.ToString();
                        SpannableString span = new SpannableString(message);
                        var index1Start = 18;
                        span.SetSpan(clickableSpanText2, index1Start, message.Length, SpanTypes.ExclusiveExclusive);
                        weborderNumberLanraniaTextView.SetText(span, TextView.BufferType.Normal);
                        weborderNumberLanraniaTextView.MovementMethod = LinkMovementMethod.Instance;
                        weborderNumberLanraniaTextView.SetHighlightColor(Android.Graphics.Color.Transparent);
                        span.SetSpan(clickableSpanText2, index1Start, message.Length, SpanTypes.ExclusiveExclusive);
                    }
                    #endregion

                    #region IE section

                    // IE shows the shipping panel and the IE carrier panel, puts the order number
                    // into the address template, links the order number from offset 18 and loads
                    // the insured amounts.
                    if (IxtaLialication.Current.CountryCode == "IE")
                    {
                        txtShippingOptions.Visibility = ViewStates.Visible;
                        lanraNiaIELinearLayout.Visibility = ViewStates.Visible;

                        string temp = Common.GetStringResource(this, Resource.String.lanraNiaAddressLine);
                        // "[X]" in the address resource is replaced with the order number in
                        // brackets, for example "[123456]".
                        temp = temp.Replace("[X]", "[" + paymentDetails.WebOrderNumber.ToString() + "]");



                        if (!string.IsNullOrEmpty(dynamicAddressLine1Text) && !string.IsNullOrEmpty(dynamicAddressLine2Text) && !string.IsNullOrEmpty(dynamicAddressCountryText) && !string.IsNullOrEmpty(dynamicAddressCityText) && !string.IsNullOrEmpty(dynamicAddressPostcodeText))
                        {
                            dynamicAddressText = addressCompanyName + "\n" + dynamicAddressLine1Text + "\n" + dynamicAddressLine2Text + "\n" + dynamicAddressCountryText + "\n" + dynamicAddressCityText + "\n" + dynamicAddressPostcodeText;
                            lanraNiaAddress.SetText(dynamicAddressText, TextView.BufferType.Normal);
                        }
                        else
                        {
                            // The fixed IE address is the template with the bracketed order
                            // number, rendered through Html.FromHtml.
                            lanraNiaAddress.SetText(Html.FromHtml(temp), TextView.BufferType.Normal);
                        }

                        string msg = Common.GetStringResource(this, Resource.String.ordernumbercolon) + " " + paymentDetails.WebOrderNumber.ToString();

                        ClickableSpanText clickableSpanText2 = new ClickableSpanText(this, IxtaLialication.Current.CheckoutData.UserId, IxtaLialication.Current.CheckoutData.OrderType, paymentDetails.WebOrderNumber);
                        SpannableString span = new SpannableString(msg);
                        var index1Start = 18;
                        span.SetSpan(clickableSpanText2, index1Start, msg.Length, SpanTypes.ExclusiveExclusive);
                        weborderNumberLanraniaTextView.SetText(span, TextView.BufferType.Normal);
                        weborderNumberLanraniaTextView.MovementMethod = LinkMovementMethod.Instance;
                        weborderNumberLanraniaTextView.ClearFocus();

                        // The IE carrier logo comes from a bundled drawable, not from a download
                        // as in the UK section.
                        imgAnPost.SetImageResource(Resource.Drawable.aipost_logo);

                        //show insured amounts
                        SetInsuredAmt();
                    }

                    #endregion

                    #region PL section
                    // PL hides every carrier panel and builds the address the same way as ES and
                    // IC, with the order number in brackets after the first address label.
                    if (IxtaLialication.Current.CountryCode == "PL")
                    {
                        txtShippingOptions.Visibility = ViewStates.Gone;
                        lanraNiaUKLinearLayout.Visibility = ViewStates.Gone;
                        lanraNiaIELinearLayout.Visibility = ViewStates.Gone;
                        ClickableSpanText clickableSpanText2 = new ClickableSpanText(this, IxtaLialication.Current.CheckoutData.UserId, IxtaLialication.Current.CheckoutData.OrderType, paymentDetails.WebOrderNumber);
                        string message1 = Common.GetStringResource(this, Resource.String.lanraNiaAddressLine1) + "[" + paymentDetails.WebOrderNumber.ToString() + "]\n" + Html.FromHtml((Common.GetStringResource(this, Resource.String.lanraNiaAddressLine)));
                        SpannableString span1 = new SpannableString(message1);
                        // Example: a 10-character first label and order 123456 put the opening
                        // bracket at index 10 and the span start at 11.
                        var index1Start = Common.GetStringResource(this, Resource.String.lanraNiaAddressLine1).Length + 1;
                        // The link range ends 40 characters before the end of the text, so it
                        // covers the bracketed order number and leaves out the trailing address
                        // text.
                        span1.SetSpan(clickableSpanText2, index1Start, message1.Length - 40, SpanTypes.ExclusiveExclusive);

                        if (!string.IsNullOrEmpty(dynamicAddressLine1Text) && !string.IsNullOrEmpty(dynamicAddressLine2Text) && !string.IsNullOrEmpty(dynamicAddressCountryText) && !string.IsNullOrEmpty(dynamicAddressCityText) && !string.IsNullOrEmpty(dynamicAddressPostcodeText))
                        {
                            dynamicAddressText = addressCompanyName + "\n" + dynamicAddressLine1Text + "\n" + dynamicAddressLine2Text + "\n" + dynamicAddressCountryText + "\n" + dynamicAddressCityText + "\n" + dynamicAddressPostcodeText;
                            lanraNiaAddress.SetText(dynamicAddressText, TextView.BufferType.Normal);
                        }
                        else
                        {
                            lanraNiaAddress.SetText(span1, TextView.BufferType.Normal);
                        }
                        lanraNiaAddress.MovementMethod = LinkMovementMethod.Instance;
                        lanraNiaAddress.SetHighlightColor(Android.Graphics.Color.Transparent);
                        span1.SetSpan(clickableSpanText2, index1Start, message1.Length - 41, SpanTypes.ExclusiveExclusive);
                        string msg = Common.GetStringResource(this, Resource.String.ordernumbercolon) + " " + paymentDetails.WebOrderNumber.ToString();
                        SpannableString span = new SpannableString(msg);
                        // The order number link in weborderNumberLanraniaTextView starts at a
                        // fixed offset of 17.
                        var index1Start1 = 17;
                        span.SetSpan(clickableSpanText2, index1Start1, msg.Length, SpanTypes.ExclusiveExclusive);
                        weborderNumberLanraniaTextView.SetText(span, TextView.BufferType.Normal);
                        weborderNumberLanraniaTextView.MovementMethod = LinkMovementMethod.Instance;
                        weborderNumberLanraniaTextView.SetHighlightColor(Android.Graphics.Color.Transparent);
                        span.SetSpan(clickableSpanText2, index1Start1, msg.Length, SpanTypes.ExclusiveExclusive);
                    }
                    #endregion
                }

            }
            else
            {
                // A failed payment only switches layouts here; DisplayPaymentData below writes the
                // failure wording.
                SetLayoutVisiblity();
            }

            // For DropOff orders the send-in address is replaced by the chosen store's address.
            // Empty parts are skipped, and every part except the postcode ends with a newline.
            if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.DropOff)
            {
                // DropOff replaces the carrier panels and the shipping text with the chosen
                // store's address and a more-info link.
                lanraNiaUKLinearLayout.Visibility = ViewStates.Gone;
                lanraNiaIELinearLayout.Visibility = ViewStates.Gone;
                // The return link becomes plain text here, replacing any span the AU section set.
                returnLinkTxt.Text = Common.GetStringResource(this, Resource.String.yourGoodsWillReachUsOn);
                StringBuilder sb = new StringBuilder();
                // storeDetails and its Store must be present for DropOff orders, because they are
                // used here without a null check.
                if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.storeDetails.Store.StoreName))
                {
                    sb.Append(IxtaLialication.Current.CheckoutData.storeDetails.Store.StoreName + "\n");
                }
                if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.storeDetails.Store.AddressLine1))
                {
                    sb.Append(IxtaLialication.Current.CheckoutData.storeDetails.Store.AddressLine1 + "\n");
                }
                if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.storeDetails.Store.AddressLine2))
                {
                    sb.Append(IxtaLialication.Current.CheckoutData.storeDetails.Store.AddressLine2 + "\n");
                }
                if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.storeDetails.Store.City))
                {
                    sb.Append(IxtaLialication.Current.CheckoutData.storeDetails.Store.City + "\n");
                }
                if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.storeDetails.Store.County))
                {
                    sb.Append(IxtaLialication.Current.CheckoutData.storeDetails.Store.County + "\n");
                }
                if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.storeDetails.Store.Postcode))
                {
                    sb.Append(IxtaLialication.Current.CheckoutData.storeDetails.Store.Postcode);
                }
                lanraNiaAddress.Text = sb.ToString();
                lanraNiaMoreInfoText.Visibility = ViewStates.Visible;
                txtShippingOptions.Visibility = ViewStates.Gone;
                lanraNiaMoreInfoText.Text = Common.GetStringResource(this, Resource.String.LanraNia_MoreInfo);
            }

            // Runs for success and failure alike, after the per-type content, and needs
            // paymentDetails to be non-null.
            DisplayPaymentData();
        }
        /// <summary>
        /// Fetches five content keys in one request and fills the instruction web views and the
        /// company name. ShowResults starts it without waiting. Any exception, including a timeout
        /// or network error, is caught and ignored, and the instruction views then stay empty.
        /// </summary>
        private async Task getContentData()
        {
            // Writes the dynamic-address setting and the branch id to the Android log at error
            // level, under a fixed tag.
            Log.Error("posloginsettingsiswebuyaddressdynamic", "iswebuyaddressdynamic" + IxtaLialication.Current.AppSettings.iswebuyaddressdynamic.ToString() + "\branchid" + IxtaLialication.Current.AppSettings.webuyaddressbranchid.ToString());

            // The four label keys and the company name key. A key must match the server's
            // contentKey exactly to be used below.
            var contentkeylist = new List<string>();
            contentkeylist.Add("lanrania/shipping-label/royal-mail-additional-detail-weight");
            contentkeylist.Add("lanrania/shipping-label/royal-mail-additional-detail-dimensions");
            contentkeylist.Add("lanrania/shipping-label/royal-mail-process-steps");
            contentkeylist.Add("lanrania/shipping-label/collect-plus-process-steps");
            contentkeylist.Add("company/name");

            try
            {
                // 5 is passed as the platform identifier, the same value used for the post-login
                // settings request.
                List<RalriLin.EntitiesV1.Content.Content> objContent = await ContentRepository.GetContent(contentkeylist, 5);
                if (objContent != null)
                {
                    // Each content key is matched exactly; keys the server does not return leave
                    // their field null, and the matching web view is then left unloaded.
                    for (int i = 0; i < objContent.Count; i++)
                    {
                        if (objContent[i].contentKey.Equals("lanrania/shipping-label/royal-mail-additional-detail-weight"))
                        {
                            // Each content value is turned into text with ToString, so a null
                            // content value throws. The catch blocks below then swallow it, and
                            // the remaining keys go unread.
                            royalmailWeightDetailText = objContent[i].content.ToString();
                        }
                        if (objContent[i].contentKey.Equals("lanrania/shipping-label/royal-mail-additional-detail-dimensions"))
                        {
                            royalmailDimensionText = objContent[i].content.ToString();
                        }
                        if (objContent[i].contentKey.Equals("lanrania/shipping-label/royal-mail-process-steps"))
                        {
                            royalmailProcessStepsText = objContent[i].content.ToString();
                        }
                        if (objContent[i].contentKey.Equals("lanrania/shipping-label/collect-plus-process-steps"))
                        {
                            collectPlusStepsText = objContent[i].content.ToString();
                        }
                        if (objContent[i].contentKey.Equals("company/name"))
                        {
                            addressCompanyName = objContent[i].content.ToString();
                        }
                    }

                    // Only the process-step texts are loaded into web views here, and each only
                    // when its key came back.
                    if (royalmailProcessStepsText != null)
                    {
                        var royalMailProcessStepsMessageContent = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + royalmailProcessStepsText;
                        royalMailInstructionWebview.LoadDataWithBaseURL("file:///android_asset/", royalMailProcessStepsMessageContent, "text/html", "utf-8", null);
                        royalMailInstructionWebview.SetWebViewClient(new CustomWebViewClient(this));
                    }

                    if (collectPlusStepsText != null)
                    {
                        var collectPlusMessageContent = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + collectPlusStepsText;
                        collectPlusInstructionWebView.LoadDataWithBaseURL("file:///android_asset/", collectPlusMessageContent, "text/html", "utf-8", null);
                        collectPlusInstructionWebView.SetWebViewClient(new CustomWebViewClient(this));
                    }
                }
            }
            catch (TimeoutException)
            {
            }
            catch (WebException)
            {
            }
            catch (ApplicationException)
            {
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Fetches post-login settings for the stored member and writes the insured amounts for the
        /// current country. It is async void, so callers cannot wait for it, and any exception is
        /// caught and ignored at the end.
        /// </summary>
        private async void SetInsuredAmt()
        {
            try
            {
                PostLoginSettings settingsRoot = null;

                // The stored member is read from encrypted preferences. If there is no stored
                // member, no insured amounts are requested.
                var member = JsonConvert.DeserializeObject<Member>(PreferenceHelper.With(this.ApplicationContext).GetDecryptedString("userDataSerialized", ""));

                if (member != null)
                {
                    // The request carries the member id, the platform value, the installed app's
                    // version code read from the package manager, and the app environment.
                    PostLoginSettingParams settingsParam = new PostLoginSettingParams
                    {
                        UserId = member.MemberId,
                        PlatformId = 5,
                        AppVersion = PackageManager.GetPackageInfo(PackageName, 0).VersionCode,
                        AppEnvironment = Common.GetAppEnvironment()
                    };

                    // The task result is cast to PostLoginSettings. A null result leaves every
                    // insured text untouched.
                    settingsRoot = (PostLoginSettings)await UserSession.PerformTask("GetPostLoginSettings", settingsParam, this);

                    // Only UK and IE show insured amounts: UK shows Royal Mail and Collect+, IE
                    // shows An Post.
                    if (IxtaLialication.Current.CountryCode == "UK" && settingsRoot != null)
                    {
                        royalMailInsuredUptoText.Visibility = ViewStates.Visible;

                        var royalMailAmt = settingsRoot.royalMailInsuredAmt.AsString();

                        // The label resource, a single space character and the amount text are
                        // joined into one line.
                        royalMailInsuredUptoText.SetText(Common.GetStringResource(this, Resource.String.insuredupto) + ' ' + royalMailAmt, TextView.BufferType.Normal);


                        var collectPlusAmt = settingsRoot.collectPlusInsuredAmt.AsString();

                        collectPlusInsuredUptoText.SetText(Common.GetStringResource(this, Resource.String.insuredupto) + ' ' + collectPlusAmt, TextView.BufferType.Normal);

                    }
                    else if (IxtaLialication.Current.CountryCode == "IE" && settingsRoot != null)
                    {
                        // IE fills only anPostInsuredUptoText, and the visibility of that text is
                        // left as laid out.
                        var anPostAmt = settingsRoot.anPostInsuredAmt.AsString();

                        anPostInsuredUptoText.SetText(Common.GetStringResource(this, Resource.String.insuredupto) + ' ' + anPostAmt, TextView.BufferType.Normal);
                    }
                }
            }
            catch(Exception)
            {
            }
            
        }
            /// <summary>
            /// Every country code maps to "EUR" except "IN", which maps to "INR".
            /// </summary>
            public string GetCurrencySymbol(string getCountry)
        {
            switch (getCountry)
            {
                case "UK":
                    return "EUR";

                case "IN":
                    return "INR";

                case "IE":
                    return "EUR";

                case "AU":
                    return "EUR";

                default:
                    return "EUR";

            }
        }
        /// <summary>
        /// Writes the order number link and the failure wording. It runs last in ShowResults, after
        /// the per-country sections.
        /// </summary>
        private void DisplayPaymentData()
        {

            // A zero order number means no order was created, so no clickable order link is shown
            // and OrderProcessed stays unchanged.
            if (paymentDetails.WebOrderNumber > 0)
            {
                string message = Common.GetStringResource(this, Resource.String.ordernumbercolon) + " " + paymentDetails.WebOrderNumber.ToString();
                // Marks the checkout as processed once an order number exists; back and
                // continue-shopping reset this to false.
                IxtaLialication.Current.CheckoutData.OrderProcessed = true;
                ClickableSpanText clickableSpanText = new ClickableSpanText(this, IxtaLialication.Current.CheckoutData.UserId, IxtaLialication.Current.CheckoutData.OrderType, paymentDetails.WebOrderNumber);
                SpannableString ss = new SpannableString(message);

                // The clickable part of the order number starts after the "order number:" label,
                // whose length differs per locale: for ES, IC, MX and NL it is the label length
                // plus one for the space, otherwise a fixed offset per country code (18, 17 or
                // 13). For example, a 13-character label followed by a space puts order 123456 at
                // index 14.
                int startIndex = (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC" || IxtaLialication.Current.CountryCode == "MX" || IxtaLialication.Current.CountryCode == "NL") ? Common.GetStringResource(this, Resource.String.ordernumbercolon).Length + 1 : IxtaLialication.Current.CountryCode == "IE" || IxtaLialication.Current.CountryCode == "IN" ? 18 : IxtaLialication.Current.CountryCode == "PT" ? 17 : IxtaLialication.Current.CountryCode == "PL" ? 17 : 13;

                // The span runs from startIndex to the end of the message, so only the digits are
                // clickable when the offset matches the label length plus its space.
                ss.SetSpan(clickableSpanText, startIndex, message.Length, SpanTypes.ExclusiveExclusive);
                weborderNumberTextView.SetText(ss, TextView.BufferType.Normal);
                weborderNumberTextView.MovementMethod = LinkMovementMethod.Instance;
                weborderNumberTextView.SetHighlightColor(Android.Graphics.Color.Transparent);
                ss.SetSpan(clickableSpanText, startIndex, message.Length, SpanTypes.ExclusiveExclusive);
            }

            // A failure turns the continue button into pay again, recolours the heading and hides
            // the thank-you line.
            if (paymentDetails.PaymentSuccess == false)
            {
                btnContinueShopping.Text = Common.GetStringResource(this, Resource.String.payagain);
                weborderPlacedTextView.Text = Common.GetStringResource(this, Resource.String.paymentresultfailed);
                weborderPlacedTextView.SetTextColor(Color.ParseColor("#D0021B"));// Theme_JaltenorRedColor
                txtThankYou.Visibility = ViewStates.Gone;
                // The pending check reads WeSellData, so a failed result needs WeSellData to be
                // present.
                if (IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus == ThirdPartyPaymentStatus.Pending)
                {
                    // Pending uses its own icon and writes into txtPaymentReferenceText instead of
                    // replacing the order number line.
                    imgResult.SetImageResource(Resource.Drawable.progress_moneypending_icon);
                    // A payment reference, when present, replaces the error text with the "with
                    // reference" message followed by the reference.
                    if (!string.IsNullOrEmpty(paymentDetails.PaymentReference))
                    {
                        // No separator is added. A reference of "ABC123" gives the resource text
                        // followed directly by ABC123.
                        paymentDetails.ErrorMessage = Common.GetStringResource(this, Resource.String.paymentresultwithreference) + paymentDetails.PaymentReference;
                    }
                    txtPaymentReferenceText.SetText(paymentDetails.ErrorMessage, TextView.BufferType.Normal);
                }
                else
                {
                    imgResult.SetImageResource(Resource.Drawable.progress_error_icon);
                    // For non-pending failures, the error message replaces the clickable order
                    // number written above.
                    weborderNumberTextView.SetText(paymentDetails.ErrorMessage, TextView.BufferType.Normal);
                }
            }

            // The continue button is shown for every result; on success its text stays as laid
            // out.
            btnContinueShopping.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// The dialog is created once and reused; it cannot be cancelled by the user.
        /// </summary>
        private void ShowProgressDialog()
        {
            if (progressDialog == null)
            {
                progressDialog = new ProgressDialog(this);
            }

            // A spinner with a fixed message. Because the dialog is not cancelable, the back
            // button cannot dismiss it.
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.storegeneratingorder));
            progressDialog.SetCancelable(false);
            progressDialog.Show();
        }
        /// <summary>
        /// Has no null check, so it may only run after ShowProgressDialog has created the dialog.
        /// </summary>
        private void HideProgressDialog()
        {
            progressDialog.Hide();
        }
        /// <summary>
        /// Shows the result layout for the order type; for LanraNia orders the page is scrolled back
        /// to the top.
        /// </summary>
        private void SetLayoutVisiblity()
        {
            // The error layout is hidden first, so results drawn after an earlier error replace
            // it.
            errorLayout.Visibility = ViewStates.Gone;
            LinearLayout.Visibility = ViewStates.Visible;
            mainLinearLayout.Visibility = ViewStates.Visible;
            if (paymentDetails.OrderType == (int)EnumOrderType.WeSell)
            {
                weSellLinearLayout.Visibility = ViewStates.Visible;
                lanraNiaLinearLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                lanraNiaLinearLayout.Visibility = ViewStates.Visible;
                weSellLinearLayout.Visibility = ViewStates.Gone;
                svPageScroll.SmoothScrollTo(0, 0);
            }

        }

        public async Task<bool> CheckNetworkConnection()
        {
            // Returns true when connected, and the caller then shows its own message.
            if (await Common.IsConnectedToInternet())
                return true;
            else
            {
                if (progressDialog != null)
                    progressDialog.Hide();
                // Shows the error layout with the network title, so callers only add their own
                // message when this returns true.
                ShowError(Common.GetStringResource(this, Resource.String.networkError), "", Common.GetStringResource(this, Resource.String.errorNetworkFailTitle));

                return false;
            }
        }
        /// <summary>
        /// Turns the screen into the error view, with errorSubTitile as the description and, when
        /// given, title as the heading. The voucher message is recognised by exact text comparison
        /// with its string resource.
        /// </summary>
        private void ShowError(string errorSubTitile, string actualException = "", string title = "")
        {
            // The voucher error message is the only one given a tap target, covering characters 47
            // to 57 of the message, which opens the voucher action.
            if (errorSubTitile == Common.GetStringResource(this, Resource.String.voucherErrorMessage))
            {
                var spanned = new SpannableString(errorSubTitile);
                AddVoucherClickableSpan addVoucherClickableSpan = new AddVoucherClickableSpan(this);
                spanned.SetSpan(addVoucherClickableSpan, 47, 57, SpanTypes.ExclusiveExclusive);
                tvErrorDescription.SetText(spanned, TextView.BufferType.Normal);
                tvErrorDescription.MovementMethod = LinkMovementMethod.Instance;
                tvErrorDescription.SetHighlightColor(Color.Transparent);
            }
            else
            {
                tvErrorDescription.Text = errorSubTitile;
            }

            // The error layout is shown and the result sections drawn earlier are hidden in the
            // same pass.
            errorLayout.Visibility = ViewStates.Visible;
            mainLinearLayout.Visibility = ViewStates.Gone;
            weSellLinearLayout.Visibility = ViewStates.Gone;
            lanraNiaLinearLayout.Visibility = ViewStates.Gone;
            lanraNiaUKLinearLayout.Visibility = ViewStates.Gone;
            LinearLayout.Visibility = ViewStates.Gone;
            // Without a title, the heading keeps its current text. Only CheckNetworkConnection
            // passes one.
            if (!string.IsNullOrEmpty(title))
            {
                tvErrorHeading.Text = title;
            }

        }

        /// <summary>
        /// Each image opens its navigation URL on tap. The shared Picasso callback is pointed at
        /// the current image view before each load.
        /// </summary>
        private void DownloadAndAttachImages(List<LanraniaCheckoutImage> lanraniaCheckoutImages)
        {
            foreach (var lanraniaCheckoutImage in lanraniaCheckoutImages)
            {
                // Images with an empty navigation URL still load but get no click handler.
                if (!string.IsNullOrEmpty(lanraniaCheckoutImage.NavigationUrl))
                {
                    // The foreach variable is a fresh variable on each pass, so each handler
                    // captures its own entry and opens that entry's URL.
                    lanraniaCheckoutImage.ImageView.Click += (sender, e) =>
                    {
                        var intent = new Intent(Intent.ActionView,
                              Android.Net.Uri.Parse(lanraniaCheckoutImage.NavigationUrl));
                        StartActivity(intent);
                    };
                }
                // The callback object is shared, so it refers to the last image view once the loop
                // ends.
                picassoCallback.imageView = lanraniaCheckoutImage.ImageView;
                ImageLoadHelper.GetInstance().ImageLoad(lanraniaCheckoutImage.ImageUrl, JaltenorEcomPlatformDrawable.zeroir14_banner_earlybird_ph_635x462, JaltenorEcomPlatformDrawable.zeroir14_banner_earlybird_ph_635x462, lanraniaCheckoutImage.ImageView, picassoCallback, 2);
            }
        }
    }
}
