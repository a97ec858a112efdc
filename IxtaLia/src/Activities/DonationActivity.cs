/*
 * Collects an optional charity donation during checkout and records it in the CheckoutData held by
 * IxtaLialication.Current before opening OrderReviewActivity. OnCreate finds the views, creates
 * and wires the error layout and image callback, then awaits the charity list from
 * CheckoutRepository to fill the spinner and reveal the form. A failed load fills the error
 * layout, and its refresh button re-runs the load. Click and selection handlers are attached in
 * OnResume and removed in OnPause. Picking a charity loads its logo and remembers its website for
 * a logo tap, and Continue validates the form before saving the donation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities.Content;
using Java.Interop;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using Square.Picasso;
using IxtaLia.Activities.Checkout;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Add;
using RalriLin.RepositoriesV1;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Activity = Android.App.Activity;
using File = Java.IO.File;
using InputFilter = IxtaLia.Helpers.InputFilter;
using Uri = Android.Net.Uri;
using ImageLoadHelper = IxtaLia.Helpers.ImageLoadHelper;

namespace IxtaLia.Activities
{
    [Activity(Label = "", Theme = "@style/MyTheme.Basket", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]

    public class DonationActivity : BaseActivity
    {
        TextView amountValue;
        TextView mainToolbarTitleTextView;
        LinearLayout actualLinearLayout;
        ProgressBar progressBar;
        TextView txtLearn;
        ImageView imgCharityImage;
        ImageView imgGiftAid;
        CheckBox chkGiftAid;
        CheckBox chkAgree;
        Button btnNext;
        Button btnSkip;
        EditText txtDonateAmount;
        /// <summary>
        /// Hides the charity logo when loading fails; its imageView is assigned in SetupActivity
        /// before any charity can be selected.
        /// </summary>
        DonationPicassoCallback picassoCallback;
        /// <summary>
        /// Charities as returned by the repository; spinnerCharities is built from it in the same
        /// order and carries the ids used to look entries back up here.
        /// </summary>
        List<Charity> charities;
        List<SpinnerValue> spinnerCharities;
        Spinner spCharityName;
        CheckoutData checkoutData;
        /// <summary>
        /// Website of the selected charity, read when the logo is tapped; it is assigned only when
        /// the selected charity has a logo.
        /// </summary>
        string charityWebsite;
        private LinearLayout errorLinearLayout;
        private TextView errorTitleTextView;
        private TextView errorSubTitleTextView;
        private Button errorRefreshBtn;
        private Helpers.ErrorLayout errorLayout;

        protected override int layoutResource => Resource.Layout.donation_layout;

        protected override string screenName
        {
            get { return "Donation screen"; }
        }

        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Continue and Skip write their results into the object read here, not into a
            // per-activity copy.
            checkoutData = IxtaLialication.Current.CheckoutData;

            // Order matters: SetupActivity dereferences the views found by FindControls and fills
            // in the objects created by InitVariables.
            FindControls();
            InitVariables();
            SetupActivity();

            // OnCreate is async void, so this load finishes after OnCreate has returned; the form
            // and the Next button are made visible only when it succeeds.
            await GetCharityOptions();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps one subscription per handler
            // across any number of pause and resume cycles.
            if (spCharityName != null) spCharityName.ItemSelected += OnDonationCharitySelected;
            if (txtLearn != null) txtLearn.Click += OnLearnMoreClicked;
            if (errorRefreshBtn != null) errorRefreshBtn.Click += OnRefreshButtonClick;
            if (btnNext != null) btnNext.Click += OnContinueButtonClick;
            if (btnSkip != null) btnSkip.Click += OnSkipButtonClick;

        }

        protected override void OnPause()
        {
            base.OnPause();
            if (spCharityName != null) spCharityName.ItemSelected -= OnDonationCharitySelected;
            if (txtLearn != null) txtLearn.Click -= OnLearnMoreClicked;
            if (errorRefreshBtn != null) errorRefreshBtn.Click -= OnRefreshButtonClick;
            if (btnNext != null) btnNext.Click -= OnContinueButtonClick;
            if (btnSkip != null) btnSkip.Click -= OnSkipButtonClick;
        }

        void FindControls()
        {
            progressBar = FindViewById<ProgressBar>(Resource.Id.donation_progressBar);
            txtLearn = FindViewById<TextView>(Resource.Id.textView_learnMore);
            spCharityName = FindViewById<Spinner>(Resource.Id.spCharityName);
            imgCharityImage = FindViewById<ImageView>(Resource.Id.imgCharityImage);
            imgGiftAid = FindViewById<ImageView>(Resource.Id.imageView_giftAid);
            btnNext = FindViewById<Button>(Resource.Id.btnNext);
            actualLinearLayout = FindViewById<LinearLayout>(Resource.Id.donate_actual_ll);
            chkGiftAid = FindViewById<CheckBox>(Resource.Id.chkGiftAid);
            chkAgree = FindViewById<CheckBox>(Resource.Id.chkAgree);
            txtDonateAmount = FindViewById<EditText>(Resource.Id.txtDonateAmount);
            txtDonateAmount.SetFilters(new IInputFilter[] { new InputFilter(2) });
            btnSkip = FindViewById<Button>(Resource.Id.btnSkip);
            amountValue = FindViewById<TextView>(Resource.Id.tvCheckoutAmountValue);
            mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.mainToolbarTitleTextView);

            // Outside "UK" the GiftAid checkbox, its logo and the learn-more link are hidden.
            if (IxtaLialication.Current.CountryCode != "UK")
            {
                chkGiftAid.Visibility = ViewStates.Gone;
                imgGiftAid.Visibility = ViewStates.Gone;
                txtLearn.Visibility = ViewStates.Gone;
            }
            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.error_linear_layout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.error_title_text_view);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.error_subtitle_text_view);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.error_refresh_btn);
        }

        void InitVariables()
        {
            errorLayout = new Helpers.ErrorLayout();
            picassoCallback = new DonationPicassoCallback();
        }

        private void SetupActivity()
        {
            mainToolbarTitleTextView.SetText(Common.GetStringResource(this, Resource.String.dispute_form_donate_heading), TextView.BufferType.Normal);
            amountValue.SetText(checkoutData.Basket.TotalCashAmount.AsString(), TextView.BufferType.Normal);
            // errorLayout gets these views so Common.HandlePostErrorState can show the error
            // title, subtitle and refresh area, and can reach the progress bar.
            errorLayout.MainErrorLayout = errorLinearLayout;
            errorLayout.ProgressBar = progressBar;
            errorLayout.ErrorTitle = errorTitleTextView;
            errorLayout.ErrorSubTitle = errorSubTitleTextView;
            picassoCallback.imageView = imgCharityImage;
        }

        void OnDonationCharitySelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The spinner position indexes spinnerCharities, and that entry's id finds the
            // charity; for example, position 2 holding id 17 selects the first charity whose
            // charityId is 17.
            int charityId = spinnerCharities[e.Position].Id;
            string logoImagepath = charities.First(charity => charity.charityId == charityId).logoUrl;
            string website = charities.First(charity => charity.charityId == charityId).url;
            if (!string.IsNullOrEmpty(logoImagepath))
            {
                imgCharityImage.Visibility = ViewStates.Visible;
                string logoUrl = logoImagepath;
                ImageLoadHelper.GetInstance().ImageLoad(logoUrl, Resource.Drawable.default_image, Resource.Drawable.error_image, imgCharityImage, picassoCallback, Priority.MEDIUM);
                charityWebsite = website;
                // Removing before adding leaves exactly one click handler on the logo however
                // often a charity is selected.
                imgCharityImage.Click -= OnCharityImageClicked;
                imgCharityImage.Click += OnCharityImageClicked;
            }
            else
            {
                imgCharityImage.Visibility = ViewStates.Gone;
            }
        }

        void OnCharityImageClicked(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(charityWebsite));
            StartActivity(intent);
        }

        void OnLearnMoreClicked(object sender, System.EventArgs e)
        {
            Intent serverContentIntent = new Intent(this, typeof(GiftAidActivity));
            serverContentIntent.PutExtra("dataContent", ".m.store.example/Buy/giftaid");
            serverContentIntent.PutExtra("contentKey", "donation/giftaid/body");
            serverContentIntent.PutExtra("Title", Common.GetStringResource(this, Resource.String.giftAid));

            this.StartActivity(serverContentIntent);
        }

        void OnContinueButtonClick(object sender, System.EventArgs e)
        {
            bool isValidForm = ValidateDonationForm();

            if (isValidForm == true)
            {
                // Parsed with en-GB culture, like the balance check in ValidateDonationForm, so
                // "12.50" becomes 12.50m whatever the device locale.
                checkoutData.LanraNiaData.DonateAmount = Convert.ToDecimal(txtDonateAmount.Text, new CultureInfo("en-GB"));
                checkoutData.LanraNiaData.Donate = true;

                // SelectedItemPosition indexes the same spinnerCharities list that backs the
                // adapter.
                int charityId = spinnerCharities[spCharityName.SelectedItemPosition].Id;
                checkoutData.LanraNiaData.CharityId = charityId;
                checkoutData.LanraNiaData.GiftAid = chkGiftAid.Checked;
            }
            else
            {
                return;
            }

            // Reached only after validation passed and the donation fields were stored.
            var intent = new Intent(ApplicationContext, typeof(OrderReviewActivity));

            StartActivity(intent);
        }

        /// <summary>
        /// Skipping clears only the Donate flag. Amount, charity and GiftAid from an earlier
        /// Continue stay in LanraNiaData.
        /// </summary>
        void OnSkipButtonClick(object sender, System.EventArgs e)
        {
            checkoutData.LanraNiaData.Donate = false;

            var intent = new Intent(ApplicationContext, typeof(OrderReviewActivity));
            StartActivity(intent);
        }

        public async void OnRefreshButtonClick(object sender, System.EventArgs e)
        {
            // Hides the error area before retrying; GetCharityOptions shows the progress bar again
            // itself.
            errorLinearLayout.Visibility = ViewStates.Gone;
            await RetryGettingCharityOptions();
        }

        /// <summary>
        /// An empty errorSubtitle at the end means success; any failure path sets it, disables Next
        /// and leaves the form hidden. Exception paths skip hiding the progress bar inside the try,
        /// and errorLayout holds that same progress bar for the error handler.
        /// </summary>
        async Task GetCharityOptions()
        {
            string errorSubtitle = "";
            string errorTitle = "";

            try
            {
                progressBar.Visibility = ViewStates.Visible;
                charities = await CheckoutRepository.GetCharityList(); ;

                // A null or empty list counts as a failure, just like an exception.
                if (charities != null && charities.Count > 0)
                {
                    spinnerCharities = new List<SpinnerValue>();

                    foreach (var charity in charities)
                    {
                        spinnerCharities.Add(new SpinnerValue
                        {
                            Id = charity.charityId,
                            Name = charity.charityName
                        });
                    }

                    var dataAdapter = new SpinnerAdapter(this, spinnerCharities);
                    spCharityName.Adapter = dataAdapter;


                    // The GiftAid logo is requested only after the charity list loaded.
                    ImageLoadHelper.GetInstance().ImageLoad("https://static.store.example/images/logos/giftaid_logo.gif", Resource.Drawable.default_image, Resource.Drawable.error_image, imgGiftAid, Priority.MEDIUM);

                    actualLinearLayout.Visibility = ViewStates.Visible;
                    btnNext.Visibility = ViewStates.Visible;
                }
                else
                {
                    btnNext.Enabled = false;
                    errorTitle = Common.GetStringResource(this, Resource.String.data_fetch_failed_error_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.server_content_failed_to_load_error_subtitle);
                }
                progressBar.Visibility = ViewStates.Gone;

            }
            catch (TimeoutException timeoutException)
            {
                Common.TrackError(timeoutException);
                btnNext.Enabled = false;
                errorTitle = Common.GetStringResource(this, Resource.String.data_fetch_failed_error_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.app_InternetTimeoutException_message);
            }
            catch (System.Net.WebException webEx)
            {
                btnNext.Enabled = false;
                errorTitle = Common.GetStringResource(this, Resource.String.cannot_access_server_error_title);
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.no_data_connection_message);
                }
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.data_fetch_failed_error_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.no_data_connection_check_error_subtitle); ;
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                btnNext.Enabled = false;
                errorTitle = Common.GetStringResource(this, Resource.String.data_fetch_failed_error_title);
                errorSubtitle = ex.Message;
            }
            catch (System.Exception ex)
            {
                Common.TrackError(ex);
                btnNext.Enabled = false;
                errorTitle = Common.GetStringResource(this, Resource.String.data_fetch_failed_error_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.server_content_failed_to_load_error_subtitle);
            }
            // Errors surface only through a non-empty subtitle, so an ApplicationException with an
            // empty Message disables Next without showing the error area.
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                // Posted to the UI thread because the error handler changes view visibility.
                RunOnUiThread(() =>
                {
                    IxtaLia.Helpers.Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle);
                }
                );
            }
        }

        async Task RetryGettingCharityOptions()
        {
            // Next is re-enabled first; a failed retry disables it again in GetCharityOptions.
            btnNext.Enabled = true;
            await GetCharityOptions();
        }

        bool ValidateDonationForm()
        {
            // The cap is the voucher total when paying by voucher, otherwise the cash total; for
            // example, with a voucher total of 20, entering 25 is rejected.
            decimal maxPendingAmount = checkoutData.PaymentId == (int)RalriLin.EntitiesV1.PaymentID.Voucher ? checkoutData.Basket.TotalVoucherAmount : checkoutData.Basket.TotalCashAmount;
            // Checks run in order and stop at the first failure, so only one toast is shown per
            // tap.
            if (string.IsNullOrEmpty(txtDonateAmount.Text))
            {
                IxtaLia.Helpers.Common.ShowToast(this, IxtaLia.Helpers.Common.GetStringResource(this, Resource.String.donation_form_empty_amount), ToastLength.Short);
                return false;
            }

            if (!IsValidAmount(txtDonateAmount.Text))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.basket_valid_donation), ToastLength.Short);
                return false;
            }

            if (Convert.ToDecimal(txtDonateAmount.Text, new CultureInfo("en-GB")) > maxPendingAmount)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.noqa_donation_over_balance_error), ToastLength.Short);
                return false;
            }

            // GiftAid must be ticked to continue in the UK; this comparison ignores case.
            if (IxtaLialication.Current.CountryCode.ToLower() == "uk" && !chkGiftAid.Checked)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.donation_form_no_giftAid), ToastLength.Short);
                return false;
            }

            // The agreement box is required in every country.
            if (!chkAgree.Checked)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.donation_form_no_agree), ToastLength.Short);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts positive decimals with a '.' separator and optional leading zeros: "5", "007",
        /// "0.5" and "12.50" pass, while "0", "0.00", ".5", "5.", "-3" and "1,5" fail, matching the
        /// en-GB parse used afterwards.
        /// </summary>
        public static bool IsValidAmount(string donateAmt)
        {
            return Regex.IsMatch(donateAmt, @"^(0*[1-9][0-9]*(\.[0-9]+)?|0+\.[0-9]*[1-9][0-9]*)$", RegexOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// Image-load callback for the charity logo: success leaves the image as it is, and either
    /// error overload hides the image view.
    /// </summary>
    class DonationPicassoCallback : Java.Lang.Object, ICallback
    {
        public ImageView imageView;

        public void OnSuccess()
        {

        }

        public void OnError()
        {
            imageView.Visibility = ViewStates.Gone;
        }

        public void OnError(Java.Lang.Exception p0)
        {
            imageView.Visibility = ViewStates.Gone;
        }
    }
}
