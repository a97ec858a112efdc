/*
 * Turns the server's pre-login settings into the app's AppSetting model and caches them on the
 * device. LoadPreloginSettings checks the preference store for a JSON copy under "appSettings".
 * Only when that copy is absent does it request settings from SettingRepository, using the package
 * version code and the current environment. It then passes the result through GetAppSetting,
 * serializes it to JSON, stores it together with a separate "minVersion" integer, and publishes it
 * on IxtaLialication.Current along with the currency symbol. GetAppSetting is a plain
 * property-by-property copy with no checks.
 */
using Android.Content;
using RalriLin.Entities;
using RalriLin.Helpers;
using RalriLin.RepositoriesV1.Settings;
using System;
using System.Threading.Tasks;

namespace IxtaLia.Helpers.Commons
{
    public class Settings
    {
        /// <summary>
        /// Copies each listed property of preLoginSettings into a new AppSetting. A null argument
        /// throws NullReferenceException on the first read, so callers must pass a non-null object,
        /// as LoadPreloginSettings does after its null check. Several targets are named differently
        /// from their sources, so match the pairs by the right-hand side: for example,
        /// WesellBasketTotalItemLimit feeds WeSellBasketCapping, and waiveItemDeliveryCharge feeds
        /// ItemDeliveryExemption.
        /// </summary>
        public static AppSetting GetAppSetting(RalriLin.EntitiesV1.Settings.PreLoginSettings preLoginSettings)
        {
            // A new setting needs a line here as well as matching properties on both types. Any
            // AppSetting property left out of this initializer silently keeps its type default,
            // with no error.
            return new AppSetting
            {
                IsEcomEnabled = preLoginSettings.IsEcomEnabled,
                LanraniaMinimumBasketCashAmount = preLoginSettings.LanraniaMinimumBasketCashAmount,
                IsLanraniaEnabled = preLoginSettings.IsLanraniaEnabled,
                IsWeSellEnabled = preLoginSettings.IsWeSellEnabled,
                IsMyAccountEnabled = preLoginSettings.isMyAccountEnabled,
                DoorstepDistance = preLoginSettings.doorstepDistance,
                DoorstepFaqCount = preLoginSettings.doorstepFaqCount,
                IsDoorstepServiceEnabled = preLoginSettings.isDoorstepServiceEnabled,
                CurrencySymbol = preLoginSettings.CurrencySymbol,
                LanraNiaBasketCapping = preLoginSettings.LanraNiaBasketCapping,
                WeSellBasketCapping = preLoginSettings.WesellBasketTotalItemLimit,
                LanraniaBasketMaxQuantity = preLoginSettings.LanraniaBasketItemQuantityLimit,
                WeSellBasketMaxQuantity = preLoginSettings.WesellBasketItemQuantityLimit,
                LowStockIndicatorCount = preLoginSettings.LowStockIndicatorCount,
                ItemDeliveryExemption = preLoginSettings.waiveItemDeliveryCharge,
                ItemDeliveryChargeIncurred = preLoginSettings.itemDeliveryCharge,
                OrderDeliveryExemption = preLoginSettings.waiveDeliveryCharge,
                OrderDeliveryChargeIncurred = preLoginSettings.deliveryCharge,
                ClearBasketIterval = preLoginSettings.ClearBasketIterval,
                minVersion = preLoginSettings.minVersion,
                isLanraNiaCheckoutEnabled = preLoginSettings.IsLanraNiaCheckoutEnabled,
                isWeSellCheckoutEnabled = preLoginSettings.IsWeSellCheckoutEnabled,
                WeSellMinimumBasketAmount = preLoginSettings.WeSellMinimumBasketAmount,
                IsSignUpEmailVerificationEnabled = preLoginSettings.IsSignUpEmailVerificationEnabled,
                IsPaypalRestAddressEnabled = preLoginSettings.IsPaypalRestAddressEnabled,
                isFreshDeskSupportEnabled = preLoginSettings.IsFreshDeskSupportEnabled,
                FreshDeskSupportUrl = preLoginSettings.freshdeskSupportUrl,
                isScannerEnabled = preLoginSettings.isScannerEnabled,
                IsMemberTitleEnabled = preLoginSettings.IsMemberTitleEnabled,
                RoyalMailUrl = preLoginSettings.RoyalMailUrl,
                isCacheDisabled = preLoginSettings.isCacheDisabled,
                IsCapturePlusEnabled = preLoginSettings.IsCapturePlusEnabled,
                BarcodeScanDuration = preLoginSettings.BarcodeScanDuration,
                IsFranchiseGDPREnabled = preLoginSettings.IsFranchiseGDPREnabled,
                postfixCurrencySymbol = preLoginSettings.postfixCurrencySymbol,
                isBazaarvoiceEnabled = preLoginSettings.isBazaarvoiceEnabled,
                gdprMinimumAgeLimit = preLoginSettings.gdprMinimumAgeLimit,
                isBoxesRelevanceSearchEnabled = preLoginSettings.isBoxesRelevanceSearchEnabled,
                IsSaveForLaterEnabled = preLoginSettings.isSaveForLaterEnabled,
                AppShortcuts = preLoginSettings.AppShortcuts,
                IsMembershipCardEnabled = preLoginSettings.isMembershipCardEnabled,
                isMyAccountEmailVerificationEnabled = preLoginSettings.isMyAccountEmailVerificationEnabled,
                IsMemberGDPREnabled = preLoginSettings.IsMemberGDPREnabled,
                FavouritesBoxesAddCountLimit = preLoginSettings.FavouritesBoxesAddCountLimit,
                IsBoxesFlagsEnabled = preLoginSettings.IsBoxesFlagsEnabled,
                isLanraniaPaypalAddressValidationEnabled = preLoginSettings.isLanraniaPaypalAddressValidationEnabled,
                isMyAccountBankTransferEnabled = preLoginSettings.isMyAccountBankTransferEnabled,
                IsQubitEnabled = preLoginSettings.isQubitEnabled,
                isPaypalWalletAddressEnabled = preLoginSettings.isPaypalWalletAddressEnabled,
                IsTestDropEnabled = preLoginSettings.isTestDropEnabled,
                HonorTestDropStorePriceInDays = preLoginSettings.honorTestDropStorePriceInDays,
                IsAnnouncementToBeShown = preLoginSettings.isAnnouncementToBeShown,
                AnnouncementFrequency = preLoginSettings.AnnouncementFrequency,
                IsDisclaimerOn = preLoginSettings.isDisclaimerOn,
                IsBackInStockEnabled = preLoginSettings.isBackInStockEnabled,
                IsReCaptchaOnLoginEnabled = preLoginSettings.isReCaptchaOnLoginEnabled,
                ReCaptchaSiteKey = preLoginSettings.reCaptchaSiteKey,
                IsProofOfIdRequired = preLoginSettings.isProofOfIdRequired,
                IsProofOfIdSecRequired = preLoginSettings.isProofOfIdSecRequired,
                LanraniaRegradingPriceVariance = preLoginSettings.LanraniaRegradingPriceVariance,
                IsClickAndReserveEnabled = preLoginSettings.isClickAndReserveEnabled,
                IsClickandCollectEnabled = preLoginSettings.IsClickandCollectEnabled,
                isDisplayLanraniaShippingNoteEnabled=preLoginSettings.isDisplayLanraniaShippingNoteEnabled,
                HomeBannerDisplayCount = preLoginSettings.homeBannerDisplayCount,
                HomeBannerBaseUrl = preLoginSettings.homeBannerBaseUrl,
                HomeBannerCMSEnabled = preLoginSettings.homeBannerCMSEnabled,
                IsReCaptchaOnClickAndCollectBetaEnabled = preLoginSettings.isReCaptchaOnClickAndCollectBetaEnabled,
                isEmailFloodRecaptchaEnabled=preLoginSettings.isEmailFloodRecaptchaEnabled,
                shortBoxDetailsBoxIdsMaxLimit = preLoginSettings.shortBoxDetailsBoxIdsMaxLimit,
                basketSyncInterval = preLoginSettings.basketSyncInterval,
                StoreSelectionLimitOnFilter = preLoginSettings.storeSelectionLimitOnFilter,
                isStaticImageHostEnabled = preLoginSettings.isStaticImageHostEnabled,
                staticImageBaseUrl = preLoginSettings.staticImageBaseUrl
            };
        }
        /// <summary>
        /// Fetches settings only when nothing is cached under "appSettings". Once a copy is stored,
        /// this method never refreshes it and does not set IxtaLialication.Current.AppSettings, so
        /// another path must load the cached copy into memory.
        /// </summary>
        public static async Task LoadPreloginSettings(Context context)
        {
            try
            {
                // The null passed as the default marks a missing key, and that is the only case
                // that leads to a fetch. Any stored value, however old, skips everything below.
                if (PreferenceHelper.With(context).GetString("appSettings", null) == null)
                {
                    // The version code is converted to text by concatenating it with an empty
                    // string. For example, a code of 57 becomes "57" before it is sent with the
                    // request.
                    string appVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode + "";
                    // Sends the version text and Common.GetAppEnvironment() together with the
                    // fixed first argument 5. Because the call is awaited, nothing is cached or
                    // published until the request completes.
                    RalriLin.EntitiesV1.Settings.PreLoginSettings preLoginSettings = await SettingRepository.GetPreLoginSettings(5, appVersion, Common.GetAppEnvironment());
                    // A null result leaves both the preferences and IxtaLialication.Current
                    // untouched, so the next call finds no cached copy and requests again.
                    if (preLoginSettings != null)
                    {
                        AppSetting appSetting = GetAppSetting(preLoginSettings);
                        string sAppSetting = Newtonsoft.Json.JsonConvert.SerializeObject(appSetting);
                        // This JSON string is exactly what the check above looks for, so once it
                        // is written, later calls stop fetching.
                        PreferenceHelper.With(context).PutString("appSettings", sAppSetting);
                        // minVersion is also stored under its own integer key, where it can be
                        // read without parsing the JSON string.
                        PreferenceHelper.With(context).PutInt("minVersion", appSetting.minVersion);
                        // Both preference writes come before this assignment. If either write
                        // throws, the in-memory settings are not set, even though the JSON copy
                        // may already be stored.
                        IxtaLialication.Current.AppSettings = appSetting;
                        // The currency symbol is copied separately onto IxtaLialication.Current,
                        // so after this path it is held both there and inside AppSettings.
                        IxtaLialication.Current.CurrencySymbol = appSetting.CurrencySymbol;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure from the request, serialization or preference writes surfaces to
                // whoever awaits this Task. If the request itself throws, nothing has been written
                // yet.
                throw ex;
            }
        }
    }
}
