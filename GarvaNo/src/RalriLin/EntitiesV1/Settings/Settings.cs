/*
 * Two plain property bags of app configuration, one for before sign-in and one for after, with no
 * logic of their own. Each value keeps its type's default until something assigns it: flags read
 * false, counts and amounts read 0, and strings read null, so a feature stays off and a limit
 * reads 0 unless set. Some names (minVersion, isDisclaimerOn, isMyAccountEmailVerificationEnabled,
 * isPaypalWalletAddressEnabled) appear in both classes. They are separate properties on separate
 * objects, so setting one object's copy leaves the other's as it was.
 */
namespace RalriLin.EntitiesV1.Settings
{
    /// <summary>
    /// The app's settings for a country before sign-in: what is on, limits, charges, addresses.
    /// </summary>
    public class PreLoginSettings
    {
        public bool IsEcomEnabled { get; set; }
        /// <summary>
        /// Declared int, so this minimum holds whole amounts only. WeSellMinimumBasketAmount below
        /// is decimal and can hold fractions such as 4.99.
        /// </summary>
        public int LanraniaMinimumBasketCashAmount { get; set; }
        public bool IsLanraniaEnabled { get; set; }
        public bool IsWeSellEnabled { get; set; }
        public bool isMyAccountEnabled { get; set; }
        public int doorstepDistance { get; set; }
        public int doorstepFaqCount { get; set; }
        public bool isDoorstepServiceEnabled { get; set; }
        public string CurrencySymbol { get; set; }
        /// <summary>
        /// The basket limits are independent int counts. Nothing here checks one against another,
        /// so a per-item quantity limit may be larger than a basket total.
        /// </summary>
        public int LanraNiaBasketCapping { get; set; }
        public int WesellBasketTotalItemLimit { get; set; }
        public int LanraniaBasketItemQuantityLimit { get; set; }
        public int WesellBasketItemQuantityLimit { get; set; }
        public int LowStockIndicatorCount { get; set; }
        /// <summary>
        /// The four delivery figures are decimal, so a fractional amount such as 2.95 is kept
        /// exactly rather than as a binary approximation.
        /// </summary>
        public decimal waiveItemDeliveryCharge { get; set; }
        public decimal itemDeliveryCharge { get; set; }
        public decimal waiveDeliveryCharge { get; set; }
        public decimal deliveryCharge { get; set; }
        public int ClearBasketIterval { get; set; }
        public int minVersion { get; set; }
        public bool IsLanraNiaCheckoutEnabled { get; set; }
        public bool IsWeSellCheckoutEnabled { get; set; }
        public decimal WeSellMinimumBasketAmount { get; set; }
        public bool IsSignUpEmailVerificationEnabled { get; set; }
        public bool IsPaypalRestAddressEnabled { get; set; }
        public bool IsFreshDeskSupportEnabled { get; set; }
        public string freshdeskSupportUrl { get; set; }
        public bool isScannerEnabled { get; set; }
        public bool IsMemberTitleEnabled { get; set; }
        public string RoyalMailUrl { get; set; }
        public bool isCacheDisabled { get; set; }
        public bool IsCapturePlusEnabled { get; set; }
        /// <summary>
        /// A long rather than an int like the counts around it, so it can hold values beyond int's
        /// range of about 2.1 billion.
        /// </summary>
        public long BarcodeScanDuration { get; set; }
        public bool IsFranchiseGDPREnabled { get; set; }
        /// <summary>
        /// Only a flag; the symbol itself is CurrencySymbol, and nothing in this class places it
        /// before or after an amount.
        /// </summary>
        public bool postfixCurrencySymbol { get; set; }
        public bool isBazaarvoiceEnabled { get; set; }
        public int gdprMinimumAgeLimit { get; set; }
        public bool isBoxesRelevanceSearchEnabled { get; set; }
        public bool isSaveForLaterEnabled { get; set; }
        public string AppShortcuts { get; set; }
        public bool isMembershipCardEnabled { get; set; }
        public bool isMyAccountEmailVerificationEnabled { get; set; }
        public bool IsMemberGDPREnabled { get; set; }
        public int FavouritesBoxesAddCountLimit { get; set; }
        public bool IsBoxesFlagsEnabled { get; set; }
        public bool isLanraniaPaypalAddressValidationEnabled { get; set; }
        public bool isMyAccountBankTransferEnabled { get; set; }
        public bool isQubitEnabled { get; set; }
        public bool isPaypalWalletAddressEnabled { get; set; }
        public bool isTestDropEnabled { get; set; }
        public int honorTestDropStorePriceInDays { get; set; }
        public bool isAnnouncementToBeShown { get; set; }
        public int AnnouncementFrequency { get; set; }
        public bool isDisclaimerOn { get; set; }
        public bool isBackInStockEnabled { get; set; }
        public bool isReCaptchaOnLoginEnabled { get; set; }
        public string reCaptchaSiteKey { get; set; }
        public bool isProofOfIdRequired { get; set; }
        public bool isProofOfIdSecRequired { get; set; }
        public int LanraniaRegradingPriceVariance { get; set; }
        public bool isClickAndReserveEnabled { get; set; }
        public bool IsClickandCollectEnabled { get; set; }
        public bool isDisplayLanraniaShippingNoteEnabled { get; set; }
        public int homeBannerDisplayCount { get; set; }
        public string homeBannerBaseUrl { get; set; }
        public bool homeBannerCMSEnabled { get; set; }
        public bool isReCaptchaOnClickAndCollectBetaEnabled { get; set; }
        public bool isEmailFloodRecaptchaEnabled { get; set; }
        public int shortBoxDetailsBoxIdsMaxLimit { get; set; }
        public int basketSyncInterval { get; set; }
        public int storeSelectionLimitOnFilter { get; set; }
        public bool isStaticImageHostEnabled { get; set; }
        public string staticImageBaseUrl { get; set; }
    }

    /// <summary>
    /// The settings a signed-in member gets: payment methods that are on, the card page's
    /// account, the trade-in address store, insured amounts of the postage services.
    /// </summary>
    public class PostLoginSettings
    {
        public int minVersion { get; set; }
        public string locale { get; set; }
        public string barclaysSharedSecret { get; set; }
        public string barclaysCurrencyCode { get; set; }
        public string barclaysMerchantAccount { get; set; }
        public string barclaysFormActionUrl { get; set; }
        public string barclaysReturnUrl { get; set; }
        public bool isBarclaysAvsEnabled { get; set; }
        public bool isWeSellVoucherEnabled { get; set; }
        public bool isWeSellCardEnabled { get; set; }
        public bool isWeSellPaypalEnabled { get; set; }
        public bool isWeSellBitcoinEnabled { get; set; }
        public bool isPaypalV2ApiEnabled { get; set; }
        public bool isLanraNiaVoucherEnabled { get; set; }
        public bool isLanraNiaBitcoinEnabled { get; set; }
        public bool isLanraNiaBankTransferEnabled { get; set; }
        public bool isLanraNiaChequePaymentEnabled { get; set; }
        public bool isLanraNiaPaypalEnabled { get; set; }
        public bool isDisclaimerOn { get; set; }
        public bool isMyAccountEmailVerificationEnabled { get; set; }
        public bool isPaypalWalletAddressEnabled { get; set; }
        public int shippingLabelRetryMaxLimit { get; set; }
        public bool isLanraniaOrderShippingLabelEnabled { get; set; }
        /// <summary>
        /// iswebuyaddressdynamic and webuyaddressbranchid are independent properties. Nothing here
        /// ties the branch id to the flag, and the id reads 0 until it is assigned.
        /// </summary>
        public bool iswebuyaddressdynamic { get; set; }
        public int webuyaddressbranchid { get; set; }
        public bool isPasswordRequiredForEmailChange { get; set; }
        public int IdProofAgeLimit { get; set; }
        /// <summary>
        /// Three decimal insured amounts, one per postage service, each 0 until set.
        /// </summary>
        public decimal royalMailInsuredAmt { get; set; }
        public decimal collectPlusInsuredAmt { get; set; }
        public decimal anPostInsuredAmt { get; set; }
    }
}
