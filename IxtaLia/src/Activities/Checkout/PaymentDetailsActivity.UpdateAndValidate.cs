/*
 * Refreshes the checkout payment screen from the shared checkout data held on
 * IxtaLialication.Current.CheckoutData. It totals the applied vouchers, shows the amount to pay or
 * receive in the summary and the footer, highlights the selected payment method, shows or hides
 * the address section, and sets the continue button's look from ValidateData. WeSell orders and
 * all other order types take separate branches almost everywhere.
 * PerformPostPaymentLoadingOperations restores the saved selection and then runs the
 * UpdateVoucherInfo → UpdatePaymentInfo → UpdateFooterData → UpdatePaymentMethodsBackground chain.
 * UpdateGlobalData writes the screen's choice back into CheckoutData. These methods share the
 * fields selectedPaymentId, totalVoucherAmount, grandTotal, userData and isAddressRequired, so
 * ValidateData is only meaningful after those fields have been refreshed.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Threading.Tasks;
using static Android.Graphics.Paint;
using System.Collections.Generic;
using RalriLin.Entities;
using System.Linq;
using IxtaLia.Helpers;
using Android.Gms.Location;
using Android.Gms.Common.Apis;
using Android.Net;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using AndroidX.Core.Content;
using Android.Views.InputMethods;
using IxtaLia.Helpers.Models;
using Uri = Android.Net.Uri;

namespace IxtaLia.Activities.Checkout
{
    public partial class PaymentDetailsActivity : BaseActivity
    {
        bool isPaypalAddressChangeAllowed = true;
        /// <summary>
        /// Rebuilds the voucher summary from WeSellData.Vouchers, then recolours the add-voucher
        /// link and sets the continue button. It ends by calling UpdatePaymentInfo, so one call
        /// refreshes the whole payment panel and footer.
        /// </summary>
        private void UpdateVoucherInfo()
        {
            // Both accumulators are cleared first so that repeated calls do not add the same
            // vouchers twice. When there are no vouchers, totalVoucherAmount stays 0.
            addedVouchersNumber = "";
            totalVoucherAmount = 0;
            if (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count > 0)
            {
                noVoucherLinearLayout.Visibility = ViewStates.Gone;
                voucherLinearLayout.Visibility = ViewStates.Visible;
                foreach (IxtaLia.Models.Voucher voucherData in IxtaLialication.Current.CheckoutData.WeSellData.Vouchers)
                {
                    addedVouchersNumber += voucherData.VoucherNumber + ", ";
                    totalVoucherAmount += voucherData.VoucherValue;
                }
                // Each voucher adds "number, " to the string. For "A, B, " the Remove takes out
                // the comma just before the final space, giving "A, B ", and Trim then gives "A,
                // B".
                addedVouchersTxtView.SetText(addedVouchersNumber.Remove(addedVouchersNumber.Length - 2, 1).Trim(), TextView.BufferType.Normal);
                voucherTotalAmountValueTxtView.SetText(totalVoucherAmount.AsString(), TextView.BufferType.Normal);
            }
            else
            {
                voucherLinearLayout.Visibility = ViewStates.Gone;
                noVoucherLinearLayout.Visibility = ViewStates.Visible;
            }
            // Adding vouchers is blocked once they cover the order. For example, vouchers of 30
            // and 20 give 50, so a grandTotal of 50 greys the link and sets disableAddVoucher.
            // With no vouchers the total is 0, so this only blocks when grandTotal is 0 or less.
            if (totalVoucherAmount >= grandTotal)
            {
                addNewVoucher2TxtView.SetTextColor(Color.Rgb(166, 166, 166));
                disableAddVoucher = true;
            }
            else
            {
                addNewVoucher2TxtView.SetTextColor(Color.Rgb(99, 160, 252));
                disableAddVoucher = false;
            }
            // This runs after the totals are recomputed because ValidateData's voucher rule
            // compares totalVoucherAmount with grandTotal.
            if (ValidateData())
            {
                EnableContinueButton();
            }
            else
            {
                DisableContinueButton();
            }
            UpdatePaymentInfo();
        }
        /// <summary>
        /// Fills the summary panel with the device count, sell total and delivery charge, and the
        /// voucher-adjusted result. It then passes the current selectedPaymentId on to
        /// UpdateFooterData.
        /// </summary>
        private void UpdatePaymentInfo()
        {
            // The quantity is summed over all basket items, and the plural label is chosen when
            // the sum is above 1. For example, quantities 2 and 1 give "3 " followed by the
            // about_devices string, while a single item uses the device string.
            totalQuantityTxtView.SetText(IxtaLialication.Current.CheckoutData.Basket.BasketItems.Sum(item => item.Quantity).ToString() + " " + (IxtaLialication.Current.CheckoutData.Basket.BasketItems.Sum(item => item.Quantity) > 1 ? Common.GetStringResource(this, Resource.String.about_devices) : Common.GetStringResource(this, Resource.String.device)), TextView.BufferType.Normal);
            totalQuantityValueTxtView.SetText(sellTotal.AsString(), TextView.BufferType.Normal);
            deliveryValueTxtView.SetText(IxtaLialication.Current.CheckoutData.Basket.DeliveryCharge.AsString(), TextView.BufferType.Normal);
            // The voucher breakdown appears only when vouchers exist and selectedPaymentId is not
            // 11. This condition matches the one in UpdateFooterData, so the panel and the footer
            // agree.
            if (selectedPaymentId != 11 && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count > 0)
            {
                voucherInfoLinearLayout.Visibility = ViewStates.Visible;
                voucherValueTxtView.SetText(totalVoucherAmount.AsString(), TextView.BufferType.Normal);
                paymentInfoResultTxtView.SetTextColor(Color.Rgb(15, 158, 70));
                tradeValueTxtView.SetTextColor(Color.Rgb(15, 158, 70));
                // With grandTotal 100 and vouchers worth 40, this shows amount_to_pay 60. With
                // vouchers worth 130 it takes the else branch and shows to_receive 30, plus a
                // balance_credit line formatted with 30. Equal amounts stay in this branch and
                // show 0 to pay.
                if (totalVoucherAmount <= grandTotal)
                {
                    balanceInfoTxtView.Visibility = ViewStates.Gone;
                    paymentInfoResultTxtView.SetText(Common.GetStringResource(this, Resource.String.amount_to_pay), TextView.BufferType.Normal);
                    tradeValueTxtView.SetText((grandTotal - totalVoucherAmount).AsString(), TextView.BufferType.Normal);
                }
                else
                {
                    paymentInfoResultTxtView.SetText(Common.GetStringResource(this, Resource.String.to_receive), TextView.BufferType.Normal);
                    tradeValueTxtView.SetText((totalVoucherAmount - grandTotal).AsString(), TextView.BufferType.Normal);
                    balanceInfoTxtView.Visibility = ViewStates.Visible;
                    balanceInfoTxtView.SetText(string.Format(Common.GetStringResource(this, Resource.String.balance_credit), (totalVoucherAmount - grandTotal).AsString()), TextView.BufferType.Normal);
                }
            }
            else
            {
                // Without the voucher breakdown, the full grandTotal is shown in grey under the
                // voucher_value label, and any earlier balance line is hidden.
                voucherInfoLinearLayout.Visibility = ViewStates.Gone;
                balanceInfoTxtView.Visibility = ViewStates.Gone;
                paymentInfoResultTxtView.SetTextColor(Color.Rgb(102, 102, 102));
                paymentInfoResultTxtView.SetText(Common.GetStringResource(this, Resource.String.voucher_value), TextView.BufferType.Normal);
                tradeValueTxtView.SetTextColor(Color.Rgb(102, 102, 102));
                tradeValueTxtView.SetText(grandTotal.AsString(), TextView.BufferType.Normal);
            }
            UpdateFooterData(selectedPaymentId);
        }
        /// <summary>
        /// The parameter is read only in the non-WeSell branch. The WeSell branch uses the
        /// selectedPaymentId field directly, and a call that omits the argument passes -1.
        /// </summary>
        private void UpdateFooterData(int selectedPaymentTypeId = -1)
        {
            if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
            {
                if (selectedPaymentId != 11 && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count > 0)
                {
                    if (totalVoucherAmount <= grandTotal)
                    {
                        amountTextTxtView.SetText(Common.GetStringResource(this, Resource.String.amount_to_pay), TextView.BufferType.Normal);
                        amountValueTxtView.SetText((grandTotal - totalVoucherAmount).AsString(), TextView.BufferType.Normal);
                    }
                    else
                    {
                        amountTextTxtView.SetText(Common.GetStringResource(this, Resource.String.to_receive), TextView.BufferType.Normal);
                        amountValueTxtView.SetText((totalVoucherAmount - grandTotal).AsString(), TextView.BufferType.Normal);
                    }
                    // The original grandTotal is shown struck through beside the voucher-adjusted
                    // amount. The else branch hides it again when vouchers no longer apply.
                    strikeOutAmountValue.Visibility = ViewStates.Visible;
                    strikeOutAmountValue.SetText(grandTotal.AsString(), TextView.BufferType.Normal);
                    strikeOutAmountValue.PaintFlags = PaintFlags.StrikeThruText;
                }
                else
                {
                    amountTextTxtView.SetText(Common.GetStringResource(this, Resource.String.amount_to_pay), TextView.BufferType.Normal);
                    strikeOutAmountValue.Visibility = ViewStates.Gone;
                    amountValueTxtView.SetText(grandTotal.AsString(), TextView.BufferType.Normal);
                }
                // Only WeSell orders refresh the method highlighting from here. Other order types
                // do it in PerformPostPaymentLoadingOperations.
                UpdatePaymentMethodsBackground();
            }
            else
            {
                // Non-WeSell orders always show to_receive. Payment type id 1 shows the basket's
                // TotalVoucherAmount only when isLanraNiaVoucherEnabled is set; every other case
                // shows TotalCashAmount.
                amountTextTxtView.SetText(Common.GetStringResource(this, Resource.String.to_receive), TextView.BufferType.Normal);
                if (selectedPaymentTypeId == 1 && IxtaLialication.Current.AppSettings.isLanraNiaVoucherEnabled)
                    amountValueTxtView.SetText(IxtaLialication.Current.CheckoutData.Basket.TotalVoucherAmount.AsString(), TextView.BufferType.Normal);
                else
                    amountValueTxtView.SetText(IxtaLialication.Current.CheckoutData.Basket.TotalCashAmount.AsString(), TextView.BufferType.Normal);
            }
        }
        /// <summary>
        /// First puts the unselected background on the adapter rows and the voucher rows, then
        /// applies the selected background to whichever rows match selectedPaymentId. In WeSell,
        /// when the selection is none, Voucher or Gift, it also rebuilds the adapter's method list.
        /// </summary>
        private void UpdatePaymentMethodsBackground()
        {
            // A single drawable instance is fetched and assigned to several views at once. A new
            // one is fetched before the selected state is applied.
            Drawable llDrawable = ContextCompat.GetDrawable(this, Resource.Drawable.pay_method_background);
            paymentMethodsAdapter.ResetPaymentMethodsBackground(llDrawable);
            noVoucherLinearLayout.Background = llDrawable;
            lanraNiaVoucherLinearLayout.Background = llDrawable;
            // A concrete method other than Voucher or Gift is selected. Its adapter row is
            // highlighted, and in a WeSell order with vouchers the voucher rows are highlighted
            // too, since the vouchers are combined with that method.
            if (selectedPaymentId != -1 && selectedPaymentId != (int)EnumPaymentType.Voucher && selectedPaymentId != (int)EnumPaymentType.Gift)
            {
                if (IxtaLialication.Current.CheckoutData.WeSellData != null && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell &&
                    IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count > 0 && selectedPaymentId != 11 && selectedPaymentId != (int)EnumPaymentType.Voucher)
                {
                    llDrawable = ContextCompat.GetDrawable(this, Resource.Drawable.pay_method_selected_background);
                    voucherLinearLayout.Background = llDrawable;
                    noVoucherLinearLayout.Background = llDrawable;
                    lanraNiaVoucherLinearLayout.Background = llDrawable;
                }
                llDrawable = ContextCompat.GetDrawable(this, Resource.Drawable.pay_method_selected_background);
                // The adapter's payMethodLinearLayout reference can be null, so the highlight is
                // applied only when it is set.
                if (paymentMethodsAdapter.payMethodLinearLayout != null)
                {
                    paymentMethodsAdapter.payMethodLinearLayout.Background = llDrawable;
                }
            }
            else
            {
                // Nothing selected, Voucher or Gift: the voucher rows become the highlighted
                // choice.
                llDrawable = ContextCompat.GetDrawable(this, Resource.Drawable.pay_method_selected_background);
                noVoucherLinearLayout.Background = llDrawable;
                lanraNiaVoucherLinearLayout.Background = llDrawable;
                voucherLinearLayout.Background = llDrawable;
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
                {
                    // When vouchers cover the order, the list is rebuilt with PopulateModel(…,
                    // true) and changePaymentBackground is turned off. Otherwise the list is
                    // rebuilt with false and it is turned on. In both cases
                    // requiredPaymentMethodList is reloaded into the adapter and the adapter is
                    // notified.
                    if (totalVoucherAmount >= grandTotal)
                    {
                        paymentMethodsAdapter.changePaymentBackground = false;
                        PopulateModel(availPaymentMethods, true);
                        paymentMethodsAdapter.ClearData();
                        paymentMethodsAdapter.FeedData(requiredPaymentMethodList);
                        paymentMethodsAdapter.NotifyDataSetChanged();
                    }
                    else
                    {
                        paymentMethodsAdapter.changePaymentBackground = true;
                        PopulateModel(availPaymentMethods, false);
                        paymentMethodsAdapter.ClearData();
                        paymentMethodsAdapter.FeedData(requiredPaymentMethodList);
                        paymentMethodsAdapter.NotifyDataSetChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Restores the saved payment selection into selectedPaymentId, applies it through
        /// UpdateDataAsPerSelectedPaymentId, refreshes the displays, and finally sets the continue
        /// button.
        /// </summary>
        private async Task PerformPostPaymentLoadingOperations()
        {
            if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
            {
                // A saved PaymentId of -1 becomes Voucher. A saved id of None means the real
                // method was stored as PartialPaymentMethod by UpdateGlobalData, so its PaymentId
                // is used, and PartialPaymentMethod must then be non-null. Any other saved id is
                // used as is.
                selectedPaymentId = IxtaLialication.Current.CheckoutData.PaymentId == -1 ? (int)EnumPaymentType.Voucher : (IxtaLialication.Current.CheckoutData.PaymentId == (int)EnumPaymentType.None ? IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod.PaymentId : IxtaLialication.Current.CheckoutData.PaymentId);
                // The voucher total is recomputed here because the check below needs it before
                // UpdateVoucherInfo runs. If the vouchers now cover grandTotal, the selection is
                // switched to Voucher and both the partial method and the stored PaymentId are
                // updated to match.
                if (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count > 0 && selectedPaymentId != (int)EnumPaymentType.Voucher && selectedPaymentId != 11)
                {
                    addedVouchersNumber = "";
                    totalVoucherAmount = 0;
                    foreach (IxtaLia.Models.Voucher voucherData in IxtaLialication.Current.CheckoutData.WeSellData.Vouchers)
                    {
                        addedVouchersNumber += voucherData.VoucherNumber + ", ";
                        totalVoucherAmount += voucherData.VoucherValue;
                    }
                    if (totalVoucherAmount >= grandTotal)
                    {
                        selectedPaymentId = (int)EnumPaymentType.Voucher;
                        IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod = null;
                        IxtaLialication.Current.CheckoutData.PaymentId = (int)EnumPaymentType.Voucher;
                    }
                }
                // The saved sub-payment id is taken only for ApplePay and only when it is
                // non-zero. Otherwise subPaymentId keeps its current value, which starts at 1.
                if (IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId != 0 && selectedPaymentId == (int)EnumPaymentType.ApplePay)
                {
                    subPaymentId = IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId;
                }
                if (selectedPaymentId == (int)EnumPaymentType.ApplePay)
                UpdateDataAsPerSelectedPaymentId(selectedPaymentId,subPaymentId);
                else UpdateDataAsPerSelectedPaymentId(selectedPaymentId,1);
                // This runs after the selection is settled, so the panel, footer and highlighting
                // reflect the final selectedPaymentId.
                UpdateVoucherInfo();
            }
            else
            {
                // For non-WeSell orders an unsaved id defaults to 1. When isLanraNiaVoucherEnabled
                // is off it stays -1 instead, and ValidateData rejects -1.
                selectedPaymentId = IxtaLialication.Current.CheckoutData.PaymentId == -1 ? 1 : IxtaLialication.Current.CheckoutData.PaymentId;
                if (!IxtaLialication.Current.AppSettings.isLanraNiaVoucherEnabled && IxtaLialication.Current.CheckoutData.PaymentId == -1)
                {
                    selectedPaymentId = -1;
                }
                // The selection is applied only when a LanraNia voucher is available, but the
                // highlighting is refreshed in every case.
                if (isVoucherAvailableLanraNia)
                {
                    UpdateDataAsPerSelectedPaymentId(selectedPaymentId, 1);
                }
                UpdatePaymentMethodsBackground();
            }
            if (ValidateData())
            {
                EnableContinueButton();
            }
            else
            {
                DisableContinueButton();
            }
        }
        /// <summary>
        /// Only the background drawable is swapped here and in DisableContinueButton. Neither
        /// touches the button's Enabled state.
        /// </summary>
        public void EnableContinueButton()
        {
            Drawable continueButtonBackground = ContextCompat.GetDrawable(this, Resource.Drawable.Btn_pay_and_complete_background);
            btnContinue.Background = continueButtonBackground;
        }
        public void DisableContinueButton()
        {
            Drawable continueButtonBackground = ContextCompat.GetDrawable(this, Resource.Drawable.Btn_pay_and_complete_background_disabled);
            btnContinue.Background = continueButtonBackground;
        }
        /// <summary>
        /// Shows or hides the address section from the selected payment method's NeedAddress and
        /// the checked return-delivery radio option, and keeps isAddressRequired in step.
        /// </summary>
        public void ToogleUserAddressVisiblityOnRadioBtnSelect()
        {
            // FirstOrDefault returns null when selectedPaymentId is -1 or is not in
            // requiredPaymentMethodList. That case takes the early-return branch below.
            PaymentType currentPaymentType = requiredPaymentMethodList.FirstOrDefault(paymentMethod => paymentMethod.PaymentId == selectedPaymentId);
            if (currentPaymentType != null)
            {
                // isAddressRequired is set from NeedAddress before the radio check, which can
                // still raise it to true for option 0.
                isAddressRequired = currentPaymentType.NeedAddress;
            }
            else
            {
                actualAddressLinearLayout.Visibility = ViewStates.Visible;
                addressShadowView.Visibility = ViewStates.Visible;
                addressShadowView.Visibility = ViewStates.Visible;
                // With no matching method, the recycle choice is reset to -1 and the address
                // section is shown. This requires LanraNiaData to be non-null.
                IxtaLialication.Current.CheckoutData.LanraNiaData.RecycleId = -1;
                // userData decides which view is shown: the filled address view or the empty
                // no-address prompt.
                if (userData != null)
                {
                    noAddressLinearLayout.Visibility = ViewStates.Gone;
                    addressLinearLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    addressLinearLayout.Visibility = ViewStates.Gone;
                    noAddressLinearLayout.Visibility = ViewStates.Visible;
                }
                return;
            }
            // Radio option 0 always shows the address. When the payment method itself needs no
            // address, the address is still made required. For any other option, visibility
            // follows the method's NeedAddress; so does a drop-off, which has no radio group (no
            // recycle options are loaded for it).
            if (radioGroup?.CheckedRadioButtonId == 0)
            {
                actualAddressLinearLayout.Visibility = ViewStates.Visible;
                addressShadowView.Visibility = ViewStates.Visible;
                // When the method already needs an address, this block is skipped, and the address
                // and no-address views keep the visibility they had before this call.
                if (currentPaymentType.NeedAddress == false)
                {
                    isAddressRequired = true;
                    if (userData != null)
                    {
                        noAddressLinearLayout.Visibility = ViewStates.Gone;
                        addressLinearLayout.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        addressLinearLayout.Visibility = ViewStates.Gone;
                        noAddressLinearLayout.Visibility = ViewStates.Visible;
                    }

                }
            }
            else
            {
                if (currentPaymentType.NeedAddress == false)
                {
                    actualAddressLinearLayout.Visibility = ViewStates.Gone;
                    addressShadowView.Visibility = ViewStates.Gone;
                }
                else
                {
                    actualAddressLinearLayout.Visibility = ViewStates.Visible;
                    addressShadowView.Visibility = ViewStates.Visible;
                    if (userData != null)
                    {
                        noAddressLinearLayout.Visibility = ViewStates.Gone;
                        addressLinearLayout.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        addressLinearLayout.Visibility = ViewStates.Gone;
                        noAddressLinearLayout.Visibility = ViewStates.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Same lookup and fallback as ToogleUserAddressVisiblityOnRadioBtnSelect, but without a
        /// radio group, so visibility follows only the method's NeedAddress.
        /// </summary>
        public void SetUserAddressVisiblityOnDropnGo()
        {
            PaymentType currentPaymentType = requiredPaymentMethodList.FirstOrDefault(paymentMethod => paymentMethod.PaymentId == selectedPaymentId);
            if (currentPaymentType != null)
            {
                isAddressRequired = currentPaymentType.NeedAddress;
            }
            else
            {
                actualAddressLinearLayout.Visibility = ViewStates.Visible;
                addressShadowView.Visibility = ViewStates.Visible;
                addressShadowView.Visibility = ViewStates.Visible;
                IxtaLialication.Current.CheckoutData.LanraNiaData.RecycleId = -1;
                if (userData != null)
                {
                    noAddressLinearLayout.Visibility = ViewStates.Gone;
                    addressLinearLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    addressLinearLayout.Visibility = ViewStates.Gone;
                    noAddressLinearLayout.Visibility = ViewStates.Visible;

                }
                return;
            }
            if (currentPaymentType.NeedAddress == false)
            {
                actualAddressLinearLayout.Visibility = ViewStates.Gone;
                addressShadowView.Visibility = ViewStates.Gone;
            }
            else
            {
                actualAddressLinearLayout.Visibility = ViewStates.Visible;
                addressShadowView.Visibility = ViewStates.Visible;
                if (userData != null)
                {
                    noAddressLinearLayout.Visibility = ViewStates.Gone;
                    addressLinearLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    addressLinearLayout.Visibility = ViewStates.Gone;
                    noAddressLinearLayout.Visibility = ViewStates.Visible;
                }
            }
        }
        /// <summary>
        /// Writes the current selection back to CheckoutData so that
        /// PerformPostPaymentLoadingOperations can restore it later.
        /// </summary>
        private void UpdateGlobalData()
        {
            PaymentType currentPaymentType = requiredPaymentMethodList.FirstOrDefault(paymentMethod => paymentMethod.PaymentId == selectedPaymentId);
            if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
            {
                // In a WeSell order with vouchers and a method other than 12 or 11, PaymentId is
                // stored as None and the chosen method is kept as PartialPaymentMethod. If no
                // method matches, the previous PartialPaymentMethod is left unchanged.
                if (IxtaLialication.Current.CheckoutData.WeSellData != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count > 0 && selectedPaymentId != 12 && selectedPaymentId != 11)
                {
                    IxtaLialication.Current.CheckoutData.PaymentId = (int)EnumPaymentType.None;
                    if (currentPaymentType != null)
                        IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod = currentPaymentType;
                }
                else
                {
                    // A None selection with no partial method behind it is stored as -1, which the
                    // restore step maps back to Voucher.
                    if (selectedPaymentId == (int)EnumPaymentType.None && IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod == null)
                    {
                        selectedPaymentId = -1;
                    }
                    IxtaLialication.Current.CheckoutData.PaymentId = selectedPaymentId;
                }
            }
            else
            {
                if (currentPaymentType != null)
                    IxtaLialication.Current.CheckoutData.PaymentId = currentPaymentType.PaymentId;
                // The checked radio button id is used directly as an index into recycleOptions, so
                // button ids must equal list positions. A value of -1 means nothing is checked and
                // leaves RecycleId unchanged.
                if (IxtaLialication.Current.CheckoutData.LanraNiaData != null && radioGroup != null && radioGroup.CheckedRadioButtonId != -1)
                    IxtaLialication.Current.CheckoutData.LanraNiaData.RecycleId = recycleOptions[radioGroup.CheckedRadioButtonId].RecycleId;
                if (IxtaLialication.Current.CheckoutData.LanraNiaData != null)
                    IxtaLialication.Current.CheckoutData.LanraNiaData.IsAddressRequired = isAddressRequired;
            }
        }
        int userIdValues = -1, userIdtype = -1;
        /// <summary>
        /// Starts at 1, the same sub-payment value that non-ApplePay selections pass.
        /// </summary>
        int subPaymentId=1;
        /// <summary>
        /// Recomputes the basket totals from the line items and checks them against the stored
        /// basket totals. An empty or missing basket fails. For example, items priced 10.00×2 and
        /// 5.50×1 give a sell total of 25.50, and a delivery charge of 3.00 makes the expected
        /// TotalSellCost 28.50.
        /// </summary>
        private bool ValidateBasketPrices()
        {
            if (IxtaLialication.Current.CheckoutData.Basket != null && IxtaLialication.Current.CheckoutData.Basket.BasketItems != null && IxtaLialication.Current.CheckoutData.Basket.BasketItems.Count > 0)
            {
                decimal sellTotalCost = IxtaLialication.Current.CheckoutData.Basket.BasketItems.Sum(weSellOrderDetailItem => weSellOrderDetailItem.SellPrice * weSellOrderDetailItem.Quantity);
                decimal totalCashCost = IxtaLialication.Current.CheckoutData.Basket.BasketItems.Sum(weSellOrderDetailItem => weSellOrderDetailItem.CashPrice * weSellOrderDetailItem.Quantity);
                decimal totalVoucherCost = IxtaLialication.Current.CheckoutData.Basket.BasketItems.Sum(weSellOrderDetailItem => weSellOrderDetailItem.ExchangePrice * weSellOrderDetailItem.Quantity);
                decimal totalCost = sellTotalCost + IxtaLialication.Current.CheckoutData.Basket.DeliveryCharge;
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
                {
                    // The AsString forms are compared rather than the decimals, so two values
                    // count as equal exactly when they format the same.
                    if (sellTotalCost.AsString() != IxtaLialication.Current.CheckoutData.Basket.SellCost.AsString() || totalCost.AsString() != IxtaLialication.Current.CheckoutData.Basket.TotalSellCost.AsString())
                    {
                        return false;
                    }
                }
                else
                {
                    // Non-WeSell orders check the cash total, from CashPrice, and the voucher
                    // total, from ExchangePrice, instead of the sell totals.
                    if (totalCashCost.AsString() != IxtaLialication.Current.CheckoutData.Basket.TotalCashAmount.AsString() || totalVoucherCost.AsString() != IxtaLialication.Current.CheckoutData.Basket.TotalVoucherAmount.AsString())
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns at the first failing rule. With showMessage true it shows that rule's toast, so
        /// at most one toast appears. The default false is the silent form used to set the continue
        /// button.
        /// </summary>
        public bool ValidateData(bool showMessage = false)
        {
            if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
            {
                // A WeSell order needs an address, unless PayPal is selected while
                // IsPaypalRestAddressEnabled is set.
                if (userData == null)
                {
                    if (selectedPaymentId == (int)EnumPaymentType.PayPal && IxtaLialication.Current.AppSettings.IsPaypalRestAddressEnabled)
                        return true;
                    if (showMessage)
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.enter_deliveryaddress));
                    }
                    return false;
                }
                // A voucher payment needs vouchers that cover grandTotal; vouchers of 40 against
                // 50 fail. With no vouchers it fails, and the message depends on
                // isVoucherAvailableWeSell. Other WeSell methods pass once an address exists.
                if (selectedPaymentId == (int)EnumPaymentType.Voucher)
                {
                    if (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count > 0)
                    {
                        if (totalVoucherAmount < grandTotal)
                        {
                            if (showMessage)
                            {
                                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.balance_more_than_devicevalue), ToastLength.Long);
                            }
                            return false;
                        }
                    }
                    else
                    {
                        if (showMessage && isVoucherAvailableWeSell)
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.select_paymentMethod));
                        }
                        else if (showMessage && isVoucherAvailableWeSell == false)
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.payment_method_unavailable));
                        }
                        return false;
                    }
                }
            }
            else{ 
                // Non-WeSell rules run in order: a method must be selected, Gift needs a voucher
                // to be available, bank transfer needs bankDetails, and LanraNiaPayPal needs a
                // PayPal address.
                if (selectedPaymentId == -1)
                {
                    if (showMessage)
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.payment_method_unavailable));
                    }
                    return false;
                }
                if (selectedPaymentId == (int)EnumPaymentType.Gift && !isVoucherAvailableLanraNia)
                {
                    if (showMessage)
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.payment_method_unavailable), ToastLength.Long);
                    }
                    return false;
                }
                if (selectedPaymentId == (int)EnumPaymentType.BankTransfer && bankDetails == null)
                {
                    if (showMessage)
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.enter_bankdetails));
                    }
                    return false;
                }
                if (selectedPaymentId == (int)EnumPaymentType.LanraNiaPayPal && string.IsNullOrEmpty(paypalAddress))
                {
                    if (showMessage)
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.enter_paypaladdress));
                    }
                    return false;
                }
                // A club-cash withdrawal has no return-delivery choice, so it checks the address
                // and contact number instead. Every other buy order needs a delivery option
                // selected, plus an address when option 0 is chosen, or option 1 with an address
                // required; a drop-off has no radio group, so none of these apply to it.
                if(IxtaLialication.Current.CheckoutData.OrderType != EnumOrderType.ClubcashWithdraw)
                {
                    if (radioGroup?.CheckedRadioButtonId == -1)
                    {
                        if (showMessage)
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.select_returndeliverytype), ToastLength.Long);
                        }
                        return false;
                    }
                    if (radioGroup?.CheckedRadioButtonId == 1 && userData == null && isAddressRequired == true)
                    {
                        if (showMessage)
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.enter_address_person_continue));
                        }
                        return false;
                    }
                    if (radioGroup?.CheckedRadioButtonId == 0 && userData == null)
                    {
                        if (showMessage)
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.enter_address_person_continue));
                        }
                        return false;
                    }
                }
                else
                {
                    // A club-cash withdrawal fails without an address only while isAddressRequired
                    // is true, and it always needs a non-empty ContactNumber.
                    if(userData == null && isAddressRequired == true)
                    {
                        if (showMessage)
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.enter_address_person_continue));
                        }
                        return false;
                    }
                    if(string.IsNullOrEmpty(ContactNumber))
                    {
                        if (showMessage)
                        {
                            Common.ShowToast(this, Common.GetStringResource(this,Resource.String.enter_contactnumber));
                        }
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
