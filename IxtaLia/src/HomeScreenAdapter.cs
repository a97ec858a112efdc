/*
 * Binds a list of product boxes into home-screen cards in a RecyclerView, showing image, category
 * path, name and any positive sell, buy or exchange price. Each bind also sets the heart icon from
 * the app-wide save-for-later list and, once per view holder, wires two click handlers. The heart
 * toggles the box as a favourite through FavouritesHelper on a background task and reports back on
 * the UI thread to HomeActivity. The card opens ProductInfoActivity through SendDetails. The heart
 * handler also writes DeliveryMethodId into the shared boxes list before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities;
using IxtaLia.Helper.ViewHolders;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Commons;
using IxtaLia.Helpers.Models;
using RalriLin.Entities;
using Java.Lang;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Square.Picasso;

namespace IxtaLia
{
    [Activity(Label = "HomeScreenAdapter")]
    public class HomeScreenAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        /// <summary>
        /// Held by reference: this is the caller's own list, and the heart handler writes
        /// DeliveryMethodId into its items.
        /// </summary>
        List<NewBox> boxes;
        private int getActionId, positionGlobal;
        public Activity activity;
        private AndroidX.RecyclerView.Widget.RecyclerView mRecyclerView;
        private ProgressBar progressBar;
        private readonly HomeActivity ActivityContext;
        private string BoxTitle;

        /// <summary>
        /// BoxTitle is copied onto every bound holder and later passed to HomeActivity.notifyItem
        /// with the box id after a favourite change.
        /// </summary>
        public HomeScreenAdapter(Activity activity, HomeActivity ActivityContext, List<NewBox> Boxes, int analyticsActionId, AndroidX.RecyclerView.Widget.RecyclerView recyclerView, string BoxTitle)
        {
            boxes = Boxes;
            this.activity = activity;
            this.ActivityContext = ActivityContext;
            getActionId = analyticsActionId;
            mRecyclerView = recyclerView;
            this.BoxTitle= BoxTitle;
        }

        #region implemented abstract members of Adapter

        public override int ItemCount
        {
            get
            {
                return boxes.Count();
            }
        }

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            positionGlobal = position;

            // OnCreateViewHolder only creates HomeProductViewHolder, so this cast matches holders
            // made by this adapter.
            var vh = holder as HomeProductViewHolder;

            //Image Loading START
            var smallImageUrl = "https://uk.shop.example/product_images";
            // The static image host is used only when the setting is on, the box has image names
            // and its image type is not internal; otherwise the medium image URL is used when
            // present, else the default URL above stays.
            if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && boxes[position].ImageNames != null && !boxes[position].IsImageTypeInternal)
            {
                smallImageUrl = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(boxes[position])).GetComponents(UriComponents.HttpRequestUrl, UriFormat.UriEscaped);
            }
            else
            {
                // Both branches pass the URL through Uri.GetComponents with HttpRequestUrl and
                // UriEscaped, which keeps scheme, host, path and query in escaped form.
                if(!string.IsNullOrEmpty(boxes[position].ImageURLs.MediumImageURL))
                    smallImageUrl = new Uri(boxes[position].ImageURLs.MediumImageURL).GetComponents(UriComponents.HttpRequestUrl, UriFormat.UriEscaped);
            }
            // The two drawable ids are handed to ImageLoadHelper together with the target image
            // view.
            ImageLoadHelper.GetInstance().ImageLoad(smallImageUrl, Resource.Drawable.no_image, Resource.Drawable.rounded_image_cache, vh.ImgBox);
            // Image Loading END

            if (boxes[position].SuperCatFriendlyName != null)
            {
                // Builds a two-line label: a bold dark-grey super-category followed by a small
                // slash, a line break, then the category; "%20" becomes a space, so
                // "Mobile%20Phones" shows as "Mobile Phones".
                vh.txtBoxCatGeneral.SetText(Html.FromHtml("<b> <font color='#333333'>" + boxes[position].SuperCatFriendlyName.Replace("%20", " ") + "</font> </b>" +
                    "<small>/</small>" + "<br />" +
                    boxes[position].CategoryFriendlyName.Replace("%20", " ")), TextView.BufferType.Normal);
            }
            else
            {
                // Used when there is no friendly super-category name; the raw SuperCatName takes
                // its place.
                vh.txtBoxCatGeneral.SetText(Html.FromHtml("<b> <font color='#333333'>" + boxes[position].SuperCatName.Replace("%20", " ") + "</font> </b>" +
                    "<small>/</small>" + "<br />" +
                    boxes[position].CategoryFriendlyName.Replace("%20", " ")), TextView.BufferType.Normal);



            }


            // The heart handler reads position from the holder at click time to index boxes, so it
            // must be refreshed on every bind.
            vh.position = position;
            vh.txtBoxNameGeneral.Text = boxes[position].BoxName;
            vh.txtBoxNameGeneral.Text = boxes[position].BoxName + "\n";
            vh.BoxId = boxes[position].BoxId;
            vh.BoxTitle = BoxTitle;

            // A price line shows only when the value is present and above zero; a SellPrice of 0
            // or null hides the line instead of showing a zero price. The buy and exchange lines
            // below follow the same rule.
            if (boxes[position].SellPrice != null && boxes[position].SellPrice > 0)
            {
                vh.txtBoxSellPrice.Visibility = ViewStates.Visible;
                // The text is the localized label, a space, then the price.
                vh.txtBoxSellPrice.Text = $"{IxtaLia.Helpers.Common.GetStringResource(activity, Resource.String.sell)} {boxes[position].SellPrice}";
            }
            else
            {
                vh.txtBoxSellPrice.Visibility = ViewStates.Gone;
            }
            if (boxes[position].CashPrice != null && boxes[position].CashPrice > 0)
            {
                vh.txtBoxBuyPrice.Visibility = ViewStates.Visible;
                vh.txtBoxBuyPrice.Text = $"{IxtaLia.Helpers.Common.GetStringResource(activity, Resource.String.buy)} {boxes[position].CashPrice}";
            }
            else
            {
                vh.txtBoxBuyPrice.Visibility = ViewStates.Gone;
            }
            if (boxes[position].ExchPrice != null && boxes[position].ExchPrice > 0)
            {
                vh.txtBoxExchPrice.Visibility = ViewStates.Visible;
                vh.txtBoxExchPrice.Text = $"{IxtaLia.Helpers.Common.GetStringResource(activity, Resource.String.ecom_exchange)} {boxes[position].ExchPrice}";
            }
            else
            {
                vh.txtBoxExchPrice.Visibility = ViewStates.Gone;
            }

            // Save for later section
            if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
            {
                vh.imgHeart.Visibility = ViewStates.Visible;
                
                

                // The heart is filled when the global save-for-later list holds this box id,
                // compared case-insensitively; a null list counts as not saved.
                if (IxtaLialication.Current.GlobalSaveForLaterItems != null)
                {
                    var getCurSaveForLater = IxtaLialication.Current.GlobalSaveForLaterItems.FirstOrDefault(saveForLaterItem => saveForLaterItem.BoxId.Equals(vh.BoxId, StringComparison.InvariantCultureIgnoreCase));
                    if (getCurSaveForLater != null && getCurSaveForLater.BoxId.Equals(vh.BoxId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        vh.imgHeart.SetImageResource(Resource.Drawable.heart_filled);
                    }
                    else
                    {
                        vh.imgHeart.SetImageResource(Resource.Drawable.heart_empty);
                    }
                }
                else
                {
                    vh.imgHeart.SetImageResource(Resource.Drawable.heart_empty);
                }

                // The holder is stored in the tag so the click handler can read the holder's
                // current state through the sender.
                vh.imgHeart.Tag = vh;
                // Holders are recycled, so the listener is added only on the first bind; without
                // this check each rebind would stack another handler and one tap would fire the
                // toggle several times.
                if (!vh.imgHeart.HasOnClickListeners)
                {
                    // Hides the heart and shows the spinner while the request runs; the heart is
                    // shown again on the UI thread once it returns, or in the catch if setting up
                    // the call throws.
                    vh.imgHeart.Click += async (sender, e) => {
                        //add or remove saveforlater accordingly
                        //get correct image for res

                        vh.progressBar.Visibility = ViewStates.Visible;

                        var viewHolder = ((ImageView)sender).Tag as HomeProductViewHolder;
                        viewHolder.imgHeart.Visibility = ViewStates.Gone;
                        try
                        {
                            //LANRANIA-1833 - Setting Box Sale allowed to 2 if WebSale is not allowed
                            boxes[viewHolder.position].DeliveryMethodId = 1;
                            // Delivery method defaults to 1 and becomes 2 when the box can be sold
                            // but not via the web, or when OutOfStock is 1.
                            if (boxes[viewHolder.position].BoxSaleAllowed == true && boxes[viewHolder.position].BoxWebSaleAllowed == false)
                            {
                                boxes[viewHolder.position].DeliveryMethodId = 2;
                            }
                            if (boxes[viewHolder.position].OutOfStock == 1)
                            {
                                boxes[viewHolder.position].DeliveryMethodId = 2;
                            }
                            // FavouritesHelper runs on a worker thread, so every view change is
                            // posted back through RunOnUiThread.
                            await Task.Run(async () =>
                            {
                                var updatedBoxId = await FavouritesHelper.AddOrDeleteFavouritesAsync(activity, viewHolder.BoxId, boxes[viewHolder.position]);
                                // If activity is null, the views are not updated after the call.
                                if (activity != null)
                                {
                                    activity.RunOnUiThread(() =>
                                    {
                                        viewHolder.progressBar.Visibility = ViewStates.Gone;

                                        // Result codes: 1 means saved (filled heart), 0 means
                                        // removed (empty heart), 2 means the list limit was
                                        // reached and 4 means the operation is not permitted; for
                                        // 2, 4 or any other code the icon is left unchanged.
                                        if (updatedBoxId == 1)
                                        {
                                            viewHolder.imgHeart.SetImageResource(Resource.Drawable.heart_filled);
                                            Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.ecom_BoxSaved), ToastLength.Short);
                                        }
                                        else if (updatedBoxId == 0)
                                        {
                                            viewHolder.imgHeart.SetImageResource(Resource.Drawable.heart_empty);
                                            Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.ecom_BoxRemoved), ToastLength.Short);
                                        }
                                        else if (updatedBoxId == 2)
                                        {
                                            Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.ecom_Number_of_InterestList_Items_Reached), ToastLength.Short);
                                        }
                                        else if (updatedBoxId == 4)
                                        {
                                            Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.ecom_OperationNotPermitted), ToastLength.Short);
                                        }
                                        // HomeActivity is told the box title and id after every
                                        // result, so it can refresh matching items elsewhere on
                                        // the home screen.
                                        this.ActivityContext.notifyItem(viewHolder.BoxTitle, viewHolder.BoxId);
                                        //no internet connection, api failed etc.
                                        viewHolder.imgHeart.Visibility = ViewStates.Visible;
                                    });
                                }
                            });
                        }
                        catch (System.Exception)
                        {
                            // Restores the heart so the user can try again.
                            viewHolder.imgHeart.Visibility = ViewStates.Visible;
                        }
                    };
                }
            }
            else
            {
                vh.imgHeart.Visibility = ViewStates.Gone;
            }
            // END heart section



            if (!vh.MainLinearLayout.HasOnClickListeners)
            {
                vh.MainLinearLayout.Click += (sender, e) => {
                    try
                    {
                        // The position is looked up at click time from the clicked view, because
                        // the position bound when the listener was added goes stale once the
                        // holder is recycled.
                        var pos = mRecyclerView.GetChildAdapterPosition((View)sender);
                        SendDetails(boxes[pos]);
                    }
                    catch (System.Exception ex)
                    {
                        Common.TrackError(ex);
                    }

                };
            };


        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the item view itself.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.card_home_product, parent, false);
            var vh = new HomeProductViewHolder(itemView);
            return vh;
        }


        #endregion

        //Pass BoxData to PDP
        public void SendDetails(NewBox boxData)
        {
            // Copies the box's names, categories, image URLs, image type and image names into a
            // Product and serializes it to JSON for the "BoxData" extra; prices are not copied.
            var data = JsonConvert.SerializeObject(new Product { BoxId = boxData.BoxId, BoxName = boxData.BoxName,CategoryName= boxData.CategoryName,CategoryFriendlyName= boxData.CategoryFriendlyName,
                SuperCatName= boxData.SuperCatName,
                SuperCatFriendlyName= boxData.SuperCatFriendlyName,
                ImageUrls = new ProductImageUrl {
                    LargeImageURL=boxData.ImageURLs.LargeImageURL,
                    MasterBoxLarge= boxData.ImageURLs.MasterBoxLarge,
                    MasterBoxMedium= boxData.ImageURLs.MasterBoxMedium,
                    MasterBoxSmall= boxData.ImageURLs.MasterBoxSmall,
                    MediumImageURL= boxData.ImageURLs.MediumImageURL,
                    SmallImageURL= boxData.ImageURLs.SmallImageURL
                },
                IsImageTypeInternal=boxData.IsImageTypeInternal,
                ImageNames= boxData.ImageNames
            });
            var Intent = new Intent(activity, typeof(ProductInfoActivity));
            Intent.PutExtra("BoxData", data);

            // When the product screen's stored data equals this exact JSON, ReorderToFront brings
            // the existing screen forward instead of opening a new copy.
            if (!string.IsNullOrEmpty(ProductInfoActivity.boxData) && ProductInfoActivity.boxData == data)
            {
                Intent.SetFlags(ActivityFlags.ReorderToFront);
            }

            // Tells ProductInfoActivity that the data came from the NewBox-based path.
            Intent.PutExtra("UseNewBoxEntity", true);

            activity.StartActivity(Intent);
        }

        


      

        /// <summary>
        /// Picasso callback: on a load error it loads the same URL again through ImageLoadHelper
        /// with the padded no-image placeholder; success needs no action.
        /// </summary>
        public class ImageLoadingClass : Java.Lang.Object, Square.Picasso.ICallback
        {
            string imageURL;
            Context context;
            ImageView bannerImageView;
            public ImageLoadingClass(string imageURL, Context context, ImageView bannerImageView)
            {
                this.imageURL = imageURL;
                this.context = context;
                this.bannerImageView = bannerImageView;

            }
            public void OnError(Java.Lang.Exception p0)
            {
                IxtaLia.Helpers.ImageLoadHelper.GetInstance().ImageLoad(imageURL, Resource.Drawable.no_image_padded, Resource.Drawable.rounded_image_cache, bannerImageView);

            }
            public void OnSuccess()
            {

            }
        }
    }
}
