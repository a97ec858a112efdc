/*
 * Shows, adds and removes a user's membership card number, drawn as a QR code. On create it binds
 * the views, then reads a scan result and a user id from the intent and looks up a stored card
 * under a key built from the country code, "cexcard" and the user id. A card value can come from
 * the intent extra, the stored record, or typed text of 6 to 9 characters. Every card value goes
 * through setBarCodeImage, which swaps the panels, draws the QR image, saves the card under that
 * same key and syncs the shake switch with the "shakeEnabled" preference. Click and switch
 * handlers are attached in OnResume and detached in OnPause.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using RalriLin.EntitiesV1.Members;
using IxtaLia.Activities.Zbar;
using IxtaLia.Helpers;
using IxtaLia.Helpers.AppAnalytics;
using GarvaNo;
using System;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using static ZXing.OneD.CodaBarReader;
using Android.Widget;


namespace IxtaLia.Activities.MyAccount
{
    /// <summary>
    /// With SingleTop, an intent for this activity while an instance is already on top goes to that
    /// instance instead of creating a new one.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class UserMembershipCardActivity : BaseActivity
    {
        /// <summary>
        /// Latest card value; set from the intent extra in SetupActivity and overwritten by the
        /// typed text in OnAddCardclicked.
        /// </summary>
        string scannedString = null;
        TextView subTitleTextView;
        TextView tv_cardUsageInstructiontext;
        TextView tv_membership_number;
        TextView membership_title;
        TextView tv_remove_card;
        ImageView ivMembershipcardBarcode;
        LinearLayout ll_membershipcard_option_container;
        LinearLayout ll_card_container;
        Button button_scan;
        Button button_addcard;
        EditText et_cardnumber;
        /// <summary>
        /// Defaults to 0 when the extra is missing, which still yields a usable key such as country
        /// code + "cexcard0".
        /// </summary>
        int userId;
        /// <summary>
        /// Passed to RequestPermissions and matched in OnRequestPermissionsResult; both places must
        /// use the same value.
        /// </summary>
        public const int RequestCameraPermissionResultCode = 50;
        /// <summary>
        /// Stays null when no card is stored under the current key.
        /// </summary>
        MemberShipCard memberShipCardDetails;
        SwitchCompat switchButton;
        LinearLayout switchLinearlayout;

        protected override int layoutResource => Resource.Layout.UserMembershipCardLayout;

        protected override string screenName => "My JalteNor Card";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // FindControls must run before SetupActivity, which writes to the fields it fills.
            base.OnCreate(savedInstanceState);
            FindControls();
            SetupActivity();
        }

        //Find ID's
        void FindControls()
        {
            subTitleTextView = FindViewById<TextView>(Resource.Id.heading_label);
            tv_membership_number = (TextView)FindViewById(Resource.Id.tv_membership_number);
            tv_remove_card = (TextView)FindViewById(Resource.Id.tv_remove_card);
            ivMembershipcardBarcode = (ImageView)FindViewById(Resource.Id.iv_membershipcard_barcode);
            ll_membershipcard_option_container = (LinearLayout)FindViewById(Resource.Id.ll_membershipcard_option_container);
            ll_card_container = (LinearLayout)FindViewById(Resource.Id.ll_card_container);
            button_scan = (Button)FindViewById(Resource.Id.button_scan);
            button_addcard = (Button)FindViewById(Resource.Id.button_addcard);
            et_cardnumber = (EditText)FindViewById(Resource.Id.et_cardnumber);
            membership_title = (TextView)FindViewById(Resource.Id.membership_title);
            switchButton = (SwitchCompat)FindViewById(Resource.Id.switchbutton);
            switchLinearlayout = (LinearLayout)FindViewById(Resource.Id.switch_linearlayout);
            tv_cardUsageInstructiontext = (TextView)FindViewById(Resource.Id.tv_card_usageinstructions);
        }


        /// <summary>
        /// Runs once per creation.
        /// </summary>
        void SetupActivity()
        {
            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.headertext_title_membershipcard);
            // Only the switch itself is shown here; setBarCodeImage decides whether its container
            // is visible.
            switchButton.Visibility = ViewStates.Visible;

            scannedString = Intent.GetStringExtra("scanResultData");
            userId = Intent.GetIntExtra("userId", 0);
            // Example: country "NL" and user 42 give "NLcexcard42"; save and remove build the
            // identical key, so all three must stay in step.
            memberShipCardDetails = App.Database.GetMemberShipDard(IxtaLialication.Current.CountryCode + "cexcard" + userId.ToString());

            // A fresh scan wins over a stored card. Shake is switched on before setBarCodeImage so
            // that it reads the preference as true and checks the switch.
            if (!string.IsNullOrEmpty(scannedString))
            {
                PreferenceHelper.With(this).PutBoolean("shakeEnabled", true);
                setBarCodeImage(scannedString);
                AnalyticsHelper.GetInstance(this).LogEventByEventName("jaltenor_card_added");
            }
            else if (memberShipCardDetails != null && !string.IsNullOrEmpty(memberShipCardDetails.CardValue))
            {
                // Redraws the stored card; setBarCodeImage also saves the same value again under
                // the same key.
                setBarCodeImage(memberShipCardDetails.CardValue);
            }

            // For NL these two labels are set in code and replace whatever the layout supplied.
            if (IxtaLialication.Current.CountryCode == "NL") {
                tv_remove_card.Text = "Kaart verwijderen";
                membership_title.Text = "Uw Jaltenor-klantenkaartnummer";
            }

        }

        /// <summary>
        /// Every handler added here is removed in OnPause, so each visible period holds one
        /// subscription per view; without the removal, repeated resumes would make a single click
        /// fire a handler several times.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (tv_remove_card != null)
                tv_remove_card.Click += OnClickRemoveCard;

            if (button_scan != null)
                button_scan.Click += OnScanCardclicked;

            if (button_addcard != null)
                button_addcard.Click += OnAddCardclicked;

            if (switchButton != null)
                switchButton.CheckedChange += SwitchButton_CheckedChange;
        }


        /// <summary>
        /// Persists the switch state. When setBarCodeImage changes Checked while the activity is
        /// resumed, this handler runs as well.
        /// </summary>
        private void SwitchButton_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (switchButton.Checked)
            {
                PreferenceHelper.With(this).PutBoolean("shakeEnabled", true);
                AnalyticsHelper.GetInstance(this).LogEventByEventName("shake_to_display_jaltenor_card");
            }
            else
            {
                PreferenceHelper.With(this).PutBoolean("shakeEnabled", false);
            }

        }

        /// <summary>
        /// Mirrors OnResume so subscriptions do not pile up across pause and resume cycles.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (tv_remove_card != null)
                tv_remove_card.Click -= OnClickRemoveCard;

            if (button_scan != null)
                button_scan.Click -= OnScanCardclicked;

            if (button_addcard != null)
                button_addcard.Click -= OnAddCardclicked;

            if (switchButton != null)
                switchButton.CheckedChange -= SwitchButton_CheckedChange;

            ToggleAccelerometer();
        }


        /// <summary>
        /// Asks for confirmation first. Yes clears the input and deletes the stored card, then
        /// brings back the add options while hiding the card, the shake switch and the
        /// instructions. The shake preference is left as it was.
        /// </summary>
        void OnClickRemoveCard(object sender, EventArgs e)
        {
            try
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle(Common.GetStringResource(this, Resource.String.dialog_confirmation));
                alert.SetMessage(Common.GetStringResource(this, Resource.String.dialog_remove_membershipcard));
                alert.SetPositiveButton(Common.GetStringResource(this, Resource.String.primary_button_Yes), async (senderAlert, args) =>
                {
                    et_cardnumber.SetText("", TextView.BufferType.Normal);
                    App.Database.RemoveMemberShipDard(IxtaLialication.Current.CountryCode + "cexcard" + userId.ToString());
                    Toast.MakeText(this, Common.GetStringResource(this, Resource.String.message_membershipcard_removed), ToastLength.Short).Show();
                    ll_membershipcard_option_container.Visibility = ViewStates.Visible;
                    ll_card_container.Visibility = ViewStates.Gone;
                    switchLinearlayout.Visibility = ViewStates.Gone;
                    tv_cardUsageInstructiontext.Visibility = ViewStates.Gone;
                    AnalyticsHelper.GetInstance(this).LogEventByEventName("remove_jaltenor_card");
                });
                alert.SetNegativeButton(Common.GetStringResource(this, Resource.String.primary_button_no), (senderAlert, args) => { });
                Dialog dialog = alert.Create();
                // Skips showing the dialog when the activity is finishing.
                if (!(dialog.IsShowing || IsFinishing))
                {
                    dialog.Show();
                }
            }
            catch (Exception)
            {
                // Any failure while building the dialog is reported only through a generic toast.
                Toast.MakeText(this, Common.GetStringResource(this, Resource.String.dialog_something_wrong), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Opens the scanner for a membership card and finishes this activity.
        /// </summary>
        void OnScanCardclicked(object sender, EventArgs e)
        {

            // Below API 23, permissions are granted at install time, so the scanner opens without
            // a runtime check.
            if ((int)Android.OS.Build.VERSION.SdkInt < 23)
            {
                var intent = new Intent(this, typeof(ScannerActivity));
                intent.PutExtra("isscanformembershipcard", true);
                StartActivity(intent);
                Finish();
            }
            else
            {
                string[] permission = { Android.Manifest.Permission.Camera };
                if (CheckSelfPermission(permission[0]) != Permission.Granted)
                {
                    // The request is asynchronous; the answer arrives in
                    // OnRequestPermissionsResult.
                    RequestPermissions(permission, RequestCameraPermissionResultCode);
                    return;
                }
                else
                {
                    var intent = new Intent(this, typeof(ScannerActivity));
                    intent.PutExtra("isscanformembershipcard", true);
                    StartActivity(intent);
                    Finish();
                }
            }
        }

        /// <summary>
        /// Only the camera request code is handled. grantResults can be empty when the request is
        /// interrupted, which is why the length is checked before reading it.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == RequestCameraPermissionResultCode)
            {
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    var intent = new Intent(this, typeof(ScannerActivity));
                    intent.PutExtra("isscanformembershipcard", true);
                    StartActivity(intent);
                    Finish();
                }
                else
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.message_pleaseenableCamera), ToastLength.Long);
                }
            }
        }

        /// <summary>
        /// Takes the typed number, checks it and shows the card.
        /// </summary>
        void OnAddCardclicked(object sender, EventArgs e)
        {
            scannedString = et_cardnumber.EditableText.ToString();

            if (String.IsNullOrEmpty(scannedString))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_enter_membership_card), ToastLength.Short);
            }
            else
            {
                // Lengths outside 6 to 9 are rejected: "12345" (5 chars) shows the length error,
                // while "123456789" (9 chars) is accepted.
                if (!String.IsNullOrEmpty(scannedString) && (scannedString.Length < 6 || scannedString.Length > 9))
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_membership_card_length), ToastLength.Short);
                }
                else if (!String.IsNullOrEmpty(scannedString) && (scannedString.Length >= 6 || scannedString.Length <= 9))
                {
                    // Enables shake before drawing, as in the scan path, so the switch comes up
                    // checked.
                    PreferenceHelper.With(this).PutBoolean("shakeEnabled", true);
                    setBarCodeImage(scannedString);
                    AnalyticsHelper.GetInstance(this).LogEventByEventName("adding_jaltenor_card_by_typing");
                    AnalyticsHelper.GetInstance(this).LogEventByEventName("jaltenor_card_added");
                }
            }

            // Runs on every branch, so the keyboard closes even after an error toast.
            HideKeyboard(button_addcard);
        }

        /// <summary>
        /// Returns true only when the text is exactly 9 characters long, which is stricter than the
        /// 6 to 9 range used in OnAddCardclicked.
        /// </summary>
        bool validateCardNumber()
        {
            if (!string.IsNullOrEmpty(et_cardnumber.EditableText.ToString()))
            {
                if ((et_cardnumber.EditableText.ToString().Length == 9))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Switches to the card view, draws the value and persists it. The view changes happen
        /// before saving, so if a later step throws, the card view stays visible without the save
        /// having run.
        /// </summary>
        void setBarCodeImage(string scannedString)
        {
            try
            {
                ll_membershipcard_option_container.Visibility = ViewStates.Gone;
                ll_card_container.Visibility = ViewStates.Visible;
                tv_cardUsageInstructiontext.Visibility = ViewStates.Visible;
                tv_membership_number.SetText(scannedString, TextView.BufferType.Normal);
                ivMembershipcardBarcode.SetImageBitmap(getBarcodeImageBitmap(scannedString));
                // Overwrites any earlier card for this user and country.
                App.Database.SaveMemberShipCardDetails(IxtaLialication.Current.CountryCode + "cexcard" + userId.ToString(), scannedString);

                // The shake container appears only when the device has an accelerometer.
                if (Common.hasAccelerometer)
                {
                    // If sensor available then visible the shake option
                    switchLinearlayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    // If sensor not available then hide the shake option
                    switchLinearlayout.Visibility = ViewStates.Gone;
                }

                // Contains is checked first, so a preference that was never written leaves the
                // switch unchecked even though GetBoolean defaults to true.
                if (IxtaLia.Helpers.PreferenceHelper.With(this).Contains("shakeEnabled") && IxtaLia.Helpers.PreferenceHelper.With(this).GetBoolean("shakeEnabled", true))
                {
                    switchButton.Checked = true;
                    AnalyticsHelper.GetInstance(this).LogEventByEventName("shake_to_display_jaltenor_card");
                }
                else
                {
                    switchButton.Checked = false;
                }
            }
            catch (Exception exception)
            {
                // Logs the failure and shows a generic toast; views already changed stay as they
                // are.
                Common.TrackError(exception);
                Toast.MakeText(this, Common.GetStringResource(this, Resource.String.dialog_something_wrong), ToastLength.Short).Show();
            }
        }




        /// <summary>
        /// Encodes the value as a 200x200 QR code using UTF-8 and wraps the writer's result in a
        /// Bitmap for the ImageView.
        /// </summary>
        Bitmap getBarcodeImageBitmap(string barcodeString)
        {
            QrCodeEncodingOptions options = new QrCodeEncodingOptions();
            options.Width = 200;
            options.Height = 200;
            options.CharacterSet = "UTF-8";
            BarcodeWriter writer = new BarcodeWriter();
            writer.Options = options;
            writer.Format = BarcodeFormat.QR_CODE;
            return Bitmap.CreateBitmap(writer.Write(barcodeString));
        }
    }
}
