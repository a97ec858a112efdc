using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using GarvaNo;
using GarvaNo.Data;
using GarvaNo.ManagersV1;
using IxtaLia.Sqlite;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Members;
using Xamarin.Forms;
using Application = Android.App.Application;

namespace IxtaLia
{
    /// <summary>
    /// The Android application: created once per process, before any screen. Current holds the
    /// state the screens share; BaseActivity.ValidateAppVariables puts the same defaults back when
    /// it finds CountryCode null.
    /// </summary>
    [Application]
    public class IxtaLialication : Application
    {
        public static IxtaLialication Current { get; private set; }

        public CheckoutData CheckoutData { get; set; }
        public AppSetting AppSettings { get; set; }
        /// <summary>
        /// Empty until the splash screen reads the stored country; the drawer and the requests use
        /// it from then on.
        /// </summary>
        public string CountryCode { get; set; }
        public string CurrencySymbol { get; set; }
        public int basketCount { get; set; }
        public Helpers.Checkout.BasketData basketData { get; set; }
        public Context CurrentContext { get; set; }
        public Activity TempActivity { get; set; }
        public List<Timezone> timeZones { get; set; }
        public List<SaveForLater> GlobalSaveForLaterItems { get; set; }
        public int GlobalScreenHitsCounter { get; set; }
        public List<SuperCategory> SuperCategoryList { get; set; }
        public List<ProductLine> SubCategoryAndCategoryList { get; set; }
        public string objPayPalToken { get; set; }
        /// <summary>
        /// 5 is Android, the value the requests send as their platform.
        /// </summary>
        public int PlatformId { get; set; } = 5;
        public bool reviewpopupopen { get; set; }
        public bool isLoggedFirstTimeCommon { get; set; }
        public SplashScreenManager SplashMgr { get; set; }
        public bool CallInitiatedToSyncSplashActivityData { get; set; }

        public IxtaLialication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Every database call finds SQLiteNative through DependencyService, and SQLiteNative reads
        /// Forms.Context and CurrentContext, so all three are set before the first screen opens.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            Current = this;

            SplashMgr = new SplashScreenManager();
            CurrentContext = this;
            CallInitiatedToSyncSplashActivityData = false;
            GlobalScreenHitsCounter = 0;
            CountryCode = "";
            CurrencySymbol = "";
            SuperCategoryList = new List<SuperCategory>();
            SubCategoryAndCategoryList = new List<ProductLine>();
            AppSettings = new AppSetting();
            GlobalSaveForLaterItems = new List<SaveForLater>();
            CheckoutData = new CheckoutData();
            basketData = new Helpers.Checkout.BasketData();

            if (!Forms.IsInitialized)
                Forms.Init(this, null);
            DependencyService.Register<ISQLite, SQLiteNative>();

            // The screens listen for a shake (to show the membership card) only on a device with
            // an accelerometer; Xamarin.Essentials refuses to start one that is missing.
            try
            {
                Xamarin.Essentials.Accelerometer.Start(Xamarin.Essentials.SensorSpeed.UI);
                Xamarin.Essentials.Accelerometer.Stop();
                Helpers.Common.hasAccelerometer = true;
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException)
            {
                Helpers.Common.hasAccelerometer = false;
            }
        }
    }
}
