/*
 * Renders the checkout payment screen's data onto its views and keeps the shared state in
 * IxtaLialication.Current.CheckoutData in step with what is shown. The Display methods copy the
 * address, bank details and PayPal address from activity fields into that shared state and toggle
 * panels, with the bank layout chosen by country code. PopulateModel filters the server's payment
 * methods by order type and app settings into requiredPaymentMethodList, which
 * SetAndFillPaymentAdapter then pushes to the adapter, so PopulateModel must run first.
 * UpdateDataAsPerSelectedPaymentId reacts to a chosen method by switching panels and re-validating
 * to enable or disable Continue, and the voucher dialog methods remove a voucher and then re-run
 * it.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities;
using IxtaLia.Adapters;
using RalriLin;
using RalriLin.Entities;
using RalriLin.EntitiesV1.BankDetail;
using RalriLin.EntitiesV1.Checkout;
using Microsoft.AppCenter.Crashes;
using AlertDialog = Android.App.AlertDialog;
using Resource = IxtaLia.Resource;

namespace IxtaLia.Activities.Checkout
{
    public partial class PaymentDetailsActivity : BaseActivity
    {
        /// <summary>
        /// Builds a fresh RadioGroup holding one RadioButton per recycle option and swaps it into
        /// radioBtnContainerLinearLayout. When recycleOptions is null nothing is built and the
        /// container keeps its old content. Each button's Id is its zero-based index in
        /// recycleOptions, so a checked id maps straight back to an option.
        /// </summary>
        private void SetupRecycleOptions()
        {
            // position counts the buttons so each Id matches its option's index; with three
            // options the ids are 0, 1 and 2.
            int position = 0;
            // parms is kept in a field and used when the group is added below. Margins on
            // LayoutParams are raw pixels, so 16 here is 16 px.
            parms = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            parms.LeftMargin = 16; parms.RightMargin = 16;
            if (recycleOptions != null)
            {
                radioGroup = new RadioGroup(this);
                foreach (var recycleOption in recycleOptions)
                {
                    RadioButton rdbtn = new RadioButton(this);
                    if (rdbtn != null)
                    {
                        rdbtn.SetOnClickListener(radioButtonOnClickListener);
                    }
                    // A stored RecycleId of -1 skips pre-checking entirely. Otherwise the button
                    // whose option matches is checked; with options having RecycleIds 4 and 7 and
                    // a stored 7, the button with Id 1 starts checked.
                    if (IxtaLialication.Current.CheckoutData.LanraNiaData.RecycleId != -1)
                    {
                        if (recycleOption.RecycleId == IxtaLialication.Current.CheckoutData.LanraNiaData.RecycleId)
                        {
                            rdbtn.Checked = true;
                        }
                    }
                    rdbtn.TextSize = 14.5f;
                    rdbtn.Id = position;
                    rdbtn.SetTextColor(Color.ParseColor("#666666"));
                    // For country code PL the description is parsed as HTML and flattened to plain
                    // text, so its markup is not shown literally; other countries show the raw
                    // string.
                    var description = IxtaLialication.Current.CountryCode == "PL" ? Html.FromHtml(recycleOption.Description).ToString() : recycleOption.Description;
                    rdbtn.SetText(description, TextView.BufferType.Normal);
                    radioGroup.AddView(rdbtn);
                    position++;
                    rdbtn.Dispose();
                }
                // Clearing first keeps repeated calls from stacking several groups inside the
                // container.
                radioBtnContainerLinearLayout.RemoveAllViews();
                radioBtnContainerLinearLayout.AddView(radioGroup, parms);
            }
        }

        /// <summary>
        /// Shows the user's address, or one of two fallback panels when there is none. A non-null
        /// userData is also copied into CheckoutData.Address so later checkout steps read it from
        /// there.
        /// </summary>
        private void DisplayAddress()
        {
            if (userData != null)
            {
                IxtaLialication.Current.CheckoutData.Address = userData;
                // Each address field follows the same rule: a non-empty value is set as text, and
                // an empty or null one hides its view with Gone. Nothing in this method sets a
                // hidden field view back to Visible.
                if (!string.IsNullOrEmpty(userData.Name))
                {
                    userNameTxtView.SetText(userData.Name, TextView.BufferType.Normal);
                }
                else
                {
                    userNameTxtView.Visibility = ViewStates.Gone;
                }

                if (!string.IsNullOrEmpty(userData.AddressLine1))
                {
                    streetOneTxtView.SetText(userData.AddressLine1, TextView.BufferType.Normal);
                }
                else
                {
                    streetOneTxtView.Visibility = ViewStates.Gone;
                }

                if (!string.IsNullOrEmpty(userData.AddressLine2))
                {
                    streetTwoTxtView.SetText(userData.AddressLine2, TextView.BufferType.Normal);
                }
                else
                {
                    streetTwoTxtView.Visibility = ViewStates.Gone;
                }

                if (!string.IsNullOrEmpty(userData.Town))
                {
                    townTxtView.SetText(userData.Town, TextView.BufferType.Normal);
                }
                else
                {
                    townTxtView.Visibility = ViewStates.Gone;
                }

                if (!string.IsNullOrEmpty(userData.County))
                {
                    countyTxtView.SetText(userData.County, TextView.BufferType.Normal);
                }
                else
                {
                    countyTxtView.Visibility = ViewStates.Gone;
                }

                if (!string.IsNullOrEmpty(userData.Postcode))
                {
                    postCodeTxtView.SetText(userData.Postcode, TextView.BufferType.Normal);
                }
                else
                {
                    postCodeTxtView.Visibility = ViewStates.Gone;
                }
                // The address panel is shown even when every field view above was hidden.
                addressLinearLayout.Visibility = ViewStates.Visible;
                noAddressLinearLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                // With no address and PayPal selected, both address panels are hidden; for any
                // other selected method the no-address panel is shown instead.
                if (selectedPaymentId == (int)EnumPaymentType.PayPal)
                {
                    noAddressLinearLayout.Visibility = ViewStates.Gone;
                    addressLinearLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    addressLinearLayout.Visibility = ViewStates.Gone;
                    noAddressLinearLayout.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Stores bankDetails into the shared LanraNia checkout data and shows the bank panel laid
        /// out for the current country. With bankDetails null it shows the no-bank-details panel
        /// and leaves the stored value as it was.
        /// </summary>
        private void DisplayBankDetails()
        {
            if (bankDetails != null)
            {
                if (IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails == null)
                    IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails = new BankDetails();
                // This assignment replaces whatever BankDetails value was stored before.
                IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails = bankDetails;
                noBankDetailsLinearLayout.Visibility = ViewStates.Gone;
                actualBankDetailsLinearLayout.Visibility = ViewStates.Visible;
                // ES and IE get their own layouts; UK and every code not listed, AU included, use
                // the UK layout, whose sort-code label switches to BSB for AU. For IN the panel is
                // made visible but this switch fills no field.
                switch (IxtaLialication.Current.CountryCode)
                {
                    case "IN":
                        break;
                    case "ES":
                        DisplayESBankDetails();
                        break;
                    case "UK":
                        DisplayUKBankDetails();
                        break;
                    case "IE":
                        DisplayIEBankDetails();
                        break;
                    default:
                        DisplayUKBankDetails();
                        break;
                }
            }
            else
            {
                actualBankDetailsLinearLayout.Visibility = ViewStates.Gone;
                noBankDetailsLinearLayout.Visibility = ViewStates.Visible;
            }
        }

        private void DisplayContactDetails()
        {
            // The contact line is the localized label followed directly by
            // PassMemberDetails.MemberContactNo, with no separator added here.
            contactNoTxtView.SetText(Helpers.Common.GetStringResource(this, Resource.String.contact_no) + PassMemberDetails.MemberContactNo, TextView.BufferType.Normal);
        }

        /// <summary>
        /// Fills the IN-specific views from bankDetails, each as its label followed by the value
        /// with no space added; an empty value hides its view. bankDetails must be non-null here,
        /// as it is dereferenced without a check.
        /// </summary>
        public void DisplayINBankDetails()
        {
            if (!string.IsNullOrEmpty(bankDetails.AccountName))
            {
                // The label here comes from a numeric resource id; it is joined to the value the
                // same way as the labels below.
                InBankuserNameTxtView.SetText(Helpers.Common.GetStringResource(this, 2131755961) + bankDetails.AccountName, TextView.BufferType.Normal);
            }
            else
            {
                InBankuserNameTxtView.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(bankDetails.SortCode))
            {
                InIfscTxtView.SetText(Helpers.Common.GetStringResource(this, Resource.String.branch_ifsc) + bankDetails.SortCode, TextView.BufferType.Normal);
            }
            else
            {
                InIfscTxtView.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(bankDetails.AccountNumber))
            {
                InBankAccountNoTxtView.SetText(Helpers.Common.GetStringResource(this, Resource.String.account_no) + bankDetails.AccountNumber, TextView.BufferType.Normal);
            }
            else
            {
                InBankAccountNoTxtView.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(bankDetails.BankName))
            {
                InBankNameTxtView.SetText(Helpers.Common.GetStringResource(this, Resource.String.bank_name) + bankDetails.BankName, TextView.BufferType.Normal);
            }
            else
            {
                InBankNameTxtView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Fills the shared bank views for the UK layout: holder name, sort code, account number
        /// and roll number, each as label plus value, each hidden with Gone when empty.
        /// DisplayBankDetails also sends every unlisted country code here.
        /// </summary>
        public void DisplayUKBankDetails()
        {
            if (!string.IsNullOrEmpty(bankDetails.AccountName))
            {
                bankAccountHolderName.SetText(Helpers.Common.GetStringResource(this, Resource.String.account_holder_name) + bankDetails.AccountName, TextView.BufferType.Normal);
            }
            else
            {
                bankAccountHolderName.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(bankDetails.SortCode))
            {
                // AU reaches this method only through the default branch of DisplayBankDetails; it
                // reuses the sort-code view but with the BSB label.
                if (IxtaLialication.Current.CountryCode == "AU")
                {
                    bankAccountHolderSortCode.SetText(Helpers.Common.GetStringResource(this, Resource.String.BSB_no) + bankDetails.SortCode, TextView.BufferType.Normal);
                }
                else
                {
                    bankAccountHolderSortCode.SetText(Helpers.Common.GetStringResource(this, Resource.String.sort_code) + bankDetails.SortCode, TextView.BufferType.Normal);
                }
            }
            else
            {
                bankAccountHolderSortCode.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(bankDetails.AccountNumber))
            {
                bankAccountHolderAccNumber.SetText(Helpers.Common.GetStringResource(this, Resource.String.account_no) + bankDetails.AccountNumber, TextView.BufferType.Normal);
            }
            else
            {
                bankAccountHolderAccNumber.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(bankDetails.RollNumber))
            {
                bankAccountHolderRollNo.SetText(Helpers.Common.GetStringResource(this, Resource.String.roll_no) + bankDetails.RollNumber, TextView.BufferType.Normal);
            }
            else
            {
                bankAccountHolderRollNo.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The ES layout reuses the UK views. It hides the sort-code and roll-number views, shows
        /// only holder name and account number, and takes its labels from the ES-specific
        /// resources.
        /// </summary>
        public void DisplayESBankDetails()
        {
            // Null checks guard only these two hides; the name and number views below are used
            // without a check.
            if (bankAccountHolderSortCode != null)
            {
                bankAccountHolderSortCode.Visibility = ViewStates.Gone;
            }
            if (bankAccountHolderRollNo != null)
            {
                bankAccountHolderRollNo.Visibility = ViewStates.Gone;
            }
            if (!string.IsNullOrEmpty(bankDetails.AccountName))
            {
                bankAccountHolderName.SetText(Helpers.Common.GetStringResource(this, Resource.String.account_holder_name_es) + bankDetails.AccountName, TextView.BufferType.Normal);
            }
            else
            {
                bankAccountHolderName.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(bankDetails.AccountNumber))
            {
                bankAccountHolderAccNumber.SetText(Helpers.Common.GetStringResource(this, Resource.String.account_no_Es) + bankDetails.AccountNumber, TextView.BufferType.Normal);
            }
            else
            {
                bankAccountHolderAccNumber.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Same shape as the ES layout: sort code and roll number hidden, then holder name and
        /// account number shown or hidden. Unlike the ES and UK layouts, a space is inserted
        /// between label and value; the name label is the UK one and the account label is the ES
        /// one.
        /// </summary>
        public void DisplayIEBankDetails()
        {
            if (bankAccountHolderSortCode != null)
            {
                bankAccountHolderSortCode.Visibility = ViewStates.Gone;
            }
            if (bankAccountHolderRollNo != null)
            {
                bankAccountHolderRollNo.Visibility = ViewStates.Gone;
            }
            if (!string.IsNullOrEmpty(bankDetails.AccountName))
            {
                bankAccountHolderName.SetText(Helpers.Common.GetStringResource(this, Resource.String.account_holder_name) + " " + bankDetails.AccountName, TextView.BufferType.Normal);
            }
            else
            {
                bankAccountHolderName.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(bankDetails.AccountNumber))
            {
                bankAccountHolderAccNumber.SetText(Helpers.Common.GetStringResource(this, Resource.String.account_no_Es) + " " + bankDetails.AccountNumber, TextView.BufferType.Normal);
            }
            else
            {
                bankAccountHolderAccNumber.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Shows the PayPal details when paypalAddress is set, or the no-address panel and the
        /// PayPal note otherwise.
        /// </summary>
        private void DisplayPaypalAddress()
        {
            if (!string.IsNullOrEmpty(paypalAddress))
            {
                noPaypalAddressLinearLayout.Visibility = ViewStates.Gone;
                paypalEmailId.Visibility = ViewStates.Visible;
                paypalDetailsLinearLayout.Visibility = ViewStates.Visible;
                lanraniaPayPalNote.Visibility = ViewStates.Visible;
                // The address is stored as a new PaypalInfo on whichever checkout data matches the
                // order type. Each check also needs that data object to be non-null, so for any
                // other order type nothing is stored.
                if (IxtaLialication.Current.CheckoutData.WeSellData != null && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
                {
                    IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo = new PaypalInfo { PaypalEmailAddress = paypalAddress };
                }

                if (IxtaLialication.Current.CheckoutData.LanraNiaData != null && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia)
                {
                    IxtaLialication.Current.CheckoutData.LanraNiaData.PaypalInfo = new PaypalInfo { PaypalEmailAddress = paypalAddress };
                }
                paypalEmailId.Text = paypalAddress;
            }
            else
            {
                // When paypalAddress is empty, any PaypalInfo stored by an earlier call is left as
                // it is.
                noPaypalAddressLinearLayout.Visibility = ViewStates.Visible;
                paypalNoteLinearLayout.Visibility = ViewStates.Visible;
                paypalDetailsLinearLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Returns true when the address should be treated as changed against the server copy. It
        /// also returns true when the local address is null or has any of its six fields empty, and
        /// when the server member or its Address is null. Only a complete local address next to a
        /// server address can yield false.
        /// </summary>
        private bool CheckAddressIsUpdated(Member userServerData)
        {
            if (userData != null && (!string.IsNullOrEmpty(userData.Name) && !string.IsNullOrEmpty(userData.AddressLine1) && !string.IsNullOrEmpty(userData.AddressLine2) && !string.IsNullOrEmpty(userData.Town) && !string.IsNullOrEmpty(userData.County) && !string.IsNullOrEmpty(userData.Postcode)))
            {
                if (userServerData != null && userServerData.Address != null)
                {
                    // Each field is compared after Trim, so surrounding spaces do not count as a
                    // change; a server Town of " Main Town " equals a local "Main Town". An empty
                    // server field counts as changed when the local one has text, which the check
                    // above already guarantees. Any single differing field returns true.
                    if ((string.IsNullOrEmpty(userServerData.Address.Name) ? !string.IsNullOrEmpty(userData.Name) : (userServerData.Address.Name.Trim() != userData.Name.Trim())) || (string.IsNullOrEmpty(userServerData.Address.AddressLine1) ? !string.IsNullOrEmpty(userData.AddressLine1) : (userServerData.Address.AddressLine1.Trim() != userData.AddressLine1.Trim())) || (string.IsNullOrEmpty(userServerData.Address.AddressLine2) ? !string.IsNullOrEmpty(userData.AddressLine2) : (userServerData.Address.AddressLine2.Trim() != userData.AddressLine2.Trim())) || (string.IsNullOrEmpty(userServerData.Address.Town) ? !string.IsNullOrEmpty(userData.Town) : (userServerData.Address.Town.Trim() != userData.Town.Trim())) || (string.IsNullOrEmpty(userServerData.Address.County) ? !string.IsNullOrEmpty(userData.County) : (userServerData.Address.County.Trim() != userData.County.Trim())) || (string.IsNullOrEmpty(userServerData.Address.Postcode) ? !string.IsNullOrEmpty(userData.Postcode) : (userServerData.Address.Postcode.Trim() != userData.Postcode.Trim())))
                        return true;
                    else
                        return false;
                }
                else
                    return true;
            }
            else
                return true;
        }

        /// <summary>
        /// Same rule as CheckAddressIsUpdated, applied to bank details over three fields only:
        /// account number, account name and sort code. Roll number and bank name are not compared.
        /// A null server response, inner Response or BankDetails counts as changed.
        /// </summary>
        private bool CheckBankDetailsIsUpdated(BankDetailRootResponse bankDetailsServerData)
        {
            if (bankDetails != null && (!string.IsNullOrEmpty(bankDetails.AccountNumber) && !string.IsNullOrEmpty(bankDetails.AccountName) && !string.IsNullOrEmpty(bankDetails.SortCode)))
            {
                if (bankDetailsServerData != null && bankDetailsServerData.Response != null && bankDetailsServerData.Response.BankDetails != null)
                {
                    // Each of the three fields is compared after Trim; a server sort code
                    // "12-34-56 " equals a local "12-34-56", and the result is false only when all
                    // three match this way.
                    if ((string.IsNullOrEmpty(bankDetailsServerData.Response.BankDetails.AccountNumber) ? !string.IsNullOrEmpty(bankDetails.AccountNumber) : (bankDetailsServerData.Response.BankDetails.AccountNumber.Trim() != bankDetails.AccountNumber.Trim())) || (string.IsNullOrEmpty(bankDetailsServerData.Response.BankDetails.AccountName) ? !string.IsNullOrEmpty(bankDetails.AccountName) : (bankDetailsServerData.Response.BankDetails.AccountName.Trim() != bankDetails.AccountName.Trim())) || (string.IsNullOrEmpty(bankDetailsServerData.Response.BankDetails.SortCode) ? !string.IsNullOrEmpty(bankDetails.SortCode) : (bankDetailsServerData.Response.BankDetails.SortCode.Trim() != bankDetails.SortCode.Trim())))
                        return true;
                    else
                        return false;
                }
                else
                    return true;
            }
            else
                return true;
        }

        /// <summary>
        /// Rebuilds requiredPaymentMethodList from the server's paymentMethods, keeping only the
        /// methods allowed for the current order type and settings. Output order follows input
        /// order, with sub-types expanded in place. displayDisabledImage only switches entries to
        /// the greyed drawable; it does not drop or disable entries.
        /// </summary>
        private void PopulateModel(List<PaymentMethod> paymentMethods, bool displayDisabledImage = false)
        {
            // The list is cleared, but the voucher-available flags are not reset here; once set
            // true they stay true across later calls.
            requiredPaymentMethodList.Clear();
            foreach (PaymentMethod payment in paymentMethods)
            {
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
                {
                    // WeSell filter: the card method needs isWeSellCardEnabled and PayPal needs
                    // isWeSellPaypalEnabled, while Voucher and ApplePay are kept with no setting
                    // check. Any other id is skipped without touching the voucher flag.
                    if ((payment.PaymentId == (int)EnumPaymentType.Barclays_Card && IxtaLialication.Current.AppSettings.isWeSellCardEnabled) || ((payment.PaymentId == (int)EnumPaymentType.PayPal && IxtaLialication.Current.AppSettings.isWeSellPaypalEnabled) || (payment.PaymentId == (int)EnumPaymentType.Voucher) || (payment.PaymentId == (int)EnumPaymentType.ApplePay)))
                    {
                        // A method with Barclays sub-types expands into one entry per sub-type,
                        // carrying the parent PaymentId and the sub-type's id as SubPaymentId.
                        // Barclays sub-types win over Worldpay ones when both lists are present.
                        if (payment.BarclaysPaymentTypes != null)
                        {
                            foreach (var type in payment.BarclaysPaymentTypes)
                            {
                                // The drawable is picked by sub-type name: iDeal and DotPay get
                                // their own logos and any other name the generic card image, each
                                // in its disabled variant when displayDisabledImage is true.
                                PaymentType paymentType = new PaymentType
                                {
                                    PaymentId = payment.PaymentId,
                                    SubPaymentId = type.PaymentId,
                                    NeedAddress = Convert.ToBoolean(payment.IsAddressRequired),
                                    PaymentTypeName = type.PaymentTypeName,
                                    SkinCode = type.SkinCode,
                                    DisplayInfo = true,
                                    ImageResourceId = displayDisabledImage == false ? type.PaymentTypeName == "iDeal" ? Resource.Drawable.ideal_logo : type.PaymentTypeName == "DotPay" ? Resource.Drawable.dotpay_logo : Resource.Drawable.card_payment_img : type.PaymentTypeName == "iDeal" ? Resource.Drawable.ideal_logo_disabled : type.PaymentTypeName == "DotPay" ? Resource.Drawable.dotpay_logo_disabled : Resource.Drawable.card_payment_img_disabled
                                };
                                requiredPaymentMethodList.Add(paymentType);
                            }
                        }
                        else if (payment.WorldpayPaymentTypes != null)
                        {
                            foreach (var type in payment.WorldpayPaymentTypes)
                            {
                                // Worldpay sub-types are mapped the same way but with another name
                                // table: iDeal, Przelewy24 and BillDesk get specific drawables,
                                // and any other name the card image.
                                PaymentType paymentType = new PaymentType
                                {
                                    PaymentId = payment.PaymentId,
                                    SubPaymentId = type.PaymentId,
                                    NeedAddress = Convert.ToBoolean(payment.IsAddressRequired),
                                    PaymentTypeName = type.PaymentTypeName,
                                    SkinCode = type.SkinCode,
                                    DisplayInfo = true,
                                    ImageResourceId = displayDisabledImage == false ? type.PaymentTypeName == "iDeal" ? Resource.Drawable.ideal_logo : type.PaymentTypeName == "Przelewy24" ? Resource.Drawable.poland_przelewy_24_logo : type.PaymentTypeName == "BillDesk" ? Resource.Drawable.over18Icon : Resource.Drawable.card_payment_img : type.PaymentTypeName == "iDeal" ? Resource.Drawable.ideal_logo_disabled : type.PaymentTypeName == "Przelewy24" ? Resource.Drawable.poland_przelewy_24_logo_disabled : type.PaymentTypeName == "BillDesk" ? Resource.Drawable.over18Icon_Disabled : Resource.Drawable.card_payment_img_disabled
                                };
                                requiredPaymentMethodList.Add(paymentType);
                            }
                        }
                        else
                        {
                            // A card or ApplePay method that arrives with no sub-type list adds no
                            // entry, and continue also skips the voucher check below, which these
                            // ids cannot satisfy anyway.
                            if (payment.PaymentId == (int)EnumPaymentType.Barclays_Card || payment.PaymentId == (int)EnumPaymentType.ApplePay)
                            {
                                continue;
                            }
                            // Methods without sub-types become a single entry. Voucher gets
                            // DisplayInfo false, and the drawable is chosen by id, with 0 for an
                            // id that matches none of the tests.
                            PaymentType paymentType = new PaymentType
                            {
                                PaymentId = payment.PaymentId,
                                NeedAddress = Convert.ToBoolean(payment.IsAddressRequired),
                                PaymentTypeName = payment.PaymentTypeName,
                                DisplayInfo = payment.PaymentId != (int)EnumPaymentType.Voucher,
                                ImageResourceId = payment.PaymentId == (int)EnumPaymentType.PayPal ? (displayDisabledImage == false ? Resource.Drawable.paypal_icon_v : Resource.Drawable.paypal_icon_v_disable) :
                                    payment.PaymentId == 11 ? (displayDisabledImage == false ? Resource.Drawable.payment_by_cheque : Resource.Drawable.payment_by_cheque_disable) :
                                    payment.PaymentId == (int)EnumPaymentType.ApplePay ? (displayDisabledImage == false ? Resource.Drawable.card_payment_img : Resource.Drawable.card_payment_img_disabled) :
                                    payment.PaymentId == (int)EnumPaymentType.Barclays_Card ? (displayDisabledImage == false ? Resource.Drawable.card_payment_img : Resource.Drawable.card_payment_img_disabled) : 0
                            };
                            requiredPaymentMethodList.Add(paymentType);
                        }

                        // isVoucherAvailableWeSell latches to true on the first Voucher method
                        // seen and is never set back to false by this loop.
                        if (!isVoucherAvailableWeSell)
                        {
                            isVoucherAvailableWeSell = payment.PaymentId == (int)EnumPaymentType.Voucher;
                        }
                    }
                }
                else
                {
                    // && binds tighter than ||, so payment id 1 is always kept whatever the
                    // settings. Ids 5, 3 and 6 each depend on their own LanraNia setting.
                    if ((payment.PaymentId == (int)EnumPaymentType.LanraNiaPayPal && IxtaLialication.Current.AppSettings.isLanraNiaPaypalEnabled) || (payment.PaymentId == (int)EnumPaymentType.Cheque && IxtaLialication.Current.AppSettings.isLanraNiaChequePaymentEnabled) ||
                        (payment.PaymentId == (int)EnumPaymentType.BankTransfer && IxtaLialication.Current.AppSettings.isLanraNiaBankTransferEnabled || payment.PaymentId == (int)EnumPaymentType.Gift))
                    {
                        // LanraNia entries are never expanded into sub-types. Gift gets
                        // DisplayInfo false; Cheque shows the card image, PayPal and bank transfer
                        // their own icons, and any other id, Gift included, gets drawable 0.
                        // displayDisabledImage has no effect in this branch.
                        PaymentType paymentType = new PaymentType
                        {
                            PaymentId = payment.PaymentId,
                            NeedAddress = Convert.ToBoolean(payment.IsAddressRequired),
                            PaymentTypeName = payment.PaymentTypeName,
                            DisplayInfo = payment.PaymentId != (int)EnumPaymentType.Gift,
                            ImageResourceId = payment.PaymentId == (int)EnumPaymentType.Cheque ? Resource.Drawable.card_payment_img : payment.PaymentId == (int)EnumPaymentType.LanraNiaPayPal ? Resource.Drawable.paypal_icon_v : payment.PaymentId == (int)EnumPaymentType.BankTransfer ? Resource.Drawable.bank_transfer_img : 0
                        };
                        requiredPaymentMethodList.Add(paymentType);
                    }

                    // This check runs for every payment in the LanraNia branch, including ones the
                    // filter above dropped. A payment with id 1 still sets the flag.
                    if (!isVoucherAvailableLanraNia)
                    {
                        isVoucherAvailableLanraNia = payment.PaymentId == (int)EnumPaymentType.Gift;
                    }
                }
            }
        }

        private async void SetAndFillPaymentAdapter()
        {
            // Replaces the adapter's data with requiredPaymentMethodList and redraws the list;
            // call it after PopulateModel so the adapter gets the filtered entries.
            paymentMethodsAdapter.ClearData();
            paymentMethodsAdapter.FeedData(requiredPaymentMethodList);
            paymentMethodsAdapter.NotifyDataSetChanged();
        }

        public void RemoveVoucher(int position)
        {
            // Asks the user to confirm removing the WeSell voucher at position. The position is
            // kept in voucherPosition because the OK handler receives only sender and event args.
            // position must be a valid index into WeSellData.Vouchers, as the message reads that
            // voucher's number before the dialog opens.
            voucherPosition = position;
            alrt = new Android.App.AlertDialog.Builder(this);
            alrt.SetTitle(Helpers.Common.GetStringResource(this, Resource.String.confirmation));
            alrt.SetMessage(string.Format(Helpers.Common.GetStringResource(this, Resource.String.voucher_redeem_confirm_msg), IxtaLialication.Current.CheckoutData.WeSellData.Vouchers[voucherPosition].VoucherNumber));
            // OK runs the RemoveVoucher(object, EventArgs) overload below and Cancel runs GoBack;
            // touching outside cancels the dialog without running either handler.
            alrt.SetPositiveButton(Helpers.Common.GetStringResource(this, Resource.String.ok), RemoveVoucher);
            alrt.SetNegativeButton(Helpers.Common.GetStringResource(this, Resource.String.cancel), GoBack);
            alrt.Show().SetCanceledOnTouchOutside(true);
        }

        /// <summary>
        /// Removes the voucher chosen in the dialog and refreshes the screen. When the list is
        /// already null or empty, it only disables Continue.
        /// </summary>
        private void RemoveVoucher(object sender, EventArgs e)
        {
            alrt.Dispose();
            alert.Dismiss();
            if (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count > 0)
            {
                IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.RemoveAt(voucherPosition);
                // When the last voucher is gone, Voucher becomes the selected payment both locally
                // and in the shared checkout data before the refresh, so the two calls below work
                // from that selection.
                if (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers == null || IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count == 0)
                {
                    selectedPaymentId = (int)EnumPaymentType.Voucher;
                    IxtaLialication.Current.CheckoutData.PaymentId = (int)EnumPaymentType.Voucher;
                }
                // Passes 1 as subPaymentId, the same as its default, so any sub-type chosen
                // earlier is replaced. The refresh is dropped if another update is still running.
                UpdateDataAsPerSelectedPaymentId(selectedPaymentId, 1);
                UpdateVoucherInfo();
            }
            else
            {
                DisableContinueButton();
            }
        }

        private void GoBack(object sender, EventArgs e)
        {
            // Cancel only releases the dialog builder; the voucher list and selection stay
            // unchanged.
            alrt.Dispose();
        }

        /// <summary>
        /// Applies a payment selection: stores the ids, switches panels for the order type, then
        /// enables Continue only if ValidateData(false) passes. WeSell orders take the first branch
        /// and every other order type, Bank included, takes the second. Exceptions are logged
        /// through TrackError and swallowed, so a failed update may leave the panels partly
        /// switched.
        /// </summary>
        public void UpdateDataAsPerSelectedPaymentId(int selectedPaymentTypeId = -1, int subPaymentId = 1)
        {
            try
            {
                // Calls arriving while an update is running are dropped. The flag is cleared when
                // the try body finishes or an error is caught.
                if (!clicked)
                {
                    clicked = true;
                    // The field is set from the parameter of the same name, which shadows it
                    // inside this method.
                    this.subPaymentId = subPaymentId;

                    selectedPaymentId = selectedPaymentTypeId;

                    if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
                    {
                        // The selected background is applied when at least one voucher is held;
                        // nothing in this method restores the plain background once the list
                        // empties.
                        if (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count > 0)
                        {
                            var drawable = AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.voucher_selected_bg);
                            voucherLinearLayout.Background = drawable;
                        }

                        // For this id, IsPaypalRestAddressEnabled decides the layout: when on, the
                        // PayPal address info panel replaces both address panels; when off, the
                        // same address-or-no-address choice as for other ids is made.
                        if (selectedPaymentTypeId == 8)
                        {
                            if (!IxtaLialication.Current.AppSettings.IsPaypalRestAddressEnabled)
                            {
                                paypalAddressInfoLinearLayout.Visibility = ViewStates.Gone;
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
                            else
                            {
                                addressLinearLayout.Visibility = ViewStates.Gone;
                                noAddressLinearLayout.Visibility = ViewStates.Gone;
                                paypalAddressInfoLinearLayout.Visibility = ViewStates.Visible;
                            }
                        }
                        else
                        {
                            // Every other id hides the PayPal address info and shows the address
                            // panel when userData is set, or the no-address panel otherwise.
                            paypalAddressInfoLinearLayout.Visibility = ViewStates.Gone;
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
                        UpdatePaymentInfo();
                    }
                    else
                    {
                        // LanraNia branch: id 6 shows the bank panel and id 5 shows the PayPal panel.
                        // Every other id hides both.
                        if (selectedPaymentId == (int)EnumPaymentType.BankTransfer)
                        {
                            bankDetailsLinearLayout.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            bankDetailsLinearLayout.Visibility = ViewStates.Gone;
                        }

                        if (selectedPaymentId == (int)EnumPaymentType.LanraNiaPayPal)
                        {
                            // For LanraNia PayPal, isPaypalWalletAddressEnabled decides whether
                            // the stored PayPal address matters. When on, a non-empty
                            // paypalAddress shows the details and email, and an empty one shows
                            // the no-address panel. When off, the details panel is shown without
                            // the email and without paypalDetailsPresentLayout.
                            actualPaypalDetailsLinearLayout.Visibility = ViewStates.Visible;
                            paypalShadowView.Visibility = ViewStates.Visible;
                            if (IxtaLialication.Current.AppSettings.isPaypalWalletAddressEnabled)
                            {
                                if (!string.IsNullOrEmpty(paypalAddress))
                                {
                                    paypalNoteLinearLayout.Visibility = ViewStates.Visible;
                                    paypalDetailsLinearLayout.Visibility = ViewStates.Visible;
                                    paypalEmailId.Visibility = ViewStates.Visible;
                                    lanraniaPayPalNote.Visibility = ViewStates.Visible;
                                    webuypaypalShadowView.Visibility = ViewStates.Visible;
                                }
                                else
                                {
                                    paypalDetailsLinearLayout.Visibility = ViewStates.Gone;
                                    noPaypalAddressLinearLayout.Visibility = ViewStates.Visible;
                                    paypalNoteLinearLayout.Visibility = ViewStates.Visible;
                                }
                            }
                            else
                            {
                                webuypaypalShadowView.Visibility = ViewStates.Gone;
                                paypalNoteLinearLayout.Visibility = ViewStates.Visible;
                                paypalDetailsLinearLayout.Visibility = ViewStates.Visible;
                                paypalDetailsPresentLayout.Visibility = ViewStates.Gone;
                                lanraniaPayPalNote.Visibility = ViewStates.Visible;
                                paypalEmailId.Visibility = ViewStates.Gone;
                            }
                        }
                        else
                        {
                            actualPaypalDetailsLinearLayout.Visibility = ViewStates.Gone;
                            paypalShadowView.Visibility = ViewStates.Gone;
                        }

                        // Non-Bank orders set the address panels through
                        // ToogleUserAddressVisiblityOnRadioBtnSelect and hide contact details;
                        // Bank orders use SetUserAddressVisiblityOnDropnGo and show contact
                        // details.
                        if (IxtaLialication.Current.CheckoutData.OrderType != EnumOrderType.Bank)
                        {

                            ToogleUserAddressVisiblityOnRadioBtnSelect();
                            contactDetailsLinearLayout.Visibility = ViewStates.Gone;

                        }
                        else
                        {
                            SetUserAddressVisiblityOnDropnGo();
                            contactDetailsLinearLayout.Visibility = ViewStates.Visible;
                        }

                        // The footer is updated from the parameter, which at this point equals
                        // selectedPaymentId.
                        UpdateFooterData(selectedPaymentTypeId);
                    }
                    // Continue follows ValidateData(false) on every completed update, for both
                    // order types, after the panels are set.
                    if (ValidateData(false))
                    {
                        EnableContinueButton();
                    }
                    else
                    {
                        DisableContinueButton();
                    }
                    // Reached only when nothing above threw; the catch below clears the flag
                    // otherwise, so a caught failure does not block later updates.
                    clicked = false;
                }
            }
            catch (Exception ex)
            {
                Helpers.Common.TrackError(ex);
                clicked = false;
            }
        }
    }
}
