/*
 * Drives a RecyclerView of basket rows: an optional header row, one row per basket item, and a
 * footer row that shows the cash and voucher totals. FeedData appends items (after a header
 * sentinel when the box flag is set), stores the totals and notifies the view. ItemCount adds one
 * for the footer, and GetItemViewType picks the row kind by position. OnBindViewHolder fills each
 * row and attaches its click and editor handlers once per holder. Those handlers read the holder's
 * current BoxId and BQuantity when they fire, hand the work to the fragment, and share one
 * progress dialog.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Commons;
using IxtaLia.Helpers.Models;
using GarvaNo.Data;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// Adapter for the basket list; the footer row is never stored in the item list and is always
    /// the last position.
    /// </summary>
    public class LanraniaBasketAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The view type ids returned by GetItemViewType and switched on in OnCreateViewHolder.
        /// </summary>
        private static int TYPE_FOOTER = 1;
        private static int TYPE_ITEM = 2;
        private static int TYPE_HEADER = 3;
        /// <summary>
        /// Holds a sentinel item with BoxId "HEADER" at index 0 when the box flag is present,
        /// followed by the real basket items in feed order.
        /// </summary>
        private readonly List<BasketItem> lanraNiaBasketItems;
        private Activity activity;
        private BasketData lanraNiaBasketData;
        /// <summary>
        /// Reset to 0 on each FeedData call and not changed anywhere else in this class.
        /// </summary>
        public decimal localTotalItemDeliveryCharge;
        /// <summary>
        /// Shown in the footer row; replaced on every FeedData call.
        /// </summary>
        private decimal cashTotalAmount, voucherTotalAmount;
        private bool isLocalBasket;
        /// <summary>
        /// Created lazily by InitializeProgressDialog and then reused, so the quantity editor, the
        /// plus and minus buttons and the delete icon of every row show and dismiss this same
        /// instance.
        /// </summary>
        private ProgressDialog progressDialog;
        /// <summary>
        /// Rebuilt on every InitializeBoxFlagRemoveAllDialog call, replacing any earlier instance.
        /// </summary>
        private ProgressDialog progressBoxflagRemoveAllDialog;
        private string currencySymbol;
        private LanraniaFragment lanraNiaFragment;
        /// <summary>
        /// Set by FeedData; makes position 0 a header row both for choosing the view type and for
        /// binding.
        /// </summary>
        private bool _boxflagPressent = false;


        /// <summary>
        /// The currency symbol is read once here, so a later change in the application's currency
        /// is not picked up by this adapter.
        /// </summary>
        public LanraniaBasketAdapter(Activity activityContext, LanraniaFragment lanraNiaFrag)
        {
            lanraNiaBasketItems = new List<BasketItem>();
            currencySymbol = IxtaLialication.Current.CurrencySymbol;
            activity = activityContext;
            lanraNiaFragment = lanraNiaFrag;
        }

        /// <summary>
        /// With the flag set and 3 items fed, the list holds 4 entries, so position 0 is the
        /// header, 1 to 3 are items and 4 is the footer. Without the flag, positions 0 to 2 are
        /// items and 3 is the footer.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == lanraNiaBasketItems.Count)
                return TYPE_FOOTER;
            else if (_boxflagPressent && lanraNiaBasketItems[position].BoxId == "HEADER")
                return TYPE_HEADER;
            return TYPE_ITEM;
        }

        /// <summary>
        /// GetItemViewType yields only these three constants, so the final null return is not
        /// reached for this adapter's own types.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == TYPE_HEADER)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.itemnotavailableforsell_layout, parent, false);
                return new LanraNiaItemsNotAvailbaleViewHolder(v);
            }
            if (viewType == TYPE_ITEM)
            {
                View v = LayoutInflater.From(parent.Context)
                    .Inflate(Resource.Layout.lanrania_basket_item, parent, false);
                return new LanraNiaBasketViewHolder(v);
            }
            if (viewType == TYPE_FOOTER)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.basket_footer, parent, false);
                return new FooterViewLanraNiaHolder(v);
            }

            return null;
        }

        /// <summary>
        /// Creates the shared dialog only on first use. It cannot be cancelled by the user, so each
        /// caller dismisses or hides it itself.
        /// </summary>
        private void InitializeProgressDialog()
        {
            if (progressDialog == null)
            {
                progressDialog = new ProgressDialog(activity);
                progressDialog.Indeterminate = true;
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.SetMessage(Helpers.Common.GetStringResource(activity, Resource.String.loading_res));
                progressDialog.SetCancelable(false);
            }
        }

        /// <summary>
        /// Builds a fresh spinner dialog for the remove-all confirmation each time it is called.
        /// </summary>
        private void InitializeBoxFlagRemoveAllDialog()
        {
            progressBoxflagRemoveAllDialog = new ProgressDialog(activity);
            progressBoxflagRemoveAllDialog.Indeterminate = true;
            progressBoxflagRemoveAllDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressBoxflagRemoveAllDialog.SetMessage(Helpers.Common.GetStringResource(activity, Resource.String.loading_res));
            progressBoxflagRemoveAllDialog.SetCancelable(false);
        }

        /// <summary>
        /// Ids are positions, so a row's id changes whenever rows before it are added or removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Empties the list so the next FeedData replaces the contents instead of appending to
        /// them.
        /// </summary>
        public void ClearData()
        {
            lanraNiaBasketItems.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Appends to the existing list without clearing it. The header sentinel is added before
        /// the items, so it lands at index 0 only when the list was empty beforehand.
        /// </summary>
        public void FeedData(IEnumerable<BasketItem> lanraNiaBsktItems, decimal getCashTotalAmount, decimal getVoucherTotalAmount, bool isBoxFlagPresent = false)
        {
            _boxflagPressent = isBoxFlagPresent;
            if (isBoxFlagPresent)
            {
                BasketItem headerItem = new BasketItem();
                headerItem.BoxId = "HEADER";
                lanraNiaBasketItems.Add(headerItem);
            }
            foreach (var item in lanraNiaBsktItems)
            {
                lanraNiaBasketItems.Add(item);
            }

            cashTotalAmount = getCashTotalAmount;
            voucherTotalAmount = getVoucherTotalAmount;
            localTotalItemDeliveryCharge = 0;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// An empty basket still yields 1, which is the footer row alone.
        /// </summary>
        public override int ItemCount { get { return lanraNiaBasketItems.Count() + 1; } }

        /// <summary>
        /// Three branches: the header at position 0 when the box flag is set, the footer at the
        /// position equal to the list count, and an item row for any other position.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) {
            if (_boxflagPressent && position == 0)
            {
                if (holder is LanraNiaItemsNotAvailbaleViewHolder vh)
                {
                    // Click handlers are attached only when none exist, so a recycled header view
                    // does not stack duplicate handlers.
                    if (!vh.RemoveAllTxt.HasOnClickListeners)
                        vh.RemoveAllTxt.Click += (sender, e) =>
                        {
                            showDeleteAllBoxflagAlertDialog(activity);
                        };
                    if (!vh.SflTxt.HasOnClickListeners)
                        vh.SflTxt.Click += async (sender, e) => await lanraNiaFragment.AddBoxflagItemsToSfl();
                }
            }
            else if (position == lanraNiaBasketItems.Count)
            {
                if (holder is FooterViewLanraNiaHolder viewHolder)
                {
                    // The text is cleared first, then the formatted total is set as a normal
                    // buffer.
                    viewHolder.txtViewCashTotal.Text = string.Empty;
                    viewHolder.txtViewCashTotal.SetText(cashTotalAmount.AsString(), TextView.BufferType.Normal);
                    viewHolder.txtViewVoucherTotal.Text = string.Empty;
                    viewHolder.txtViewVoucherTotal.SetText(voucherTotalAmount.AsString(), TextView.BufferType.Normal);
                }
            }
            else
            {
                // Item branch: writes the bound item and its quantity into the holder so that the
                // handlers attached below act on whatever the row currently shows.
                var vh = holder as LanraNiaBasketViewHolder;
                var item = lanraNiaBasketItems[position];
                vh.basketVhItem = item;
                vh.ImgHeart.Visibility = IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled ? ViewStates.Visible : ViewStates.Gone ;

                vh.llMainLayout.Visibility = ViewStates.Visible;
                vh.BoxId = item.BoxId;
                vh.BoxName.Text = item.BoxName;
                vh.BoxId = item.BoxId;
                // The super category name is wrapped in bold HTML, and the category name follows a
                // slash as plain text.
                vh.BoxCatSuperCat.SetText(Android.Text.Html.FromHtml("<b>" + item.SuperCatFriendlyName + "</b> / " + item.CategoryFriendlyName), TextView.BufferType.Normal);
                vh.BoxQuantity.Text = item.Quantity.ToString();
                if (item.BoxId == "5026555258043")
                {
                    Console.WriteLine("afdv");
                }
                vh.BoxCashPrice.SetText(item.CashPrice.AsString(), TextView.BufferType.Normal);
                vh.BoxVoucherPrice.SetText(item.ExchangePrice.AsString(), TextView.BufferType.Normal);
                vh.BQuantity = item.Quantity;
                vh.BoxQuantity.ClearFocus();
                // A quantity of exactly "1" shows the delete icon in place of the minus control,
                // so decreasing that row goes through the delete confirmation instead of sending
                // quantity 0.
                if (vh.BoxQuantity.Text == "1")
                {
                    vh.BoxImgDelete.Visibility = ViewStates.Visible;
                    vh.tvDeleteQuantity.Visibility = ViewStates.Gone;
                }
                else
                {
                    vh.BoxImgDelete.Visibility = ViewStates.Gone;
                    vh.tvDeleteQuantity.Visibility = ViewStates.Visible;
                }

                // Uses the static image host only when it is enabled, at least one image name list
                // is present and the image is not internal; every other case falls back to the
                // item's medium image URL.
                Uri uri;
                if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && (item.ImageNames != null || item.mediumImageNames != null) && !item.IsImageTypeInternal)
                    uri = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(item));
                else
                    uri = new Uri(item.ImageUrls.MediumImageURL);
                // HttpRequestUrl keeps the scheme, host, port, path and query in escaped form and
                // drops any user info and fragment.
                string url = uri.GetComponents(UriComponents.HttpRequestUrl, UriFormat.UriEscaped);

                ImageLoadHelper.GetInstance().ImageLoad(url, Resource.Drawable.broken_image_large, Resource.Drawable.broken_image_large, vh.BoxImage, 2);

                // The "not buyable" check wins over the "not web buyable" check. Neither one shows
                // the sell button unless the box flags setting is on.
                if (!item.BoxBuyAllowed && IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled)
                {
                    vh.rlSellBtns.Visibility = ViewStates.Visible;
                    vh.boxflagsSellBtn.Text = Common.GetStringResource(activity, Resource.String.lanrania_btn_res);
                }
                else if (!item.BoxWebBuyAllowed && IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled)
                {
                    vh.rlSellBtns.Visibility = ViewStates.Visible;
                    vh.boxflagsSellBtn.Text = Common.GetStringResource(activity, Resource.String.Boxflags_exlude_btn_cart_page_res);
                }
                else
                {
                    vh.rlSellBtns.Visibility = ViewStates.Gone;
                }

                // Serializes only BoxId and the shown name into a Product and passes it as the
                // "BoxData" extra. It reads the holder at click time, so a recycled row opens the
                // item it currently shows.
                if (!vh.BoxName.HasOnClickListeners)
                {
                    vh.BoxName.Click += (sender, e) =>
                    {
                        string serializedObject = JsonConvert.SerializeObject(new Product
                        {
                            BoxId = vh.BoxId,
                            BoxName = vh.BoxName.Text
                        });
                        Intent openProduct = new Intent(activity, typeof(ProductInfoActivity));
                        openProduct.PutExtra("BoxData", serializedObject);
                        activity.StartActivity(openProduct);
                    };
                }
                // Same navigation as tapping the name, attached once to the image view.
                if (!vh.BoxImage.HasOnClickListeners)
                {
                    vh.BoxImage.Click += (sender, e) =>
                    {
                        string serializedObject = JsonConvert.SerializeObject(new Product
                        {
                            BoxId = vh.BoxId,
                            BoxName = vh.BoxName.Text
                        });
                        Intent openProduct = new Intent(activity, typeof(ProductInfoActivity));
                        openProduct.PutExtra("BoxData", serializedObject);

                        activity.StartActivity(openProduct);
                    };
                }

                // This handler is added only once per holder, so a recycled row carries one and a
                // Done or Enter press sends one update.
                if (!vh.QuantityEditorActionAttached)
                {
                vh.QuantityEditorActionAttached = true;
                vh.BoxQuantity.EditorAction += async (sender, e) =>
                {
                    // Leaving Handled false lets the default IME processing continue after this
                    // handler runs.
                    e.Handled = false;
                    // Reacts to the Done action or to a hardware Enter key; other editor actions
                    // do nothing here.
                    if (e.ActionId == ImeAction.Done || (e.Event != null && e.Event.KeyCode == Keycode.Enter))
                    {
                        InitializeProgressDialog();
                        activity.RunOnUiThread(() => { progressDialog.Show(); });
                        string strItemBoxId = vh.BoxId;
                        if (!string.IsNullOrEmpty(vh.BoxQuantity.Text))
                        {
                            try
                            {
                                // The text is parsed as a 16-bit integer and sent with action code
                                // 2, whereas the plus and minus buttons send 1 and 0.
                                await lanraNiaFragment.UpdateData(strItemBoxId, Convert.ToInt16(vh.BoxQuantity.Text), vh.BoxQuantity, vh.BQuantity, vh, 2);
                            }
                            catch (OverflowException)
                            {
                                vh.BoxQuantity.Text = vh.BQuantity.ToString();
                            }
                        }
                        else
                            await lanraNiaFragment.UpdateData(strItemBoxId, 0, vh.BoxQuantity, vh.BQuantity, vh, 2);

                        HideKeyboard(vh.BoxQuantity);
                        vh.BoxQuantity.ClearFocus();
                        // Dismisses only if the dialog is still showing, since another row's
                        // handler may already have closed the shared dialog.
                        if (progressDialog != null && progressDialog.IsShowing)
                        {
                            activity.RunOnUiThread(() =>
                            {
                                progressDialog.Dismiss();
                            });
                        }
                    }
                };
                }
                // showDeleteAlertDialog returns as soon as the alert is shown, so the progress
                // dialog is hidden right away and does not wait for the user's choice.
                if (!vh.BoxImgDelete.HasOnClickListeners)
                {
                    vh.BoxImgDelete.Click += (sender, e) =>
                    {
                        string strBoxId = vh.BoxId;
                        InitializeProgressDialog();
                        progressDialog.Show();
                        showDeleteAlertDialog(strBoxId, activity);
                        progressDialog.Hide();
                    };
                }
                vh.BoxQuantity.ClearFocus();
                // Reads BoxId back from the list entry so the heart lookup below matches the bound
                // item.
                vh.BoxId = lanraNiaBasketItems[position].BoxId;
                // The heart is filled when any saved-for-later entry has the same BoxId, ignoring
                // case; it is outlined when there is no match or no list.
                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                {
                    vh.ImgHeart.Visibility = ViewStates.Visible;
                    if (IxtaLialication.Current.GlobalSaveForLaterItems != null)
                    {
                        var saveForLaterItem = IxtaLialication.Current.GlobalSaveForLaterItems.FirstOrDefault(saveForLaterItem => saveForLaterItem.BoxId.Equals(vh.BoxId, StringComparison.InvariantCultureIgnoreCase));
                        if (saveForLaterItem != null && saveForLaterItem.BoxId.Equals(vh.BoxId, StringComparison.InvariantCultureIgnoreCase))
                            vh.ImgHeart.SetImageResource(Resource.Drawable.heart_filled_icon_16px);
                        else
                            vh.ImgHeart.SetImageResource(Resource.Drawable.heart_outline_icon_16px);
                    }
                    else
                        vh.ImgHeart.SetImageResource(Resource.Drawable.heart_outline_icon_16px);

                    // The holder is stored in the Tag and read back inside the click handler.
                    vh.saveforlaterLayout.Tag = holder;
                    if (!vh.saveforlaterLayout.HasOnClickListeners)
                    {
                        vh.saveforlaterLayout.Click += async (object sender, EventArgs e) => {
                            // The layout is disabled until the result has been handled, which
                            // blocks repeat taps while a request is in flight.
                            vh.saveforlaterLayout.Enabled = false;
                            vh = (LanraNiaBasketViewHolder)vh.saveforlaterLayout.Tag;
                            if (Helpers.Common.IsConnectedToInternetConnectiveManager())
                            {
                                try
                                {
                                    vh.progressBar.Visibility = ViewStates.Visible;
                                    vh.ImgHeart.Visibility = ViewStates.Gone;
                                    // Chooses the delivery method before saving:
                                    // Collect_from_Store by default, and EPOS_Terminal when the
                                    // box is sale-allowed but not web-sale-allowed or when
                                    // OutOfStock equals 1.
                                    await Task.Run(async () =>
                                    {
                                        vh.basketVhItem.DeliveryMethodId = (int)DeliveryMethodEnum.Collect_from_Store;
                                        if (vh.basketVhItem.BoxSaleAllowed && !vh.basketVhItem.BoxWebSaleAllowed)
                                            vh.basketVhItem.DeliveryMethodId = (int)DeliveryMethodEnum.EPOS_Terminal;
                                        if (vh.basketVhItem.OutOfStock == 1)
                                            vh.basketVhItem.DeliveryMethodId = (int)DeliveryMethodEnum.EPOS_Terminal;

                                        var result = await FavouritesHelper.AddOrDeleteFavouritesAsync(activity, vh.BoxId, vh.basketVhItem);
                                        if (activity != null)
                                        {
                                            // Task.Run leaves the UI thread, so every view change
                                            // and toast for the result is marshalled back through
                                            // RunOnUiThread.
                                            activity.RunOnUiThread(async () =>
                                            {
                                                // Result 1 refreshes the fragment's list and shows
                                                // the "added" message. Result 0 resets the heart to
                                                // outline, refreshes and shows the "deleted"
                                                // message. Results 2 and 4 show only their toasts,
                                                // and any other value just restores the controls.
                                                if (result == 1)
                                                {
                                                    await lanraNiaFragment.refreshSaveForLaterData(vh.BoxId, result);                                                    
                                                    Helpers.Common.ShowToastNew(activity, Helpers.Common.GetStringResource(activity, Resource.String.save_for_later_item_added_msg), ToastLength.Short);
                                                }
                                                else if (result == 0)
                                                {
                                                    vh.ImgHeart.SetImageResource(Resource.Drawable.heart_outline_icon_16px);
                                                    await lanraNiaFragment.refreshSaveForLaterData(vh.BoxId, result);
                                                    Helpers.Common.ShowToastNew(activity, Helpers.Common.GetStringResource(activity, Resource.String.saveforlater_item_deleted_msg), ToastLength.Short);
                                                }
                                                else if (result == 2)
                                                {
                                                    Helpers.Common.ShowToastNew(activity, Helpers.Common.GetStringResource(activity, Resource.String.save_for_later_out_of_stock_toast_message), ToastLength.Short);
                                                }
                                                else if (result == 4)
                                                {
                                                    Helpers.Common.ShowToast(activity, Helpers.Common.GetStringResource(activity, Resource.String.AVAILABLE_TIMSLOTS_LOGIN_COMMON_MSG), ToastLength.Short);
                                                }
                                                vh.ImgHeart.Visibility = ViewStates.Visible;
                                                vh.saveforlaterLayout.Enabled = true;
                                            });
                                        }
                                    });

                                    // The UI callback is only posted, not awaited, so this can run
                                    // before the heart is shown again and the layout is
                                    // re-enabled.
                                    vh.progressBar.Visibility = ViewStates.Gone;
                                }
                                catch (Exception ex)
                                {
                                    Crashes.TrackError(ex);
                                    vh.progressBar.Visibility = ViewStates.Gone;
                                    vh.ImgHeart.Visibility = ViewStates.Visible;
                                    vh.saveforlaterLayout.Enabled = true;
                                }
                            }
                            else
                            {
                                // With no connection, no request is made; the toast uses the same
                                // string resource as result 2.
                                Helpers.Common.ShowToastNew(activity, Helpers.Common.GetStringResource(activity, Resource.String.save_for_later_out_of_stock_toast_message), ToastLength.Short);
                                vh.saveforlaterLayout.Enabled = true;
                            }
                        };
                    }
                }
                else
                {
                    vh.ImgHeart.Visibility = ViewStates.Gone;
                }
                // Minus and plus start addDeleteQuantityAsync with action 0 or 1 and the holder's
                // last bound quantity; the returned task is not awaited.
                if (!vh.tvDeleteQuantity.HasOnClickListeners)
                {
                    vh.tvDeleteQuantity.Click += (sender, e) =>
                    {
                        addDeleteQuantityAsync(vh, 0, vh.BQuantity);

                    };
                }
                if (!vh.tvAddQuantity.HasOnClickListeners)
                {
                    vh.tvAddQuantity.Click += (sender, e) =>
                    {
                        addDeleteQuantityAsync(vh, 1, vh.BQuantity);
                    };
                }
            }
        }

        /// <summary>
        /// Action 1 adds one and any other action subtracts one: a bound quantity of 3 becomes 4
        /// with plus and 2 with minus. The shared progress dialog is shown only if it is not
        /// already visible.
        /// </summary>
        public async Task addDeleteQuantityAsync(LanraNiaBasketViewHolder vh, int getAction, int getPreviousQuantity)
        {
            int quantity = 0;
            if (getAction == 1)
            {
                quantity = getPreviousQuantity + 1;
            }
            else
            {
                quantity = getPreviousQuantity - 1;
            }
            InitializeProgressDialog();
            activity.RunOnUiThread(() => {
                if (!progressDialog.IsShowing)
                {
                    progressDialog.Show();
                }
                });
            string strBoxId = vh.BoxId;
            // An empty quantity box sends 0 in place of the computed value, passing the quantity
            // the caller supplied as the previous one.
            if (!string.IsNullOrEmpty(vh.BoxQuantity.Text))
            {
                await lanraNiaFragment.UpdateData(strBoxId, quantity, vh.BoxQuantity, vh.BQuantity, vh, getAction);
            }
            else
            {
                await lanraNiaFragment.UpdateData(strBoxId, 0, vh.BoxQuantity, getPreviousQuantity, vh, getAction);
            }
            HideKeyboard(vh.BoxQuantity);
            vh.BoxQuantity.ClearFocus();
            if (progressDialog != null && progressDialog.IsShowing)
            {
                activity.RunOnUiThread(() =>
                {
                    progressDialog.Dismiss();
                });
            }
        }

        /// <summary>
        /// The alert is built only while the activity is alive and is checked again just before
        /// Show. Cancel closes it without calling the fragment; OK awaits RemoveData for the given
        /// box.
        /// </summary>
        public void showDeleteAlertDialog(string boxId, Activity activity)
        {
            if (activity != null && !activity.IsFinishing) //if activiyt runing
            {
                AlertDialog.Builder alertbox = new AlertDialog.Builder(activity);
                alertbox.SetTitle(Helpers.Common.GetStringResource(activity, Resource.String.alert_dialog_res));
                alertbox.SetMessage(Helpers.Common.GetStringResource(activity, Resource.String.delete_message_res));
                alertbox.SetPositiveButton(Helpers.Common.GetStringResource(activity, Resource.String.ok_res), async (senderAlert, args) =>
                {
                    await lanraNiaFragment.RemoveData(boxId);
                });
                alertbox.SetNegativeButton(Helpers.Common.GetStringResource(activity, Resource.String.common_cancel_msg_text), (senderAlert, args) =>
                {
                });
                Dialog dialog = alertbox.Create();
                // display the alert dialog (if activty  runing)
                if (!dialog.IsShowing && activity != null && !activity.IsFinishing)
                {
                    dialog.Show();
                }
            }
        }

        /// <summary>
        /// The soft keyboard is hidden using the window token of the given view, so the view must
        /// be attached to a window.
        /// </summary>
        public void HideKeyboard(View pView)
        {
            (activity.GetSystemService(Context.InputMethodService) as InputMethodManager).HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Unlike showDeleteAlertDialog, this does not check whether the activity is finishing. OK
        /// shows a new progress dialog, awaits RemoveBoxflagItems and then hides that dialog.
        /// </summary>
        public void showDeleteAllBoxflagAlertDialog(Context context)
        {
            AlertDialog.Builder alertbox = new AlertDialog.Builder(context);
            alertbox.SetTitle(Helpers.Common.GetStringResource(context, Resource.String.alert_dialog_res));
            alertbox.SetMessage(Helpers.Common.GetStringResource(context, Resource.String.delete_message_res));
            alertbox.SetPositiveButton(Helpers.Common.GetStringResource(context, Resource.String.ok_res), async (senderAlert, args) =>
            {
                InitializeBoxFlagRemoveAllDialog();
                progressBoxflagRemoveAllDialog.Show();
                await lanraNiaFragment.RemoveBoxflagItems();
                progressBoxflagRemoveAllDialog.Hide();
            });
            alertbox.SetNegativeButton(Helpers.Common.GetStringResource(context, Resource.String.common_cancel_msg_text), (senderAlert, args) =>
            {
            });
            Dialog dialog = alertbox.Create();
            dialog.Show();
        }
    }

    /// <summary>
    /// Caches a row's views together with the per-row state (BoxId, BQuantity, basketVhItem) that
    /// the adapter's handlers read when they fire.
    /// </summary>
    public class LanraNiaBasketViewHolder : RecyclerView.ViewHolder
    {
        public string BoxId { get; set; }

        public int BQuantity { get; set; }
        /// <summary>
        /// EditorAction is not reported by HasOnClickListeners, so this flag is what keeps the
        /// editor handler from being attached again when the holder is rebound.
        /// </summary>
        public bool QuantityEditorActionAttached { get; set; }
        public TextView BoxName { get; set; }

        public TextView BoxCatSuperCat { get; set; }

        public EditText BoxQuantity { get; set; }
        public TextView BoxCashPrice { get; set; }
        public TextView BoxVoucherPrice { get; set; }
        public ImageView BoxImage { get; set; }

        public ImageView BoxImgDelete { get; set; }

        public ImageView ImgHeart { get; set; }

        public RelativeLayout saveforlaterLayout { get; set; }

        public ProgressBar progressBar { get; set; }

        public LinearLayout llMainLayout { get; set; }
        public BasketItem basketVhItem { get; set; }
        public RelativeLayout rlSellBtns { get; set; }
        public Button boxflagsSellBtn { get; set; }


        public TextView tvDeleteQuantity { get; set; }
        public TextView tvAddQuantity { get; set; }
        /// <summary>
        /// Looks up every child view once, so binding reuses the same view references each time the
        /// holder is recycled.
        /// </summary>
        public LanraNiaBasketViewHolder(View itemView) : base(itemView)
        {
            BoxName = itemView.FindViewById<TextView>(Resource.Id.item_boxname_textview);
            BoxCatSuperCat = itemView.FindViewById<TextView>(Resource.Id.item_boxsupercat_textview);
            BoxQuantity = itemView.FindViewById<EditText>(Resource.Id.box_quantity_textview);
            BoxImage = itemView.FindViewById<ImageView>(Resource.Id.boximgview);
            BoxCashPrice = itemView.FindViewById<TextView>(Resource.Id.itembox_textview);
            BoxVoucherPrice = itemView.FindViewById<TextView>(Resource.Id.itemboxvoucher_textview);
            BoxImgDelete = itemView.FindViewById<ImageView>(Resource.Id.boximgdelete_view);
            ImgHeart = itemView.FindViewById<ImageView>(Resource.Id.imgHeart1);
            saveforlaterLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.saveforlaterlayout);
            progressBar = itemView.FindViewById<ProgressBar>(Resource.Id.pBarSaveforlater);
            llMainLayout = itemView.FindViewById<LinearLayout>(Resource.Id.ll_mainlayout);
            rlSellBtns = itemView.FindViewById<RelativeLayout>(Resource.Id.rl_sellbtns);
            boxflagsSellBtn = itemView.FindViewById<Button>(Resource.Id.boxflags_sellbtn);
            tvDeleteQuantity = itemView.FindViewById<TextView>(Resource.Id.deletequantity);
            tvAddQuantity = itemView.FindViewById<TextView>(Resource.Id.addquantity);
        }
    }
}
