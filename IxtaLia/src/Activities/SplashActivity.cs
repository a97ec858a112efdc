using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using GarvaNo;
using GarvaNo.Entities;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Activities.OrderTracking;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Commons;
using RalriLin.Common;
using RalriLin.EntitiesV1.Boxes.BoxLists;

namespace IxtaLia.Activities
{
    /// <summary>
    /// The launcher. It is the only screen BaseActivity lets come back from saved state; every
    /// other screen relaunches the app through it, so the first-run work is done here once per
    /// start.
    /// </summary>
    [Activity(Label = "", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : BaseActivity
    {
        /// <summary>
        /// A first run has no stored country yet; the app starts in the UK until the user picks a
        /// region in the settings.
        /// </summary>
        const string DefaultCountryCode = "UK";

        protected override int layoutResource => Resource.Layout.layout_splash;
        protected override string screenName => "Splash Screen";

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The country must be set before the settings are fetched, because the requests go
            // to the service of that country.
            SetCountryAndCulture();
            await LoadSettings();

            Common.SubscribeToFirebaseTopics(this);
            Common.GetGlobalNumberOfLaunch(this);

            OpenFirstScreen();
        }

        /// <summary>
        /// Reads the "CountryCode" row that SelectCountryActivity writes; a first run writes the
        /// default one.
        /// </summary>
        private void SetCountryAndCulture()
        {
            var countryData = App.Database.GetJalteNorMetaData("CountryCode");
            if (countryData == null || string.IsNullOrEmpty(countryData.Value))
            {
                countryData = new JalteNorMetaData { Key = "CountryCode", Value = DefaultCountryCode };
                App.Database.SaveJalteNorMetaData(countryData);
            }

            IxtaLialication.Current.CountryCode = countryData.Value;
            CountryInformation.SetCountry(countryData.Value);
            CultureInformation.SetCulture(countryData.Value);
        }

        /// <summary>
        /// Settings.LoadPreloginSettings fetches only when nothing is cached, so a cached copy is
        /// put in memory here first. A failed fetch leaves the defaults; RepositoryHelper tries
        /// again when the home screen loads. A signed-in member's copy also holds the post-login
        /// settings, which the sign-in and sign-up screens store as "appSettingPostLogin".
        /// </summary>
        private async Task LoadSettings()
        {
            var preferences = PreferenceHelper.With(this);
            var cachedSettings = (preferences.GetDecryptedBoolean("isLoggedIn") ? preferences.GetString("appSettingPostLogin", null) : null) ?? preferences.GetString("appSettings", null);
            if (!string.IsNullOrEmpty(cachedSettings))
            {
                // Read back as it was written (JsonConvert, the properties' own names).
                var appSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<AppSetting>(cachedSettings);
                if (appSettings != null)
                {
                    IxtaLialication.Current.AppSettings = appSettings;
                    IxtaLialication.Current.CurrencySymbol = appSettings.CurrencySymbol;
                }
            }

            try
            {
                await Settings.LoadPreloginSettings(this);
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// A link or shortcut names its screen through the extra that screen reads; the extras are
        /// passed on as they came. Without one the app opens on the home screen.
        /// </summary>
        private void OpenFirstScreen()
        {
            Type firstScreen = typeof(HomeActivity);
            if (!string.IsNullOrEmpty(Intent.GetStringExtra("emailToken")))
            {
                firstScreen = typeof(UserSignInSignUpActivity);
            }
            else if (Intent.GetIntExtra("NavigateFromShortcuts", -1) == 1)
            {
                firstScreen = typeof(OrderTrackingActivity);
            }
            else if (Intent.HasExtra("openNearbyFragment"))
            {
                firstScreen = typeof(AvailableStoresActivity);
            }

            var intent = new Intent(this, firstScreen);
            if (Intent.HasExtra("emailToken"))
                intent.PutExtra("emailToken", Intent.GetStringExtra("emailToken"));
            if (Intent.HasExtra("HandleOnBackClick"))
                intent.PutExtra("HandleOnBackClick", Intent.GetBooleanExtra("HandleOnBackClick", false));
            if (Intent.HasExtra("NavigateFromShortcuts"))
                intent.PutExtra("NavigateFromShortcuts", Intent.GetIntExtra("NavigateFromShortcuts", -1));
            if (Intent.HasExtra("openNearbyFragment"))
                intent.PutExtra("openNearbyFragment", Intent.GetIntExtra("openNearbyFragment", -1));
            StartActivity(intent);
            Finish();
        }
    }
}
