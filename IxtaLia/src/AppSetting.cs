/*
 * Reads a JSON text into one flat settings object of feature switches, limits, amounts and keys.
 * DeserailizeAppSettings walks the Json.NET token stream. It creates the instance at an opening
 * brace and hands each property-name token to SetProperty. SetProperty steps one token forward to
 * the value and copies it onto the matching property. The value is unboxed, cast or converted
 * according to the property's type. The only state shared between the two methods is the reader's
 * position and the instance being filled, so SetProperty must be called while the reader sits on a
 * property name.
 */
using System;
using System.IO;
using JsonToken = Newtonsoft.Json.JsonToken;
using Newtonsoft.Json;

namespace IxtaLia
{
    /// <summary>
    /// Plain holder of configuration values; every property has a public setter, so callers may
    /// also fill or change it without JSON, and any key absent from the input leaves the type's
    /// default (false, 0 or null).
    /// </summary>
    public class AppSetting
    {
        /// <summary>
        /// Boolean properties are filled by unboxing the token value, so the JSON must hold a
        /// literal true or false; a quoted "true" or a number throws InvalidCastException, and a
        /// JSON null throws NullReferenceException.
        /// </summary>
        public bool IsEcomEnabled { get; set; }
        /// <summary>
        /// Stored as an int although amounts elsewhere are decimal; a JSON value of 9.5 arrives as
        /// a double and Convert.ToInt32 rounds half to even, giving 10, while 8.5 gives 8.
        /// </summary>
        public int LanraniaMinimumBasketCashAmount { get; set; }
        public bool IsLanraniaEnabled { get; set; }
        public bool IsWeSellEnabled { get; set; }
        public bool isBarclaysAvsEnabled { get; set; }
        public string InsightsApiKey { get; set; }
        public string MapsApiKey { get; set; }        
        public string AnalyticsPropertyId { get; set; }
        public string CurrencySymbol { get; set; }
        public bool IsMyAccountEnabled { get; set; }
        public bool IsDoorstepServiceEnabled { get; set; }
        /// <summary>
        /// Integer settings go through Convert.ToInt32, so a JSON number 3 (boxed as long), a
        /// numeric string "3" and a JSON null (giving 0) are all accepted, but a value above
        /// 2147483647 throws OverflowException.
        /// </summary>
        public int DoorstepDistance { get; set; }
        public int DoorstepFaqCount { get; set; }
        public int LanraniaBasketMaxQuantity { get; set; }
        public int WeSellBasketMaxQuantity { get; set; }
        public int LanraNiaBasketCapping { get; set; }
        public int WeSellBasketCapping { get; set; }
        public int LowStockIndicatorCount { get; set; }
        public string BarclaysCurrencyCode { get; set; }
        public string BarclaysMerchantAccount { get; set; }
        public string BarclaysMerchantReturnUrl { get; set; }
        public string BarclaysResultUrl { get; set; }
        public string BarclaysShopperLocale { get; set; }
        public string BarclaysSkinCode { get; set; }
        public string BarclaysHmacKey { get; set; }
        public string VoucherSaltKey { get; set; }
        /// <summary>
        /// Decimal settings use Convert.ToDecimal on the reader's double, so a JSON value of 4.99
        /// becomes 4.99m and an integer 5 becomes 5m.
        /// </summary>
        public decimal ItemDeliveryExemption { get; set; }
        public decimal ItemDeliveryChargeIncurred { get; set; }
        public decimal OrderDeliveryExemption { get; set; }
        public decimal OrderDeliveryChargeIncurred { get; set; }
        public int ClearBasketIterval { get; set; }
        public bool IsDuplicateBankAccountAllowed { get; set; }
        /// <summary>
        /// Read from the key minVersion with exactly this casing, as an int via Convert.ToInt32.
        /// </summary>
        public int minVersion { get; set; }
        public bool isLanraNiaCheckoutEnabled { get; set; }
        public bool isWeSellCheckoutEnabled { get; set; }
        public decimal WeSellMinimumBasketAmount { get; set; }
        /// <summary>
        /// Filled from the JSON key isSignUpEmailVerificationEnabled with a lower-case first
        /// letter, since SetProperty matches keys exactly and not by property name.
        /// </summary>
        public bool IsSignUpEmailVerificationEnabled { get; set; }
        /// <summary>
        /// Filled from the lower-case key isPaypalRestAddressEnabled.
        /// </summary>
        public bool IsPaypalRestAddressEnabled { get; set; }
        public bool isLanraNiaVoucherEnabled { get; set; }
        public bool isWeSellVoucherEnabled { get; set; }
        public bool isLanraNiaPaypalEnabled { get; set; }
        public bool isWeSellPaypalEnabled { get; set; }
        public bool isLanraNiaBitcoinEnabled { get; set; }
        public bool isWeSellBitcoinEnabled { get; set; }
        public bool isLanraNiaBankTransferEnabled { get; set; }
        public bool isLanraNiaChequePaymentEnabled { get; set; }
        public bool isWeSellCardEnabled { get; set; }
        public bool isLanraniaPaypalAddressValidationEnabled { get; set; }
        public bool isFreshDeskSupportEnabled { get; set; }
        public string FreshDeskSupportUrl { get; set; }
        public bool isScannerEnabled { get; set; }
        public string RoyalMailUrl { get; set; }
        public bool isCacheDisabled { get; set; }
        /// <summary>
        /// This and the next three capitalised properties come from keys starting with lower-case
        /// "is", for example isMemberTitleEnabled.
        /// </summary>
        public bool IsMemberTitleEnabled { get; set; }
        public bool IsCapturePlusEnabled { get; set; }
        /// <summary>
        /// Declared as long because SetProperty unboxes the value directly: Json.NET boxes JSON
        /// integers as Int64, so 1500 works, but 1500.0 arrives as a double and the cast throws
        /// InvalidCastException.
        /// </summary>
        public long BarcodeScanDuration { get; set; }
        public bool IsFranchiseGDPREnabled { get; set; }
        public bool isMyAccountBankTransferEnabled { get; set; }
        public bool postfixCurrencySymbol { get; set; }
        public bool isBazaarvoiceEnabled { get; set; }
        public int gdprMinimumAgeLimit { get; set; }
        public bool isBoxesRelevanceSearchEnabled { get; set; }
        public bool IsSaveForLaterEnabled { get; set; }
        public string AppShortcuts { get; set; }
        public bool IsMembershipCardEnabled { get; set; }
        /// <summary>
        /// When the JSON has key isMyAccountEmailVerificationEnabled, SetProperty assigns this
        /// lower-case-named property; C# treats IsMyAccountEmailVerificationEnabled further down as
        /// a different member.
        /// </summary>
        public bool isMyAccountEmailVerificationEnabled { get; set; }
        public bool IsReCaptchaOnLoginEnabled { get; set; }
        public bool IsMemberGDPREnabled { get; set; }
        /// <summary>
        /// Filled from the key favouritesBoxesAddCountLimit, lower-case first letter.
        /// </summary>
        public int FavouritesBoxesAddCountLimit { get; set; }        
        public bool IsQubitEnabled { get; set; }
        public bool isPaypalWalletAddressEnabled { get; set; }
        public bool IsBoxesFlagsEnabled { get; set; }
        public bool IsTestDropEnabled { get; set; }
        /// <summary>
        /// Filled from the key honorTestDropStorePriceInDays through Convert.ToInt32.
        /// </summary>
        public int HonorTestDropStorePriceInDays { get; set; }
        public bool IsAnnouncementToBeShown { get; set; }
        public int AnnouncementFrequency { get; set; }
        /// <summary>
        /// Filled from the key reCaptchaSiteKey; a JSON number here makes the string cast throw
        /// InvalidCastException.
        /// </summary>
        public string ReCaptchaSiteKey { get; set; }
        public bool IsDisclaimerOn { get; set; }
        public bool IsBackInStockEnabled { get; set; }
        public bool IsProofOfIdRequired { get; set; }
        /// <summary>
        /// Filled from the JSON key isProofOfId2Required, not from a key matching this property's
        /// name.
        /// </summary>
        public bool IsProofOfIdSecRequired { get; set; }
        public int LanraniaRegradingPriceVariance { get; set; }
        public bool IsClickandCollectEnabled { get; set; }
        public bool IsClickAndReserveEnabled { get; set; }
        public bool IsReCaptchaOnClickAndCollectBetaEnabled { get; set; }
        public int HomeBannerDisplayCount { get; set; }
        public string HomeBannerBaseUrl { get; set; }
        public bool HomeBannerCMSEnabled { get; set; }
        public bool isPasswordRequiredForEmailChange { get; set; }
        public bool IsMyAccountEmailVerificationEnabled { get; set; }
        public bool IsPaypalV2ApiEnabled { get; set; }
        public bool isEmailFloodRecaptchaEnabled { get; set; }
        /// <summary>
        /// The keys shortBoxDetailsBoxIdsMaxLimit and basketSyncInterval match these names exactly;
        /// the two limits that follow come from keys with a lower-case first letter.
        /// </summary>
        public int shortBoxDetailsBoxIdsMaxLimit { get; set; }
        public int basketSyncInterval { get; set; }
        public int StoreSelectionLimitOnFilter { get; set; }
        public int ShippingLabelRetryMaxLimit { get; set; }
        public bool IsLanraniaOrderShippingLabelEnabled { get; set; }
        public bool isDisplayLanraniaShippingNoteEnabled { get; set; }
        public bool iswebuyaddressdynamic { get; set; }
        /// <summary>
        /// Integer read through Convert.ToInt32, so a JSON string such as "12" is also accepted.
        /// </summary>
        public int webuyaddressbranchid { get; set; }
        public bool isStaticImageHostEnabled { get; set; }
        public string staticImageBaseUrl { get; set; }
        /// <summary>
        /// Filled from the key IdProofAgeLimit with a capital I, unlike most neighbouring keys.
        /// </summary>
        public int IdProofAgeLimit { get; set; }

        /// <summary>
        /// Builds a settings instance from JSON text by reading tokens one at a time rather than by
        /// reflection. Only property names listed in SetProperty are applied. Input with no object
        /// yields null, for example an empty string, where Read returns false at once. A null
        /// string makes the StringReader constructor throw ArgumentNullException. Malformed JSON
        /// makes Read throw JsonReaderException.
        /// </summary>
        public static AppSetting DeserailizeAppSettings(string appSetting)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(appSetting));
            // Stays null until an opening brace is seen, which is what the method returns when the
            // text holds no object.
            AppSetting appsetting = default(AppSetting);
            // Each pass consumes one token; SetProperty consumes a second one, the value, so the
            // loop resumes at the token after that value.
            while (reader.Read())
            {
                // Tokens other than the three handled below, such as a leading array bracket, are
                // skipped, so for input like [{...}] the first object inside is the one read.
                if (reader.TokenType == JsonToken.StartObject)
                {
                    // A fresh instance is made at each opening brace, discarding anything filled
                    // before it.
                    appsetting = new AppSetting();
                }
                else if (reader.TokenType == JsonToken.PropertyName)
                {
                    // The reader is positioned on the name here; SetProperty relies on this to
                    // read the name before moving forward.
                    SetProperty(reader, appsetting);
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    // The first closing brace ends parsing, so any text after the first object is
                    // not read.
                    return appsetting;
                }
            }
            // Reached only when the tokens run out without a closing brace, returning null or a
            // partly filled instance.
            return appsetting;
        }

        /// <summary>
        /// Copies one JSON value onto the matching property. The reader must be on a PropertyName
        /// token when called; it is left on that property's value token. Each case converts
        /// according to the target type. Bools are unboxed, strings are cast, ints and decimals go
        /// through Convert, and the long property is unboxed. A mismatched JSON type for a bool,
        /// string or long property raises an exception that propagates out of
        /// DeserailizeAppSettings.
        /// </summary>
        private static void SetProperty(JsonReader reader, AppSetting appSetting)
        {
            // For a PropertyName token Json.NET exposes the name as a string in Value, so this
            // cast reads the key.
            var propname = (string)reader.Value;
            // Moves to the value token; without this step every case would read the key string
            // instead of its value.
            reader.Read();

            // Matching is ordinal and case-sensitive, so "IsEcomEnabled" sets the flag but
            // "isEcomEnabled" is ignored; when a key appears twice, the later value overwrites the
            // earlier one.
            switch (propname)
            {
                case "IsEcomEnabled":
                    // Unboxing requires a JSON boolean; reader.Value is a boxed bool only for true
                    // or false tokens.
                    appSetting.IsEcomEnabled = (bool)reader.Value;
                    break;
                case "IsLanraniaEnabled":
                    appSetting.IsLanraniaEnabled = (bool)reader.Value;
                    break;
                case "IsWeSellEnabled":
                    appSetting.IsWeSellEnabled = (bool)reader.Value;
                    break;
                case "MapsApiKey":
                    // A JSON null gives a null string here rather than an exception, while a JSON
                    // number throws InvalidCastException.
                    appSetting.MapsApiKey = (string)reader.Value;
                    break;
                case "AnalyticsPropertyId":
                    appSetting.AnalyticsPropertyId = (string)reader.Value;
                    break;
                case "CurrencySymbol":
                    appSetting.CurrencySymbol = (string)reader.Value;
                    break;
                case "IsMyAccountEnabled":
                    appSetting.IsMyAccountEnabled = (bool)reader.Value;
                    break;
                case "IsDoorstepServiceEnabled":
                    appSetting.IsDoorstepServiceEnabled = (bool)reader.Value;
                    break;
                case "DoorstepDistance":
                    // Example: "DoorstepDistance": 25 gives a boxed long 25, which Convert.ToInt32
                    // turns into 25.
                    appSetting.DoorstepDistance = Convert.ToInt32(reader.Value);
                    break;
                case "DoorstepFaqCount":
                    appSetting.DoorstepFaqCount = Convert.ToInt32(reader.Value);
                    break;
                case "LanraniaBasketMaxQuantity":
                    appSetting.LanraniaBasketMaxQuantity = Convert.ToInt32(reader.Value);
                    break;
                case "LanraniaMinimumBasketCashAmount":
                    // A JSON amount such as 10.75 is rounded to the int 11 here, losing its
                    // fraction.
                    appSetting.LanraniaMinimumBasketCashAmount = Convert.ToInt32(reader.Value);
                    break;
                case "WeSellBasketMaxQuantity":
                    appSetting.WeSellBasketMaxQuantity = Convert.ToInt32(reader.Value);
                    break;
                case "LanraNiaBasketCapping":
                    appSetting.LanraNiaBasketCapping = Convert.ToInt32(reader.Value);
                    break;
                case "WeSellBasketCapping":
                    appSetting.WeSellBasketCapping = Convert.ToInt32(reader.Value);
                    break;
                case "LowStockIndicatorCount":
                    appSetting.LowStockIndicatorCount = Convert.ToInt32(reader.Value);
                    break;
                case "BarclaysCurrencyCode":
                    appSetting.BarclaysCurrencyCode = (string)reader.Value;
                    break;
                case "BarclaysMerchantAccount":
                    appSetting.BarclaysMerchantAccount = (string)reader.Value;
                    break;
                case "BarclaysMerchantReturnUrl":
                    appSetting.BarclaysMerchantReturnUrl = (string)reader.Value;
                    break;
                case "BarclaysResultUrl":
                    appSetting.BarclaysResultUrl = (string)reader.Value;
                    break;
                case "BarclaysShopperLocale":
                    appSetting.BarclaysShopperLocale = (string)reader.Value;
                    break;
                case "BarclaysSkinCode":
                    appSetting.BarclaysSkinCode = (string)reader.Value;
                    break;
                case "BarclaysHmacKey":
                    appSetting.BarclaysHmacKey = (string)reader.Value;
                    break;
                case "VoucherSaltKey":
                    appSetting.VoucherSaltKey = (string)reader.Value;
                    break;
                case "ItemDeliveryExemption":
                    // Example: "ItemDeliveryExemption": 20 arrives as long 20 and becomes 20m; a
                    // JSON null gives 0m.
                    appSetting.ItemDeliveryExemption = Convert.ToDecimal(reader.Value);
                    break;
                case "ItemDeliveryChargeIncurred":
                    appSetting.ItemDeliveryChargeIncurred = Convert.ToDecimal(reader.Value);
                    break;
                case "OrderDeliveryExemption":
                    appSetting.OrderDeliveryExemption = Convert.ToDecimal(reader.Value);
                    break;
                case "OrderDeliveryChargeIncurred":
                    appSetting.OrderDeliveryChargeIncurred = Convert.ToDecimal(reader.Value);
                    break;
                case "ClearBasketIterval":
                    appSetting.ClearBasketIterval = Convert.ToInt32(reader.Value);
                    break;
                case "IsDuplicateBankAccountAllowed":
                    appSetting.IsDuplicateBankAccountAllowed = (bool)reader.Value;
                    break;
                case "minVersion":
                    // Convert.ToInt32 with a JSON null returns 0, so an explicit null reads the
                    // same as a missing key.
                    appSetting.minVersion = Convert.ToInt32(reader.Value);
                    break;
                case "isLanraNiaCheckoutEnabled":
                    appSetting.isLanraNiaCheckoutEnabled = (bool)reader.Value;
                    break;
                case "isWeSellCheckoutEnabled":
                    appSetting.isWeSellCheckoutEnabled = (bool)reader.Value;
                    break;
                case "postfixCurrencySymbol":
                    appSetting.postfixCurrencySymbol = (bool)reader.Value;
                    break;
                case "isBazaarvoiceEnabled":
                    appSetting.isBazaarvoiceEnabled = (bool)reader.Value;
                    break;
                case "gdprMinimumAgeLimit":
                    appSetting.gdprMinimumAgeLimit = Convert.ToInt32(reader.Value);
                    break;
                case "isBoxesRelevanceSearchEnabled":
                    appSetting.isBoxesRelevanceSearchEnabled = (bool)reader.Value;
                    break;
                case "WeSellMinimumBasketAmount":
                    // Unlike the int minimum basket amount above, this keeps the fraction: 7.5
                    // becomes 7.5m.
                    appSetting.WeSellMinimumBasketAmount = Convert.ToDecimal(reader.Value);
                    break;
                case "isLanraNiaVoucherEnabled":
                    appSetting.isLanraNiaVoucherEnabled = (bool)reader.Value;
                    break;
                case "isWeSellVoucherEnabled":
                    appSetting.isWeSellVoucherEnabled = (bool)reader.Value;
                    break;
                case "isLanraNiaPaypalEnabled":
                    appSetting.isLanraNiaPaypalEnabled = (bool)reader.Value;
                    break;
                case "isWeSellPaypalEnabled":
                    appSetting.isWeSellPaypalEnabled = (bool)reader.Value;
                    break;
                case "isLanraNiaBitcoinEnabled":
                    appSetting.isLanraNiaBitcoinEnabled = (bool)reader.Value;
                    break;
                case "isWeSellBitcoinEnabled":
                    appSetting.isWeSellBitcoinEnabled = (bool)reader.Value;
                    break;
                case "isLanraNiaBankTransferEnabled":
                    appSetting.isLanraNiaBankTransferEnabled = (bool)reader.Value;
                    break;
                case "isLanraNiaChequePaymentEnabled":
                    appSetting.isLanraNiaChequePaymentEnabled = (bool)reader.Value;
                    break;
                case "isWeSellCardEnabled":
                    appSetting.isWeSellCardEnabled = (bool)reader.Value;
                    break;
                case "isLanraniaPaypalAddressValidationEnabled":
                    appSetting.isLanraniaPaypalAddressValidationEnabled = (bool)reader.Value;
                    break;
                // The key starts with a lower-case "is" while the property starts with "Is";
                // renaming either side stops this value being read.
                case "isSignUpEmailVerificationEnabled":
                    appSetting.IsSignUpEmailVerificationEnabled = (bool)reader.Value;
                    break;                
                case "isPaypalRestAddressEnabled":
                    appSetting.IsPaypalRestAddressEnabled = (bool)reader.Value;
                    break;
                case "isFreshDeskSupportEnabled":
                    appSetting.isFreshDeskSupportEnabled = (bool)reader.Value;
                    break;
                case "FreshDeskSupportUrl":
                    appSetting.FreshDeskSupportUrl = (string)reader.Value;
                    break;
                case "isScannerEnabled":
                    appSetting.isScannerEnabled = (bool)reader.Value;
                    break;                
                case "isCacheDisabled":
                    appSetting.isCacheDisabled = (bool)reader.Value;
                    break;
                case "isMemberTitleEnabled":
                    appSetting.IsMemberTitleEnabled = (bool)reader.Value;
                    break;
                case "isCapturePlusEnabled":
                    appSetting.IsCapturePlusEnabled = (bool)reader.Value;
                    break;
                case "BarcodeScanDuration":
                    // Direct unbox to long: works for integer tokens only, so 3000 succeeds and
                    // "3000" or 3000.5 throws InvalidCastException.
                    appSetting.BarcodeScanDuration = (long)reader.Value;
                    break;
                case "isFranchiseGDPREnabled":
                    appSetting.IsFranchiseGDPREnabled = (bool)reader.Value;
                    break;
                case "isMyAccountBankTransferEnabled":
                    appSetting.isMyAccountBankTransferEnabled = (bool)reader.Value;
                    break;
                case "IsSaveForLaterEnabled":
                    appSetting.IsSaveForLaterEnabled = (bool)reader.Value;
                    break;
                case "AppShortcuts":
                    appSetting.AppShortcuts = (string)reader.Value;
                    break;
                case "IsMembershipCardEnabled":
                    appSetting.IsMembershipCardEnabled = (bool)reader.Value;
                    break;
                case "isMyAccountEmailVerificationEnabled":
                    // Assigns the lower-case-named property, so
                    // IsMyAccountEmailVerificationEnabled keeps whatever value it had.
                    appSetting.isMyAccountEmailVerificationEnabled = (bool)reader.Value;
                    break;
                case "IsReCaptchaOnLoginEnabled":
                    appSetting.IsReCaptchaOnLoginEnabled = (bool)reader.Value;
                    break;
                case "isMemberGDPREnabled":
                    appSetting.IsMemberGDPREnabled = (bool)reader.Value;
                    break;
                case "favouritesBoxesAddCountLimit":
                    // Key uses a lower-case f although the property starts with F.
                    appSetting.FavouritesBoxesAddCountLimit = Convert.ToInt32(reader.Value);
                    break;                
                case "isQubitEnabled":
                    appSetting.IsQubitEnabled = (bool)reader.Value;
                    break;                
                case "isPaypalWalletAddressEnabled":
                    appSetting.isPaypalWalletAddressEnabled = (bool)reader.Value;
                    break;                
                case "isBoxesFlagsEnabled":
                    appSetting.IsBoxesFlagsEnabled = (bool)reader.Value;
                    break;                
                case "IsTestDropEnabled":
                    appSetting.IsTestDropEnabled = (bool)reader.Value;
                    break;                
                case "honorTestDropStorePriceInDays":
                    appSetting.HonorTestDropStorePriceInDays = Convert.ToInt32(reader.Value);
                    break;                
                case "isAnnouncementToBeShown":
                    appSetting.IsAnnouncementToBeShown = (bool)reader.Value;
                    break;
                case "AnnouncementFrequency":
                    appSetting.AnnouncementFrequency = Convert.ToInt32(reader.Value);
                    break;
                case "isDisclaimerOn":
                    appSetting.IsDisclaimerOn = (bool)reader.Value;
                    break;                
                case "isBackInStockEnabled":
                    appSetting.IsBackInStockEnabled = (bool)reader.Value;
                    break;                
                    // This case and the one after it are ordinary labels of the same switch
                    // despite the extra indentation.
                    case "reCaptchaSiteKey":
                    appSetting.ReCaptchaSiteKey = (string)reader.Value;
                    break;
                case "isProofOfIdRequired":
                    appSetting.IsProofOfIdRequired = (bool)reader.Value;
                    break;                
                // The key contains the digit 2, while the property it sets is named with "Sec".
                case "isProofOfId2Required":
                    appSetting.IsProofOfIdSecRequired = (bool)reader.Value;
                    break;                
                    case "lanraniaRegradingPriceVariance":
                    appSetting.LanraniaRegradingPriceVariance = Convert.ToInt32(reader.Value);
                    break;
                case "isClickandCollectEnabled":
                    appSetting.IsClickandCollectEnabled = (bool)reader.Value;
                    break;
                case "isClickAndReserveEnabled":
                    appSetting.IsClickAndReserveEnabled = (bool)reader.Value;
                    break;
                case "isReCaptchaOnClickAndCollectBetaEnabled":
                    appSetting.IsReCaptchaOnClickAndCollectBetaEnabled = (bool)reader.Value;
                    break;
                case "HomeBannerCMSEnabled":
                    appSetting.HomeBannerCMSEnabled = (bool)reader.Value;
                    break;
                case "HomeBannerBaseUrl":
                    appSetting.HomeBannerBaseUrl = (string)reader.Value;
                    break;
                case "HomeBannerDisplayCount":
                    // Integer read through Convert.ToInt32, so a value of 3.0 gives 3.
                    appSetting.HomeBannerDisplayCount = Convert.ToInt32(reader.Value);
                    break;
                case "isPasswordRequiredForEmailChange":
                    appSetting.isPasswordRequiredForEmailChange = (bool)reader.Value;
                    break;                
                case "isEmailFloodRecaptchaEnabled":
                    appSetting.isEmailFloodRecaptchaEnabled = (bool)reader.Value;
                    break;                
                case "isPaypalV2ApiEnabled":
                    appSetting.IsPaypalV2ApiEnabled = (bool)reader.Value;
                    break;                
                case "shortBoxDetailsBoxIdsMaxLimit":
                    appSetting.shortBoxDetailsBoxIdsMaxLimit = Convert.ToInt32(reader.Value);
                    break;
                case "basketSyncInterval":
                    appSetting.basketSyncInterval = Convert.ToInt32(reader.Value);
                    break;
                case "storeSelectionLimitOnFilter":
                    // Key storeSelectionLimitOnFilter, lower-case first letter, sets
                    // StoreSelectionLimitOnFilter.
                    appSetting.StoreSelectionLimitOnFilter = Convert.ToInt32(reader.Value);
                    break;                
                case "shippingLabelRetryMaxLimit":
                    appSetting.ShippingLabelRetryMaxLimit = Convert.ToInt32(reader.Value);
                    break;
                case "isLanraniaOrderShippingLabelEnabled":
                    appSetting.IsLanraniaOrderShippingLabelEnabled = (bool)reader.Value;
                    break;                
                case "isDisplayLanraniaShippingNoteEnabled":
                    appSetting.isDisplayLanraniaShippingNoteEnabled = (bool)reader.Value;
                    break;                
                case "iswebuyaddressdynamic":
                    appSetting.iswebuyaddressdynamic = (bool)reader.Value;
                    break;                
                case "webuyaddressbranchid":
                    // Convert.ToInt32 also parses a numeric string, so "105" and 105 give the same
                    // result.
                    appSetting.webuyaddressbranchid = Convert.ToInt32(reader.Value);
                    break;
                case "isStaticImageHostEnabled":
                    appSetting.isStaticImageHostEnabled = (bool)reader.Value;
                    break;                
                case "staticImageBaseUrl":
                    // A JSON null leaves this property null.
                    appSetting.staticImageBaseUrl = (string)reader.Value;
                    break;
                case "IdProofAgeLimit":
                    // Last mapped key; any new setting needs a property above and a case here, or
                    // its key falls to the default branch.
                    appSetting.IdProofAgeLimit = Convert.ToInt32(reader.Value);
                    break;

                // Keys with no case are ignored and the reader is left on their value, so the
                // calling loop continues from the next token.
                default:
                    break;

            }
        }
    }
}
