/*
 * Loads the member's PayPal wallet address from the server and fills the payment details screen.
 * GetWalletAddress asks UserSession.PerformTask for the PayPal wallet, keeps a non-empty address
 * encrypted in preferences and shows it, or clears it. DisplayPaymentDetails resets the shared
 * raiseErrorAndStopProcessing flag and sets it when availPaymentMethods is null. That flag gates
 * the address, voucher value, recycle options, bank and PayPal displays, and when it is set, error
 * title and subtitle strings are loaded instead.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxtaLia.Helpers;
using System;

namespace IxtaLia.Activities.Checkout
{
    public partial class PaymentDetailsActivity : BaseActivity
    {
        #region COMMON FUNCTIONS
        #region  GET WALLET ADDRESS
        /***** Paypal address  *****/
        private async System.Threading.Tasks.Task GetWalletAddress()
        {
            try
            {
                // The email is only a starting value: both branches below replace it before
                // DisplayPaypalAddress runs.
                paypalAddress = memberData.Email;
                var getWalletObj = new RalriLin.Entities.GetWalletAddressParams()
                {
                    UserId = IxtaLialication.Current.CheckoutData.UserId,
                    PaymentType = RalriLin.Entities.EnumWalletPaymentTypes.Paypal
                };

                // Because response is dynamic, the member chain below resolves at runtime, and a
                // missing member throws into the catch.
                dynamic response = await UserSession.PerformTask(nameof(GetWalletAddress), getWalletObj, this);

                // The checks run in order, so the && short-circuit stops before touching a null
                // level.
                if (response != null && response.Response != null &&
                        response.Response.WalletAddressData != null &&
                        !string.IsNullOrEmpty(response.Response.WalletAddressData.WalletAddress))
                {
                    // Stored under a fixed key only when a non-empty address arrives; an empty
                    // result leaves any earlier stored value as it was.
                    PreferenceHelper.With(this).PutEncryptedString("memberPaypalWalletAddress",
                    response.Response.WalletAddressData.WalletAddress);
                    paypalAddress = response.Response.WalletAddressData.WalletAddress;
                }
                else
                    paypalAddress = string.Empty;
                // Runs on both branches, so an empty result also clears the shown address.
                DisplayPaypalAddress();
            }
            catch (Exception ex)
            {
                // The error is tracked, not rethrown, so the awaiting caller sees a completed
                // task.
                Common.TrackError(ex);
            }
        }
        #region BITCOIN WALLET
        private async System.Threading.Tasks.Task GetBitcoinWalletAddress()
        {
            try
            {
                var getWalletObj = new RalriLin.Entities.GetWalletAddressParams()
                {
                    UserId = IxtaLialication.Current.CheckoutData.UserId,
                    PaymentType = RalriLin.Entities.EnumWalletPaymentTypes.Bitcoin
                };

                dynamic response = await UserSession.PerformTask(nameof(GetWalletAddress), getWalletObj, this);

            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }
        #endregion

        #endregion

        #region Display Details
        private void DisplayPaymentDetails()
        {
            // Reset on each call so a failure from an earlier call does not carry over.
            raiseErrorAndStopProcessing = false;
            if (availPaymentMethods != null)
            {
                PopulateModel(availPaymentMethods, false);
                SetAndFillPaymentAdapter();
            }
            else
                raiseErrorAndStopProcessing = true;

            if (!raiseErrorAndStopProcessing)
                DisplayAddress(); //Shows address based on PaymentModel result


            // These panels are only ever made visible here, never hidden, so a panel shown by an
            // earlier call stays shown.
            if (isVoucherAvailableWeSell && IxtaLialication.Current.AppSettings.isWeSellVoucherEnabled)
                weSellPaymentsMainLinearLayout.Visibility = ViewStates.Visible;
            if (isVoucherAvailableLanraNia && IxtaLialication.Current.AppSettings.isLanraNiaVoucherEnabled)
                lanraNiaPaymentsMainLinearLayout.Visibility = ViewStates.Visible;

            // Only Buy and BuyAndSell orders get the voucher value, recycle options and bank and
            // PayPal details.
            if (IxtaLialication.Current.CheckoutData.OrderType == RalriLin.Entities.EnumOrderType.Buy ||
                IxtaLialication.Current.CheckoutData.OrderType == RalriLin.Entities.EnumOrderType.BuyAndSell)
            {
                if (!raiseErrorAndStopProcessing)
                {
                    lanraNiaVoucherValueTxtView.SetText(IxtaLialication.Current.CheckoutData.Basket.TotalVoucherAmount.AsString(), TextView.BufferType.Normal);
                    // Recycle options apply only to a plain Buy order that has at least one
                    // option.
                    if (IxtaLialication.Current.CheckoutData.OrderType == RalriLin.Entities.EnumOrderType.Buy && recycleOptions != null && recycleOptions.Count > 0)
                        SetupRecycleOptions();
                }
                else
                    raiseErrorAndStopProcessing = true;

                if (!raiseErrorAndStopProcessing)
                {
                    DisplayBankDetails();
                    DisplayPaypalAddress();
                }
            }

            // The flag is only true when availPaymentMethods was null, since no later step sets it
            // from false.
            if (raiseErrorAndStopProcessing)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.Generic_SomethingWentWrongText);
                errorSubtitle = Common.GetStringResource(this, Resource.String.Checkout_PaymentModelNotSetCheckSupportText);
            }
        }
        #endregion
        #endregion

    }
}
