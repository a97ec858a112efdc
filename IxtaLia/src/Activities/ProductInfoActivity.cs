using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using IxtaLia.Helpers;
using IxtaLia.ProductListing;
using Newtonsoft.Json;
using RalriLin.RepositoriesV1;

namespace IxtaLia.Activities
{
    /// <summary>
    /// The product page. Callers pass the box as a serialized Product under "BoxData"; some send
    /// only its id and name, so each part of the page shows only what came. "Check stock" opens
    /// the stock locator for the box.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProductInfoActivity : BaseActivity
    {
        /// <summary>
        /// The serialized box on show, so HomeScreenAdapter can bring this page forward instead of
        /// opening the same box twice.
        /// </summary>
        public static string boxData;
        /// <summary>
        /// Set when the page was opened from outside the app's own screens (a notification):
        /// back then goes to a fresh home screen.
        /// </summary>
        public static bool handleOnBackClick;

        Product product;
        Button checkStockBtn;

        protected override int layoutResource => Resource.Layout.product_info_screen;
        protected override string screenName => "Product Info Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            boxData = Intent.GetStringExtra("BoxData");
            handleOnBackClick = Intent.GetBooleanExtra("HandleOnBackClick", false);
            if (string.IsNullOrEmpty(boxData))
            {
                Finish();
                return;
            }
            product = JsonConvert.DeserializeObject<Product>(boxData);

            checkStockBtn = FindViewById<Button>(Resource.Id.checkStockBtn);
            DisplayProduct();
            if (product.SellPrice == 0 && product.CashPrice == 0 && product.ExchangePrice == 0)
            {
                LoadDetails();
            }
        }

        /// <summary>
        /// A box that came with its id alone (a notification, a search suggestion) has no prices
        /// yet: its short details are asked for and shown.
        /// </summary>
        async void LoadDetails()
        {
            try
            {
                var details = (await UserRepository.getBoxesShortDetails(new List<string> { product.BoxId }))?.FirstOrDefault();
                if (details == null)
                {
                    return;
                }
                product.BoxName = details.BoxName;
                product.CategoryName = details.CategoryName;
                product.CategoryFriendlyName = details.CategoryFriendlyName;
                product.SuperCatName = details.SuperCatName;
                product.SellPrice = details.SellPrice;
                product.CashPrice = details.CashPrice;
                product.ExchangePrice = details.ExchangePrice;
                DisplayProduct();
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (checkStockBtn != null)
                checkStockBtn.Click += OnCheckStockClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (checkStockBtn != null)
                checkStockBtn.Click -= OnCheckStockClick;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            boxData = null;
        }

        public override void OnBackPressed()
        {
            if (handleOnBackClick)
            {
                handleOnBackClick = false;
                NavigateToHomeScreen();
                return;
            }
            base.OnBackPressed();
        }

        void DisplayProduct()
        {
            FindViewById<TextView>(Resource.Id.productNameTextView).Text = product.BoxName;

            TextView categoryTextView = FindViewById<TextView>(Resource.Id.productCategoryTextView);
            string superCategory = product.SuperCatFriendlyName ?? product.SuperCatName;
            if (!string.IsNullOrEmpty(superCategory))
            {
                categoryTextView.Visibility = ViewStates.Visible;
                categoryTextView.SetText(Html.FromHtml("<b>" + superCategory + "</b> / " + product.CategoryFriendlyName), TextView.BufferType.Normal);
            }
            else
            {
                categoryTextView.Visibility = ViewStates.Gone;
            }

            DisplayPrice(Resource.Id.sellPriceTextView, Resource.String.sellPrice, product.SellPrice);
            DisplayPrice(Resource.Id.cashPriceTextView, Resource.String.productBoxCashPrice, product.CashPrice);
            DisplayPrice(Resource.Id.exchangePriceTextView, Resource.String.productBoxExchPrice, product.ExchangePrice);

            // The image host follows the same rule as the product lists.
            string imageUrl = null;
            if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && product.ImageNames != null && !product.IsImageTypeInternal)
            {
                imageUrl = ImageLoadHelper.GetInstance().GetWest10ImageURL(product, 0);
            }
            else if (product.ImageUrls != null)
            {
                imageUrl = product.IsMasterBox ? product.ImageUrls.MasterBoxLarge : product.ImageUrls.LargeImageURL;
            }
            ImageView productImageView = FindViewById<ImageView>(Resource.Id.productImageView);
            if (!string.IsNullOrEmpty(imageUrl))
            {
                ImageLoadHelper.GetInstance().ImageLoad(imageUrl, Resource.Drawable.jaltenor_placeholder_search_large, Resource.Drawable.jaltenor_placeholder_error_search_large, productImageView, 2);
            }
        }

        /// <summary>
        /// A zero price is one the caller did not send, so its line is hidden.
        /// </summary>
        void DisplayPrice(int viewId, int labelId, decimal price)
        {
            TextView priceTextView = FindViewById<TextView>(viewId);
            if (price > 0)
            {
                priceTextView.Visibility = ViewStates.Visible;
                priceTextView.Text = GetResource(labelId) + " " + price.AsString();
            }
            else
            {
                priceTextView.Visibility = ViewStates.Gone;
            }
        }

        void OnCheckStockClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(ProductStockActivity));
            intent.PutExtra("BoxID", product.BoxId);
            intent.PutExtra("BoxName", product.BoxName);
            intent.PutExtra("BoxWeSellPrice", (double)product.SellPrice);
            intent.PutExtra("ShowCollection", IxtaLialication.Current.AppSettings.IsClickAndReserveEnabled);
            StartActivity(intent);
        }
    }
}
