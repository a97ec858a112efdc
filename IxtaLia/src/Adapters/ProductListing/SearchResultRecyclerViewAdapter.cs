/*
 * Drives the product search result list: a RecyclerView adapter over a list of NewBox entries, in
 * which the BoxId values "PROGRESSBAR" and "MESSAGE" mark a loading row and a message row rather
 * than products. FeedData appends pages of results and manages the trailing spinner.
 * OnBindViewHolder fills each product row in a fixed order: prices, rating and image, then stock,
 * price and feature-flag rules that show or hide the buy and sell buttons, and finally the
 * box-flag replacements. Later steps override earlier ones. Row taps are raised through the three
 * position events. The request-price dialog and the save-for-later heart call repositories and
 * helpers directly and update the views in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Commons;
using IxtaLia.ViewHolders;
using RalriLin.Entities;
using RalriLin.Repositories;
using GarvaNo.Data;

namespace IxtaLia.Adapters.ProductListing
{
    public class SearchResultRecyclerViewAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Holds the same List instance the caller passed in, so ClearData and FeedData change the
        /// caller's list in place.
        /// </summary>
        private List<NewBox> items;
        private RecyclerView searchRecyclerView;
        private readonly ProductListActivity activityInstance;
        public event EventHandler<int> ItemClick;
        public event EventHandler<int> WeSellItemClick;
        public event EventHandler<int> LanraNiaItemClick;

        public bool onBind;
        /// <summary>
        /// Refreshed on each bind, but only when both buttons exist. sellLayoutParams holds
        /// rlBuyBtns' layout params and buyLayoutParams holds rlSellBtns'. Later margin changes in
        /// the same bind mutate those containers directly.
        /// </summary>
        LinearLayout.LayoutParams sellLayoutParams, buyLayoutParams;
        /// <summary>
        /// View type codes returned by GetItemViewType from the sentinel BoxId values and switched
        /// on in OnCreateViewHolder.
        /// </summary>
        public const int VIEW_PROG = 0;
        public const int VIEW_ITEM = 1;
        public const int VIEW_MESSAGE = 2;
        /// <summary>
        /// Starts true in the constructor and is flipped by ToggleItemViewType.
        /// </summary>
        private bool isSwitchView = false;

        public SearchResultRecyclerViewAdapter(ProductListActivity activityInstance, List<NewBox> items, RecyclerView searchRecyclerView)
        {
            this.activityInstance = activityInstance;
            this.searchRecyclerView = searchRecyclerView;

            this.items = items;
            isSwitchView = true;
        }

        /// <summary>
        /// Chooses the row layout from the view type. Any type other than item or message gets the
        /// progress row. For product rows, the static isGridView is read only here, so a holder
        /// keeps the card or list layout it was inflated with until it is recreated.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder vh;

            if (viewType == VIEW_ITEM)
            {
                vh = new SearchResultRecyclerViewAdapterViewHolder(LayoutInflater.From(parent.Context).Inflate(ProductListActivity.isGridView ? Resource.Layout.layout_product_search_result_card : Resource.Layout.layout_product_search_result, parent, false), OnClick, OnWeSellClick, OnLanraNiaClick);
            }
            else if (viewType == VIEW_MESSAGE)
            {
                // The message row gets only OnClick, so tapping it raises ItemClick with its
                // position.
                vh = new ProductListMessageViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.layout_product_search_message, parent, false), OnClick);
            }
            else
            {
                vh = new ProgressViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.layout_product_search_progress, parent, false));
            }


            return vh;
        }

        /// <summary>
        /// Dispatches on the holder's exact runtime type. Because holders are recycled, every view
        /// whose visibility a branch may change is set explicitly in both directions, so state from
        /// a previously bound box does not leak into this one.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            onBind = true;
            NewBox item = items[position];

            if (holder.GetType() == typeof(SearchResultRecyclerViewAdapterViewHolder))
            {
                SearchResultRecyclerViewAdapterViewHolder viewHolder = holder as SearchResultRecyclerViewAdapterViewHolder;

                // Storing BoxId and the NewBox on the holder lets the click handlers, which are
                // attached only once per holder, act on whichever box is bound when the tap
                // happens.
                viewHolder.BoxId = item.BoxId;
                viewHolder.Name.Text = item.BoxName;
                viewHolder.boxVh = item;

                // Rendered as HTML: SuperCatName in bold, then " / ", then CategoryFriendlyName.
                viewHolder.Category.SetText(Html.FromHtml("<b>" + item.SuperCatName + "</b>" + " / " + item.CategoryFriendlyName), TextView.BufferType.Normal);

                viewHolder.SellPrice.SetText(Helpers.Common.GetStringResource(activityInstance, Resource.String.sellPrice), TextView.BufferType.Normal);
                // Each price is formatted with AsString and wrapped in bold black font markup
                // before Html.FromHtml renders it.
                viewHolder.SellPriceValue.SetText(Html.FromHtml("<b><font color='#000000'> " + item.SellPrice.AsString() + "</font></b>"), TextView.BufferType.Normal);

                viewHolder.BuyPrice.SetText(Helpers.Common.GetStringResource(activityInstance, Resource.String.productBoxCashPrice), TextView.BufferType.Normal);
                viewHolder.BuyPriceValue.SetText(Html.FromHtml("<b><font color='#000000'> " + item.CashPrice.AsString() + "</font></b>"), TextView.BufferType.Normal);

                viewHolder.ExchangePrice.SetText(Helpers.Common.GetStringResource(activityInstance, Resource.String.productBoxExchPrice), TextView.BufferType.Normal);
                viewHolder.ExchangePriceValue.SetText(Html.FromHtml("<b><font color='#000000'> " + item.ExchPrice.AsString() + "</font></b>"), TextView.BufferType.Normal);

                // The null check comes before the float cast. A rating of null or 0, or the
                // setting being off, hides the bar, which also clears a bar left visible by a
                // recycled row.
                if (item.Rating != null && item.Rating > 0 && IxtaLialication.Current.AppSettings.isBazaarvoiceEnabled)
                {
                    viewHolder.RatingBar.Visibility = ViewStates.Visible;
                    viewHolder.RatingBar.Rating = (float)item.Rating;
                    setRatingBarStyle(viewHolder.RatingBar);

                }
                else
                {
                    viewHolder.RatingBar.Visibility = ViewStates.Gone;
                }


                string imageUrl = null;
                // The static image host is used only when the setting is on, ImageNames is present
                // and the image is not internal. Otherwise the medium URL from ImageURLs is used,
                // with the master-box variant for master boxes.
                if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && item.ImageNames != null && !item.IsImageTypeInternal)
                {
                    // GetComponents with HttpRequestUrl keeps scheme, host, port, path and query,
                    // escaped, and drops user info and fragment.
                    imageUrl = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(item, 1)).GetComponents(UriComponents.HttpRequestUrl, UriFormat.UriEscaped);
                }
                else
                {
                    imageUrl =
                        new Uri(item.IsMasterBox
                            ? item.ImageURLs.MasterBoxMedium.ToString()
                            : item.ImageURLs.MediumImageURL.ToString()).GetComponents(UriComponents.HttpRequestUrl,
                            UriFormat.UriEscaped);
                }

                ImageLoadHelper.GetInstance().ImageLoad(imageUrl, Resource.Drawable.jaltenor_placeholder_search_large, Resource.Drawable.jaltenor_placeholder_error_search_large, viewHolder.BoxImage, (int)ConstantsHelper.ImageLoadPictureType.BoxDetailsPicture);

                // Default side-by-side layout: rlBuyBtns gets a 10 px left margin and rlSellBtns a
                // 10 px right margin. The branches below zero the horizontal margin of the
                // container that stays when its partner is hidden.
                if (viewHolder.SellButton != null && viewHolder.BuyButton != null)
                {
                    sellLayoutParams = (LinearLayout.LayoutParams)viewHolder.rlBuyBtns.LayoutParameters;
                    buyLayoutParams = (LinearLayout.LayoutParams)viewHolder.rlSellBtns.LayoutParameters;

                    sellLayoutParams.SetMargins(10, 20, 0, 20);
                    buyLayoutParams.SetMargins(0, 20, 10, 20);
                }

                // Containers are reset to visible first, because the rules below only ever hide
                // them.
                if (viewHolder.rlBuyBtns != null)
                {
                    viewHolder.rlBuyBtns.Visibility = ViewStates.Visible;
                }

                if (viewHolder.rlSellBtns != null)
                {
                    viewHolder.rlSellBtns.Visibility = ViewStates.Visible;
                }

                // With no e-commerce stock, SellButton and rlBuyBtns are hidden, and the
                // out-of-stock label appears only when e-commerce is enabled. With stock, the
                // label is hidden, and SellButton shows only when e-commerce is enabled.
                if (item.EcomQuantityOnHand == 0)
                {
                    if (viewHolder.SellButton != null)
                    {
                        buyLayoutParams.SetMargins(0, 20, 0, 20);
                        viewHolder.SellButton.Visibility = ViewStates.Gone;
                        viewHolder.rlBuyBtns.Visibility = ViewStates.Gone;
                    }

                    if (IxtaLialication.Current.AppSettings.IsEcomEnabled)
                    {
                        viewHolder.TxtOutOfStock.Visibility = ViewStates.Visible;
                        viewHolder.RlOutOfStock.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        viewHolder.TxtOutOfStock.Visibility = ViewStates.Gone;
                        viewHolder.RlOutOfStock.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    viewHolder.TxtOutOfStock.Visibility = ViewStates.Gone;
                    viewHolder.RlOutOfStock.Visibility = ViewStates.Gone;
                    if (viewHolder.SellButton != null)
                    {
                        if (IxtaLialication.Current.AppSettings.IsEcomEnabled)
                        {
                            viewHolder.SellButton.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            buyLayoutParams.SetMargins(0, 20, 0, 20);
                            viewHolder.SellButton.Visibility = ViewStates.Gone;
                        }
                    }
                }

                // Collection stock overrides the out-of-stock label. Zero e-commerce stock with
                // CollectionQuantity 3 and click-and-collect on ends with the label hidden.
                if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && item.CollectionQuantity > 0)
                {
                    viewHolder.TxtOutOfStock.Visibility = ViewStates.Gone;
                    viewHolder.RlOutOfStock.Visibility = ViewStates.Gone;
                }

                // Both prices must be 0 or less. For example, CashPrice 0 with ExchPrice 5 takes
                // the else branch and shows both price rows. With no price, BuyButton and
                // rlSellBtns are hidden and a request-price option is offered unless the box is
                // new or discontinued.
                if (item.CashPrice <= 0 && item.ExchPrice <= 0)
                {
                    viewHolder.BuyPriceLayout.Visibility = ViewStates.Gone;
                    viewHolder.ExchangePriceLayout.Visibility = ViewStates.Gone;
                    if (viewHolder.BuyButton != null)
                    {
                        sellLayoutParams.SetMargins(0, 20, 0, 20);
                        viewHolder.BuyButton.Visibility = ViewStates.Gone;
                        viewHolder.rlSellBtns.Visibility = ViewStates.Gone;
                    }

                    if (item.IsNew || item.IsDiscontinued)
                    {
                        viewHolder.RequestPriceLayout.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        viewHolder.RequestPriceLayout.Visibility = ViewStates.Visible;
                    }

                    // HasOnClickListeners turns true after the first attach, so rebinding a
                    // recycled holder does not stack handlers. The handler receives the holder, so
                    // the dialog uses the box bound at tap time.
                    if (!viewHolder.RequestPriceLayout.HasOnClickListeners)
                    {
                        viewHolder.RequestPriceLayout.Click += delegate (object sender, EventArgs e)
                        {
                            OnRequestPriceLayoutClick(sender, e, viewHolder);
                        };
                    }
                }
                else
                {
                    viewHolder.RequestPriceLayout.Visibility = ViewStates.Gone;
                    viewHolder.BuyPriceLayout.Visibility = ViewStates.Visible;
                    viewHolder.ExchangePriceLayout.Visibility = ViewStates.Visible;

                    if (viewHolder.BuyButton != null)
                    {
                        if (IxtaLialication.Current.AppSettings.IsEcomEnabled)
                        {
                            viewHolder.BuyButton.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            sellLayoutParams.SetMargins(0, 20, 0, 20);
                            viewHolder.BuyButton.Visibility = ViewStates.Gone;
                        }
                    }
                }

                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                {
                    if (IxtaLialication.Current.GlobalSaveForLaterItems != null)
                    {
                        // Box ids are matched case-insensitively against the global save-for-later
                        // list to choose a filled or outline heart.
                        SaveForLater item1 = IxtaLialication.Current.GlobalSaveForLaterItems.
                       FirstOrDefault(saveForLaterItem => saveForLaterItem.BoxId.Equals(viewHolder.BoxId, StringComparison.InvariantCultureIgnoreCase));

                        viewHolder.ImgHeart.Visibility = ViewStates.Visible;

                        if (item1 != null && item1.BoxId.Equals(viewHolder.BoxId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            viewHolder.ImgHeart.SetImageResource(Resource.Drawable.ic_favorites_round_filled);
                        }
                        else
                        {
                            viewHolder.ImgHeart.SetImageResource(Resource.Drawable.ic_favorites_round);
                        }
                    }
                    else
                    {
                        viewHolder.ImgHeart.SetImageResource(Resource.Drawable.ic_favorites_round);
                    }

                    // Same attach-once pattern. boxVh is read inside the delegate at tap time
                    // rather than captured from this bind.
                    if (!viewHolder.ImgHeart.HasOnClickListeners)
                    {
                        viewHolder.ImgHeart.Click += delegate (object sender, EventArgs e)
                        {
                            OnSaveForLaterClick(sender, e, viewHolder, viewHolder.boxVh);
                        };
                    }
                }
                else
                {
                    viewHolder.ImgHeart.Visibility = ViewStates.Gone;
                }

                // Feature switches run after the stock and price rules, so a disabled feature
                // hides its button whatever the stock or price. Lanrania off hides BuyButton with
                // rlSellBtns; WeSell off hides SellButton.
                if (!IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
                {
                    if (viewHolder.BuyButton != null)
                    {
                        sellLayoutParams.SetMargins(0, 20, 0, 20);
                        viewHolder.BuyButton.Visibility = ViewStates.Gone;
                        viewHolder.rlSellBtns.Visibility = ViewStates.Gone;
                    }
                }

                if (!IxtaLialication.Current.AppSettings.IsWeSellEnabled)
                {
                    if (viewHolder.SellButton != null)
                    {
                        buyLayoutParams.SetMargins(0, 20, 0, 20);
                        viewHolder.SellButton.Visibility = ViewStates.Gone;
                    }
                }

                // Box flags apply only in list view. setButtonLayout must run after
                // SetBoxFlagButtonVisiblity because it reads the visibilities that call leaves.
                if (IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled && !ProductListActivity.isGridView)
                {
                    SetBoxFlagButtonVisiblity(viewHolder.boxVh, viewHolder.SellButton, viewHolder.BoxFlagSellButton, viewHolder.BuyButton, viewHolder.BoxFlagBuyButton, viewHolder.rlSellBtns, viewHolder.rlBuyBtns);
                    setButtonLayout(viewHolder.SellButton, viewHolder.BoxFlagSellButton, viewHolder.BuyButton, viewHolder.BoxFlagBuyButton, viewHolder.rlSellBtns, viewHolder.rlBuyBtns, sellLayoutParams, buyLayoutParams);
                }
                else if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && viewHolder.CollectionQuantity > 0)
                {
                    viewHolder.BoxFlagBuyButton.Visibility = ViewStates.Gone;
                    viewHolder.SellPrice.Visibility = ViewStates.Visible;
                    viewHolder.TxtOutOfStock.Visibility = ViewStates.Gone;
                    viewHolder.RlOutOfStock.Visibility = ViewStates.Gone;
                }
                else
                {
                    // Without box flags, both flag buttons are hidden so a recycled row does not
                    // keep them.
                    if (viewHolder.BoxFlagSellButton != null)
                    {
                        viewHolder.BoxFlagSellButton.Visibility = ViewStates.Gone;
                    }

                    if (viewHolder.BoxFlagBuyButton != null)
                    {
                        viewHolder.BoxFlagBuyButton.Visibility = ViewStates.Gone;
                    }
                }
            }
            else if (holder.GetType() == typeof(ProductListMessageViewHolder))
            {
                var viewHolder = holder as ProductListMessageViewHolder;

                // An empty BoxName marks the end of the results. Otherwise BoxName carries an
                // error text; for example, "Timed out" becomes "Timed out, tap to retry.".
                viewHolder.Message.Text = string.IsNullOrEmpty(item.BoxName) ? "That's all folks" : item.BoxName + ", tap to retry.";
            }

            else
            {
                ((ProgressViewHolder)holder).progressBar.Indeterminate = true;
            }



            onBind = false;
        }

        /// <summary>
        /// Tints the three layers of the bar's LayerDrawable with SrcAtop. Layer 2 (the filled
        /// progress) becomes yellow; layers 1 and 0 (secondary progress and background) become
        /// grey. Assumes the progress drawable is a LayerDrawable with at least three layers.
        /// </summary>
        public void setRatingBarStyle(RatingBar getRatingBar)
        {
            LayerDrawable stars = (LayerDrawable)getRatingBar.ProgressDrawable;
            stars.GetDrawable(2).SetColorFilter(Android.Graphics.Color.ParseColor("#FFCD05"), PorterDuff.Mode.SrcAtop);
            stars.GetDrawable(1).SetColorFilter(Android.Graphics.Color.ParseColor("#B1B1B1"), PorterDuff.Mode.SrcAtop);
            stars.GetDrawable(0).SetColorFilter(Android.Graphics.Color.ParseColor("#B1B1B1"), PorterDuff.Mode.SrcAtop);
        }



        /// <summary>
        /// Sentinel ids are compared with ordinal, case-sensitive string equality. Every other
        /// BoxId is a product row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (items[position].BoxId == "PROGRESSBAR")
                return VIEW_PROG;
            else if (items[position].BoxId == "MESSAGE")
                return VIEW_MESSAGE;
            else
                return VIEW_ITEM;
        }

        /// <summary>
        /// Counts the sentinel rows as well as products.
        /// </summary>
        public override int ItemCount => items.Count;

        /// <summary>
        /// Forward the holder's position to subscribers. With no subscriber the tap is ignored.
        /// </summary>
        void OnClick(int position) => ItemClick?.Invoke(this, position);
        void OnWeSellClick(int position) => WeSellItemClick?.Invoke(this, position);
        void OnLanraNiaClick(int position) => LanraNiaItemClick?.Invoke(this, position);


        /// <summary>
        /// Empties the shared list and asks for a full rebind.
        /// </summary>
        public void ClearData()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Called with each page of results. After removing the trailing spinner, items.Count
        /// equals its old index: 21 items with the spinner at 20 become 20, and
        /// NotifyItemRemoved(20) is sent. A page of at least pageSize items, with loadMoreBoxes
        /// true, gets a new spinner appended to newData itself. Each entry is then appended with
        /// its own insert notification.
        /// </summary>
        public void FeedData(List<NewBox> newData, bool loadMoreBoxes)
        {
            if (items !=null && items.Count > 0 && items[items.Count - 1].BoxId == "PROGRESSBAR")
            {
                items.RemoveAt(items.Count - 1);
                NotifyItemRemoved(items.Count);
            }

            if (newData != null && newData.Count >= ProductListActivity.pageSize && loadMoreBoxes)
            {
                NewBox progressItem = new NewBox
                {
                    BoxId = "PROGRESSBAR",
                };

                newData.Add(progressItem);
            }

            foreach (NewBox item in newData)
            {
                items.Add(item);
                NotifyItemInserted(items.Count - 1);
            }
        }

        /// <summary>
        /// Returns the new value. It starts true, so the first call returns false.
        /// </summary>
        public bool ToggleItemViewType()
        {
            isSwitchView = !isSwitchView;
            return isSwitchView;
        }

        /// <summary>
        /// Hides the soft keyboard of the window that holds pView.
        /// </summary>
        void HideKeyboard(View pView)
        {
            InputMethodManager inputManager = activityInstance.GetSystemService(Context.InputMethodService) as InputMethodManager;
            inputManager.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Builds a fresh dialog on each tap, titled with the name currently shown on the holder.
        /// On SDK 21 and above, button and divider backgrounds are tinted with Multiply. The soft
        /// input is set visible so the keyboard opens for the email field.
        /// </summary>
        void OnRequestPriceLayoutClick(object sender, EventArgs e, SearchResultRecyclerViewAdapterViewHolder viewHolder)
        {
            View dialogview = activityInstance.LayoutInflater.Inflate(Resource.Layout.layout_pricecheck_areatwo, null);
            Button btnCancel = dialogview.FindViewById<Button>(Resource.Id.btnCancel);
            Button btnSend = dialogview.FindViewById<Button>(Resource.Id.btnSend);
            View line = dialogview.FindViewById<View>(Resource.Id.line);
            TextView tvTitle = dialogview.FindViewById<TextView>(Resource.Id.tvTitle);
            EditText etEmail = dialogview.FindViewById<EditText>(Resource.Id.etEmail);
            TextView tvError = dialogview.FindViewById<TextView>(Resource.Id.tvError);

            tvTitle.SetText(viewHolder.Name.Text, TextView.BufferType.Normal);

            if ((int)Build.VERSION.SdkInt >= 21)
            {
                btnCancel.Background.SetColorFilter(Color.ParseColor("#a6a6a6"), PorterDuff.Mode.Multiply);
                btnSend.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.Multiply);
                line.Background.SetColorFilter(Color.ParseColor("#ededed"), PorterDuff.Mode.Multiply);
            }

            // Show alert dialog
            var alert = new Android.App.AlertDialog.Builder(activityInstance).Create();
            alert.Window.SetSoftInputMode(SoftInput.StateVisible);

            btnSend.Click += async delegate (object objSender, EventArgs e1)
            {
                // Both buttons are disabled while the send is processed so the request cannot be
                // sent twice. The empty-email, invalid-format, offline and exception paths
                // re-enable them.
                btnSend.Enabled = false;
                btnCancel.Enabled = false;

                string errorSubtitle = null;

                HideKeyboard(etEmail);

                if (string.IsNullOrEmpty(etEmail.Text))
                {
                    Common.ShowToast(activityInstance, Common.GetStringResource(activityInstance, Resource.String.emailReqText), ToastLength.Long);
                    btnSend.Enabled = true;
                    btnCancel.Enabled = true;
                    return;
                }

                if (Common.isValidEmail(etEmail.Text))
                {
                    tvError.SetTextColor(Color.ParseColor("#333333"));
                    // While the request runs, the status text is grey and touching outside does
                    // not close the dialog. The error paths below turn the text red and allow
                    // outside dismissal again.
                    alert.SetCanceledOnTouchOutside(false);

                    tvError.SetText(Common.GetStringResource(activityInstance, Resource.String.submitARequesting), TextView.BufferType.Normal);

                    if (await Common.IsConnectedToInternet())
                    {
                        try
                        {
                            // A true result dismisses the dialog after a success toast. A false
                            // result shows a failure toast and leaves the dialog open.
                            var flag = await SearchRepository.SubmitPriceRequest(etEmail.Text, viewHolder.BoxId);

                            if (flag)
                            {
                                Common.ShowToast(activityInstance, Common.GetStringResource(activityInstance, Resource.String.submitARequestSuccess), ToastLength.Short);
                                alert.Dismiss();
                            }
                            else
                            {
                                Common.ShowToast(activityInstance, Common.GetStringResource(activityInstance, Resource.String.submitARequestFail), ToastLength.Long);
                            }
                        }
                        catch (TimeoutException ex)
                        {
                            Common.TrackError(ex);
                            errorSubtitle = Common.GetStringResource(activityInstance, Resource.String.timedOutErrorSubtitleText);
                        }
                        catch (System.Net.WebException)
                        {
                            errorSubtitle = Common.GetStringResource(activityInstance, Resource.String.noInternetErrorSubtitleText);
                        }
                        catch (ApplicationException ex)
                        {
                            Common.TrackError(ex);
                            errorSubtitle = ex.Message;
                        }
                        catch (Exception ex)
                        {
                            Common.TrackError(ex);
                            errorSubtitle = Common.GetStringResource(activityInstance, Resource.String.basketError);
                        }

                        if (!string.IsNullOrEmpty(errorSubtitle))
                        {
                            btnSend.Enabled = true;
                            btnCancel.Enabled = true;

                            tvError.SetTextColor(Color.Red);
                            alert.SetCanceledOnTouchOutside(true);
                            tvError.SetText(errorSubtitle, TextView.BufferType.Normal);
                            tvError.Visibility = ViewStates.Visible;
                        }
                    }
                    else
                    {
                        btnSend.Enabled = true;
                        btnCancel.Enabled = true;

                        alert.SetCanceledOnTouchOutside(true);
                        errorSubtitle = Common.GetStringResource(activityInstance, Resource.String.internetAppErrorNoConnectivity);
                        tvError.SetTextColor(Color.Red);
                        tvError.SetText(errorSubtitle, TextView.BufferType.Normal);
                        tvError.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    btnSend.Enabled = true;
                    btnCancel.Enabled = true;

                    alert.SetCanceledOnTouchOutside(true);
                    Common.ShowToast(activityInstance, Common.GetStringResource(activityInstance, Resource.String.emailformaterr), ToastLength.Long);
                }
            };

            // Listeners are attached before the view is set and the dialog is shown.
            btnCancel.Click += delegate (object objSender, EventArgs e1)
            {
                alert.Dismiss();
            };

            alert.SetCanceledOnTouchOutside(true);
            alert.SetView(dialogview);
            alert.Show();
        }

        /// <summary>
        /// Runs only after the stock, price and feature rules, so a side already hidden there stays
        /// hidden: each block requires its button to be visible. The parameter names cross over:
        /// boxflagsSellBtn stands in for buyButton, and boxflagsBuyBtn stands in for sellButton.
        /// </summary>
        public void SetBoxFlagButtonVisiblity(NewBox getItem,
                                                         Button sellButton,
                                                         Button boxflagsSellBtn,
                                                         Button buyButton,
                                                         Button boxflagsBuyBtn,
                                                         RelativeLayout rlSellBtns,
                                                         RelativeLayout rlBuyBtns)
        {
            if (getItem.BoxBuyAllowed && buyButton.Visibility == ViewStates.Visible)
            {
                // Buying allowed but not on the web: the flag button replaces buyButton, and
                // tapping it shows the mode 0 (webAvailableToBuy) toast.
                if (getItem.BoxWebBuyAllowed)
                {
                    buyButton.Visibility = ViewStates.Visible;
                    boxflagsSellBtn.Visibility = ViewStates.Gone;
                }
                else
                {
                    boxflagsSellBtn.Visibility = ViewStates.Visible;
                    buyButton.Visibility = ViewStates.Gone;
                    boxflagsSellBtn.Click += delegate (object sender, EventArgs e)
                    {
                        OnBoxFlagBtnClick(sender, e, 0);
                    };
                }
            }
            else
            {
                buyButton.Visibility = ViewStates.Gone;
                boxflagsSellBtn.Visibility = ViewStates.Gone;
            }

            if (getItem.BoxSaleAllowed && sellButton.Visibility == ViewStates.Visible)
            {
                // Selling allowed on the web, or collectable through click-and-collect, keeps
                // sellButton and rlBuyBtns visible. Otherwise the flag button replaces sellButton
                // and shows the mode 1 toast.
                if (getItem.BoxWebSaleAllowed)
                {
                    rlBuyBtns.Visibility = ViewStates.Visible;
                    sellButton.Visibility = ViewStates.Visible;
                    boxflagsBuyBtn.Visibility = ViewStates.Gone;
                    return;
                }
                else
                {
                    if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && getItem.CollectionQuantity > 0)
                    {
                        rlBuyBtns.Visibility = ViewStates.Visible;
                        sellButton.Visibility = ViewStates.Visible;
                        boxflagsBuyBtn.Visibility = ViewStates.Gone;
                        return;
                    }
                    else
                    {
                        boxflagsBuyBtn.Visibility = ViewStates.Visible;
                        sellButton.Visibility = ViewStates.Gone;
                        if (!boxflagsBuyBtn.HasOnClickListeners)
                        {
                            boxflagsBuyBtn.Click += async delegate (object sender, EventArgs e)
                            {
                                OnBoxFlagBtnClick(sender, e, 1);
                            };
                        }
                    }
                }
            }
            else
            {
                // An out-of-stock box (OutOfStock 1) that is collectable still shows sellButton
                // and its container. This can restore a side that the earlier rules hid.
                if (getItem.OutOfStock == 1 && IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && getItem.CollectionQuantity > 0)
                {
                    rlBuyBtns.Visibility = ViewStates.Visible;
                    sellButton.Visibility = ViewStates.Visible;
                    boxflagsBuyBtn.Visibility = ViewStates.Gone;
                    return;
                }
                else
                {
                    boxflagsBuyBtn.Visibility = ViewStates.Gone;
                    sellButton.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Hides the empty container when only one side is left. For example, buyButton visible
        /// while sellButton and boxflagsBuyBtn are Gone makes rlBuyBtns Gone. If both sides are
        /// gone, neither condition matches and the containers are left as they are.
        /// </summary>
        public void setButtonLayout(Button sellButton, Button boxflagsSellBtn, Button buyButton, Button boxflagsBuyBtn, RelativeLayout rlSellBtns, RelativeLayout rlBuyBtns, LinearLayout.LayoutParams sellLayoutParams, LinearLayout.LayoutParams buyLayoutParams)
        {
            if ((buyButton.Visibility == ViewStates.Visible || boxflagsSellBtn.Visibility == ViewStates.Visible) && ((sellButton.Visibility == ViewStates.Gone && boxflagsBuyBtn.Visibility == ViewStates.Gone)))
            {
                rlBuyBtns.Visibility = ViewStates.Gone;
            }
            if ((sellButton.Visibility == ViewStates.Visible || boxflagsBuyBtn.Visibility == ViewStates.Visible) && ((buyButton.Visibility == ViewStates.Gone && boxflagsSellBtn.Visibility == ViewStates.Gone)))
            {
                rlSellBtns.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Mode 0 uses the buy-availability text and any other mode uses the sell text.
        /// </summary>
        void OnBoxFlagBtnClick(object sender, EventArgs e, int mode)
        {
            string msg = mode == 0
                ? Common.GetStringResource(activityInstance, Resource.String.webAvailableToBuy)
                : Common.GetStringResource(activityInstance, Resource.String.webAvailableToSell);
            Common.ShowCustomBoxFlagToast(activityInstance,msg);
        }

        /// <summary>
        /// A spinner replaces the heart while the favourite is toggled. The delivery method is
        /// written onto the NewBox, which is also the entry in items. It defaults to Delivery and
        /// switches to Collection when sale is allowed but not on the web, or when OutOfStock is 1.
        /// </summary>
        async void OnSaveForLaterClick(object sender, EventArgs e, SearchResultRecyclerViewAdapterViewHolder viewHolder, NewBox tempItem)
        {
            viewHolder.ProgressBar.Visibility = ViewStates.Visible;
            viewHolder.ImgHeart.Visibility = ViewStates.Gone;
            try
            {
                tempItem.DeliveryMethodId = (int)EnumDeliveryMethod.Delivery;

                if (tempItem.BoxSaleAllowed && !tempItem.BoxWebSaleAllowed)
                {
                    tempItem.DeliveryMethodId = (int)EnumDeliveryMethod.Collection;
                }

                if (tempItem.OutOfStock == 1)
                {
                    tempItem.DeliveryMethodId = (int)EnumDeliveryMethod.Collection;
                }

                // The favourites call runs off the UI thread, and view changes are posted back
                // with RunOnUiThread. Result 1 means added (filled heart), 0 removed, 2 no
                // connectivity, 4 list limit reached. Any result, known or not, ends by refreshing
                // the activity menu and view and restoring the heart.
                await Task.Run(async () =>
                {
                    int result = await FavouritesHelper.AddOrDeleteFavouritesAsync(activityInstance, viewHolder.BoxId, tempItem);

                    activityInstance?.RunOnUiThread(() =>
                    {
                        if (result == 1)
                        {
                            viewHolder.ImgHeart.SetImageResource(Resource.Drawable.ic_favorites_round_filled);
                            Common.ShowToast(activityInstance, Common.GetStringResource(activityInstance, Resource.String.wishListItemAddedToast), ToastLength.Short);
                        }
                        else if (result == 0)
                        {
                            viewHolder.ImgHeart.SetImageResource(Resource.Drawable.ic_favorites_round);
                            Common.ShowToast(activityInstance, Common.GetStringResource(activityInstance, Resource.String.wishListItemRemoveToast), ToastLength.Short);
                        }
                        else if (result == 2)
                        {
                            Common.ShowToast(activityInstance, Common.GetStringResource(activityInstance, Resource.String.internetAppErrorNoConnectivity), ToastLength.Short);
                        }
                        else if (result == 4)
                        {
                            Common.ShowToast(activityInstance, Common.GetStringResource(activityInstance, Resource.String.wishListItemMaxLimitToast), ToastLength.Short);
                        }
                        activityInstance.InvalidateOptionsMenu();
                        activityInstance.UpdateView();
                        viewHolder.ProgressBar.Visibility = ViewStates.Gone;
                        viewHolder.ImgHeart.Visibility = ViewStates.Visible;
                    });
                });
            }
            catch (Exception)
            {
                // If the favourites work throws, the spinner is hidden and the heart comes back
                // without a toast.
                viewHolder.ProgressBar.Visibility = ViewStates.Gone;
                viewHolder.ImgHeart.Visibility = ViewStates.Visible;
            }
        }
    }
}
