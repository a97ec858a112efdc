/*
 * Defines the view holders for the order details list: the order header, each ordered item, the
 * header above the delivery or collection method, and the footer with totals and addresses. Also
 * defines a clickable text span that opens a store's details. Each holder looks up its child views
 * once, by resource id, in its constructor, so the adapter can fill them without searching the
 * layout again. The span keeps a store's id and name and passes them to StoreDetailsActivity as
 * JSON when tapped.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using RalriLin.EntitiesV1;
using IxtaLia;

/// <summary>
/// Holds the views of one ordered item row, found in the item layout passed to the constructor.
/// </summary>
public class OrderDetailsItemViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
{
    public ImageView BoxImage { get; set; }
    public TextView BoxName { get; set; }
    public TextView BoxCatSuperCat { get; set; }
    public TextView Tv_deleteQuantity { get; set; }
    public TextView BoxPrice { get; set; }
    public TextView Delivery { get; set; }
    public TextView BoxStatus { get; set; }
    public View View1 { get; set; }

    /// <summary>
    /// FindViewById returns null for any id the inflated layout lacks, so a layout used with this
    /// holder needs each of these ids.
    /// </summary>
    public OrderDetailsItemViewHolder(View itemView) : base(itemView)
    {
        BoxImage = itemView.FindViewById<ImageView>(Resource.Id.item_image);
        BoxName = itemView.FindViewById<TextView>(Resource.Id.item_name);
        BoxCatSuperCat = itemView.FindViewById<TextView>(Resource.Id.Description);
        Tv_deleteQuantity = itemView.FindViewById<TextView>(Resource.Id.tv_delete_quntity);
        BoxPrice = itemView.FindViewById<TextView>(Resource.Id.ItemPrice);

        Delivery = itemView.FindViewById<TextView>(Resource.Id.delivery);

        // BoxStatus is bound to the view with id item_quantity, so text set through BoxStatus
        // appears in that view.
        BoxStatus = itemView.FindViewById<TextView>(Resource.Id.item_quantity);
        View1 = itemView.FindViewById<View>(Resource.Id.view);


    }
}
/// <summary>
/// Holds the order id and order date views of the list's header row.
/// </summary>
public class OrderDetailsHeaderViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
{
    public TextView OrderId { get; set; }
    public TextView OrderDate { get; set; }

    public OrderDetailsHeaderViewHolder(View itemView) : base(itemView)
    {
        OrderId = itemView.FindViewById<TextView>(Resource.Id.order_Id);
        OrderDate = itemView.FindViewById<TextView>(Resource.Id.order_Date);

    }
}
/// <summary>
/// Holds the footer views: subtotal, shipping and grand total with their values, and payment
/// details. It also holds the customer's delivery address and the collection store's name, address,
/// post code and opening time.
/// </summary>
public class OrderDetailFooterViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
{
    public TextView TxtTotal { get; set; }
    public TextView TxtTotalValue { get; set; }
    public TextView TxtShippingCharge { get; set; }
    public TextView TxtShippingChargeValue { get; set; }
    public TextView TxtGrandTotal { get; set; }
    public TextView TxtGrandTotalValue { get; set; }
    public TextView PaymentDetail { get; set; }
    public TextView DeliveryAddress { get; set; }
    public TextView CustomerName { get; set; }
    public TextView AddressLine1 { get; set; }
    public TextView AddressLine2 { get; set; }

    public TextView CollectionStoreText { get; set; }
    public TextView StroreName { get; set; }
    public TextView StreetName { get; set; }
    public TextView Town { get; set; }
    public TextView County { get; set; }
    public TextView PostCode { get; set; }
    public TextView Country { get; set; }
    public TextView AddressLine1Store { get; set; }
    public TextView AddressLine2Store { get; set; }
    public TextView PostCodeText { get; set; }
    public TextView OpenUntilText { get; set; }

    public LinearLayout Changebutton { get; set; }
    public LinearLayout CollectionStoreAddressLL { get; set; }
    public LinearLayout WeSellAddressLL { get; set; }

    public LinearLayout paymentLL { get; set; }
    public LinearLayout paymentNameLL { get; set; }
    public LinearLayout paymentValueLL { get; set; }

    public LinearLayout viewLL { get; set; }
    public View viewFinal { get; set; }

    public OrderDetailFooterViewHolder(View itemView) : base(itemView)
    {
        TxtTotal = itemView.FindViewById<TextView>(Resource.Id.tv_sub_total);
        TxtTotalValue = itemView.FindViewById<TextView>(Resource.Id.tv_sub_total_value);
        TxtShippingCharge = itemView.FindViewById<TextView>(Resource.Id.tv_shipping);
        TxtShippingChargeValue = itemView.FindViewById<TextView>(Resource.Id.tv_shipping_value);
        TxtGrandTotal = itemView.FindViewById<TextView>(Resource.Id.txt_total);
        PaymentDetail = itemView.FindViewById<TextView>(Resource.Id.payment_detail);

        DeliveryAddress = itemView.FindViewById<TextView>(Resource.Id.delivery_address);
        CustomerName = itemView.FindViewById<TextView>(Resource.Id.custmoer_name);
        AddressLine1 = itemView.FindViewById<TextView>(Resource.Id.addressLine1);
        AddressLine2 = itemView.FindViewById<TextView>(Resource.Id.addressLine2);
        Town = itemView.FindViewById<TextView>(Resource.Id.town);
        County = itemView.FindViewById<TextView>(Resource.Id.county);
        PostCode = itemView.FindViewById<TextView>(Resource.Id.postCode);
        Country = itemView.FindViewById<TextView>(Resource.Id.country);
        CollectionStoreText = itemView.FindViewById<TextView>(Resource.Id.collection_store_text);
        TxtGrandTotalValue = itemView.FindViewById<TextView>(Resource.Id.txt_total_value);

        StroreName = itemView.FindViewById<TextView>(Resource.Id.store_name);
        StreetName = itemView.FindViewById<TextView>(Resource.Id.street_name);
        AddressLine1Store = itemView.FindViewById<TextView>(Resource.Id.addressLine1Store);
        AddressLine2Store = itemView.FindViewById<TextView>(Resource.Id.addressLine2Store);
        PostCodeText = itemView.FindViewById<TextView>(Resource.Id.postCodeText);
        OpenUntilText = itemView.FindViewById<TextView>(Resource.Id.open_until_text);


        // Container layouts looked up as whole blocks rather than as single text views: the change
        // button, the collection store address and the store website block.
        Changebutton = itemView.FindViewById<LinearLayout>(Resource.Id.change_button);
        CollectionStoreAddressLL = itemView.FindViewById<LinearLayout>(Resource.Id.collection_store_address_ll);
        WeSellAddressLL = itemView.FindViewById<LinearLayout>(Resource.Id.store_faraday_website_ll);

        paymentLL = itemView.FindViewById<LinearLayout>(Resource.Id.payment_ll);
    }
}

/// <summary>
/// Text span that opens StoreDetailsActivity, when tapped, for the store id and name it was created
/// with. It keeps the Activity so it can start that screen.
/// </summary>
class ClickableSpanText : ClickableSpan
{
    Activity activity;
    int storeId;
    string storeName;

    public ClickableSpanText(Activity activity, int storeId, string storeName)
    {
        this.activity = activity;
        this.storeId = storeId;
        this.storeName = storeName;
    }

    /// <summary>
    /// Only StoreId and StoreName are set on the Store sent, so StoreDetailsActivity gets every
    /// other field at its default. The JSON travels under the StoreData extra, which the receiving
    /// side must read by that key.
    /// </summary>
    public override void OnClick(View widget)
    {
        Store store = new Store();
        store.StoreId = storeId;
        store.StoreName = storeName;
        var intent = new Intent(activity, typeof(IxtaLia.Activities.StoreDetailsActivity));
        string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(store);
        intent.PutExtra("StoreData", jsonData);
        activity.StartActivity(intent);
    }

    /// <summary>
    /// Keeps the base ClickableSpan styling, such as the link colour, but turns off the underline.
    /// </summary>
    public override void UpdateDrawState(TextPaint ds)
    {
        base.UpdateDrawState(ds);
        ds.UnderlineText = false;
    }
}

/// <summary>
/// Holds the views of the header above the method section: the delivery text, tracking number and
/// tracking status, a plain View, and the expiry text.
/// </summary>
public class OrderDetailMethodHeaderViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
{
    public TextView ForDeliveryText { get; set; }
    public TextView TrackingNumberText { get; set; }
    public TextView TrackingStatus { get; set; }
    public View View2 { get; set; }
    public TextView ExpiresOnText { get; set; }

    public OrderDetailMethodHeaderViewHolder(View itemView) : base(itemView)
    {
        ForDeliveryText = itemView.FindViewById<TextView>(Resource.Id.for_delivery_text);
        TrackingNumberText = itemView.FindViewById<TextView>(Resource.Id.tracking_number_text);
        TrackingStatus = itemView.FindViewById<TextView>(Resource.Id.tracking_status);
        View2 = itemView.FindViewById<View>(Resource.Id.view2);
        ExpiresOnText = itemView.FindViewById<TextView>(Resource.Id.expires_on_text);
    }
}
