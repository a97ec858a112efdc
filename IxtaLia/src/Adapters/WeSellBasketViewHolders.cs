/*
 * Holds the child views of three kinds of row in the buy basket list, so the adapter that binds
 * them looks each view up only once, when the holder is made. WeSellBasketViewHolder is one box,
 * with quantity controls, delivery or collection radios and a save-for-later area.
 * FooterViewHolder carries the totals and store buttons. WeSellItemsNotAvailbaleViewHolder is the
 * header with remove-all and save-for-later texts. None of them attach handlers; all behaviour
 * comes from the binding code.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Helpers.Models;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// One box of the buy basket (preorder_view_layout), with the quantity, delivery or collection
    /// choice and save-for-later controls WeSellBasketAdapter binds.
    /// </summary>
    public class WeSellBasketViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Plain values kept with the row. Nothing in this class reads or sets them, so a recycled
        /// holder keeps the previous box's values until binding code overwrites them.
        /// </summary>
        public string BoxId { get; set; }
        public int BQuantity { get; set; }
        /// <summary>
        /// Starts false and is never set by this class, so it changes only when binding code sets
        /// it, and it survives every rebind of the same holder.
        /// </summary>
        public bool QuantityEditorActionAttached { get; set; }
        public int deliveryMethod { get; set; }
        public BasketItem basketVhItem { get; set; }

        public LinearLayout llMainParentLayout { get; set; }
        public LinearLayout llMainLayout { get; set; }
        public ImageView BoxImage { get; set; }
        public ProgressBar progressBar { get; set; }
        public TextView BoxName { get; set; }
        public TextView BoxCatSuperCat { get; set; }
        public TextView BoxPrice { get; set; }
        public ImageView ImgHeart { get; set; }
        public ImageView BoxImgDelete { get; set; }
        public TextView tvDeleteQuantity { get; set; }
        /// <summary>
        /// An EditText rather than a TextView, so this field accepts typed input next to the
        /// tvDeleteQuantity and tvAddQuantity texts.
        /// </summary>
        public EditText BoxQuantity { get; set; }
        public TextView tvAddQuantity { get; set; }
        public RelativeLayout rlBuyBtns { get; set; }
        public Button boxflagsBuyBtn { get; set; }
        /// <summary>
        /// The two radio buttons below are found from the row directly, not through this group, so
        /// all three must sit in the same inflated layout.
        /// </summary>
        public RadioGroup rgDeliveryGroup { get; set; }
        public RadioButton rbDeliveryCharges { get; set; }
        public RadioButton rbCollectionBtn { get; set; }
        public LinearLayout llItemDeliveryCharge { get; set; }
        public TextView BoxDeliveryCharge { get; set; }
        public TextView txtDeliveryNotAvailble { get; set; }
        public TextView txtItemMoveTocollection { get; set; }
        public RelativeLayout rlSaveforlaterLayout { get; set; }

        /// <summary>
        /// Each FindViewById searches only within itemView. An id the inflated layout lacks gives a
        /// null property, which shows up only when binding code first touches it.
        /// </summary>
        public WeSellBasketViewHolder(View itemView) : base(itemView)
        {
            llMainParentLayout = itemView.FindViewById<LinearLayout>(Resource.Id.llMainParentLayout);
            llMainLayout = itemView.FindViewById<LinearLayout>(Resource.Id.llMainLayout);
            BoxImage = itemView.FindViewById<ImageView>(Resource.Id.BoxImage);
            progressBar = itemView.FindViewById<ProgressBar>(Resource.Id.progressBar);
            BoxName = itemView.FindViewById<TextView>(Resource.Id.BoxName);
            BoxCatSuperCat = itemView.FindViewById<TextView>(Resource.Id.BoxCatSuperCat);
            BoxPrice = itemView.FindViewById<TextView>(Resource.Id.BoxPrice);
            ImgHeart = itemView.FindViewById<ImageView>(Resource.Id.ImgHeart);
            BoxImgDelete = itemView.FindViewById<ImageView>(Resource.Id.BoxImgDelete);
            tvDeleteQuantity = itemView.FindViewById<TextView>(Resource.Id.tvDeleteQuantity);
            BoxQuantity = itemView.FindViewById<EditText>(Resource.Id.BoxQuantity);
            tvAddQuantity = itemView.FindViewById<TextView>(Resource.Id.tvAddQuantity);
            rlBuyBtns = itemView.FindViewById<RelativeLayout>(Resource.Id.rlBuyBtns);
            boxflagsBuyBtn = itemView.FindViewById<Button>(Resource.Id.boxflagsBuyBtn);
            rgDeliveryGroup = itemView.FindViewById<RadioGroup>(Resource.Id.rgDeliveryGroup);
            rbDeliveryCharges = itemView.FindViewById<RadioButton>(Resource.Id.rbDeliveryCharges);
            rbCollectionBtn = itemView.FindViewById<RadioButton>(Resource.Id.rbCollectionBtn);
            llItemDeliveryCharge = itemView.FindViewById<LinearLayout>(Resource.Id.llItemDeliveryCharge);
            BoxDeliveryCharge = itemView.FindViewById<TextView>(Resource.Id.BoxDeliveryCharge);
            txtDeliveryNotAvailble = itemView.FindViewById<TextView>(Resource.Id.txtDeliveryNotAvailble);
            txtItemMoveTocollection = itemView.FindViewById<TextView>(Resource.Id.txtItemMoveTocollection);
            rlSaveforlaterLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.rlSaveforlaterLayout);
        }
    }

    /// <summary>
    /// The buy basket's totals and store choice under the boxes (preorder_basket_footer_layout).
    /// </summary>
    public class FooterViewHolder : RecyclerView.ViewHolder
    {
        public TextView txtViewTotal { get; set; }
        public TextView txtViewShipping { get; set; }
        public TextView txtViewGrandTotal { get; set; }
        public TextView txtFallBackText { get; set; }
        public Button btnSelectStore { get; set; }
        public LinearLayout llChangeStoreBtn { get; set; }
        public Button btnChangeSelectedStore { get; set; }

        /// <summary>
        /// Looked up once like the box row, so the footer's texts and buttons keep their references
        /// across rebinds and recycling.
        /// </summary>
        public FooterViewHolder(View itemView) : base(itemView)
        {
            txtViewTotal = itemView.FindViewById<TextView>(Resource.Id.txtViewTotal);
            txtViewShipping = itemView.FindViewById<TextView>(Resource.Id.txtViewShipping);
            txtViewGrandTotal = itemView.FindViewById<TextView>(Resource.Id.txtViewGrandTotal);
            txtFallBackText = itemView.FindViewById<TextView>(Resource.Id.txtFallBackText);
            btnSelectStore = itemView.FindViewById<Button>(Resource.Id.btnSelectStore);
            llChangeStoreBtn = itemView.FindViewById<LinearLayout>(Resource.Id.llChangeStoreBtn);
            btnChangeSelectedStore = itemView.FindViewById<Button>(Resource.Id.btnChangeSelectedStore);
        }
    }

    /// <summary>
    /// The header over the basket's boxes that cannot be bought online (boxflags_header_layout):
    /// remove them all, or save them for later.
    /// </summary>
    public class WeSellItemsNotAvailbaleViewHolder : RecyclerView.ViewHolder
    {
        public TextView RemoveAllTxt { get; set; }
        public TextView SflTxt { get; set; }

        /// <summary>
        /// Only these two texts are looked up; no other view in the header is reachable through
        /// this holder.
        /// </summary>
        public WeSellItemsNotAvailbaleViewHolder(View itemView) : base(itemView)
        {
            RemoveAllTxt = itemView.FindViewById<TextView>(Resource.Id.RemoveAllTxt);
            SflTxt = itemView.FindViewById<TextView>(Resource.Id.SflTxt);
        }
    }
}
