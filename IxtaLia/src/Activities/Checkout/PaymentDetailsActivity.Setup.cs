/*
 * Sets up the checkout payment-details screen and handles what the user does on it. SetupActivity
 * shows or hides panels by CheckoutData.OrderType; for WeSell orders it also works out sellTotal
 * and grandTotal. Click handlers record the chosen payment both in selectedPaymentId and in the
 * shared IxtaLialication.Current.CheckoutData, and most of them call UpdateGlobalData before
 * starting another activity. OnContinueButtonClick validates the form, finds the matching
 * PaymentType in requiredPaymentMethodList and writes it back into CheckoutData. It then picks the
 * next screen from the order type, payment type and country code, and a proof-of-ID check can send
 * the user to the ID screen instead. The background methods reload payment details or request a
 * PayPal token, which is kept in application-wide state.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text;
using AndroidX.Core.Content;
using RalriLin.EntitiesV1;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Checkout.Adapters;
using IxtaLia.Helpers;
using IxtaLia.Models;
using RalriLin.Entities;
using RalriLin.Helpers.Models;
using AppAnalytics = IxtaLia.Helpers.AppAnalytics;
using Voucher = IxtaLia.Models.Voucher;


namespace IxtaLia.Activities.Checkout
{

    public partial class PaymentDetailsActivity : BaseActivity
    {
        private void SetupActivity()
        {
            mainToolbarTitleTextView.SetText(Common.GetStringResource(this, Resource.String.PaymentDetailsActivity_MainToolbarTitleText), TextView.BufferType.Normal);
            // The error and progress views are handed to errorLayout so that shared error and
            // loading handling can drive them on this screen.
            errorLayout.MainErrorLayout = errorLinearLayout;
            errorLayout.ProgressBar = progressBar;
            errorLayout.ErrorTitle = errorTitleTextView;
            errorLayout.ErrorSubTitle = errorSubTitleTextView;
            paymentMethodGridView.Adapter = paymentMethodsAdapter;
            paymentMethodGridView.SetExpanded(true);
            // WeSell orders show the price, address and delivery-note panels and hide every
            // LanraNia panel; all other order types do roughly the reverse.
            if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
            {
                lanraNiaPaymentsMainLinearLayout.Visibility = ViewStates.Gone;
                lanraNiaHeaderTextView.Visibility = ViewStates.Gone;
                goodsQueryLinearLayout.Visibility = ViewStates.Gone;
                goodsQueryShadowView.Visibility = ViewStates.Gone;
                paymentMethodsShadowView.Visibility = ViewStates.Visible;

                priceInfoLinearLayout.Visibility = ViewStates.Visible;
                priceInfoShadowView.Visibility = ViewStates.Visible;

                actualAddressLinearLayout.Visibility = ViewStates.Visible;
                addressShadowView.Visibility = ViewStates.Visible;

                deliveryNoteLayout.Visibility = ViewStates.Visible;
                deliveryNoteShadowView.Visibility = ViewStates.Visible;

                // sellTotal is the sum of SellPrice times Quantity over the basket. For example,
                // items at 10 x 2 and 5 x 1 give 25, and a DeliveryCharge of 3 makes grandTotal
                // 28. An empty item list sums to 0, so grandTotal is then just the delivery
                // charge.
                sellTotal = IxtaLialication.Current.CheckoutData.Basket.BasketItems.Sum(weSellOrderDetailItem => weSellOrderDetailItem.SellPrice * weSellOrderDetailItem.Quantity);
                grandTotal = sellTotal + IxtaLialication.Current.CheckoutData.Basket.DeliveryCharge;
                // The note is built as an HTML fragment, with the title in a colored font and the
                // value in italics. Html.FromHtml turns it into styled text, so both resource
                // strings are read as HTML and any markup in them takes effect.
                var strPaypalText = "<font color='#f3a633'> " + Common.GetStringResource(this, Resource.String.PaymentDetailsOption3_NoteTitleTextView) + " <i>" + Common.GetStringResource(this, Resource.String.PaymentDetailsOption3_NoteValueTextView) + "</i></font>";                
                paypalAddressTxtView.SetText((Android.Text.Html.FromHtml(@strPaypalText)), TextView.BufferType.Normal);
			}
			else
			{
                // Non-WeSell branch: the WeSell payment panel, price info and address are hidden,
                // and the LanraNia header is shown.
                weSellPaymentsMainLinearLayout.Visibility = ViewStates.Gone;

                priceInfoLinearLayout.Visibility = ViewStates.Gone;
                priceInfoShadowView.Visibility = ViewStates.Gone;

                actualAddressLinearLayout.Visibility = ViewStates.Gone;
                addressShadowView.Visibility = ViewStates.Gone;
                lanraNiaHeaderTextView.Visibility = ViewStates.Visible;
                paymentMethodsShadowView.Visibility = ViewStates.Visible;

                // LanraNiaOnline hides the radio group and the goods query panel. Other non-WeSell
                // types need the radio group for the recycle choice that is read on continue.
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNiaOnline)
                {
                    radioBtnContainerLinearLayout.Visibility = ViewStates.Gone;
                    goodsQueryLinearLayout.Visibility = ViewStates.Gone;
                    goodsQueryShadowView.Visibility = ViewStates.Gone;
                }
                else
                {
                    radioBtnContainerLinearLayout.Visibility = ViewStates.Visible;
                    goodsQueryLinearLayout.Visibility = ViewStates.Visible;
                    goodsQueryShadowView.Visibility = ViewStates.Visible;
                }
            }
        }
        #region Event Handlers

        /// <summary>
        /// Selecting "no voucher" still stores the Voucher payment type, in both the local field
        /// and the shared CheckoutData. Dependent data and the payment highlight are then
        /// refreshed.
        /// </summary>
        void OnNoVoucherLinearLayoutClick(object sender, EventArgs e)
        {
            selectedPaymentId = (int)EnumPaymentType.Voucher;
            IxtaLialication.Current.CheckoutData.PaymentId = (int)EnumPaymentType.Voucher;
            UpdateDataAsPerSelectedPaymentId((int)EnumPaymentType.Voucher);
            UpdatePaymentMethodsBackground();
        }

        void OnVoucherLinearLayoutClick(object sender, EventArgs e)
        {
            // Unlike the other selection handlers, this one first gives every adapter item the
            // green ring background, and only then applies the Voucher selection and redraws the
            // highlight.
            var backgroundDrawable = ContextCompat.GetDrawable(this, Resource.Drawable.green_ring);
            paymentMethodsAdapter.ResetPaymentMethodsBackground(backgroundDrawable);
            selectedPaymentId = (int)EnumPaymentType.Voucher;
            IxtaLialication.Current.CheckoutData.PaymentId = (int)EnumPaymentType.Voucher;
            UpdateDataAsPerSelectedPaymentId((int)EnumPaymentType.Voucher);
            UpdatePaymentMethodsBackground();
        }

        void OnLanraNiaVoucherLinearLayoutClick(object sender, EventArgs e)
        {
            // The LanraNia voucher is stored as the Gift payment type. Later, in
            // OnContinueButtonClick, Gift clears all donation fields and goes straight to review.
            selectedPaymentId = (int)EnumPaymentType.Gift;
            IxtaLialication.Current.CheckoutData.PaymentId = (int)EnumPaymentType.Gift;
            UpdateDataAsPerSelectedPaymentId((int)EnumPaymentType.Gift);
            UpdatePaymentMethodsBackground();
        }

        void OnAddNewVoucherClick(object sender, EventArgs e)
        {
            // disableAddVoucher stops any new voucher from being added; the user gets a long toast
            // instead of the add screen.
            if (!disableAddVoucher)
            {
                // If there are no vouchers yet, only the local selectedPaymentId is switched to
                // Voucher before the state is saved; CheckoutData.PaymentId is left unchanged. If
                // vouchers already exist, the current selection is kept.
                if (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers == null || IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count() == 0)
                {
                    selectedPaymentId = (int)EnumPaymentType.Voucher;
                }
                // Screen state is pushed into global checkout data before leaving, as the other
                // navigation handlers here also do.
                UpdateGlobalData();
                var checkoutAddVoucherIntent = new Intent(ApplicationContext, typeof(CheckoutAddVoucherActivity));
                StartActivity(checkoutAddVoucherIntent);
            }
            else
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.PaymentDetailsActivity_VoucherRestrictionMsg), ToastLength.Long);
            }
        }
        void OnAddedVouchersClick(object sender, EventArgs e)
        {
            // Builds a dialog that lists the added vouchers, with a neutral Add button and a
            // positive OK button.
            var view = LayoutInflater.Inflate(Resource.Layout.AddedVouchersDialogLayout, null);


            // The dialog is kept in the alert field so that both button lambdas can dismiss it.
            alert = new AlertDialog.Builder(this).Create();
            alert.SetCanceledOnTouchOutside(true);
            alert.SetButton3(Common.GetStringResource(this, Resource.String.PaymentDetailsTandC_AddButton), (c, ev) =>
            {
                // Add checks disableAddVoucher again. When adding is blocked, only a toast is
                // shown and the dialog stays open, because Dismiss is called only on the allowed
                // path.
                if (!disableAddVoucher)
                {
                    UpdateGlobalData();
                    var checkoutAddVoucherIntent = new Intent(ApplicationContext, typeof(CheckoutAddVoucherActivity));
                    StartActivity(checkoutAddVoucherIntent);
                    alert.Dismiss();
                }
                else
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.PaymentDetailsActivity_VoucherRestrictionMsg), ToastLength.Long);
                }
            });
            alert.SetButton(Common.GetStringResource(this, Resource.String.Ok_btn), (c, ev) =>
            {
                alert.Dismiss();
            });
            ListView addedVouchersListView = view.FindViewById<ListView>(Resource.Id.vouchersListView);
            addedVouchersListView.Id = 0;
            addedVouchersListView.ChoiceMode = ChoiceMode.Single;
            addedVouchersListView.SetDrawSelectorOnTop(true);
            // A null voucher collection is replaced by an empty list, so the adapter always gets a
            // list and an empty dialog shows no rows.
            AddedVouchersAdapter addedVouchersAdapter = new AddedVouchersAdapter(this, IxtaLialication.Current.CheckoutData.WeSellData.Vouchers == null ? new List<Voucher>() : IxtaLialication.Current.CheckoutData.WeSellData.Vouchers);
            addedVouchersListView.Adapter = addedVouchersAdapter;
            addedVouchersAdapter.NotifyDataSetChanged();
            alert.SetView(view);
            alert.Show();
            // The buttons are styled after Show because an AlertDialog creates its buttons only
            // when it is shown, and GetButton returns null before that.
            alert.GetButton((int)DialogButtonType.Neutral).SetTextColor(Color.ParseColor("#63a0fc"));
            alert.GetButton((int)DialogButtonType.Neutral).SetTextSize(ComplexUnitType.Sp, 16);
            alert.GetButton((int)DialogButtonType.Positive).SetTextSize(ComplexUnitType.Sp, 16);
            alert.GetButton((int)DialogButtonType.Positive).SetTextColor(Color.ParseColor("#666666"));
        }
        void OnUpdateAddressClick(object sender, EventArgs e)
        {
            // Saves the current screen state, then opens the address screen.
            UpdateGlobalData();
            var checkoutAddressIntent = new Intent(ApplicationContext, typeof(CheckoutAddressActivity));
            StartActivity(checkoutAddressIntent);
        }
        void OnUpdateNIFClick(object sender, EventArgs e)
        {
            // The NIF screen gets only the user id; checkout state is not saved first.
            var updateNIFIntent = new Intent(ApplicationContext, typeof(UserNIFActivity));
            updateNIFIntent.PutExtra("userID", IxtaLialication.Current.CheckoutData.UserId);
            StartActivity(updateNIFIntent);
        }
        void OnUpdateIDClick(object sender, EventArgs e)
        {
            // isFromPaymentDetails tells UserIdActivity it was opened from this screen. The
            // proof-of-ID redirects in OnContinueButtonClick do not pass this flag.
            var updateNIFIntent = new Intent(ApplicationContext, typeof(UserIdActivity));
            updateNIFIntent.PutExtra("userID", IxtaLialication.Current.CheckoutData.UserId);
            updateNIFIntent.PutExtra("isFromPaymentDetails", true);
            StartActivity(updateNIFIntent);
        }
        void OnAddBankDetailsClick(object sender, EventArgs e)
        {
            UpdateGlobalData();
            var bankTransferIntent = new Intent(ApplicationContext, typeof(BankTransferActivity));
            StartActivity(bankTransferIntent);
        }
        void OnAddWalletAddressClick(object sender, EventArgs e)
        {
            // Opens the wallet-address screen with the user id and a fixed PaymentTypeId extra,
            // after saving state.
            UpdateGlobalData();
            var checkoutChangeWalletAddressIntent = new Intent(this, typeof(CheckoutChangeWalletAddressActivity));
            checkoutChangeWalletAddressIntent.PutExtra("userID", IxtaLialication.Current.CheckoutData.UserId);
            checkoutChangeWalletAddressIntent.PutExtra("PaymentTypeId", 5);
            StartActivity(checkoutChangeWalletAddressIntent);
        }
        void OnAddContactClick(object sender, EventArgs e)
        {

            // Any exception while building or starting the intent is sent to Common.TrackError and
            // swallowed, so the click never crashes the screen.
            try
            {
                UpdateGlobalData();
                var ContactAaddIntent = new Intent(this, typeof(CheckoutAddContactDetailsActivity));
                ContactAaddIntent.PutExtra("userID", IxtaLialication.Current.CheckoutData.UserId);
                // The contact number comes from memberData. MemberShipNo is added only when it is
                // non-empty.
                ContactAaddIntent.PutExtra("ContactNo", memberData.MemberContactNo);
                if (!String.IsNullOrEmpty(MemberShipNo))
                {
                    ContactAaddIntent.PutExtra("MemberShipNo", MemberShipNo);
                }
                StartActivity(ContactAaddIntent);
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }
        void OnChangeContactDetailsClick(object sender, EventArgs e)
        {
            try
            {
                // Unlike OnAddContactClick, this handler reads the number from PassMemberDetails,
                // always passes MemberShipNo and does not save global state first.
                var ContactAaddIntent = new Intent(this, typeof(CheckoutAddContactDetailsActivity));
                ContactAaddIntent.PutExtra("userID", IxtaLialication.Current.CheckoutData.UserId);
                ContactAaddIntent.PutExtra("ContactNo", PassMemberDetails.MemberContactNo);
                ContactAaddIntent.PutExtra("MemberShipNo", MemberShipNo);
                StartActivity(ContactAaddIntent);
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        void OnContinueButtonClick(object sender, EventArgs e)
        {
            Intent intent = null;
            // ret becomes false only when the payment-type switch finds no known type. The intent
            // chosen by the switch is started only while ret is true.
            bool ret = true;

            // If validation fails, nothing more happens here; the true argument is passed on to
            // ValidateData.
            var isDataValid = ValidateData(true);

            if (isDataValid)
            {
                PaymentType selectedPaymentType = null;
                if (requiredPaymentMethodList != null)
                {
                    // Barclays_Card and ApplePay must match on both SubPaymentId and PaymentId,
                    // and a later match in the list overwrites an earlier one. Every other id is
                    // looked up with FirstOrDefault on PaymentId, which gives the same result on
                    // each pass. A null or empty list leaves selectedPaymentType null, which shows
                    // the select-payment toast.
                    for (int i = 0; i < requiredPaymentMethodList.Count; i++)
                    {
                        if (selectedPaymentId == (int)EnumPaymentType.Barclays_Card)
                        {
                            if (requiredPaymentMethodList[i].SubPaymentId == subPaymentId && requiredPaymentMethodList[i].PaymentId == selectedPaymentId)
                            {
                                selectedPaymentType = requiredPaymentMethodList[i];

                            }

                        }
                        else if (selectedPaymentId == (int)EnumPaymentType.ApplePay)
                        {
                            if (requiredPaymentMethodList[i].SubPaymentId == subPaymentId && requiredPaymentMethodList[i].PaymentId == selectedPaymentId)
                            {
                                selectedPaymentType = requiredPaymentMethodList[i];

							}
                        }
						else
						{
                            // When selectedPaymentId is None (a mixed voucher payment), the lookup
                            // uses PartialPaymentMethod.PaymentId instead. For example, None
                            // together with a PayPal partial method resolves to the PayPal entry.
                            selectedPaymentType = requiredPaymentMethodList.FirstOrDefault(paymentMethod => paymentMethod.PaymentId == (selectedPaymentId == (int)EnumPaymentType.None ? IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod.PaymentId : selectedPaymentId));

                        }

                    }

                }
                
                if ((selectedPaymentType != null))
                {
                    // The resolved PaymentId is written into shared checkout data before any
                    // branch changes it.
                    IxtaLialication.Current.CheckoutData.PaymentId = selectedPaymentType.PaymentId;

                    if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
                    {

                        if (IxtaLialication.Current.CheckoutData.WeSellData != null)
                        {
                            // The skin code and subPaymentId are copied for every WeSell payment
                            // type, not just for card payments.
                            IxtaLialication.Current.CheckoutData.WeSellData.BarclaysSkinCode = selectedPaymentType.SkinCode;
                            IxtaLialication.Current.CheckoutData.WeSellData.BarclaysPaymentId = this.subPaymentId;
                            IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId = this.subPaymentId;

                            // If vouchers exist and the chosen method is not Voucher itself, the
                            // order becomes a mixed payment. PaymentId is set to None and the real
                            // method is kept in PartialPaymentMethod; for example, one voucher
                            // plus PayPal gives None with PayPal as the partial method. The switch
                            // below still uses the resolved PaymentId, so it sends the order to
                            // review as normal.
                            if ((IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count() > 0) && selectedPaymentId != (int)EnumPaymentType.Voucher)
                            {
                                IxtaLialication.Current.CheckoutData.PaymentId = (int)EnumPaymentType.None;
                                IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod = selectedPaymentType;
                            }

                            // The full method list is stored so that later screens can resolve
                            // PartialPaymentMethod and sub-payment types again.
                            IxtaLialication.Current.CheckoutData.WeSellData.RequiredPaymentMethodList = requiredPaymentMethodList;
                        }

                        AppAnalytics.AnalyticsHelper.GetInstance(this).LogEventOrderReviewWeSell(selectedPaymentType.PaymentId);

                        // All four supported WeSell types open OrderReviewActivity. Any other id
                        // sets ret to false and shows a toast.
                        switch (selectedPaymentType.PaymentId)
                        {
                            case (int)EnumPaymentType.PayPal:
                                intent = new Intent(ApplicationContext, typeof(OrderReviewActivity));
                                break;
                            case (int)EnumPaymentType.Barclays_Card:
                                intent = new Intent(ApplicationContext, typeof(OrderReviewActivity));
                                break;
                            case (int)EnumPaymentType.Voucher:
                                intent = new Intent(ApplicationContext, typeof(OrderReviewActivity));
                                break;
                            case (int)EnumPaymentType.ApplePay:
                                intent = new Intent(ApplicationContext, typeof(OrderReviewActivity));
								break;

							default:
                                ret = false;
                                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.PaymentDetailsActivity_SelectPaymentMethod), ToastLength.Short);
                                break;
                        }
                    }
                    else
                    {
                        if (IxtaLialication.Current.CheckoutData.OrderType != EnumOrderType.LanraNiaOnline)
                        {
                            // selectedId is read here but not used in this method (a drop-off has no
                            // radio group).
                            var selectedId = radioGroup?.CheckedRadioButtonId;
                        }

                        if (IxtaLialication.Current.AppSettings.IsProofOfIdRequired)
                        {
                            // LanraNiaData is dereferenced here without the null check used a few
                            // lines below.
                            IxtaLialication.Current.CheckoutData.LanraNiaData.LanraNiaDeclarationConfirmed = true;
                        }


                        // For Bank orders, the RecycleId is chosen by using the checked radio
                        // button id as an index into recycleOptions. This only works if the radio
                        // button ids are the positions of the options in that list.
                        if (IxtaLialication.Current.CheckoutData.LanraNiaData != null && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.Bank)
                        {
                            IxtaLialication.Current.CheckoutData.LanraNiaData.RecycleId = this.recycleOptions[radioGroup.CheckedRadioButtonId].RecycleId;
                        }

                        // The analytics event records the resolved PaymentId, not the None value
                        // that a mixed WeSell payment would store.
                        AppAnalytics.AnalyticsHelper.GetInstance(this).LogEventOrderReviewLanraNia(selectedPaymentType.PaymentId);

                        switch (selectedPaymentType.PaymentId)
                        {
                            case (int)EnumPaymentType.LanraNiaPayPal:
                                // In these five countries payout methods go straight to review.
                                // Everywhere else they pass through the donation screen first. For
                                // cheque and bank transfer, LanraNiaOnline orders also skip donation.
                                if (IxtaLialication.Current.CountryCode == "AU" || IxtaLialication.Current.CountryCode == "IE" || IxtaLialication.Current.CountryCode == "PT" || IxtaLialication.Current.CountryCode == "NL" || IxtaLialication.Current.CountryCode == "PL")
                                {
                                    intent = new Intent(this, typeof(OrderReviewActivity));
                                }
                                else
                                {
                                    intent = new Intent(this, typeof(DonationActivity));
                                }
                                break;
                            case (int)EnumPaymentType.Cheque:
                                if (IxtaLialication.Current.CountryCode == "AU" || IxtaLialication.Current.CountryCode == "IE" || IxtaLialication.Current.CountryCode == "PT" || IxtaLialication.Current.CountryCode == "NL" || IxtaLialication.Current.CountryCode == "PL" || IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNiaOnline)
                                {
                                    intent = new Intent(this, typeof(OrderReviewActivity));
                                }
                                else
                                {
                                    intent = new Intent(this, typeof(DonationActivity));
                                }
                                break;
                            case (int)EnumPaymentType.BankTransfer:
                                if (IxtaLialication.Current.CountryCode == "AU" || IxtaLialication.Current.CountryCode == "IE" || IxtaLialication.Current.CountryCode == "PT" || IxtaLialication.Current.CountryCode == "NL" || IxtaLialication.Current.CountryCode == "PL" || IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNiaOnline)
                                {
                                    intent = new Intent(this, typeof(OrderReviewActivity));
                                }
                                else
                                {
                                    intent = new Intent(this, typeof(DonationActivity));
                                }
                                break;
                            case (int)EnumPaymentType.Gift:
                                // A gift payment clears all donation data (amount, flag, charity
                                // and GiftAid), so the order carries no donation. It always goes
                                // to review, whatever the country.
                                IxtaLialication.Current.CheckoutData.LanraNiaData.DonateAmount = 0.0m;
                                IxtaLialication.Current.CheckoutData.LanraNiaData.Donate = false;
                                IxtaLialication.Current.CheckoutData.LanraNiaData.CharityId = 0;
                                IxtaLialication.Current.CheckoutData.LanraNiaData.GiftAid = false;
                                intent = new Intent(this, typeof(OrderReviewActivity));
                                break;
                            default:
                                ret = false;
                                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.PaymentDetailsActivity_SelectPaymentMethod), ToastLength.Short);
                                break;
                        }
                    }
                    // In this branch an expired ID opens the ID screen even when ret is false.
                    // Otherwise the intent from the switch is started only when ret is true.
                    if (IxtaLialication.Current.CountryCode == "NL" && memberDetails.IdentityData != null && memberDetails.IdentityData.IdExpiryDate != null && IxtaLialication.Current.AppSettings.IsProofOfIdRequired && IxtaLialication.Current.CheckoutData.OrderType != EnumOrderType.WeSell)
                    {
                        // The expiry string is parsed with the current culture; a string that
                        // cannot be parsed throws FormatException, and this method does not catch
                        // it.
                        var proofOfIdExpiryDate = DateTime.Parse(memberDetails.IdentityData.IdExpiryDate);
                        var todayDate = DateTime.Now;
                        // An expiry on or before now counts as expired. A date-only value such as
                        // today's date parses to midnight, which is already earlier than now, so
                        // an ID that expires today is treated as expired.
                        if (proofOfIdExpiryDate <= todayDate)
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.ProofOfID_Expired_Toast), ToastLength.Short);

                            intent = new Intent(this, typeof(UserIdActivity));
                            intent.PutExtra("userID", IxtaLialication.Current.CheckoutData.UserId);
                            this.StartActivity(intent);
                        }
                        else if (ret)
                        {
                            this.StartActivity(intent);
                        }

                    }
                    else if (ret)
                    {

                        // This is reached only when ret is true and the expiry branch above did
                        // not apply. For a non-WeSell order in NL with proof of ID required, an
                        // empty IdIssuedBy sends the user to the ID screen instead of the screen
                        // the switch chose.
                        if (memberDetails.IdentityData != null && IxtaLialication.Current.AppSettings.IsProofOfIdRequired && IxtaLialication.Current.CountryCode == "NL" && string.IsNullOrEmpty(memberDetails.IdentityData.IdIssuedBy) && IxtaLialication.Current.CheckoutData.OrderType != EnumOrderType.WeSell)
                        {
                            intent = new Intent(this, typeof(UserIdActivity));
                            intent.PutExtra("userID", IxtaLialication.Current.CheckoutData.UserId);
                            StartActivity(intent);
                        }
                        else
                        {
                            this.StartActivity(intent);
                        }
                    }
                }
                else
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.PaymentDetailsActivity_SelectPaymentMethod), ToastLength.Short);
                }
            }
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Maps a payment id to a fixed English label. None builds a "Mix Payment Voucher with"
        /// label from PartialPaymentMethod's name. Any id not listed, ApplePay included, returns
        /// the default "No Defined".
        /// </summary>
        string GetSelectedPaymentTypeName(int payTypId)
        {
            string selectedPayment = "No Defined";
            if (payTypId == (int)EnumPaymentType.None)
            {
                selectedPayment = @"Mix Payment Voucher with " + IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod.PaymentTypeName;
            }
            else if (payTypId == (int)EnumPaymentType.Gift)
            {
                selectedPayment = "LanraNia Voucher Payment";
            }
            else if (payTypId == (int)EnumPaymentType.Cheque)
            {
                selectedPayment = "LanraNia Cheque Payment";
            }
            else if (payTypId == (int)EnumPaymentType.LanraNiaPayPal)
            {
                selectedPayment = "LanraNia Paypal Payment";
            }
            else if (payTypId == (int)EnumPaymentType.BankTransfer)
            {
                selectedPayment = "LanraNia Banktransfer Payment";
            }
            else if (payTypId == (int)EnumPaymentType.PayPal)
            {
                selectedPayment = "WeSell Paypal Payment";
            }
            else if (payTypId == (int)EnumPaymentType.Voucher)
            {
                selectedPayment = "WeSell Voucher Payment";
            }
            else if (payTypId == (int)EnumPaymentType.Barclays_Card)
            {
                selectedPayment = "WeSell Card Payment";
            }
            return selectedPayment;
        }
        #endregion
        #region Backgound tasks
        public async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            // Refresh clears the error view and resets the payment and recycle selections to -1,
            // so nothing from before stays selected when the details are reloaded.
            errorLinearLayout.Visibility = ViewStates.Gone;
            IxtaLialication.Current.CheckoutData.PaymentId = -1;
            if (IxtaLialication.Current.CheckoutData.LanraNiaData != null)
            {
                // RecycleId is reset only when LanraNiaData exists; WeSell checkouts may have
                // none.
                IxtaLialication.Current.CheckoutData.LanraNiaData.RecycleId = -1;
            }
            await LoadPaymentDetailsAndPerformPostLoadingOperations();
        }

        private async void GeneratePaypalTokenBW(object sender, DoWorkEventArgs e)
        {
            // A token is requested only when none is cached in application state. Because a failed
            // request leaves the value null, a later run of the worker will try again.
            if (string.IsNullOrEmpty(IxtaLialication.Current.objPayPalToken))
            {
                await GeneratePaypalToken();
            }
        }
        private async Task GeneratePaypalToken()
        {
            try
            {
                GeneratePaypalTokenParams generatePaypalTokenParams;
                // The two parameter sets are the same except for StoreId, which is added only when
                // a click-and-collect store is selected. Both CartId and CustomerId are set to the
                // user id.
                if (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails != null && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null)
                {
                     generatePaypalTokenParams = new GeneratePaypalTokenParams
                    {
                        CartId = IxtaLialication.Current.CheckoutData.UserId,
                        CustomerId = IxtaLialication.Current.CheckoutData.UserId,
                        PlatformId = IxtaLialication.Current.PlatformId,
                        TotalCartValue = IxtaLialication.Current.CheckoutData.Basket.TotalSellCost,
                        ClientIpAddress = Common.GetLocalIPAddress(),
                        PaymentId = (int)EnumPaymentType.PayPal,
                        StoreId = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId,
                        PaypalData = new PaypalTokenData
                        {
                            ShippingDiscount = IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod != null ? IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Sum(arg => arg.VoucherValue) : decimal.Zero,
                            ReturnUrl = "http://checkout-done.example",
                            CancelUrl = "http://checkout-aborted.example"
                        }
                    };
                }
                else
                {
                    generatePaypalTokenParams = new GeneratePaypalTokenParams
                    {
                        CartId = IxtaLialication.Current.CheckoutData.UserId,
                        CustomerId = IxtaLialication.Current.CheckoutData.UserId,
                        PlatformId = IxtaLialication.Current.PlatformId,
                        TotalCartValue = IxtaLialication.Current.CheckoutData.Basket.TotalSellCost,
                        ClientIpAddress = Common.GetLocalIPAddress(),
                        PaymentId = (int)EnumPaymentType.PayPal,
                        PaypalData = new PaypalTokenData
                        {
                            ShippingDiscount = IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod != null ? IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Sum(arg => arg.VoucherValue) : decimal.Zero,
                            ReturnUrl = "http://checkout-done.example",
                            CancelUrl = "http://checkout-aborted.example"
                        }
                    };
                }
                // The service result is stored in app-wide state so other screens can use it. Any
                // exception clears the stored token to null instead of reaching the caller.
                IxtaLialication.Current.objPayPalToken = await UserSession.PerformTask("GeneratePaypalToken", generatePaypalTokenParams, this);
            }
            catch (Exception)
            {
                IxtaLialication.Current.objPayPalToken = null;
            }
        }
        #endregion
    }
}
