/*
 * Displays recommended boxes in a RecyclerView on the product detail screen, each card showing an
 * image, name, category and a labelled sale price. Binding fills the views from the item at that
 * position and loads the image through ImageLoadHelper with a default cover drawable. Tapping a
 * card builds a Product holding the box's id and name, serializes it to JSON and starts another
 * ProductInfoActivity with it, so the detail screen opens again for the chosen box.
 */
using Android.Views;
using Android.Widget;
using IxtaLia.Activities;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;

namespace IxtaLia.Adapters.ProductListing
{
    class ProductRecommendationAdapter : RecyclerView.Adapter
    {
        private readonly ProductInfoActivity activityInstance;
        private readonly List<BoxRecommendationData> items;

        public ProductRecommendationAdapter(ProductInfoActivity activityInstance, List<BoxRecommendationData> items)
        {
            this.activityInstance = activityInstance;
            // Held by reference rather than copied, so ItemCount and binding follow the caller's
            // list.
            this.items = items;
        }
           

        public override int ItemCount => items.Count();

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var itemHolder = holder as ProductRecommendationViewHolder;
            itemHolder.txtBoxNameGeneral.Text = items[position].name;
            itemHolder.txtBoxCatGeneral.Text = items[position].category;
            // Price text is the label resource, a space, then the price formatted by AsString.
            itemHolder.txtBoxSellPrice.Text = Common.GetStringResource(activityInstance, Resource.String.label_recommended_box_price) + " " + items[position].unit_sale_price.AsString();
            var image_url = items[position].image_url;
            ImageLoadHelper.GetInstance().ImageLoad(image_url, Resource.Drawable.default_cover_portrait_dark, Resource.Id.jaltenor_banner, itemHolder.ImgBox, 1);

            // The handler is added only on the first bind of a holder, so it reads the holder's
            // current adapter position when tapped rather than the position from that bind.
            if (!itemHolder.MainLinearLayout.HasOnClickListeners)
            {
                itemHolder.MainLinearLayout.Click +=
                    delegate
                    {
                        try
                        {
                            // AdapterPosition is -1 when the holder is detached or being removed;
                            // the resulting index error is caught and passed to TrackError instead
                            // of crashing the app.
                            SendDetails(items[itemHolder.AdapterPosition]);
                        }
                        catch (Exception err)
                        {
                            Common.TrackError(err);
                        }
                    };
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflating against parent with attachToRoot false gives the row the parent's layout
            // params while RecyclerView attaches it itself.
            return new ProductRecommendationViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_productsrecommendation_summary, parent, false));
        }

        /// <summary>
        /// Only the id and name are sent: the started activity receives the JSON under BoxData
        /// along with a UseNewBoxEntity flag set to true.
        /// </summary>
        public void SendDetails(BoxRecommendationData boxData)
        {
            var obj = new Product { BoxId = boxData.id, BoxName = boxData.name };
            var serializedBoxData = JsonConvert.SerializeObject(obj);

            var intent = new Android.Content.Intent(activityInstance, typeof(ProductInfoActivity));
            intent.PutExtra("BoxData", serializedBoxData);
            intent.PutExtra("UseNewBoxEntity", true);

            activityInstance.StartActivity(intent);
        }
    }

    public class ProductRecommendationViewHolder : RecyclerView.ViewHolder
    {
        public ImageView ImgBox { get; set; }
        public TextView txtBoxNameGeneral { get; set; }
        public TextView txtBoxCatGeneral { get; set; }
        public TextView txtBoxSellPrice { get; set; }
        public LinearLayout MainLinearLayout { get; set; }
        /// <summary>
        /// Each child view is looked up once when the holder is created, so later binds reuse these
        /// references.
        /// </summary>
        public ProductRecommendationViewHolder(View itemView) : base(itemView)
        {
            ImgBox = itemView.FindViewById<ImageView>(Resource.Id.productRecommendationFrontPic);
            txtBoxNameGeneral = itemView.FindViewById<TextView>(Resource.Id.txtRecommendedProductName);
            txtBoxCatGeneral = itemView.FindViewById<TextView>(Resource.Id.txtRecommendedProductCategoryName);
            txtBoxSellPrice = itemView.FindViewById<TextView>(Resource.Id.txtRecommendedProductPrice);
            MainLinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.mainLinearLayout);
        }
    }
}
