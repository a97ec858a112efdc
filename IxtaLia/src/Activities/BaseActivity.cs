/*
 * Shared base for the app's Android screens: it inflates the subclass layout, picks the action
 * bar, mounts the side-menu drawer and builds the options menu from the layout id and the subclass
 * name. OnCreate fills shared statics (application context, Instance, broadcast receivers) and may
 * show a rate-us dialog. OnResume attaches view handlers, registers the two receivers and starts
 * shake detection; OnPause undoes each of these, so the two must stay paired. Menu taps, back
 * presses and scan results all route from here to other activities. Several static helpers read
 * the static context, so they rely on some OnCreate having run first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Preferences;
using Android.Widget;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Activities.OnBoarding;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using RalriLin.Helpers.Models;
using GarvaNo.ManagersV1;
using Newtonsoft.Json;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Snackbar;
using GarvaNo;
using RalriLin.Entities;
using IxtaLia.Receiver;
using GarvaNo.Data;
using IxtaLia.Activities.Zbar;

namespace IxtaLia.Activities
{
    /// <summary>
    /// Subclasses supply layoutResource, and that value steers most branching below: the menu
    /// choice, search visibility, back handling and toolbar behaviour.
    /// </summary>
    [Activity(Label = "")]
    public abstract class BaseActivity : AppCompatActivity
    {
        /// <summary>
        /// Only one of these becomes the action bar: SetupLayout takes the first that the layout
        /// contains, in the order main, rating, checkout.
        /// </summary>
        AndroidX.AppCompat.Widget.Toolbar toolbar, ratingToolbar, checkoutToolBar;
        /// <summary>
        /// Counts back presses on the home layout; OnBackButtonTimerExpired resets it to zero.
        /// </summary>
        int backButtonTapCounter;
        Timer backButtonTimer, welcomePopupTimer;
        ImageView toolbarLogo, subTitleBackImage;

        MenuDrawerFragement menuDrawerFragment;
        Intent intent;

        internal ActionBarDrawerToggle drawerToggle;
        internal DrawerLayout drawerLayout;
        /// <summary>
        /// Set by LoadBasketActivity so repeated basket taps start one BasketActivity; OnResume
        /// clears it, so a new basket can open once the user returns here.
        /// </summary>
        internal bool basketAcitivityStarted = false;

        public ISharedPreferences prefs;
        public PreferenceHelper preferenceHelper;
        protected bool isSearchVisibilityRequired;
        Android.App.AlertDialog welComePopUpbuilder;
        /// <summary>
        /// Overwritten at the end of every OnCreate, so it points at the most recently created
        /// screen of any subclass.
        /// </summary>
        public static BaseActivity Instance;
        public Bundle bundle;

        /// <summary>
        /// Static, so a lock on it is shared by every screen deriving from this class.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// The filters and receivers are static and shared by all subclasses; InitVariables
        /// replaces both receiver instances on each OnCreate, and OnResume and OnPause register and
        /// unregister whichever instance is current.
        /// </summary>
        static IntentFilter updateFilter = new IntentFilter("IxtaLia.Receiver.AppUpdateReceiver");
        static AppUpdateReceiver updateReceiver;

        static IntentFilter PreLoginFilter = new IntentFilter("IxtaLia.Receiver.PreLoginSettingsReceiver");
        static PreLoginSettingsReceiver PreLoginSettingsReceiver;

        /// <summary>
        /// Stored and returned unchanged by setLoadedBasket and getLoadedBasket; the value has no
        /// meaning inside this class.
        /// </summary>
        int basketType;
        /// <summary>
        /// Application context stored by OnCreate before InitRateUsDialog runs; ShowRateUsPopup,
        /// ShowAlertDialog and CheckOnBoardingRequired are static and read it.
        /// </summary>
        private static Context context;

        protected abstract int layoutResource { get; }

        protected abstract string screenName { get; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            savedInstanceState = new Bundle();
            base.OnCreate(savedInstanceState);
            // Must run before InitRateUsDialog, because ShowRateUsPopup reads the static context.
            context = ApplicationContext;

            // The layout must be set before FindControls, which looks up the toolbars and the
            // drawer in it.
            SetContentView(layoutResource);

            Common.isForceUpdateRequired(this);

            if (bundle == null)
            {
                // Application meta-data from the manifest; it is read only while this instance's
                // bundle is still null.
                bundle = PackageManager.GetApplicationInfo(this.PackageName, PackageInfoFlags.MetaData).MetaData;
            }
            
            Common.appContext = ApplicationContext;

            if (prefs == null)
            {
                prefs = PreferenceManager.GetDefaultSharedPreferences(this.ApplicationContext);
            }
            if (preferenceHelper == null)
            {
                preferenceHelper = PreferenceHelper.With(ApplicationContext);
            }

            // FindControls has to run before SetupLayout, which reads the toolbar and drawer
            // fields that FindControls fills.
            FindControls();
            SetupLayout();

            InitVariables(this);
            InitRateUsDialog();
           

            Common.UpdateAppLocale(this);
            // Set last, so Instance refers to a fully set-up screen.
            Instance = this;
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            try
            {
                if (drawerToggle != null)
                {
                    // Syncing after the activity has restored its state makes the toolbar's drawer
                    // indicator match whether the drawer is currently open.
                    drawerToggle.SyncState();
                }
            }
            catch (Exception)
            {
            }
        }

        private void InitVariables(Activity activity)
        {
            // Each created screen increments this counter; ShowAlertDialog resets it to zero once
            // it exceeds 20.
            IxtaLialication.Current.GlobalScreenHitsCounter++;

            // The receivers get fresh instances here; OnResume registers them and OnPause
            // unregisters them.
            PreLoginSettingsReceiver = new PreLoginSettingsReceiver(activity);

            updateReceiver = new AppUpdateReceiver();
            try
            {
                if (Common.hasAccelerometer)
                {
                    // speed is set only when an accelerometer exists; OnResume starts the sensor
                    // only under the same check.
                    speed = Xamarin.Essentials.SensorSpeed.UI;
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }


        private void InitRateUsDialog()
        {
            // Runs on every OnCreate, but ShowRateUsPopup skips excluded screens and shows the
            // dialog only when its stored dates and launch count allow it.
            ShowRateUsPopup(this);

        }

        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                if (toolbarLogo != null)
                {
                    // Handlers are added on each resume and removed in OnPause; without that
                    // removal, every return to the screen would add another subscription and fire
                    // the handler again.
                    toolbarLogo.Click += OnToolBarLogoClicked;
                }
                if (drawerLayout != null)
                {
                    drawerLayout.DrawerOpened += DrawerLayout_DrawerOpened;
                    drawerLayout.DrawerClosed += DrawerLayout_DrawerClosed;
                }
                if (subTitleBackImage != null)
                {
                    subTitleBackImage.Click += subTitleBackImageClick;
                }
                if (prefs == null)
                {
                    prefs = PreferenceManager.GetDefaultSharedPreferences(this.ApplicationContext);
                }
                basketAcitivityStarted = false;
                // The locale is reapplied on resume as well, so a language change made on another
                // screen takes effect here when the user comes back.
                Common.UpdateAppLocale(this);
                Common.isForceUpdateRequired(this);

                // Rebuilding the menu on resume refreshes the basket icon colour and item
                // visibility, which depend on shared state that may have changed elsewhere.
                this.InvalidateOptionsMenu();
                // Matched by the UnregisterReceiver calls in OnPause; both run on the same static
                // receiver instances.
                RegisterReceiver(updateReceiver, updateFilter);
                RegisterReceiver(PreLoginSettingsReceiver, PreLoginFilter);

                try
                {
                    if (Common.hasAccelerometer)
                    {
                        // ShakeDetected is a static event, so the subscription must be removed in
                        // OnPause or a hidden screen would keep reacting to shakes.
                        Xamarin.Essentials.Accelerometer.ShakeDetected += Accelerometer_ShakeDetected;
                        Xamarin.Essentials.Accelerometer.Start(speed);
                    }
                }catch(Exception ex) { Common.TrackError(ex); }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }
        private void RemoveshakeSensor()
        {
            Xamarin.Essentials.Accelerometer.ShakeDetected -= Accelerometer_ShakeDetected;
            // Called after the card screen opens so further shakes do not open it again; OnResume
            // restarts detection when this screen returns.
            Xamarin.Essentials.Accelerometer.Stop();
        }
        protected override void OnPause()
        {
            base.OnPause();

            if (toolbarLogo != null)
            {
                toolbarLogo.Click -= OnToolBarLogoClicked;
            }
            if (drawerLayout != null)
            {
                drawerLayout.DrawerOpened -= DrawerLayout_DrawerOpened;
                drawerLayout.DrawerClosed -= DrawerLayout_DrawerClosed;
            }
            if (subTitleBackImage != null)
            {
                subTitleBackImage.Click -= subTitleBackImageClick;
            }
            try
            {
                if (Common.hasAccelerometer)
                {
                    // Mirrors the OnResume subscription; removing a handler that is not attached
                    // has no effect in C#, so this is harmless after RemoveshakeSensor has already
                    // run.
                    Xamarin.Essentials.Accelerometer.ShakeDetected -= Accelerometer_ShakeDetected;
                    Xamarin.Essentials.Accelerometer.Stop();
                }
            } catch  (Exception ex) { Common.TrackError(ex); }

            try
            {
                if (updateReceiver != null)
                {
                    // Exceptions here are swallowed, so unregistering a receiver that is not
                    // registered does not crash the pause.
                    UnregisterReceiver(updateReceiver);
                }
                if (PreLoginSettingsReceiver != null)
                {
                    UnregisterReceiver(PreLoginSettingsReceiver);
                }
                
            }
            catch (Exception) { }
        }

        private void Accelerometer_ShakeDetected(object sender, EventArgs e)
        {
            if (IxtaLialication.Current.AppSettings.IsMembershipCardEnabled)
            {
                // The signed-in member is stored as encrypted JSON; an empty result means no one
                // is signed in and the shake is ignored.
                var userData = preferenceHelper.GetDecryptedString("userDataSerialized", "");

                if (!string.IsNullOrEmpty(userData))
                {
                    try
                    {
                        Member MemberData = Newtonsoft.Json.JsonConvert.DeserializeObject<Member>(userData);
                        if (MemberData != null)
                        {
                            int userId = MemberData.MemberId;


                            // Builds the lookup key from country code, the literal "cexcard" and
                            // the member id; for example, country code "GB" and member id 42 give
                            // "GBcexcard42".
                            string countryCode = IxtaLialication.Current.CountryCode + "cexcard" + MemberData.MemberId.ToString();

                            var objCardInfo = GarvaNo.App.Database.GetMemberShipDard(countryCode);
                            if (objCardInfo != null)
                            {
                                //show card
                                if (PreferenceHelper.With(this).GetBoolean("shakeEnabled", false))
                                {
                                    var intent = new Intent(Application.Context, typeof(UserMembershipCardActivity));
                                    intent.PutExtra("userId", userId);
                                    this.StartActivity(intent);
                                    RemoveshakeSensor();

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.TrackError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Sampling rate passed to Accelerometer.Start; it stays at the enum default unless
        /// InitVariables finds an accelerometer.
        /// </summary>
        Xamarin.Essentials.SensorSpeed speed;

        public void ToggleAccelerometer()
        {
            try
            {
                // Flips the sensor between running and stopped. Errors, including devices without
                // an accelerometer, are swallowed, so a failed toggle leaves the state as it was.
                if (Xamarin.Essentials.Accelerometer.IsMonitoring)
                    Xamarin.Essentials.Accelerometer.Stop();
                else
                    Xamarin.Essentials.Accelerometer.Start(speed);
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException) { }
            // Other error has occurred.
            catch (Exception) { }
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Clears any toast still on screen so it does not outlive the screen that showed it.
            Common.CancelToast();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);
            var inflater = MenuInflater;
            // Menu choice in order: the order-confirmation layout gets its own menu; the address
            // layout and the listed checkout, payment, scanner and filter screens get the cancel
            // menu; every other screen gets the main menu, or the simple menu when ecommerce is
            // off.
            if (layoutResource == Resource.Layout.layout_order_confirmation)
            {
                inflater.Inflate(Resource.Menu.menu_order_confirmation, menu);
            }
            else if (layoutResource == Resource.Layout.layout_address)
            {
                inflater.Inflate(Resource.Menu.menu_cancel_question, menu);
            }
            else
            {
                // Matches on substrings of LocalClassName, so any subclass whose name contains one
                // of these strings also gets the cancel menu.
                if (this.LocalClassName.Contains("OrderReviewActivity") || this.LocalClassName.Contains("CheckoutAddVoucherActivity") || this.LocalClassName.Contains("BarclayActivity") || this.LocalClassName.Contains("PaymentResultActivity") || this.LocalClassName.Contains("PaypalCheckoutActivity") || this.LocalClassName.Contains("PaymentDetailsActivity") || this.LocalClassName.Contains("BankTransferActivity") || this.LocalClassName.Contains("CheckoutAddVoucherActivity") || this.LocalClassName.Contains("ChangePaypalAddressActivity") || this.LocalClassName.Contains("DonationActivity") || this.LocalClassName.Contains("CheckoutAddressActivity")|| this.LocalClassName.Contains("CheckoutChangeWalletAddressActivity") || this.LocalClassName.Contains("BarcodeScannerHelpActivity")|| this.LocalClassName.Contains("ScannerActivity") || this.LocalClassName.Contains("ProductListFilterActivity") || this.LocalClassName.Contains("ProductListFilterValuesActivity") || this.LocalClassName.Contains("BazaarVoiceData") || this.LocalClassName.Contains("DropngoActivity") || this.LocalClassName.Contains("CheckoutAddContactDetailsActivity") || this.LocalClassName.Contains("WorldpayActivity") || this.LocalClassName.Contains("ClicknCollectBetaThankyouActivity"))
                {
                    inflater.Inflate(Resource.Menu.menu_cancel_question, menu);
                }
                else
                {
                    if (IxtaLialication.Current.AppSettings.IsEcomEnabled)
                    {
                        inflater.Inflate(Resource.Menu.menu_main, menu);
                    }
                    else
                    {
                        inflater.Inflate(Resource.Menu.menu_main_simple, menu);
                    }

                    // The barcode action is hidden on the basket and checkout layouts.
                    if (layoutResource == Resource.Layout.layout_basket || layoutResource == Resource.Layout.layout_checkout)
                    {
                        menu.FindItem(Resource.Id.action_barcode).SetVisible(false);
                    }

                    // An orange icon marks a non-empty basket; when the count is zero the icon
                    // from the menu resource stays.
                    if (IxtaLialication.Current.basketCount > 0)
                    {
                        IMenuItem basketAction = menu.FindItem(Resource.Id.action_basket);

                        if (basketAction != null)
                        {
                            basketAction.SetIcon(Resource.Drawable.ic_basket_orange);
                        }
                    }
                    if (IxtaLialication.Current.AppSettings.IsMyAccountEnabled)
                    {
                        menu.FindItem(Resource.Id.action_user).SetVisible(true);

                    }
                    else
                    {
                        menu.FindItem(Resource.Id.action_user).SetVisible(false);
                    }
                }

                // On the home layout, search follows the subclass's isSearchVisibilityRequired
                // flag; other layouts not in the exclusion list force it visible, and listed
                // layouts keep whatever visibility the menu resource defines.
                if (layoutResource == Resource.Layout.layout_home_page_testing)
                {
                    menu.FindItem(Resource.Id.action_search).SetVisible(isSearchVisibilityRequired);
                }
                else if (layoutResource != Resource.Layout.layout_category && layoutResource != Resource.Layout.layout_basket && layoutResource != Resource.Layout.layout_change_store && layoutResource != Resource.Layout.layout_checkout && layoutResource != Resource.Layout.layout_login && layoutResource != Resource.Layout.layout_order_confirmation && layoutResource != Resource.Layout.layout_order_successful && layoutResource != Resource.Layout.layout_pay_pal_checkout && layoutResource != Resource.Layout.layout_privacy_security && layoutResource != Resource.Layout.layout_product_info && layoutResource != Resource.Layout.layout_my_account && layoutResource != Resource.Layout.layout_address && layoutResource != Resource.Layout.layout_bank_account_details && layoutResource != Resource.Layout.layout_change_email && layoutResource != Resource.Layout.layout_change_password && layoutResource != Resource.Layout.layout_change_username && layoutResource != Resource.Layout.layout_store_locator_details && layoutResource != Resource.Layout.layout_my_account_change_email && layoutResource != Resource.Layout.layout_my_account_change_password && layoutResource != Resource.Layout.layout_search_scanner && !LocalClassName.Contains("ScannerActivity") && layoutResource != Resource.Layout.layout_add_new_address && layoutResource != Resource.Layout.layout_add_ir_address && layoutResource != Resource.Layout.layout_how_we_use_this_app && layoutResource != Resource.Layout.layout_tc_and_cs && layoutResource != Resource.Layout.layout_review && layoutResource != Resource.Layout.layout_delivery_and_charges && layoutResource != Resource.Layout.layout_pop_up_notification)
                {
                    menu.FindItem(Resource.Id.action_search).SetVisible(true);
                }
            }
            // Returning true tells Android to display the inflated menu.
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            switch (id)
            {
                case Android.Resource.Id.Home:
                    // The drawer toggle consumes the home tap when it opens or closes the drawer;
                    // otherwise the home arrow acts as back.
                    if (drawerToggle != null && drawerToggle.OnOptionsItemSelected(item))
                    {
                        return true;
                    }
                    this.OnBackPressed();
                    break;
                case Resource.Id.action_basket:
                    // Tapping the basket while on the account layout does nothing.
                    if (layoutResource == Resource.Layout.layout_my_account)
                    {
                        return true;
                    }
                    // LoadBasketActivity also checks basketAcitivityStarted, so repeated taps open
                    // the basket once.
                    lock (locker)
                        LoadBasketActivity();

                    break;
                case Resource.Id.action_search:

                    intent = new Intent(this, typeof(SearchActivity));
                    StartActivity(intent);
                    break;
                case Resource.Id.action_store:
                    lock (locker)
                    {
                        intent = new Intent(this, typeof(AvailableStoresActivity));
                        // ReorderToFront brings an existing stores screen to the top of the stack
                        // instead of creating another copy.
                        intent.SetFlags(ActivityFlags.ReorderToFront);
                        StartActivity(intent);
                    }
                    break;
                case Resource.Id.action_cancel:
                    Finish();
                    break;
                case Resource.Id.action_barcode:
                    // Runtime permissions exist only from API 23, so older devices launch the
                    // scanner directly; newer ones need the camera permission first.
                    if ((int)Build.VERSION.SdkInt < 23)
                    {
                        intent = new Intent(this, typeof(ScannerActivity));
                        // Request code 1000 is the code OnActivityResult checks for before reading
                        // the scan result.
                        StartActivityForResult(intent, 1000);
                    }
                    else
                    {
                        string[] permissions = { Android.Manifest.Permission.Camera };
                        if (CheckSelfPermission(permissions[0]) == Android.Content.PM.Permission.Granted)
                        {
                            intent = new Intent(this, typeof(ScannerActivity));
                            StartActivityForResult(intent, 1000);
                        }
                        else
                        {
                            // Asks for camera permission with request code 50; the scanner is not
                            // started on this path.
                            RequestPermissions(permissions, 50);
                        }
                    }
                    break;
                case Resource.Id.action_user:
                    if (IxtaLialication.Current.AppSettings.IsMyAccountEnabled)
                    {
                        // Ignored on the login layout itself, so the sign-in screen is not opened
                        // again on top of itself.
                        if (layoutResource == Resource.Layout.layout_login)
                        {
                            return true;
                        }
                        var IntentData = new Intent(Application.Context, typeof(UserSignInSignUpActivity));
                        StartActivity(IntentData);
                    }
                    else
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.message_my_account_disabled), ToastLength.Long);
                    }
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }
            // Handled cases still pass the item to the base implementation afterwards, and its
            // result is returned.
            return base.OnOptionsItemSelected(item);
        }

        public void setLoadedBasket(int baskettype)
        {
            basketType = baskettype;
        }

        public int getLoadedBasket()
        {
            return basketType;
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            savedInstanceState = new Bundle();
            // Whatever the framework restored is replaced by an empty bundle before the base call.
            base.OnRestoreInstanceState(savedInstanceState);

            // Any restored screen except the splash closes itself and relaunches the app's launch
            // activity with a cleared task, so the app starts again from its entry screen instead
            // of resuming mid-flow.
            if (layoutResource != Resource.Layout.layout_splash)
            {
                //recreate app
                this.Finish();
                intent = BaseContext.PackageManager.GetLaunchIntentForPackage(BaseContext.PackageName);
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);
            }
        }

        void InitTools(Bundle savedInstanceState)
        {
            // Initialize Xamarin Forms
            if (!Xamarin.Forms.Forms.IsInitialized)
                Xamarin.Forms.Forms.Init(this, savedInstanceState);
        }

        void FindControls()
        {
            // Each lookup returns null when the current layout lacks that view; code that uses
            // these fields checks for null before use.
            toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarMain);
            ratingToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.rating_toolbar);
            checkoutToolBar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.checkoutToolbarMain);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.layout_drawer);
            subTitleBackImage = FindViewById<ImageView>(Resource.Id.imageSubTitleBackIV);

            // The logo is looked up only when the main toolbar exists, so on rating or checkout
            // toolbars it stays null and gets no click handler.
            if (toolbar != null)
                toolbarLogo = FindViewById<ImageView>(Resource.Id.toolbarLogo);
        }

        void SetupLayout()
        {
            // Must run before SetupDrawer, which copies CountryCode into the drawer fragment.
            ValidateAppVariables();

            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeButtonEnabled(true);
                // The main and checkout toolbars hide the title text; the rating toolbar shows no
                // up arrow but keeps its title.
                SupportActionBar.SetDisplayShowTitleEnabled(false);
            }
            else if (ratingToolbar != null)
            {
                SetSupportActionBar(ratingToolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(false);
                SupportActionBar.SetHomeButtonEnabled(true);
            }
            else if (checkoutToolBar != null)
            {
                SetSupportActionBar(checkoutToolBar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeButtonEnabled(true);
                SupportActionBar.SetDisplayShowTitleEnabled(false);
            }

            SetupDrawer();
            // Records this screen in shared application state; ValidateAppVariables may set it
            // too, and this line always sets it.
            IxtaLialication.Current.TempActivity = this;
        }

        void ValidateAppVariables()
        {
            // A null CountryCode is the sign that shared application state was never filled; it is
            // then reset to defaults, and setting CountryCode to an empty string stops this block
            // from running again.
            if (IxtaLialication.Current.CountryCode == null)
            {
                IxtaLialication.Current.SplashMgr = new SplashScreenManager();
                IxtaLialication.Current.CurrentContext = this;
                IxtaLialication.Current.CallInitiatedToSyncSplashActivityData = false;
                IxtaLialication.Current.GlobalScreenHitsCounter = 0;
                IxtaLialication.Current.CountryCode = "";
                IxtaLialication.Current.CurrencySymbol = "";
                IxtaLialication.Current.SuperCategoryList = new List<SuperCategory>();
                IxtaLialication.Current.SubCategoryAndCategoryList = new List<ProductLine>();
                IxtaLialication.Current.AppSettings = new AppSetting();
                IxtaLialication.Current.TempActivity = this;
                IxtaLialication.Current.GlobalSaveForLaterItems = new List<SaveForLater>();
            }
        }

        void OnToolBarLogoClicked(object sender, EventArgs e)
        {
            HideKeyboard(toolbarLogo);
            intent = new Intent(Application.Context, typeof(HomeActivity));
            // The task is cleared only when leaving a non-home screen while
            // ProductInfoActivity.handleOnBackClick is true, so home becomes the sole screen;
            // otherwise home is pushed on top of the existing stack.
            if (layoutResource != Resource.Layout.layout_home_page_testing && ProductInfoActivity.handleOnBackClick)
            {
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            }
            StartActivity(intent);
        }

        void DrawerLayout_DrawerOpened(object sender, AndroidX.DrawerLayout.Widget.DrawerLayout.DrawerOpenedEventArgs e)
        {
            HideKeyboard(drawerLayout);

            //Check membership card
            Log.Error("membershipcardenabled", "***" + IxtaLialication.Current.AppSettings.IsMembershipCardEnabled.ToString());
            if (IxtaLialication.Current.AppSettings.IsMembershipCardEnabled)
            {
                // The membership-card onboarding opens on every drawer open until something stores
                // the flag as true.
                bool isCompleted = PreferenceHelper.With(this).GetBoolean("isMembershipCardOnBoardingCompleted", false);
                if (!isCompleted)
                {
                    // Open membership card onboarding
                    var intent = new Intent(this, typeof(IxtaLia.Activities.OnBoarding.OnBoardingActivity));
                    intent.PutExtra("isForMembershipCard", true);
                    StartActivity(intent);
                }
            }

            if (IxtaLialication.Current.AppSettings.IsEcomEnabled)
            {
                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                {
                    // menuDrawerFragment is non-null here, because SetupDrawer creates it whenever
                    // drawerLayout exists, and this handler is attached only in that case.
                    menuDrawerFragment.UpdateSaveForLaterCountFromBaseActivity(App.Database.GetWishListItems().Count);
                }
            }
        }

        void SetupDrawer()
        {
            if (drawerLayout != null)
            {
                menuDrawerFragment = new MenuDrawerFragement();
                menuDrawerFragment.countryCode = IxtaLialication.Current.CountryCode;
                // The drawer fragment transaction is added to the back stack, which is why
                // OnBackPressed finishes the screen when exactly one entry remains instead of
                // popping the menu out of its container.
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.frame_layout_main_content_menu_container, menuDrawerFragment)
                    .AddToBackStack(LocalClassName)
                    .Commit();
                // The toggle is bound to the main toolbar field, which is null on layouts that use
                // the rating or checkout toolbar.
                drawerToggle = new ActionBarDrawerToggle(this, drawerLayout,
                                                    toolbar, Resource.String.open_drawer, Resource.String.close_drawer);
            }
        }

        void DrawerLayout_DrawerClosed(object sender, AndroidX.DrawerLayout.Widget.DrawerLayout.DrawerClosedEventArgs e)
        {
            if (layoutResource == Resource.Layout.layout_change_store)
            {
                InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
                if (imm != null)
                {
                    // Closing the drawer on the change-store layout forces the soft keyboard back
                    // up, since opening the drawer hid it.
                    imm.ToggleSoftInput(ShowFlags.Forced, 0);
                }
            }
        }

        public void LoadBasketActivity()
        {
            // Guard against starting the basket twice before this screen pauses; OnResume clears
            // the flag.
            if (!basketAcitivityStarted)
            {
                basketAcitivityStarted = true;
                intent = new Intent(this, typeof(BasketActivity));
                var userData = preferenceHelper.GetDecryptedString("userDataSerialized", "");

                if (!string.IsNullOrEmpty(userData))
                {
                    // Unlike the shake handler, this deserialization has no try block, so
                    // malformed stored JSON raises an exception to the caller.
                    Member MemberData = Newtonsoft.Json.JsonConvert.DeserializeObject<Member>(userData);
                    if (MemberData != null)
                    {
                        int userId = MemberData.MemberId;
                        // The member id travels as the "userId" extra only for a signed-in member;
                        // otherwise the basket starts without it.
                        intent.PutExtra("userId", userId);
                    }
                }
                StartActivity(intent);
            }
        }

        public static void ShowAlertDialog(Activity activityInstance)
        {
            Display display = activityInstance.WindowManager.DefaultDisplay;
            Point size = new Point();
            display.GetSize(size);
            int width = size.X;
            int height = size.Y;

            // Inflated with no parent, so the dialog supplies the layout's container through
            // SetView.
            View view = activityInstance.LayoutInflater.Inflate(Resource.Layout.layout_rating_poptup, null);
            view.Enabled = false;
            Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(activityInstance).Create();
            alert.SetCanceledOnTouchOutside(true);

            alert.SetView(view);
            alert.Show();

            // The screen-hit counter is cleared whenever the dialog shows after more than 20 hits.
            if (IxtaLialication.Current.GlobalScreenHitsCounter > 20)
            {

                ResetHitsCounters();
            }

            view.FindViewById<TextView>(Resource.Id.link_not_rate).Click += delegate
            {
                // "Not now" sets RemindInterval 90 days ahead; ShowRateUsPopup requires that date
                // to have passed, so this blocks the prompt even when nextAlertPromptDate is
                // already due.
                PreferenceHelper.With(activityInstance).PutString("RemindInterval", DateTime.Today.AddDays(90).Date.ToString());
                alert.Dismiss();
            };

            view.FindViewById<TextView>(Resource.Id.link_happy_about_app).Click += delegate
            {
                // Both rating choices move the next prompt 60 days ahead, overriding the 90 days
                // that ShowRateUsPopup stored before it opened the dialog.
                PreferenceHelper.With(context).PutString("nextAlertPromptDate", DateTime.Today.AddDays(60).Date.ToString());

                activityInstance.StartActivity(typeof(RatingNotHappyActivity));


                alert.Dismiss();
            };

            view.FindViewById<TextView>(Resource.Id.link_be_rated).Click += delegate
            {
                PreferenceHelper.With(context).PutString("nextAlertPromptDate", DateTime.Today.AddDays(60).Date.ToString());

                activityInstance.StartActivity(typeof(RatingLoveItActivity));


                alert.Dismiss();
            };

        }

        public static void ShowRateUsPopup(Activity activityInstance)
        {
            // The popup is skipped on rating, scanner, checkout, payment, account-edit, filter and
            // onboarding screens.
            if (activityInstance.Class.SimpleName.Equals("RatingLoveItActivity") || activityInstance.LocalClassName.Equals("RatingNotHappyActivity") || activityInstance.Class.SimpleName.Equals("ScannerActivity") || activityInstance.Class.SimpleName.Equals("OrderReviewActivity") || activityInstance.Class.SimpleName.Equals("CheckoutAddVoucherActivity") || activityInstance.Class.SimpleName.Equals("BarclayActivity") || activityInstance.Class.SimpleName.Equals("PaymentResultActivity") || activityInstance.Class.SimpleName.Equals("PaypalCheckoutActivity") || activityInstance.Class.SimpleName.Equals("PaymentDetailsActivity") || activityInstance.Class.SimpleName.Equals("BankTransferActivity") || activityInstance.Class.SimpleName.Equals("CheckoutAddVoucherActivity") || activityInstance.Class.SimpleName.Equals("ChangePaypalAddressActivity") || activityInstance.Class.SimpleName.Equals("DonationActivity") || activityInstance.Class.SimpleName.Equals("CheckoutAddressActivity") || activityInstance.Class.SimpleName.Equals("CheckoutChangeWalletAddressActivity") || activityInstance.Class.SimpleName.Equals("CheckoutDisplayVoucherActivity") || activityInstance.Class.SimpleName.Equals("UserAddressActivity") || activityInstance.Class.SimpleName.Equals("UserBankDetailsActivity") ||
                activityInstance.Class.SimpleName.Equals("UserContactActivity") || activityInstance.Class.SimpleName.Equals("UserEmailActivity") || activityInstance.Class.SimpleName.Equals("UserForgotPasswordActivity") || activityInstance.Class.SimpleName.Equals("UserNameActivity") || activityInstance.Class.SimpleName.Equals("UserPasswordActivity") || activityInstance.Class.SimpleName.Equals("OrderTrackingActivity") || activityInstance.Class.SimpleName.Equals("ProductListFilterActivity") || activityInstance.Class.SimpleName.Equals("ProductListFilterValuesActivity") || activityInstance.Class.SimpleName.Equals("OnBoardingActivity")|| activityInstance.Class.SimpleName.Equals("BasketSaveforlaterOnboardingActivity") || activityInstance.Class.SimpleName.Equals("BarcodeOnboardingActivity"))
            { return; }
            // Once isAlreadyRated is true, the prompt never shows again.
            if (PreferenceHelper.With(context).GetBoolean("isAlreadyRated", false) != true)
            {
                var prefs = PreferenceManager.GetDefaultSharedPreferences(activityInstance.ApplicationContext);
                var editor = prefs.Edit();
                // Missing preferences default to DateTime.MinValue, which always counts as already
                // passed, so a fresh install waits only on launchTime.
                var nextAlertPromptDate = prefs.GetString("nextAlertPromptDate", DateTime.MinValue.ToString());
                var launchTime = prefs.GetInt("launchTime", 0);


                var getRemindInterval = prefs.GetString("RemindInterval", DateTime.MinValue.ToString());
                TimeSpan d = new TimeSpan(0, 0, 0, 0);
                try
                {
                    DateTime time = Convert.ToDateTime(nextAlertPromptDate);
                    DateTime getRemindIntervalTime = Convert.ToDateTime(getRemindInterval);



                    // Both stored dates must be today or earlier and launchTime at least 3. For
                    // example, a nextAlertPromptDate of yesterday gives a difference of minus one
                    // day, which is not above zero; with launchTime 3 and no RemindInterval
                    // stored, the dialog shows.
                    if (time.Date - DateTime.Today.Date <= d && launchTime >= 3)
                    {
                        if (getRemindIntervalTime.Date - DateTime.Today.Date <= d)
                        {
                            // The launch count and the next prompt date are reset before the
                            // dialog shows, so later screens in the same session do not show it
                            // again.
                            PreferenceHelper.With(context).PutInt("launchTime", 0);
                            PreferenceHelper.With(context).PutString("nextAlertPromptDate", DateTime.Today.AddDays(90).Date.ToString());
                            ShowAlertDialog(activityInstance);
                        }
                    }

                }
                catch (Exception)
                {


                }
            }
        }
        public static void ResetHitsCounters()
        {
            // Called from ShowAlertDialog once the counter passes 20.
            IxtaLialication.Current.GlobalScreenHitsCounter = 0;

        }

        public void OnDrawerOpened()
        {
           
            HideKeyboard(drawerLayout);

        }

        public async Task<bool> CheckNetworkConnection()
        {
            if (!await Common.IsConnectedToInternet())
            {
                // The snackbar is anchored to toolbarLogo, which is non-null only on layouts with
                // the main toolbar; it stays until the retry action hides it.
                Snackbar snackbar = Snackbar.Make(this.toolbarLogo, Common.GetStringResource(this, Resource.String.error_network), Snackbar.LengthIndefinite)
                .SetAction(Common.GetStringResource(this, Resource.String.error_network_retry), action =>
                {
                    Common.HideSnackBar();
                });
                snackbar.Show();
                // False tells the caller to stop its network work; showing the snackbar is the
                // only user-facing effect.
                return false;
            }
            return true;
        }

        public void NavigateToHomeScreen()
        {
            var intent = new Intent(Application.Context, typeof(HomeActivity));
            // ClearTask with NewTask makes the new home screen the only activity in the task.
            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
        }

        public void HideKeyboard(View pView)
        {
            InputMethodManager imm = this.GetSystemService(Context.InputMethodService) as InputMethodManager;
            // A null view is skipped; the keyboard is hidden for the window that holds the given
            // view.
            if (pView != null)
                imm.HideSoftInputFromWindow(pView.WindowToken, 0);
        }

        public override void OnBackPressed()
        {
            int backStackSize = this.SupportFragmentManager.BackStackEntryCount;
            RelativeLayout drawerLayoutRelative = (RelativeLayout)this.FindViewById(Resource.Id.drawer_container);
            // An open drawer takes priority over every other back handling: the press only closes
            // it.
            if (drawerLayout != null && drawerLayout.IsDrawerOpen(drawerLayoutRelative))
                drawerLayout.CloseDrawer(drawerLayoutRelative);

            else if (layoutResource == Resource.Layout.layout_home_page_testing)
            {
                // On the home layout, the first press shows a hint toast and starts a 3.5-second
                // timer; a second press before the timer fires exits. Example: press at 0 ms,
                // counter 1; press at 2000 ms, counter 2, finish; if instead the timer fires at
                // 3500 ms, the counter returns to 0.
                backButtonTapCounter += 1;
                if (backButtonTapCounter == 1)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.message_back_button_tap_again), ToastLength.Short);
                    // Each first press creates a new System.Timers.Timer, whose Elapsed event is
                    // raised on a thread-pool thread rather than the UI thread.
                    backButtonTimer = new Timer();
                    backButtonTimer.Interval = 3500;
                    backButtonTimer.Elapsed += OnBackButtonTimerExpired;
                    backButtonTimer.Start();
                }
                if (backButtonTapCounter == 2)
                {
                    base.OnBackPressed();
                    Finish();
                }
            }

            else
            {
                // One back-stack entry is the drawer fragment added by SetupDrawer; finishing here
                // closes the screen instead of popping the menu fragment and leaving an empty
                // drawer.
                if (backStackSize == 1)
                    this.Finish();
                base.OnBackPressed();
            }
        }

        /*for deciding whether it is two tap on back button on the home page*/
        public void OnBackButtonTimerExpired(System.Object sender, ElapsedEventArgs e)
        {
            // Stopping the timer keeps it from firing again; the tap count starts over at zero.
            backButtonTimer.Stop();
            backButtonTapCounter = 0;
        }

        /*for deciding whether the welcome message should appear on the home page*/
        public void OnWelcomePopUpTimerExpired(System.Object sender, ElapsedEventArgs e)
        {
            if (welcomePopupTimer != null)
            {
                // Stops the timer and closes the welcome dialog if it is still showing; both
                // fields are null-checked.
                welcomePopupTimer.Stop();
            }
            if (welComePopUpbuilder != null && welComePopUpbuilder.IsShowing)
            {
                welComePopUpbuilder.Dismiss();
            }
        }

        public void subTitleBackImageClick(Object sender, EventArgs e)
        {
            // The subtitle back image reuses the same rules as the hardware back button, including
            // closing an open drawer first.
            OnBackPressed();
        }

        protected string GetResource(int resourceId)
        {
            return Common.GetStringResource(this, resourceId);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // 1000 is the request code used when the scanner is started from the barcode menu
            // action; other codes and cancelled scans are ignored.
            if (requestCode == 1000 && resultCode == Result.Ok)
            {
                string scanResult = data.GetStringExtra("scanResultData");
                // A null or empty scan result only shows a toast; any non-empty string is passed
                // on as a search query without further parsing.
                if (scanResult == null || String.IsNullOrEmpty(scanResult))
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.scannedResultNullOrEmpty), ToastLength.Short);
                }
                else
                {
                    //fetch EAN, QR or ISBN
                    var rawCode = scanResult;
                    
                    if (!String.IsNullOrEmpty(rawCode))
                    {
                        Intent intent = new Intent(this, typeof(SearchActivity));
                        intent.PutExtra("SearchQueryFromBase", rawCode);
                        this.StartActivity(intent);
                    }
                }
            }
        }
        #region ReceivedEvent
        public void ReceivedEvent(Activity activity)
        {
            try
            {
                activity.InvalidateOptionsMenu();
                // Replaces the drawer fragment with a new one carrying the current CountryCode;
                // unlike SetupDrawer, this transaction is not added to the back stack.
                menuDrawerFragment = new MenuDrawerFragement();
                menuDrawerFragment.countryCode = IxtaLialication.Current.CountryCode;
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.frame_layout_main_content_menu_container, menuDrawerFragment)
                    .Commit();

            }
            catch (Exception) { }
        }
        public void InvalidateOptionsMenuEvent(Activity activity)
        {
            try
            {
                // Rebuilds the given activity's options menu; any exception is ignored.
                activity.InvalidateOptionsMenu();
            }
            catch (Exception) { }
        }

        
        protected static void CheckOnBoardingRequired(Activity activity)
        {
            // These flags are read through the static context, so some OnCreate must have run
            // first.
            bool isHomescreenOnboarded = PreferenceHelper.With(context).GetBoolean("isHomeScreenOnBoardingCompleted", false);
            bool isBasketOnboarded = PreferenceHelper.With(context).GetBoolean("isHomeScreenBasketOnBoardingCompleted", false);
            bool isSaveforlaterOnboarded = PreferenceHelper.With(context).GetBoolean("isHomeScreenSaveForLaterOnBoardingCompleted", false);
            bool isLoaded = PreferenceHelper.With(context).GetBoolean("isHomeScreenLoadedCompletely", false);

            // The && operators bind tighter than ||, so onboarding opens when home onboarding is
            // incomplete, or basket onboarding is incomplete with ecommerce on, or save-for-later
            // onboarding is incomplete with that feature on and the home screen fully loaded.
            // Example: home done, basket not done, ecommerce on, so it opens.
            if (!isHomescreenOnboarded || (!isBasketOnboarded && IxtaLialication.Current.AppSettings.IsEcomEnabled || !isSaveforlaterOnboarded && IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && isLoaded))
            {
                activity.InvalidateOptionsMenu();

                var intent = new Intent(context, typeof(OnBoardingActivity));
                // NewTask is required because the intent is started from the application context
                // rather than from an activity.
                intent.SetFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
        }

        #endregion
    }
}
