/*
 * Builds the RecyclerView view holders for the checkout order-review list, one for each kind of
 * row: header, totals, payment summary, address and ID, bank, PayPal, Bitcoin, items, delivery
 * text, click-and-collect store, consent checkbox and a blank footer. Each constructor looks up
 * child views by resource ID once, in the row view it is given, so binding code can reuse those
 * references when rows are recycled. Two pieces read shared app state through
 * IxtaLialication.Current. The consent holder reads AppSettings when it is built.
 * StoreClickableSpan reads CheckoutData.ClicknCollectStoreDetails at click time and opens the
 * store details screen.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Helpers;
using System.Linq;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using Android.App;
using Android.Text.Style;
using Android.Text;
using Android.Webkit;
using Java.Lang;
using Android.Graphics;
using IxtaLia.Activities;
using RalriLin.Helpers;
using RalriLin;
using Exception = System.Exception;
using IxtaLia.Activities.Checkout;
using Android.Views.InputMethods;

namespace IxtaLia.Adapters.Checkout
{
    /// <summary>
    /// Holds the review list's header row: the disclaimer text, its container and the subtitle
    /// container.
    /// </summary>
    public class ReviewOrderHeaderViewHolder : RecyclerView.ViewHolder
    {
        public TextView HeaderTitle1 { get; set; }
        public TextView HeaderTitle2 { get; set; }

        public TextView DisclaimerText { get; set; }

        public LinearLayout llsubTitleContainer { get; set; }
        public LinearLayout DisclaimerLinearLayout { get; set; }
        public ReviewOrderHeaderViewHolder(View itemView) : base(itemView)
        {
            // FindViewById returns null when the row view has no view with that ID, so a property
            // looked up here is null for a layout that lacks the matching view; every holder in
            // this file follows the same rule.
            DisclaimerText = itemView.FindViewById<TextView>(Resource.Id.txtDescText);
            DisclaimerLinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.DisclaimerLinearLayout);
            llsubTitleContainer = itemView.FindViewById<LinearLayout>(Resource.Id.llsubTitleContainer);

           
        }
    }
    /// <summary>
    /// Holder for the payment summary row, with one layout section per payment kind so each can be
    /// shown or hidden alone. llFinalPay, weSellPayPal's siblings lanraNiaVoucher and
    /// lanraNiaFinal's layout are among fields that may not be assigned here.
    /// </summary>
    public class ReviewOrderPaymentViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Containers for the payment sections; setting one of these layouts to gone hides its
        /// whole section, while the TextViews below carry the values.
        /// </summary>
        public LinearLayout llWeSellLayout,llLanraNiaLayout, llOverduePayment, llVoucher, llPaypal, llBitcoin, llCard, llTotal, llDonation, llFinalPay;
        /// <summary>
        /// lanraNiaVoucher is declared but not looked up in the constructor, so it stays null.
        /// </summary>
        public TextView weSellVoucher, weSellPayPal, weSellBitcoin, weSellCard, lanraNiaTotal, lanraNiaTotalValue, lanraNiaDonation, lanraNiaVoucher,lanraNiaFinal;
        /// <summary>
        /// Looked up by a resource ID of the same name, like the other fields that the constructor
        /// assigns.
        /// </summary>
        public TextView weOweValue;
        /// <summary>
        /// Shares its resource ID with ReviewOrderViewHolder.txtCard; each holder searches only its
        /// own row view, so the two lookups never collide.
        /// </summary>
        public TextView txtCard;
        public ReviewOrderPaymentViewHolder(View itemView) : base(itemView)
        {

            llWeSellLayout = itemView.FindViewById<LinearLayout>(Resource.Id.llWeSellLayout);
            llLanraNiaLayout = itemView.FindViewById<LinearLayout>(Resource.Id.llLanraNiaLayout);
            llPaypal = itemView.FindViewById<LinearLayout>(Resource.Id.llPaypal);
            llBitcoin = itemView.FindViewById<LinearLayout>(Resource.Id.llBitcoin);
            llOverduePayment = itemView.FindViewById<LinearLayout>(Resource.Id.llOverduePayment);
            llCard = itemView.FindViewById<LinearLayout>(Resource.Id.llCard);
            llTotal = itemView.FindViewById<LinearLayout>(Resource.Id.llTotal);
            weOweValue = itemView.FindViewById<TextView>(Resource.Id.weOweValue);
            llVoucher = itemView.FindViewById<LinearLayout>(Resource.Id.llVoucher);
            llDonation = itemView.FindViewById<LinearLayout>(Resource.Id.llDonation);
            weSellVoucher = itemView.FindViewById<TextView>(Resource.Id.weSellVoucher);
            weSellPayPal = itemView.FindViewById<TextView>(Resource.Id.weSellPayPal);
            weSellBitcoin = itemView.FindViewById<TextView>(Resource.Id.weSellBitcoin);
            weSellCard = itemView.FindViewById<TextView>(Resource.Id.weSellCard);
            lanraNiaTotal = itemView.FindViewById<TextView>(Resource.Id.lanraNiaTotal);
            lanraNiaTotalValue = itemView.FindViewById<TextView>(Resource.Id.lanraNiaTotalValue);
            lanraNiaDonation = itemView.FindViewById<TextView>(Resource.Id.lanraNiaDonation);
            lanraNiaFinal = itemView.FindViewById<TextView>(Resource.Id.lanraNiaFinal);
            txtCard = itemView.FindViewById<TextView>(Resource.Id.txtCard);
        }
    }
    /// <summary>
    /// Holds the three money lines of the totals row: item total, delivery charge and grand total.
    /// The values arrive as text from the binding code and are not computed here.
    /// </summary>
    public class ReviewOrderHeaderTotalViewHolder : RecyclerView.ViewHolder
    {
        public TextView TotalValue { get; set; }
        public TextView DeliveryValue { get; set; }
        public TextView GrandTotalValue { get; set; }

        public ReviewOrderHeaderTotalViewHolder(View itemView) : base(itemView)
        {

            TotalValue = itemView.FindViewById<TextView>(Resource.Id.TotalValue);
            DeliveryValue = itemView.FindViewById<TextView>(Resource.Id.DeliveryValue);
            GrandTotalValue = itemView.FindViewById<TextView>(Resource.Id.GrandTotalValue);
        }
    }

    /// <summary>
    /// When tapped inside a TextView, opens StoreDetailsActivity for the chosen click-and-collect
    /// store. It keeps the Context it was built with and starts the activity from it. The TextView
    /// needs a movement method such as LinkMovementMethod for OnClick to fire at all.
    /// </summary>
    public class StoreClickableSpan : ClickableSpan
    {
        Context activityInstance { get; set; }
        public StoreClickableSpan(Context activityInstance)
        {
            this.activityInstance = activityInstance;
        }
        public override void OnClick(View widget)
        {
            // Reads the store at click time, not when the span is built, so it uses whatever store
            // CheckoutData holds at that moment; ClicknCollectStoreDetails and its Store must be
            // non-null then, or this throws.
            Intent intent = new Intent(activityInstance, typeof(StoreDetailsActivity));
            // Copies only the ID, name, latitude and longitude into a fresh Store, so the JSON
            // carries just those four values and any other Store members keep their defaults.
            string storeJson = Newtonsoft.Json.JsonConvert.SerializeObject(new RalriLin.EntitiesV1.Store()
            {
                StoreId = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId,
                StoreName = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreName,
                Latitude = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.Latitude,
                Longitude = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.Longitude,
            });
            // The started activity receives the store as a JSON string under the "StoreData" key;
            // changing the key or the Store shape changes what it receives.
            intent.PutExtra("StoreData", storeJson);
            activityInstance.StartActivity(intent);
        }
        public override void UpdateDrawState(TextPaint ds)
        {
            // Set before the base call because ClickableSpan.UpdateDrawState copies LinkColor into
            // the text color and turns underlining on.
            ds.LinkColor = Color.Blue.ToArgb();
            base.UpdateDrawState(ds);
            // Runs after the base call so the underline that the base turns on is removed; moving
            // it earlier would leave the link underlined.
            ds.UnderlineText = false;
        }
    }

    /// <summary>
    /// Holds the address lines, the identity document lines and a WebView for terms and conditions;
    /// the ID lines and the terms each sit in their own container, llIdcontainer and
    /// llTermsnconditioncontainer.
    /// </summary>
    public class ReviewOrderAddressViewHolder : RecyclerView.ViewHolder
    {
        public TextView AddressName, AddressStree1, AddressStree2, AddressTown, AddressCounty, AddressCountry, AddressPostCode;
        public TextView IDTypeTxtView, IDGroupTextView, IDIssuedByTxtView, IDNumberTxtView;
        public WebView wvTermsncondition;
        public LinearLayout llIdcontainer, llTermsnconditioncontainer;
        public ReviewOrderAddressViewHolder(View itemView) : base(itemView)
        {
            AddressName = itemView.FindViewById<TextView>(Resource.Id.AddressNameTextView);
            AddressStree1 = itemView.FindViewById<TextView>(Resource.Id.AddressStree1TextView);
            AddressStree2 = itemView.FindViewById<TextView>(Resource.Id.AddressStree2TextView);
            AddressCounty = itemView.FindViewById<TextView>(Resource.Id.AddressCountyTextView);
            AddressTown = itemView.FindViewById<TextView>(Resource.Id.AddressTownTextView);
            AddressCountry = itemView.FindViewById<TextView>(Resource.Id.AddressCountryTextView);
            AddressPostCode = itemView.FindViewById<TextView>(Resource.Id.AddressPostCodeTextView);
            IDTypeTxtView = itemView.FindViewById<TextView>(Resource.Id.IDTypeTxtView);
            IDGroupTextView = itemView.FindViewById<TextView>(Resource.Id.IDGroupTextView);
            IDIssuedByTxtView = itemView.FindViewById<TextView>(Resource.Id.IDIssuedByTxtView);
            IDNumberTxtView = itemView.FindViewById<TextView>(Resource.Id.IDNumberTxtView);
            llTermsnconditioncontainer = itemView.FindViewById<LinearLayout>(Resource.Id.llTermsnconditioncontainer);
            wvTermsncondition = itemView.FindViewById<WebView>(Resource.Id.wvTermsncondition);
            llIdcontainer = itemView.FindViewById<LinearLayout>(Resource.Id.llIdcontainer);
        }
    }

    /// <summary>
    /// Holds the bank details row: account holder name, sort code, account number and roll number
    /// as separate TextViews.
    /// </summary>
    public class ReviewOrderBankDetailsViewHolder : RecyclerView.ViewHolder
    {
        public TextView BankAccountHolderName, BankAccountSortCode, BankAccountAccountNumber, BankAccountRollNumber;
        public ReviewOrderBankDetailsViewHolder(View itemView) : base(itemView)
        {
            BankAccountHolderName = itemView.FindViewById<TextView>(Resource.Id.BankAccountHolderName);
            BankAccountSortCode = itemView.FindViewById<TextView>(Resource.Id.BankAccountSortCode);
            BankAccountAccountNumber = itemView.FindViewById<TextView>(Resource.Id.BankAccountAccountNumber);
            BankAccountRollNumber = itemView.FindViewById<TextView>(Resource.Id.BankAccountRollNumber);
        }
    }
    public class ReviewOrderPaypalViewHolder : RecyclerView.ViewHolder
    {
        public TextView PaypalAddressName, PaypalTitleName;
        /// <summary>
        /// Bound to the view with ID gapView, not to an ID named after the field.
        /// </summary>
        public View payPalAddressView;
        public ReviewOrderPaypalViewHolder(View itemView) : base(itemView)
        {
            PaypalAddressName = itemView.FindViewById<TextView>(Resource.Id.PaypalAddressName);
            PaypalTitleName = itemView.FindViewById<TextView>(Resource.Id.PaypalTitleName);
            payPalAddressView = itemView.FindViewById<View>(Resource.Id.gapView);
        }
    }
    /// <summary>
    /// Holds the price-variance consent checkbox; unlike the other holders it takes a Context,
    /// which it needs to read the consent message string.
    /// </summary>
    public class ReviewOrderDropNGoOptionHolder : RecyclerView.ViewHolder
    {
        public CheckBox IagreePriceConcentCheckbox;
        public ReviewOrderDropNGoOptionHolder(View itemView, Context context) : base(itemView)
        {
            IagreePriceConcentCheckbox = itemView.FindViewById<CheckBox>(Resource.Id.IagreePriceConcentCheckbox);
            // The message template is used only when it contains the "@X" placeholder; otherwise
            // the checkbox keeps the text from its layout.
            if (Common.GetStringResource(context, Resource.String.reviewOrderActivity_dropnGo_priceConcentMessage).Contains("@X"))
            {
                // Uses the configured variance when it is non-zero and falls back to 5 otherwise,
                // then appends a space and the currency symbol. For example, variance 10 with
                // symbol "£" gives "10 £", and a variance of 0 gives "5 £".
                string variance = IxtaLialication.Current.AppSettings.LanraniaRegradingPriceVariance != 0 ? IxtaLialication.Current.AppSettings.LanraniaRegradingPriceVariance.ToString() + " " + IxtaLialication.Current.AppSettings.CurrencySymbol : "5 " + IxtaLialication.Current.AppSettings.CurrencySymbol;
                // The string resource is read a second time here, and String.Replace swaps every
                // "@X" in it, not only the first.
                IagreePriceConcentCheckbox.Text = Common.GetStringResource(context, Resource.String.reviewOrderActivity_dropnGo_priceConcentMessage).Replace("@X", variance);
            }

        }
    }
    /// <summary>
    /// Holds the single text line of the PayPal note row.
    /// </summary>
    public class ReviewOrderPaypalNoteViewHolder : RecyclerView.ViewHolder
    {
        public TextView lanraniaPayPalNote;
        public ReviewOrderPaypalNoteViewHolder(View itemView) : base(itemView)
        {
            lanraniaPayPalNote = itemView.FindViewById<TextView>(Resource.Id.lanraniaPayPalNote);
        }
    }

    /// <summary>
    /// Holds the address text of the Bitcoin row.
    /// </summary>
    public class ReviewOrderBitcoinViewHolder : RecyclerView.ViewHolder
    {
        public TextView BitcoinAddressName;
        public ReviewOrderBitcoinViewHolder(View itemView) : base(itemView)
        {
            BitcoinAddressName = itemView.FindViewById<TextView>(Resource.Id.BitcoinAddressName);
        }
    }

    /// <summary>
    /// Holds one item row: product image, name, quantity, subtotal and per-item delivery charge,
    /// plus a category name, a click-and-collect header, a divider and a bottom shadow view.
    /// </summary>
    public class ReviewOrderViewHolder : RecyclerView.ViewHolder
    {
        public TextView ProductName { get; set; }
        public ImageView ProductImage { get; set; }
        public TextView ProductQuantity { get; set; }
        public TextView ProductPrice { get; set; }
        public TextView SubTotal { get; set; }

        public TextView ItemDeliveryCharge { get; set; }
        public TextView txtCard { get; set; }
        public TextView txtclicknCollectHeader { get; set; }
        public TextView txtCatName { get; set; }
        public LinearLayout llItemLayout { get; set; }
        public View viewDevider { get; set; }
        public View shadowLayout { get; set; }

        public ReviewOrderViewHolder(View itemView) : base(itemView)
        {
            ProductImage = itemView.FindViewById<ImageView>(Resource.Id.ReviewOrderItemImageView);
            ProductName = itemView.FindViewById<TextView>(Resource.Id.ReviewOrderItemProductName);
            ProductQuantity = itemView.FindViewById<TextView>(Resource.Id.ReviewOrderItemProductQty);
            SubTotal = itemView.FindViewById<TextView>(Resource.Id.ReviewOrderItemSubTotal);
            ItemDeliveryCharge = itemView.FindViewById<TextView>(Resource.Id.ReviewOrderItemDeliveryCharge);
            txtCard = itemView.FindViewById<TextView>(Resource.Id.txtCard);
            txtclicknCollectHeader = itemView.FindViewById<TextView>(Resource.Id.txtclicknCollectHeader);
            llItemLayout = itemView.FindViewById<LinearLayout>(Resource.Id.llItemLayout);
            txtCatName = itemView.FindViewById<TextView>(Resource.Id.txtCatName);
            viewDevider = itemView.FindViewById<View>(Resource.Id.viewDevider);
            // Bound to the view with ID viewBottomShadow; the field name and the ID differ.
            shadowLayout = itemView.FindViewById<View>(Resource.Id.viewBottomShadow);
        }
    }

    /// <summary>
    /// Wraps a row view without looking up any children; the footer row still needs a holder type
    /// of its own even though it shows nothing.
    /// </summary>
    public class BlankFooterViewHolder : RecyclerView.ViewHolder
    {
        public BlankFooterViewHolder(View itemView) : base(itemView)
        {

        }
    }

    /// <summary>
    /// Holds the delivery section heading and a change-store button; the heading property is bound
    /// to the view with ID DeliveryHeader.
    /// </summary>
    public class DeliveryTextViewHolder : RecyclerView.ViewHolder
    {
        public TextView tvDeliveryHeader { get; set; }
        public Button btnChangeStore { get; set; }
        public DeliveryTextViewHolder(View itemView) : base(itemView)
        {
            tvDeliveryHeader = itemView.FindViewById<TextView>(Resource.Id.DeliveryHeader);
            btnChangeStore = itemView.FindViewById<Button>(Resource.Id.btnChangeStore);
        }
    }

    /// <summary>
    /// Holds the click-and-collect store's two address lines, city, country, postcode and timing
    /// text, each looked up by a resource ID of the same name.
    /// </summary>
    public class ClicknCollectStoreDetailViewHolder : RecyclerView.ViewHolder
    {
        public TextView txtAddress1 { get; set; }
        public TextView txtAddress2 { get; set; }
        public TextView txtCity { get; set; }
        public TextView txtCountry { get; set; }
        public TextView txtPostCode { get; set; }
        public TextView txtStoreTiming { get; set; }

        public ClicknCollectStoreDetailViewHolder(View itemView) : base(itemView)
        {
            txtAddress1 = itemView.FindViewById<TextView>(Resource.Id.txtAddress1);
            txtAddress2 = itemView.FindViewById<TextView>(Resource.Id.txtAddress2);
            txtCity = itemView.FindViewById<TextView>(Resource.Id.txtCity);
            txtCountry = itemView.FindViewById<TextView>(Resource.Id.txtCountry);
            txtPostCode = itemView.FindViewById<TextView>(Resource.Id.txtPostCode);
            txtStoreTiming = itemView.FindViewById<TextView>(Resource.Id.txtStoreTiming);
        }
    }
}
