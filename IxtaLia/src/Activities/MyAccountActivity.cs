/*
 * Shows the signed-in member's account screen: a header with the member's name and account number,
 * and rows that each open another screen for that member. OnCreate looks up the views, shows or
 * hides rows based on app settings and the country code, and reads the member from the launching
 * intent's "UserData" JSON into userDetail. The row handlers take the member id they forward from
 * userDetail. Click handlers are attached in OnResume and detached in OnPause, so repeated resumes
 * never stack them. Name edits come back through OnActivityResult and are saved to encrypted
 * preferences; logout and account cancellation call UserSession, reset checkout state and open the
 * home screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities;
using IxtaLia.Helpers;
using IxtaLia.Receiver;
using RalriLin.Helpers.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace IxtaLia.Activities
{
    /// <summary>
    /// SingleTop means that launching this screen while it is already on top reuses the existing
    /// instance and delivers the intent to OnNewIntent instead of running OnCreate again.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, NoHistory = false, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class MyAccountActivity : BaseActivity
    {
        Button logoutBtn;
        TextView subTitleTextView;
        TextView userNameTextView;
        TextView accountNumberTextView;
        TextView orderTrackingTextView;
        TextView manageEmailTextView;
        TextView managePasswordTextView;
        TextView manageAddTextView;
        TextView manageBankDetailsTextView;
        TextView MyAccountManageIdText;
        TextView manageContactTextView; 
        TextView cancelAccTextView;
        TextView managePaypalAddTextView;
        TextView manageBitcoinAddTextView;
        TextView manageNameTextView;
        TextView manageTimezonesTextView;
        TextView tvPersonalInformation;
        private TextView ManageNIFTextview;
        /// <summary>
        /// Divider views that FindControls and EnableCountrySpecificOptions show or hide along with
        /// the rows they separate.
        /// </summary>
        View divider1View, divider10View, divider11View, divider12View, verticalDividerName, verticalDividerBankTransefer, verticalDividerOrderTrackingView, DividerMembershipCard;
        protected override int layoutResource => Resource.Layout.activity_myaccount;
        protected override string screenName => "My Account Screen";
        /// <summary>
        /// Assigned in OnCreate after the views and member are set up, so it holds the most
        /// recently created instance; nothing in this class clears it.
        /// </summary>
        public static Activity myAccountActivityInstance;

        /// <summary>
        /// The two order containers are looked up only when e-commerce is enabled and stay null
        /// otherwise, which is why every use of them is null-checked.
        /// </summary>
        RelativeLayout rlManageSaveForLaterLayout, rlManageWesellOrderLayout, rlManageLanraniaOrderLayout, rlManageStockAlertLayout;
        /// <summary>
        /// The member being displayed. SetupActivity deserializes it from the "UserData" extra and
        /// OnNewIntent replaces it. Every row handler reads MemberId from it, so it must be set
        /// before any row is tapped.
        /// </summary>
        Member userDetail;
        public static int zbarResultRequestCode = 1000;
        /// <summary>
        /// Kept in a field so GoBack can dispose the cancel-account dialog builder that
        /// OnCancelAccClick creates.
        /// </summary>
        AlertDialog.Builder builder;
        LinearLayout llManageWesellLanraniaAccount, llManageSavedItemsInStockLayout;
        /// <summary>
        /// Created in SetupActivity for this activity. OnResume registers it against an action
        /// string equal to the receiver's full type name.
        /// </summary>
        BasketLoadCompleteReceiver basketLoadCompleteReceiver;
        private TextView textviewMembershipCard;
        public const int RequestCameraPermissionResultCode = 50;
        /// <summary>
        /// Read from the "HandleOnBackClick" intent extra, which defaults to false. When true, Back
        /// starts a fresh home task instead of returning to the previous screen.
        /// </summary>
        private bool handleOnBackClick;

        #region Lifecycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // FindControls must run first. SetupActivity writes to subTitleTextView and the header
            // views, and EnableCountrySpecificOptions toggles rows; all of these fields would
            // still be null otherwise.
            FindControls();
            SetupActivity();            
            myAccountActivityInstance = this;
            Task.Delay(500);

        }
        protected override void OnResume()
        {
            base.OnResume();           

            // OnResume can run many times for one instance, and OnPause removes each handler added
            // here, so every view keeps one subscription. The null checks are needed because the
            // LanraNia and WeSell order layouts are null when e-commerce is off.
            if (logoutBtn != null)
            {
                logoutBtn.Click += OnLogoutButtonClick;
            }

            if (cancelAccTextView != null)
            {
                cancelAccTextView.Click += OnCancelAccClick;
            }

            if (orderTrackingTextView != null)
            {
                orderTrackingTextView.Click += OnOrderTrackingClick;
            }
            if (managePaypalAddTextView != null)
            {
                managePaypalAddTextView.Click += OnManagePaypalAddressClick;
            }
            if (manageBitcoinAddTextView != null)
            {
                manageBitcoinAddTextView.Click += OnManageBitcoinAddressClick;
            }
            if (manageBankDetailsTextView != null)
            {
                manageBankDetailsTextView.Click += OnManageBankDetailsClick;
            }
            if (manageEmailTextView != null)
            {
                manageEmailTextView.Click += OnManageEmailClick;
            }
            if (managePasswordTextView != null)
            {
                managePasswordTextView.Click += OnManagePasswordClick;
            }
            if (manageAddTextView != null)
            {
                manageAddTextView.Click += OnManageAddressClick;
            }

            if (manageContactTextView != null)
            {
                manageContactTextView.Click += OnManageContactClick;
            }           

            if (manageTimezonesTextView != null)
            {
                manageTimezonesTextView.Click += OnManageTimezonesClick;
            }

            if (manageNameTextView != null)
            {
                manageNameTextView.Click += OnManageNameClick;
            }

            if (rlManageLanraniaOrderLayout != null)
            {
                rlManageLanraniaOrderLayout.Click += OnManageOrderClick;
            }

            if (rlManageWesellOrderLayout != null)
            {
                rlManageWesellOrderLayout.Click += OnManagWeSellOrderClick;
            }

            if (rlManageSaveForLaterLayout != null)
            {
                rlManageSaveForLaterLayout.Click += OnSaveForLaterClick;
                // Refreshes the badge on every resume, so items saved or removed on other screens
                // are counted when the user comes back here.
                UpdateSaveForLaterCount();
            }

            if (ManageNIFTextview != null)
            {
                ManageNIFTextview.Click += OnManageNIFTextviewClick;
            }

            if (MyAccountManageIdText != null)
            {
                MyAccountManageIdText.Click += OnMyAccountManageIdTextClick;
            }

            if (rlManageStockAlertLayout != null)
            {
                rlManageStockAlertLayout.Click += OnMyAccountManageStockClick;
            }

            if (textviewMembershipCard != null)
            {
                textviewMembershipCard.Click += OnClickMemberShipCard;
            }

            // Register Broadcast for Basket Count change
            RegisterReceiver(basketLoadCompleteReceiver, new IntentFilter(typeof(BasketLoadCompleteReceiver).FullName));
            // Asks Android to rebuild the options menu on every resume, so the menu reflects state
            // changed while another screen was in front.
            InvalidateOptionsMenu();

        }

        private void OnClickMemberShipCard(object sender, EventArgs e)
        {
            OpenScanner();
        }

        /// <summary>
        /// Opens Camera for Scanning.
        /// </summary>
        public void OpenScanner()
        {
            Intent intent = new Intent(this, typeof(IxtaLia.Activities.MyAccount.UserMembershipCardActivity));
            // The stored card data is keyed per country code and member. With country code "UK"
            // and MemberId 42, the key is "UKcexcard42". Reading MemberId here needs userDetail to
            // be non-null.
            var scanResultData = IxtaLia.Helpers.PreferenceHelper.With(this).GetString(IxtaLialication.Current.CountryCode + "cexcard" + userDetail.MemberId.ToString(), null);
            // Passes an empty string when nothing is stored, so the card screen always receives
            // the "scanResultData" extra.
            intent.PutExtra("scanResultData", !string.IsNullOrEmpty(scanResultData) ? scanResultData : "");
            intent.PutExtra("userId", userDetail.MemberId);
            StartActivity(intent);
        }

        void OnSaveForLaterClick(object sender, EventArgs e)
        {
            // Unlike the other handlers, this one takes the member id from the encrypted
            // "userDataSerialized" preference, not from userDetail. If that preference is empty or
            // deserializes to null, the "userId" extra is left out of the intent.
            Intent e_saveforlater = new Intent(this, typeof(BasketActivity));
            string json = preferenceHelper.GetDecryptedString("userDataSerialized", "");
            if (!string.IsNullOrEmpty(json))
            {
                var userData = JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(json);
                if (userData != null)
                {
                    e_saveforlater.PutExtra("userId", userData.MemberId);
                }
            }
            // basketType is 1 when LanraNia is enabled and 0 otherwise. The basket screen uses it to
            // pick which list to show.
            int baskettype = IxtaLialication.Current.AppSettings.IsLanraniaEnabled == true ? 1 : 0;
            e_saveforlater.PutExtra("basketType", baskettype);
            StartActivity(e_saveforlater);
        }
        /// <summary>
        /// With click-and-collect enabled, the LanraNia tracking screen opens. Otherwise the shared
        /// tracking screen opens with "Open" = 1, and the WeSell handler passes 2 for the other
        /// tab.
        /// </summary>
        void OnManageOrderClick(object sender, EventArgs e)
        {
            Intent intent;
            if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
            {
                intent = new Intent(this, typeof(IxtaLia.Activities.OrderTracking.LanraNiaOrderTrackingActivity));
            }
            else
            {
                intent = new Intent(this, typeof(IxtaLia.Activities.OrderTracking.OrderTrackingActivity));
                intent.PutExtra("Open", 1);
            }
            // Both target screens receive the id under "userID". Extra keys are case-sensitive,
            // and this spelling differs from the "userId" that OpenScanner and OnSaveForLaterClick
            // use.
            intent.PutExtra("userID", userDetail.MemberId);
            StartActivity(intent);
        }
        /// <summary>
        /// Mirrors OnManageOrderClick for the WeSell row. With click-and-collect on, it opens the
        /// WeSell tracking screen; otherwise it opens the shared tracking screen with "Open" set to
        /// 2.
        /// </summary>
        void OnManagWeSellOrderClick(object sender, EventArgs e)
        {
            Intent intent;
            if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
            {
                intent = new Intent(this, typeof(IxtaLia.Activities.OrderTracking.WeSellOrderTrackingActivity));
            }
            else
            {
                intent = new Intent(this, typeof(IxtaLia.Activities.OrderTracking.OrderTrackingActivity));
                intent.PutExtra("Open", 2);
            }
            intent.PutExtra("userID", userDetail.MemberId);
            StartActivity(intent);
        }
        /// <summary>
        /// Public wrapper so code holding this instance, for example through
        /// myAccountActivityInstance, can request an options menu rebuild.
        /// </summary>
        public void InvalidateOptionsMenuFromActivity()
        {
            this.InvalidateOptionsMenu();
        }

        #endregion

        /// <summary>
        /// Runs instead of OnCreate when the screen is relaunched while on top. The member is
        /// reloaded from the encrypted preference rather than from the new intent's extras, so
        /// edits that OnActivityResult saved there appear in the header.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            string json = preferenceHelper.GetDecryptedString("userDataSerialized", "");
            userDetail = JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(json);
            DisplayUserDetailOnHeader();
        }
        public override void OnBackPressed()
        {
            if (handleOnBackClick)
            {
                Intent intent = new Intent(Application.Context, typeof(HomeActivity));
                // ClearTask together with NewTask removes every activity in the current task and
                // makes HomeActivity its new root, so Back cannot return to this screen
                // afterwards.
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);
            }
            else
            {
                base.OnBackPressed();
            }
        }
        /// <summary>
        /// Removes exactly the handlers OnResume added. Without this, each resume would add another
        /// subscription, and one tap would open the target screen once per subscription.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            if (logoutBtn != null)
            {
                logoutBtn.Click -= OnLogoutButtonClick;
            }

            if (cancelAccTextView != null)
            {
                cancelAccTextView.Click -= OnCancelAccClick;
            }

            if (orderTrackingTextView != null)
            {
                orderTrackingTextView.Click -= OnOrderTrackingClick;
            }
            if (managePaypalAddTextView != null)
            {
                managePaypalAddTextView.Click -= OnManagePaypalAddressClick;
            }
            if (manageBitcoinAddTextView != null)
            {
                manageBitcoinAddTextView.Click -= OnManageBitcoinAddressClick;
            }
            if (manageBankDetailsTextView != null)
            {
                manageBankDetailsTextView.Click -= OnManageBankDetailsClick;
            }
            if (manageEmailTextView != null)
            {
                manageEmailTextView.Click -= OnManageEmailClick;
            }
            if (managePasswordTextView != null)
            {
                managePasswordTextView.Click -= OnManagePasswordClick;
            }
            if (manageAddTextView != null)
            {
                manageAddTextView.Click -= OnManageAddressClick;
            }
            if (manageContactTextView != null)
            {
                manageContactTextView.Click -= OnManageContactClick;
            }
            if (manageTimezonesTextView != null)
            {
                manageTimezonesTextView.Click -= OnManageTimezonesClick;
            }
            if (manageNameTextView != null)
            {
                manageNameTextView.Click -= OnManageNameClick;
            }
            if (rlManageLanraniaOrderLayout != null)
            {
                rlManageLanraniaOrderLayout.Click -= OnManageOrderClick;
            }
            if (rlManageWesellOrderLayout != null)
            {
                rlManageWesellOrderLayout.Click -= OnManagWeSellOrderClick;
            }
            if (rlManageSaveForLaterLayout != null)
            {
                rlManageSaveForLaterLayout.Click -= OnSaveForLaterClick;
            }
            if (ManageNIFTextview != null)
            {
                ManageNIFTextview.Click -= OnManageNIFTextviewClick;
            }
            if (MyAccountManageIdText != null)
            {
                MyAccountManageIdText.Click -= OnMyAccountManageIdTextClick;
            }

            if (rlManageStockAlertLayout != null)
            {
                rlManageStockAlertLayout.Click -= OnMyAccountManageStockClick;
            }

            if (textviewMembershipCard != null)
            {
                textviewMembershipCard.Click -= OnClickMemberShipCard;
            }
        }

        #region Custom Methods
        /// <summary>
        /// Builds the visibility and layout of the optional rows from the app settings. The blocks
        /// run in order, and later blocks override earlier ones: the save-for-later block at the
        /// end has the final say over the LanraNia/WeSell container, the save-for-later row, order
        /// tracking and the personal-information label.
        /// </summary>
        void FindControls()
        {

            subTitleTextView = FindViewById<TextView>(Resource.Id.myAccount_subtitleTextView);

            userNameTextView = FindViewById<TextView>(Resource.Id.myAccount_userNameTextView);
            accountNumberTextView = FindViewById<TextView>(Resource.Id.myAccount_accountNumberTextView);
            logoutBtn = FindViewById<Button>(Resource.Id.myAccount_logoutButton);

            manageEmailTextView = FindViewById<TextView>(Resource.Id.manageEmailTextView);
            MyAccountManageIdText = FindViewById<TextView>(Resource.Id.MyAccountManageIdText);
            managePasswordTextView = FindViewById<TextView>(Resource.Id.managePasswordTextView);
            managePaypalAddTextView = FindViewById<TextView>(Resource.Id.managePaypalAddTextView);
            manageBitcoinAddTextView = FindViewById<TextView>(Resource.Id.manageBitcoinAddTextView);
            ManageNIFTextview = FindViewById<TextView>(Resource.Id.ManageNifTextview);
            manageAddTextView = FindViewById<TextView>(Resource.Id.manageAddTextview);
            manageBankDetailsTextView = FindViewById<TextView>(Resource.Id.manageBankDetailsTextView);
            manageContactTextView = FindViewById<TextView>(Resource.Id.manageContactTextView);
            cancelAccTextView = FindViewById<TextView>(Resource.Id.myAccount_cancelAccTextView);
            manageTimezonesTextView = FindViewById<TextView>(Resource.Id.manageTimezonesTextView);
            manageNameTextView = FindViewById<TextView>(Resource.Id.manageNameTextview);
            orderTrackingTextView = FindViewById<TextView>(Resource.Id.manageOrdersTextView);

            divider1View = FindViewById<View>(Resource.Id.divider1View);
            divider10View = FindViewById<View>(Resource.Id.divider10View);
            divider11View = FindViewById<View>(Resource.Id.divider11View);
            divider12View = FindViewById<View>(Resource.Id.divider12View);
            DividerMembershipCard = FindViewById<View>(Resource.Id.DividerMembershipCard);
            verticalDividerOrderTrackingView = FindViewById<View>(Resource.Id.verticalDividerOrderTrackingView);
            verticalDividerBankTransefer = FindViewById<View>(Resource.Id.verticalDividerBankTransefer);

            rlManageSaveForLaterLayout = FindViewById<RelativeLayout>(Resource.Id.rlManageSaveForLaterLayout);

            llManageWesellLanraniaAccount = FindViewById<LinearLayout>(Resource.Id.llManageWesellLanraniaAccount);
            llManageSavedItemsInStockLayout = FindViewById<LinearLayout>(Resource.Id.llManageSavedItemsInStockLayout);

            tvPersonalInformation = FindViewById<TextView>(Resource.Id.tvPersonalInformation);
            rlManageStockAlertLayout = FindViewById<RelativeLayout>(Resource.Id.rlManageStockAlertLayout);
            textviewMembershipCard = FindViewById<TextView>(Resource.Id.textviewMembershipCard);

            // leftMargin has width 0, which collapses a row item so its sibling takes the whole
            // row. bothMargin fills the parent with margins of 48 on both sides. LayoutParams
            // margins are in pixels, not dp.
            LinearLayout.LayoutParams leftMargin = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent);
            LinearLayout.LayoutParams bothMargin = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            bothMargin.LeftMargin = 48;
            bothMargin.RightMargin = 48;

            // The order layouts are looked up only in this branch. When e-commerce is off, the
            // fields stay null and the OnResume/OnPause null checks skip them.
            if (IxtaLialication.Current.AppSettings.IsEcomEnabled)
            {
                rlManageLanraniaOrderLayout = FindViewById<RelativeLayout>(Resource.Id.rlManageLanraniaOrderLayout);
                rlManageWesellOrderLayout = FindViewById<RelativeLayout>(Resource.Id.rlManageWesellOrderLayout);
            }
            else
            {
                llManageWesellLanraniaAccount.Visibility = ViewStates.Gone;
                tvPersonalInformation.Visibility = ViewStates.Gone;
            }

            // The saved-items container is shown when at least one of its two features,
            // back-in-stock or save-for-later, is enabled.
            if (IxtaLialication.Current.AppSettings.IsBackInStockEnabled || IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
            {
                llManageSavedItemsInStockLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                llManageSavedItemsInStockLayout.Visibility = ViewStates.Gone;
            }

            if (llManageSavedItemsInStockLayout.Visibility == ViewStates.Visible)
            {
                // There are four cases. With both features on, both items show side by side. With
                // only back-in-stock on, save-for-later collapses to zero width and the stock
                // alert takes the full width with margins. With only save-for-later on, the roles
                // reverse and the right margin becomes 24. With neither on, both items are hidden.
                if (IxtaLialication.Current.AppSettings.IsBackInStockEnabled)
                {
                    if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                    {
                        rlManageSaveForLaterLayout.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        rlManageSaveForLaterLayout.LayoutParameters = leftMargin;
                        rlManageStockAlertLayout.LayoutParameters = bothMargin;
                    }
                    rlManageStockAlertLayout.Visibility = ViewStates.Visible;

                }
                else if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                {
                    rlManageStockAlertLayout.LayoutParameters = leftMargin;
                    // bothMargin is one shared instance. Setting 24 here also changes it wherever
                    // bothMargin is assigned later in this method, including in the order row
                    // block below.
                    bothMargin.RightMargin = 24;
                    rlManageSaveForLaterLayout.LayoutParameters = bothMargin;
                    rlManageSaveForLaterLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    rlManageStockAlertLayout.Visibility = ViewStates.Gone;
                    rlManageSaveForLaterLayout.Visibility = ViewStates.Gone;
                }
            }

            // The same two-item layout rule applies to the LanraNia/WeSell order row. This block runs
            // only when e-commerce is enabled, because otherwise the container was hidden above
            // and both layouts are null.
            if (llManageWesellLanraniaAccount.Visibility == ViewStates.Visible)
            {
                if (IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
                {
                    if (IxtaLialication.Current.AppSettings.IsWeSellEnabled)
                    {
                        rlManageWesellOrderLayout.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        // Same pattern as the saved-items block. With only LanraNia enabled, the
                        // WeSell item collapses to zero width and LanraNia gets bothMargin, which
                        // may already carry the right margin of 24 from above.
                        rlManageWesellOrderLayout.LayoutParameters = leftMargin;
                        rlManageLanraniaOrderLayout.LayoutParameters = bothMargin;
                    }
                    rlManageLanraniaOrderLayout.Visibility = ViewStates.Visible;

                }
                else if (IxtaLialication.Current.AppSettings.IsWeSellEnabled)
                {
                    rlManageLanraniaOrderLayout.LayoutParameters = leftMargin;
                    bothMargin.RightMargin = 24;
                    rlManageWesellOrderLayout.LayoutParameters = bothMargin;
                    rlManageWesellOrderLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    rlManageStockAlertLayout.Visibility = ViewStates.Gone;
                    rlManageSaveForLaterLayout.Visibility = ViewStates.Gone;
                }
            }

            // The separate order tracking link follows the e-commerce setting, but the
            // save-for-later block below can still hide it.
            if (IxtaLialication.Current.AppSettings.IsEcomEnabled)
            {
                orderTrackingTextView.Visibility = ViewStates.Visible;
                verticalDividerOrderTrackingView.Visibility = ViewStates.Visible;
            }
            else
            {
                orderTrackingTextView.Visibility = ViewStates.Gone;
                verticalDividerOrderTrackingView.Visibility = ViewStates.Gone;
            }

            // This block runs last, so it overrides the decisions above. With save-for-later on,
            // the LanraNia/WeSell container is shown even when e-commerce is off; its order rows
            // then have no click handlers because their fields are null. The separate order
            // tracking link is hidden in this case.
            if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
            {
                llManageWesellLanraniaAccount.Visibility = ViewStates.Visible;
                rlManageSaveForLaterLayout.Visibility = ViewStates.Visible;
                orderTrackingTextView.Visibility = ViewStates.Gone;
                verticalDividerOrderTrackingView.Visibility = ViewStates.Gone;
            }
            else
            {
                // Invisible, unlike Gone, keeps the row's space in the layout, so the neighbouring
                // item keeps its position and size.
                rlManageSaveForLaterLayout.Visibility = ViewStates.Invisible;
                tvPersonalInformation.Visibility = ViewStates.Gone;
            }

        }
        void SetupActivity()
        {
            // The receiver must exist before OnResume registers it, so it is created here while
            // OnCreate runs.
            basketLoadCompleteReceiver = new BasketLoadCompleteReceiver(this);
            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.myAccount_text);

            // The launching screen passes the member as a JSON string under the "UserData" extra.
            string userdetails = Intent.GetStringExtra("UserData");
            handleOnBackClick = Intent.GetBooleanExtra("HandleOnBackClick", false);
            if (string.IsNullOrEmpty(userdetails))
            {
                // Finish only requests that the activity close. The method continues, so
                // EnableCountrySpecificOptions still runs while userDetail is left null.
                Finish();
            }
            else
            {
                userDetail = JsonConvert.DeserializeObject<Member>(userdetails);
                DisplayUserDetailOnHeader();
            }

            EnableCountrySpecificOptions();

        }
        void OnLogoutButtonClick(object sender, EventArgs e)
        {
            ShowProgressDialog();
            // revokeToken is started without await, so this handler returns immediately.
            // revokeToken closes the progress dialog opened here once it has finished.
            revokeToken();
        }

        public void UpdateSaveForLaterCount()
        {
            // The count is the number of wish-list items in the local database, formatted for a
            // small badge: 7 shows "7", and 100 or more shows "99+".
            string saveForLaterCount = GarvaNo.App.Database.GetWishListItems().Count.ToString();
            TextView myAccount_basketTextView = FindViewById<TextView>(Resource.Id.saveForLaterCount);
            if (Convert.ToInt32(saveForLaterCount) > 99)
            {
                saveForLaterCount = "99+";
            }
            myAccount_basketTextView.Text = saveForLaterCount;
        }

        void OnCancelAccClick(object sender, EventArgs e)
        {
            builder = new AlertDialog.Builder(this);

            // The positive button runs CancelAccount and the negative button runs GoBack. Tapping
            // outside the dialog cancels it without calling either.
            builder.SetTitle(Common.GetStringResource(this, Resource.String.delete_alert_title_text))
            .SetMessage(Common.GetStringResource(this, Resource.String.cancel_alert_message))
            .SetPositiveButton(Common.GetStringResource(this, Resource.String.cancel_alert_positive_button_text), new EventHandler<DialogClickEventArgs>(CancelAccount))
            .SetNegativeButton(Common.GetStringResource(this, Resource.String.cancel_alert_negative_button_text), new EventHandler<DialogClickEventArgs>(GoBack)).Show().SetCanceledOnTouchOutside(true);

        }

        private void GoBack(object sender, EventArgs e)
        {
            // Disposes the builder stored by OnCancelAccClick. The dialog itself is dismissed by
            // the button tap.
            builder.Dispose();
        }


        void OnOrderTrackingClick(object sender, EventArgs e)
        {
            // Always opens the shared tracking screen and passes no "Open" extra, unlike the two
            // order row handlers.
            var intent = new Intent(this, typeof(IxtaLia.Activities.OrderTracking.OrderTrackingActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            StartActivity(intent);
        }

        void OnManageEmailClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(UserEmailActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            intent.PutExtra("email", userDetail.Email);
            StartActivity(intent);
        }

        void OnManagePasswordClick(object sender, EventArgs e)
        {
            // Besides the id, this forwards the email and the stored password from userDetail to
            // the password screen.
            var intent = new Intent(this, typeof(UserPasswordActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            intent.PutExtra("email", userDetail.Email);
            intent.PutExtra("password", userDetail.Password);
            StartActivity(intent);
        }

        void OnManageBitcoinAddressClick(object sender, EventArgs e)
        {
            // The Bitcoin and PayPal rows share UserWalletActivity and differ by the PaymentTypeId
            // they pass, 10 here and 5 for PayPal. Only this row also asks for the subtitle bar.
            var intent = new Intent(this, typeof(UserWalletActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            intent.PutExtra("PaymentTypeId", 10);
            intent.PutExtra("isSubTitleBarRequired", true);
            StartActivity(intent);
        }

        void OnManagePaypalAddressClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(UserWalletActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            intent.PutExtra("PaymentTypeId", 5);
            StartActivity(intent);
        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // requestCode is not checked, so any screen started for result that returns Ok is
            // treated as a name edit. In this class, only OnManageNameClick uses
            // StartActivityForResult. The extra keys, including "usetTitle" spelled as written,
            // must match what the name screen sets.
            if (resultCode == Result.Ok)
            {
                userDetail.FirstName = data.GetStringExtra("fname");
                userDetail.Surname = data.GetStringExtra("surname");
                userDetail.MemberTitle = data.GetStringExtra("usetTitle");
                // Writing the updated member back to "userDataSerialized" keeps the stored copy in
                // step with userDetail, because OnNewIntent and OnSaveForLaterClick read the
                // member from there.
                var jsonUser = JsonConvert.SerializeObject(userDetail);
                PreferenceHelper.With(this).PutEncryptedString("userDataSerialized", jsonUser);
                this.DisplayUserDetailOnHeader();
            }

        }
        void OnManageBankDetailsClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(UserBankDetailsActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            StartActivity(intent);
        }

        void OnManageTimezonesClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(IxtaLia.Activities.MyAccount.UserTimezoneActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            StartActivity(intent);
        }

        void OnManageNameClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(IxtaLia.Activities.MyAccount.UserNameActivity));
            intent.PutExtra("userFname", userDetail.FirstName);
            intent.PutExtra("userSurname", userDetail.Surname);
            intent.PutExtra("userID", userDetail.MemberId);
            intent.PutExtra("userTitle", userDetail.MemberTitle);
            // Started for result with request code 1, so the edited name and title come back
            // through OnActivityResult and refresh the header.
            this.StartActivityForResult(intent, 1);
        }

        void OnManageNIFTextviewClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(IxtaLia.Activities.MyAccount.UserNIFActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            StartActivity(intent);
        }
        void OnMyAccountManageIdTextClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(IxtaLia.Activities.MyAccount.UserIdActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            StartActivity(intent);
        }
        void OnMyAccountManageStockClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(IxtaLia.Activities.MyAccount.UserBackInStockActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            StartActivity(intent);
        }
        void OnManageAddressClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(UserAddressActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            StartActivity(intent);
        }

        void OnManageContactClick(object sender, EventArgs e)
        {
            // Like the password screen, the contact screen receives the email and stored password
            // along with the id.
            var intent = new Intent(this, typeof(UserContactActivity));
            intent.PutExtra("userID", userDetail.MemberId);
            intent.PutExtra("email", userDetail.Email);
            intent.PutExtra("password", userDetail.Password);
            StartActivity(intent);
        }

        void DisplayUserDetailOnHeader()
        {
            // With member titles enabled, MemberTitle "Mr", FirstName "Ann" and Surname "Lee"
            // display as "Mr Ann Lee". Without titles, they display as "Ann Lee".
            string userTitle = IxtaLialication.Current.AppSettings.IsMemberTitleEnabled ? userDetail.MemberTitle + " " : "";
            userNameTextView.Text = userTitle + userDetail.FirstName + " " + userDetail.Surname;
            // The account number is BranchKey directly followed by MemberId, so "AB" and 123 give
            // "AB123". It is wrapped in a font tag so Html.FromHtml colours it after the localized
            // label.
            accountNumberTextView.SetText(Android.Text.Html.FromHtml(Common.GetStringResource(this, Resource.String.myAccount_accNo_text) + "<font color='#333333'>" + userDetail.BranchKey + userDetail.MemberId + "</font>"), TextView.BufferType.Normal);
        }

        public void EnableCountrySpecificOptions()
        {

            // Only AU and MX show the timezone row and its divider. The divider10View value set in
            // these country branches is always overwritten by the PayPal block below, so its final
            // state follows the PayPal wallet setting alone.
            if ((IxtaLialication.Current.CountryCode == "AU") || (IxtaLialication.Current.CountryCode == "MX"))
            {
                manageTimezonesTextView.Visibility = ViewStates.Visible;
                divider11View.Visibility = ViewStates.Visible;
                divider10View.Visibility = ViewStates.Gone;
            }
            else if (
                IxtaLialication.Current.CountryCode == "UK" ||
                IxtaLialication.Current.CountryCode == "IE" ||
                IxtaLialication.Current.CountryCode == "ES")
            {
                divider10View.Visibility = ViewStates.Gone;
            }

            if (IxtaLialication.Current.AppSettings.isPaypalWalletAddressEnabled)
            {
                managePaypalAddTextView.Visibility = ViewStates.Visible;
                divider10View.Visibility = ViewStates.Visible;
            }
            else
            {
                managePaypalAddTextView.Visibility = ViewStates.Gone;
                divider10View.Visibility = ViewStates.Gone;
            }

            // The bank transfer row and its vertical divider are shown or hidden together from one
            // setting.
            if (IxtaLialication.Current.AppSettings.isMyAccountBankTransferEnabled)
            {
                manageBankDetailsTextView.Visibility = ViewStates.Visible;
                verticalDividerBankTransefer.Visibility = ViewStates.Visible;

            }
            else
            {
                manageBankDetailsTextView.Visibility = ViewStates.Gone;
                verticalDividerBankTransefer.Visibility = ViewStates.Gone;
            }
            // NIF Code
            if (IxtaLialication.Current.CountryCode == "PT")
            {
                ManageNIFTextview.Visibility = ViewStates.Visible;
            }
            else
            {
                ManageNIFTextview.Visibility = ViewStates.Gone;
            }

            // The proof-of-id row and divider12View follow the IsProofOfIdRequired setting
            // together.
            if (IxtaLialication.Current.AppSettings.IsProofOfIdRequired)
            {
                MyAccountManageIdText.Visibility = ViewStates.Visible;
                divider12View.Visibility = ViewStates.Visible;

            }
            else
            {
                MyAccountManageIdText.Visibility = ViewStates.Gone;
                divider12View.Visibility = ViewStates.Gone;

            }
        }

        // Cancel Member Account
        async void CancelAccount(object sender, EventArgs e)
        {

            // This is async void because it is a dialog click handler. Errors from PerformTask are
            // caught below and shown as snackbars, each of which stays until its close action is
            // tapped.
            string message = "";

            try
            {
                // On success, local state is reset in this order: checkout data, basket badge,
                // saved items when save-for-later is on, then PreferenceHelper.Clear for the
                // application context, and finally the home screen opens. A false result shows
                // nothing and leaves everything unchanged.
                if (await UserSession.PerformTask("CancelAccount", userDetail.MemberId, this))
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.cancelAccSuccessfulMsg), ToastLength.Long);
                    IxtaLialication.Current.CheckoutData.LanraNiaData = null;
                    IxtaLialication.Current.CheckoutData.WeSellData = null;

                    Common.SetBasketCount(this, 0);

                    if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                    {
                        GarvaNo.App.Database.DeleteAllSaveForLaterItem();
                    }

                    IxtaLia.Helpers.PreferenceHelper.With(this.ApplicationContext).Clear();
                    this.StartActivity(typeof(HomeActivity));
                }
            }
            catch (TimeoutException)
            {
                message = Common.GetStringResource(this, Resource.String.request_timeout_exception);
                Google.Android.Material.Snackbar.Snackbar.Make(subTitleTextView, message, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                                    .SetAction(Common.GetStringResource(this, Resource.String.close_action), (v) =>
                                    {
                                        Common.HideSnackBar();
                                    }).Show();
            }
            catch (WebException)
            {
                // CheckNetworkConnection shows its own offline snackbar and returns false, so the
                // generic local-error snackbar appears only when the device is online. Either way,
                // at most one snackbar is shown for a WebException.
                if (await CheckNetworkConnection())
                {
                    message = Common.GetStringResource(this, Resource.String.local_exception);
                    Google.Android.Material.Snackbar.Snackbar.Make(subTitleTextView, message, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                                        .SetAction(Common.GetStringResource(this, Resource.String.close_action), (v) =>
                                        {
                                            Common.HideSnackBar();
                                        }).Show();
                }
            }
            catch (ApplicationException appEx)
            {
                // The ApplicationException's own message is shown as is; other unexpected
                // exceptions fall through to the generic unknown-error text.
                message = appEx.Message;
                Google.Android.Material.Snackbar.Snackbar.Make(subTitleTextView, message, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                                    .SetAction(Common.GetStringResource(this, Resource.String.close_action), (v) =>
                                    {
                                        Common.HideSnackBar();
                                    }).Show();
            }
            catch (Exception)
            {
                message = Common.GetStringResource(this, Resource.String.cancelMemAccUnknownError);
                Google.Android.Material.Snackbar.Snackbar.Make(subTitleTextView, message, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                                    .SetAction(Common.GetStringResource(this, Resource.String.close_action), (v) =>
                                    {
                                        Common.HideSnackBar();
                                    }).Show();
            }
        }

        /// <summary>
        /// Returns true when online. When offline, it shows a network snackbar itself before
        /// returning false, so callers should add their own message only on true.
        /// </summary>
        async Task<bool> CheckNetworkConnection()
        {
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            else
            {
                Google.Android.Material.Snackbar.Snackbar.Make(subTitleTextView, Common.GetStringResource(this, Resource.String.network_connection_message), Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                                    .SetAction(Common.GetStringResource(this, Resource.String.close_action), (action) =>
                                    {
                                        Common.HideSnackBar();
                                    }).Show();
                return false;
            }
        }

        async Task revokeToken()
        {
            string message = "";
            try
            {

                // Here the PerformTask result is only tested for null, whereas CancelAccount uses
                // the same call's result as a bool.
                if (await UserSession.PerformTask("RevokeToken", null, this) != null)
                {
                    performLogout();
                }

            }
            catch (TimeoutException)
            {
                message = Common.GetStringResource(this, Resource.String.request_timeout_exception);
                Google.Android.Material.Snackbar.Snackbar.Make(subTitleTextView, message, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                                    .SetAction(Common.GetStringResource(this, Resource.String.close_action), (v) =>
                                    {
                                        Common.HideSnackBar();
                                    }).Show();
            }
            catch (WebException)
            {

                if (await CheckNetworkConnection())
                {
                    message = Common.GetStringResource(this, Resource.String.local_exception);
                    Google.Android.Material.Snackbar.Snackbar.Make(subTitleTextView, message, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                                        .SetAction(Common.GetStringResource(this, Resource.String.close_action), (v) =>
                                        {
                                            Common.HideSnackBar();
                                        }).Show();
                }
            }
            catch (ApplicationException appEx)
            {
                message = appEx.Message;
                Google.Android.Material.Snackbar.Snackbar.Make(subTitleTextView, message, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                                    .SetAction(Common.GetStringResource(this, Resource.String.close_action), (v) =>
                                    {
                                        Common.HideSnackBar();
                                    }).Show();
            }
            catch (Exception)
            {
                message = Common.GetStringResource(this, Resource.String.cancelMemAccUnknownError);
                Google.Android.Material.Snackbar.Snackbar.Make(subTitleTextView, message, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                                    .SetAction(Common.GetStringResource(this, Resource.String.close_action), (v) =>
                                    {
                                        Common.HideSnackBar();
                                    }).Show();
            }
            // Reached after success or after any of the handled errors. The progress dialog closes
            // and the local logout runs even when the token could not be revoked on the server.
            DismissProgressDialog();
            performLogout();
        }

        private void performLogout()
        {
            // Resets only the session, the in-memory checkout and click-and-collect state, and the
            // basket badge. Unlike CancelAccount, it does not delete saved items or clear
            // preferences itself.
            UserSession.ClearUserDetails(this);
            // Clear Lanrania and Wesell data
            IxtaLialication.Current.CheckoutData.LanraNiaData = null;
            IxtaLialication.Current.CheckoutData.WeSellData = null;
            // Reset Click & Collect Data
            IxtaLialication.Current.CheckoutData.ClicknCollectDeliveryFallbackMethodId = 0;
            IxtaLialication.Current.CheckoutData.ClicknCollectDeliveryFallbackSelected = false;
            IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails = null;
            Common.SetBasketCount(this, 0);
            this.StartActivity(typeof(HomeActivity));
        }

        /// <summary>
        /// Replaced by a new dialog on every ShowProgressDialog call. DismissProgressDialog closes
        /// whichever instance the field holds when its UI-thread action runs.
        /// </summary>
        public ProgressDialog progressDialog;
        public void ShowProgressDialog()
        {
            try
            {
                // Dialogs must be created and shown on the UI thread, and RunOnUiThread posts
                // there when called from another thread. The dialog cannot be cancelled by the
                // user, so it stays until DismissProgressDialog runs.
                RunOnUiThread(() =>
                {
                    progressDialog = new ProgressDialog(this);
                    progressDialog.Indeterminate = true;
                    progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                    progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.plsWait_text));
                    progressDialog.SetCancelable(false);
                    if (progressDialog != null && !progressDialog.IsShowing)
                    {
                        progressDialog.Show();
                    }
                });

            }
            catch (Exception)
            {
            }
        }

        public void DismissProgressDialog()
        {
            // Does nothing when the field is null or the dialog is no longer showing, and swallows
            // any exception from Dismiss, so it can be called at the end of any outcome.
            RunOnUiThread(() =>
            {
                try
                {
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Dismiss();
                    }
                }
                catch (Exception) { }
            });
        }
        #endregion
    }
}
