/*
 * Binds one click-and-collect store's basket into a RecyclerView: section-title rows, product rows
 * with collection stock status, and a final footer with the store's address, distance and weekly
 * opening hours. storeItems drives the list, with special BoxName and BoxId values marking the
 * footer and the section titles. While product rows are bound, OnBindViewHolder compares each
 * line's quantity with the store's collection stock and the global basket in
 * IxtaLialication.Current.CheckoutData. From that it fills the public lists
 * ListItemsCollectionChangeMethodId, ListItemsDeliveryChangeMethodId, boxIds and
 * DictItemsTobeDeleted, which the owning screen reads. Per-position and per-holder state keeps
 * recycled view holders from adding the same entries or click handlers twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Preferences;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Models;
using RalriLin.EntitiesV1.Stores;

namespace IxtaLia.Adapters.Checkout
{
    /// <summary>
    /// Adapter for the basket lines of one store. It uses two view types: the footer layout for the
    /// row whose BoxName is "FOOTER", and the item layout for every other row, section titles
    /// included.
    /// </summary>
    internal class ClicknCollectBasketStoreDetailsAdapter: RecyclerView.Adapter
    {
        /// <summary>
        /// Rows in display order. BoxId "-2" and "-1" mark section-title rows, and BoxName "FOOTER"
        /// marks the store-details footer row.
        /// </summary>
        private List<BasketItem> storeItems;
        private readonly Android.App.Activity activity;
        private RalriLin.Messages.Stores.StoreDetailsData storeDetails;
        /// <summary>
        /// Collection stock per box at this store, matched on BoxId. It may be null, in which case
        /// every product row is treated as having no collection stock.
        /// </summary>
        private List<CollectionStock> collectionBoxList;
        /// <summary>
        /// BoxIds of rows whose delivery method is Delivery or Void and whose checkbox is shown.
        /// The first bind adds a BoxId only if it is not already present, and the checkbox handler
        /// adds or removes it.
        /// </summary>
        public List<string> boxIds;
        public Dictionary<string, BasketItem> DictItemsChangeMethodId;
        /// <summary>
        /// BoxId mapped to the DeliveryMethodId of basket lines that can be neither collected nor
        /// delivered. It stays null until the first such row is bound.
        /// </summary>
        public Dictionary<string, int> DictItemsTobeDeleted;
        /// <summary>
        /// Delivery-method changes worked out from product rows, based on their collection stock
        /// and web stock. A row may contribute one or two entries.
        /// </summary>
        public List<BasketItem> ListItemsCollectionChangeMethodId;
        /// <summary>
        /// Delivery-method changes for rows already on Delivery or Void, rebuilt by the checkbox
        /// handler as the user ticks or unticks the row.
        /// </summary>
        public List<BasketItem> ListItemsDeliveryChangeMethodId;
        /// <summary>
        /// Positions whose row has already recorded its change entries. It is kept on the adapter
        /// rather than the holder, so a recycled holder bound again to the same position does not
        /// add the entries twice.
        /// </summary>
        private readonly HashSet<int> entryMadePositions = new HashSet<int>();
        /// <summary>
        /// The Click handler currently attached to each holder's checkbox, so the next bind can
        /// detach it before attaching a new one.
        /// </summary>
        private readonly Dictionary<StoreDetailsViewHolder, EventHandler> selectClickHandlers = new Dictionary<StoreDetailsViewHolder, EventHandler>();


        /// <summary>
        /// Only boxIds and the two change lists are created here. DictItemsChangeMethodId and
        /// DictItemsTobeDeleted start as null.
        /// </summary>
        public ClicknCollectBasketStoreDetailsAdapter(Android.App.Activity activity, List<BasketItem> storeItems, RalriLin.Messages.Stores.StoreDetailsData storeDetails, List<CollectionStock> collectionBoxList)
        {
            this.storeItems = storeItems;
            this.activity = activity;
            this.storeDetails = storeDetails;
            this.collectionBoxList = collectionBoxList;
            boxIds = new List<string>();
            ListItemsCollectionChangeMethodId = new List<BasketItem>();
            ListItemsDeliveryChangeMethodId = new List<BasketItem>();
        }

        /// <summary>
        /// Counts every row in storeItems, including section titles and the footer, so the footer
        /// must be an entry in the list itself.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return storeItems.Count();
            }
        }

        /// <summary>
        /// View-type ids shared by GetItemViewType and OnCreateViewHolder. TYPE_HEADER, value 1, is
        /// used for section titles and product rows alike, and TYPE_FOOTER, value 2, only for the
        /// "FOOTER" row.
        /// </summary>
        private static  int TYPE_HEADER = 1;
        private static  int TYPE_FOOTER = 2;

        /// <summary>
        /// Only an exact BoxName of "FOOTER" selects the footer type, and every other row gets
        /// TYPE_HEADER.
        /// </summary>
        public override int GetItemViewType (int position)
        {
            if (storeItems[position].BoxName == "FOOTER")
            {
                return TYPE_FOOTER;
            }
            else
            {
                return TYPE_HEADER;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (storeItems[position].BoxName != "FOOTER")
            {
                // The cast relies on GetItemViewType having produced TYPE_HEADER for this
                // position, so the holder was created as a StoreDetailsViewHolder.
                StoreDetailsViewHolder storeViewHolder = holder as StoreDetailsViewHolder;

                // Section-title rows show only tvHeader and return early. "-2" hides the shadow
                // view and "-1" shows it, and each uses its own string resource.
                if (storeItems != null && storeItems[position].BoxId == "-2")
                {
                    storeViewHolder.tvHeader.Visibility = ViewStates.Visible;
                    storeViewHolder.llMainLayout.Visibility = ViewStates.Gone;
                    storeViewHolder.chkItemSelect.Visibility = ViewStates.Gone;
                    storeViewHolder.viewShadowLayout.Visibility = ViewStates.Gone;
                    storeViewHolder.tvHeader.SetText(Helpers.Common.GetStringResource(activity, Resource.String.m82143_c52245), TextView.BufferType.Normal);

                    return;
                }
                else if (storeItems != null && storeItems[position].BoxId == "-1")
                {
                    storeViewHolder.tvHeader.Visibility = ViewStates.Visible;
                    storeViewHolder.viewShadowLayout.Visibility = ViewStates.Visible;
                    storeViewHolder.llMainLayout.Visibility = ViewStates.Gone;
                    storeViewHolder.chkItemSelect.Visibility = ViewStates.Gone;
                    storeViewHolder.tvHeader.SetText(Helpers.Common.GetStringResource(activity, Resource.String.m82143_c52244), TextView.BufferType.Normal);
                    return;
                }
                else
                {
                    // Product row from here on. Every view that a header row may have hidden is
                    // set back explicitly, because the holder may have been used for a header
                    // before.
                    storeViewHolder.tvHeader.Visibility = ViewStates.Gone;
                    storeViewHolder.viewShadowLayout.Visibility = ViewStates.Gone;
                    storeViewHolder.llMainLayout.Visibility = ViewStates.Visible;
                    // Restores entryMade from the adapter-level set, since a recycled holder
                    // carries the flag of whichever position it last showed.
                    storeViewHolder.entryMade = entryMadePositions.Contains(position);
                    // The balance and collection quantities are reset to 0 on each bind.
                    // balanceQuantity later chooses between the one-entry and two-entry paths, so
                    // a stale value from another row would record wrong quantities.
                    storeViewHolder.balanceQuantity = 0;
                    storeViewHolder.collectionQuantity = 0;

                    // Shows "quantity x name", for example Quantity 2 and BoxName "Mug" give "2 x
                    // Mug".
                    storeViewHolder.tvBoxName.Text = storeItems[position].Quantity + " x " + storeItems[position].BoxName;
                    if (storeItems[position].SuperCatFriendlyName != null)
                    {
                        // Bold dark super category, then " / " and the category, with "%20" turned
                        // into spaces. CategoryFriendlyName is dereferenced too, so it must be
                        // non-null whenever SuperCatFriendlyName is.
                        storeViewHolder.tvBoxCategory.SetText(Html.FromHtml("<b> <font color='#333333'>" + storeItems[position].SuperCatFriendlyName.Replace("%20", " ") + "</font> </b> / " + storeItems[position].CategoryFriendlyName.Replace("%20", " ")), TextView.BufferType.Normal);
                    }
                    
                    // The first stock record for this BoxId, or null when there is no record or no
                    // stock list.
                    CollectionStock storeStock = collectionBoxList?.Find(x => x.BoxId == storeItems[position].BoxId);
                    // Full collection cover shows the green availability text. For example
                    // Quantity 3 with CollectionQuantity 5 takes this branch, and no change
                    // entries are recorded for the row.
                    if (storeStock != null && storeStock.CollectionQuantity >=  storeItems[position].Quantity)
                    {
                        storeViewHolder.tvBoxAvailability.SetText(Helpers.Common.GetStringResource(activity, Resource.String.m68873_c52245), TextView.BufferType.Normal);
                        storeViewHolder.tvBoxAvailability.SetTextColor(Color.ParseColor("#3bb300"));

                    }
                    else
                    {
                        // The first line in the global basket with the same BoxId, whatever its
                        // delivery method. Both branches below read its delivery method, stock and
                        // sale flags.
                        BasketItem getItem = IxtaLialication.Current.CheckoutData.WeSellData.weSellBasketItems.Find(x => x.BoxId == storeItems[position].BoxId);

                        // Partial cover: the store has some stock but not enough. A record with
                        // zero stock, or no record at all, falls through to the no-stock branch
                        // below.
                        if (storeStock != null && storeStock.CollectionQuantity < storeItems[position].Quantity && storeStock.CollectionQuantity!= 0)
                        {
                            // The quantity that cannot be collected. For example Quantity 5 with
                            // CollectionQuantity 2 gives balanceQty 3.
                            int balanceQty = storeItems[position].Quantity - storeStock.CollectionQuantity;

                            // The "X" in the resource text becomes the collectable count. The
                            // second part is the balance and its resource text, with "*" added
                            // when the box cannot be sold on the web or web stock is below the
                            // balance.
                            string tempString = Helpers.Common.GetStringResource(activity, Resource.String.m78291_c52245).Replace("X", storeStock.CollectionQuantity + "");
                            string tempString1 = balanceQty + " " + Helpers.Common.GetStringResource(activity, Resource.String.m50666_c52245) + (!storeItems[position].BoxWebSaleAllowed || storeItems[position].EcomQuantityOnHand < balanceQty ? "*" : "");
                            SpannableString spannableString = new SpannableString(tempString + " " + tempString1);
                            // Colours red from the separating space to the end of the text: the
                            // start is tempString.Length, and the end tempString.Length + 1 +
                            // tempString1.Length equals the full length.
                            spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#e21117")), tempString.Length, tempString.Length + tempString1.Length + 1, SpanTypes.InclusiveExclusive);
                            storeViewHolder.tvBoxAvailability.SetText(spannableString, TextView.BufferType.Normal);
                            storeViewHolder.tvBoxAvailability.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;

                            // Kept on the holder because the Delivery/Void section and the
                            // checkbox handler below reuse the same split.
                            storeViewHolder.balanceQuantity = balanceQty;
                            storeViewHolder.collectionQuantity = storeStock.CollectionQuantity;

                            // This applies only to lines currently on click-and-collect. entryMade
                            // stops the same row from adding its entries again on a later bind.
                            if (getItem.DeliveryMethodId == (int)JalteNor_EcomDeliveryMethod.ClicknCollect && !storeViewHolder.entryMade)
                            {
                                // The same test as the "*" marker. If the balance cannot go by
                                // delivery, only the collectable part is recorded. For example
                                // with Quantity 5, stock 2 and EcomQuantityOnHand 1, the balance
                                // of 3 exceeds 1, so one ClicknCollect entry of 2 is added. With
                                // EcomQuantityOnHand 4 instead, a Delivery entry of 3 and a
                                // ClicknCollect entry of 2 are added.
                                if (!storeItems[position].BoxWebSaleAllowed || storeItems[position].EcomQuantityOnHand < balanceQty)
                                {
                                    ListItemsCollectionChangeMethodId.Add(new BasketItem()
                                    {
                                        BoxId = getItem.BoxId,
                                        Quantity = storeStock.CollectionQuantity,
                                        DeliveryMethodId = (int)JalteNor_EcomDeliveryMethod.ClicknCollect
                                    });
                                }
                                else
                                {
                                    ListItemsCollectionChangeMethodId.Add(new BasketItem()
                                    {
                                        BoxId = getItem.BoxId,
                                        Quantity = balanceQty,
                                        DeliveryMethodId = (int)JalteNor_EcomDeliveryMethod.Delivery
                                    });
                                        
                                    ListItemsCollectionChangeMethodId.Add(new BasketItem()
                                    {
                                        BoxId = getItem.BoxId,
                                        Quantity = storeStock.CollectionQuantity,
                                        DeliveryMethodId = (int)JalteNor_EcomDeliveryMethod.ClicknCollect
                                    });
                                }

                                storeViewHolder.entryMade = true;
                            }
                        }
                        else
                        {
                            // No collection stock. If the box can be sold and the web has stock,
                            // the row moves to Delivery. Otherwise it is marked with "*" and
                            // queued in DictItemsTobeDeleted.
                            if (getItem.BoxSaleAllowed && getItem.BoxWebSaleAllowed && getItem.EcomQuantityOnHand > 0)
                            {
                                storeViewHolder.tvBoxAvailability.SetText(Helpers.Common.GetStringResource(activity, Resource.String.m54394_c52245), TextView.BufferType.Normal);

                                // Web stock covers the basket quantity of the matched basket line,
                                // so the whole row can move to delivery.
                                if (getItem.EcomQuantityOnHand >= getItem.Quantity)
                                {
                                    if (!storeViewHolder.entryMade)
                                    {
                                        // Merges with any existing Delivery or Void line for the
                                        // same box. For example a row of 2 plus a Delivery line of
                                        // 1 records one Delivery entry of 3.
                                        int quantity = storeItems[position].Quantity;
                                        BasketItem item = IxtaLialication.Current.CheckoutData.WeSellData.weSellBasketItems.Find(x => x.BoxId == storeItems[position].BoxId && (x.DeliveryMethodId == (int)JalteNor_EcomDeliveryMethod.Delivery || x.DeliveryMethodId == (int)JalteNor_EcomDeliveryMethod.Void));
                                        if (item != null)
                                        {
                                            quantity += item.Quantity;
                                        }
                                        ListItemsCollectionChangeMethodId.Add(new BasketItem()
                                        { 
                                            BoxId = getItem.BoxId,
                                            Quantity = quantity,
                                            DeliveryMethodId = (int)JalteNor_EcomDeliveryMethod.Delivery 
                                        });

                                        storeViewHolder.entryMade = true;
                                    }
                                    
                                }
                                else
                                {
                                    // Web stock is short, so delivery is capped at what is on
                                    // hand. For example a basket Quantity of 4 with
                                    // EcomQuantityOnHand 3 records a Delivery entry of 3.
                                    if (!storeViewHolder.entryMade)
                                    {
                                        ListItemsCollectionChangeMethodId.Add(new BasketItem()
                                        {
                                            BoxId = getItem.BoxId,
                                            Quantity = getItem.EcomQuantityOnHand,
                                            DeliveryMethodId = (int)JalteNor_EcomDeliveryMethod.Delivery
                                        });

                                        storeViewHolder.entryMade = true;
                                    }
                                }
                            }
                            else
                            {
                                // The "*" suffix marks a box that cannot be delivered either.
                                storeViewHolder.tvBoxAvailability.SetText(Helpers.Common.GetStringResource(activity, Resource.String.m54394_c52245)+"*", TextView.BufferType.Normal);
                                // The map is created on first use. A BoxId already present keeps
                                // its first delivery method, so rebinding the row adds nothing
                                // new.
                                if (DictItemsTobeDeleted != null)
                                {
                                    if (!DictItemsTobeDeleted.ContainsKey(getItem.BoxId))
                                    {
                                        DictItemsTobeDeleted.Add(getItem.BoxId, getItem.DeliveryMethodId);
                                    }
                                }
                                else
                                {
                                    DictItemsTobeDeleted = new Dictionary<string, int>() { { getItem.BoxId, getItem.DeliveryMethodId } };
                                }
                            }
                            // Red applies to both outcomes of the no-stock branch, including the
                            // Delivery fallback text.
                            storeViewHolder.tvBoxAvailability.SetTextColor(Color.ParseColor("#e21117"));
                        }
                    }


                    // Rows already on Delivery or Void get a selection checkbox, and rows on any
                    // other method have it hidden.
                    if (storeItems[position].DeliveryMethodId == (int)JalteNor_EcomDeliveryMethod.Delivery || storeItems[position].DeliveryMethodId == (int)JalteNor_EcomDeliveryMethod.Void)
                    {
                        storeViewHolder.chkItemSelect.Visibility = ViewStates.Visible;
                        if (!boxIds.Contains(storeItems[position].BoxId))
                            boxIds.Add(storeItems[position].BoxId);

                        // entryMade is shared with the collection logic above, so a row that
                        // already recorded collection-side entries adds nothing here. A row that
                        // recorded nothing gets its default delivery-list entries once.
                        if (!storeViewHolder.entryMade)
                        {
                            // A non-zero balanceQuantity is set only in the partial-cover branch,
                            // where storeStock is non-null. The row then splits into the balance
                            // for Delivery and the stock for ClicknCollect, and otherwise the
                            // whole quantity is listed as ClicknCollect.
                            if (storeViewHolder.balanceQuantity != 0)
                            {
                                ListItemsDeliveryChangeMethodId.Add(new BasketItem()
                                {
                                    BoxId = storeItems[position].BoxId,
                                    Quantity = storeViewHolder.balanceQuantity,
                                    DeliveryMethodId = (int)JalteNor_EcomDeliveryMethod.Delivery
                                });
                                ListItemsDeliveryChangeMethodId.Add(new BasketItem()
                                {
                                    BoxId = storeItems[position].BoxId,
                                    Quantity = storeStock.CollectionQuantity,
                                    DeliveryMethodId = (int)JalteNor_EcomDeliveryMethod.ClicknCollect
                                });
                            }
                            else
                            {
                                ListItemsDeliveryChangeMethodId.Add(new BasketItem()
                                {
                                    BoxId = storeItems[position].BoxId,
                                    Quantity = storeItems[position].Quantity,
                                    DeliveryMethodId = (int)JalteNor_EcomDeliveryMethod.ClicknCollect
                                });
                            }

                            storeViewHolder.entryMade = true;
                        }

                        // A recycled holder keeps its checkbox subscriptions. Detaching the
                        // previous handler leaves exactly one handler per holder; without this,
                        // one tap would run the handlers of every earlier bind.
                        EventHandler previousClickHandler;
                        if (selectClickHandlers.TryGetValue(storeViewHolder, out previousClickHandler))
                        {
                            storeViewHolder.chkItemSelect.Click -= previousClickHandler;
                        }
                        // The handler captures position, storeStock and the holder from this bind.
                        // Ticking re-adds the same entries as the first bind and appends the
                        // BoxId. Unticking removes every delivery-list entry for the BoxId, both
                        // Delivery and ClicknCollect, and one occurrence from boxIds.
                        EventHandler selectClickHandler = delegate
                        {
                            if (storeViewHolder.chkItemSelect.Checked)
                            {
                                if (storeViewHolder.balanceQuantity != 0)
                                {
                                    ListItemsDeliveryChangeMethodId.Add(new BasketItem()
                                    {
                                        BoxId = storeItems[position].BoxId,
                                        Quantity = storeViewHolder.balanceQuantity,
                                        DeliveryMethodId = (int)JalteNor_EcomDeliveryMethod.Delivery
                                    });
                                    ListItemsDeliveryChangeMethodId.Add(new BasketItem()
                                    {
                                        BoxId = storeItems[position].BoxId,
                                        Quantity = storeStock.CollectionQuantity,
                                        DeliveryMethodId = (int)JalteNor_EcomDeliveryMethod.ClicknCollect
                                    });
                                }
                                else
                                {
                                    ListItemsDeliveryChangeMethodId.Add(new BasketItem()
                                    {
                                        BoxId = storeItems[position].BoxId,
                                        Quantity = storeItems[position].Quantity,
                                        DeliveryMethodId = (int)JalteNor_EcomDeliveryMethod.ClicknCollect
                                    });
                                }
                                boxIds.Add(storeItems[position].BoxId);
                            }
                            else
                            {
                                string boxId = storeItems[position].BoxId;
                                ListItemsDeliveryChangeMethodId.RemoveAll(item => item.BoxId == boxId);
                                boxIds.Remove(storeItems[position].BoxId);
                            }
                        };
                        // The handler is recorded before it is attached, so the next bind of this
                        // holder can find and detach it.
                        selectClickHandlers[storeViewHolder] = selectClickHandler;
                        storeViewHolder.chkItemSelect.Click += selectClickHandler;
                    }
                    else
                    {
                        storeViewHolder.chkItemSelect.Visibility = ViewStates.Gone;
                    }

                    // Saves the flag by position so later binds of this position, on any holder,
                    // skip the entry-adding paths.
                    if (storeViewHolder.entryMade)
                    {
                        entryMadePositions.Add(position);
                    }

                }

            }
            
            else
            {

                // Footer row. The whole store block is skipped when storeDetails is null.
                StoreDetailsFooterViewHolder storeViewHolder = holder as StoreDetailsFooterViewHolder;

                if (storeDetails != null)
                {
                    // Each address line is made visible only when it has non-blank text after
                    // trimming. Otherwise its visibility is left as the layout defines it.
                    if (!string.IsNullOrEmpty(storeDetails.Store.AddressLine1?.Trim()))
                    {
                        storeViewHolder.textAddress1.Visibility = ViewStates.Visible;
                        storeViewHolder.textAddress1.SetText(storeDetails.Store.AddressLine1, TextView.BufferType.Normal);
                    }

                    if (!string.IsNullOrEmpty(storeDetails.Store.AddressLine2?.Trim()))
                    {
                        storeViewHolder.textAddress2.Visibility = ViewStates.Visible;
                        storeViewHolder.textAddress2.SetText(storeDetails.Store.AddressLine2, TextView.BufferType.Normal);
                    }

                    if (!string.IsNullOrEmpty(storeDetails.Store.City?.Trim()))
                    {
                        storeViewHolder.textCity.Visibility = ViewStates.Visible;
                        storeViewHolder.textCity.SetText(storeDetails.Store.City, TextView.BufferType.Normal);
                    }

                    if (!string.IsNullOrEmpty(storeDetails.Store.Country?.Trim()))
                    {
                        storeViewHolder.textCounty.Visibility = ViewStates.Visible;
                        storeViewHolder.textCounty.SetText(storeDetails.Store.Country, TextView.BufferType.Normal);
                    }

                    if (!string.IsNullOrEmpty(storeDetails.Store.Postcode?.Trim()))
                    {
                        storeViewHolder.textPostCode.Visibility = ViewStates.Visible;
                        storeViewHolder.textPostCode.SetText(storeDetails.Store.Postcode, TextView.BufferType.Normal);
                    }

                    // Station name and type are not trimmed, so whitespace-only values are still
                    // shown. Either one reveals the shared nearest-station header.
                    if (!string.IsNullOrEmpty(storeDetails.Store.NearestStation))
                    {
                        storeViewHolder.textNearestStation.Visibility = ViewStates.Visible;
                        storeViewHolder.textNearestStnHeader.Visibility = ViewStates.Visible;
                        storeViewHolder.textNearestStation.SetText(storeDetails.Store.NearestStation, TextView.BufferType.Normal);
                    }

                    if (!string.IsNullOrEmpty(storeDetails.Store.StationType))
                    {
                        storeViewHolder.textNearestStnHeader.Visibility = ViewStates.Visible;
                        storeViewHolder.textStationType.Visibility = ViewStates.Visible;
                        storeViewHolder.textStationType.SetText(storeDetails.Store.StationType, TextView.BufferType.Normal);
                    }

                    // A distance of exactly 0.0 leaves the line hidden. Otherwise it shows
                    // Distance and Distance * 1.60934, each formatted by AsDistance with its own
                    // unit resource; for example 2.0 is paired with 3.21868 before formatting.
                    if (storeDetails.Store.Distance != 0.0)
                    {
                        storeViewHolder.textDistanceToBranch.Visibility = ViewStates.Visible;
                        storeViewHolder.textDistanceToBranch.Text = storeDetails.Store.Distance.AsDistance() + " " + Helpers.Common.GetStringResource(activity, Resource.String.m53541_c52245) + " (" + (storeDetails.Store.Distance * 1.60934).AsDistance() + " "+ Helpers.Common.GetStringResource(activity, Resource.String.m59873_c52245) + ")";
                    }

                    if (storeDetails.Store.Timings != null)
                    {
                        // Times are lowercased before comparison, so "Closed" or "CLOSED" also
                        // show the localized closed text.
                        string closestring = "closed";

                        // Both columns are cleared first, because a rebind would otherwise append
                        // a second set of seven rows.
                        storeViewHolder.DayTextLinearLayout.RemoveAllViews();
                        storeViewHolder.DayTimeLinearLayout.RemoveAllViews();

                        // Builds one row per day, in the order Saturday (i = 0), Sunday, Monday,
                        // and on to Friday (i = 6).
                        for (var i = 0; i < 7; i++)
                        {
                            // Weights 0.35 and 0.65 size the day and time views. The top margins
                            // of 7 are in pixels, since SetMargins takes raw pixels.
                            Android.Widget.LinearLayout.LayoutParams iTextParams = new Android.Widget.LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams.WrapContent, Android.Widget.LinearLayout.LayoutParams.WrapContent, 0.35f);
                            Android.Widget.LinearLayout.LayoutParams sTextParams = new Android.Widget.LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams.WrapContent, Android.Widget.LinearLayout.LayoutParams.WrapContent, 0.65f);

                            sTextParams.SetMargins(0, 7, 0, 0);
                            iTextParams.SetMargins(0, 7, 0, 0);

                            TextView tvDay = new TextView(activity);

                            tvDay.LayoutParameters = iTextParams;
                            tvDay.TextSize = 16;
                            tvDay.SetTextColor(Color.ParseColor("#666666"));

                            TextView tvTime = new TextView(activity);
                            tvTime.TextSize = 16;
                            tvTime.LayoutParameters = sTextParams;
                            tvTime.SetPadding(10, 0, 0, 0);
                            tvTime.SetTextColor(Color.ParseColor("#666666"));

                            switch (i)
                            {
                                case 0:
                                    tvDay.Text = Helpers.Common.GetStringResource(activity, Resource.String.m78050_c52245); ;
                                    // Each side is shown as is, as the closed text, or as " " when
                                    // null. For example "09:00" and "Closed" give "09:00 - " plus
                                    // the closed text, and a null open time with "17:00" gives "
                                    // - 17:00".
                                    tvTime.Text = (storeDetails.Store.Timings.Open.Saturday == null ? " " : (storeDetails.Store.Timings.Open.Saturday.ToLower() != closestring ? storeDetails.Store.Timings.Open.Saturday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245))) + " - " + (storeDetails.Store.Timings.Close.Saturday == null ? " " : (storeDetails.Store.Timings.Close.Saturday.ToLower() != closestring ? storeDetails.Store.Timings.Close.Saturday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245)));
                                    // Today's row, taken from the device's local date, is shown
                                    // green at size 20, and other days grey at 16.
                                    if (DateTime.Today.DayOfWeek == DayOfWeek.Saturday)
                                    {
                                        tvDay.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvTime.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvDay.TextSize = 20;
                                        tvTime.TextSize = 20;
                                    }
                                    else
                                    {
                                        tvDay.SetTextColor(Color.ParseColor("#666666"));
                                        tvTime.SetTextColor(Color.ParseColor("#666666"));
                                        tvDay.TextSize = 16;
                                        tvTime.TextSize = 16;
                                    }
                                    break;
                                case 1:
                                    tvDay.Text = Helpers.Common.GetStringResource(activity, Resource.String.m90298_c52245); ;
                                    tvTime.Text = (storeDetails.Store.Timings.Open.Sunday == null ? " " : (storeDetails.Store.Timings.Open.Sunday.ToLower() != closestring ? storeDetails.Store.Timings.Open.Sunday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245))) + " - " + (storeDetails.Store.Timings.Close.Sunday == null ? " " : (storeDetails.Store.Timings.Close.Sunday.ToLower() != closestring ? storeDetails.Store.Timings.Close.Sunday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245)));
                                    if (DateTime.Today.DayOfWeek == DayOfWeek.Sunday)
                                    {
                                        tvDay.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvTime.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvDay.TextSize = 20;
                                        tvTime.TextSize = 20;
                                    }
                                    else
                                    {
                                        tvDay.SetTextColor(Color.ParseColor("#666666"));
                                        tvTime.SetTextColor(Color.ParseColor("#666666"));
                                        tvDay.TextSize = 16;
                                        tvTime.TextSize = 16;
                                    }
                                    break;
                                case 2:
                                    tvDay.Text = Helpers.Common.GetStringResource(activity, Resource.String.m53473_c52245); ;
                                    tvTime.Text = (storeDetails.Store.Timings.Open.Monday == null ? " " : (storeDetails.Store.Timings.Open.Monday.ToLower() != closestring ? storeDetails.Store.Timings.Open.Monday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245))) + " - " + (storeDetails.Store.Timings.Close.Monday == null ? " " : (storeDetails.Store.Timings.Close.Monday.ToLower() != closestring ? storeDetails.Store.Timings.Close.Monday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245)));
                                    if (DateTime.Today.DayOfWeek == DayOfWeek.Monday)
                                    {
                                        tvDay.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvTime.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvDay.TextSize = 20;
                                        tvTime.TextSize = 20;
                                    }
                                    else
                                    {
                                        tvDay.SetTextColor(Color.ParseColor("#666666"));
                                        tvTime.SetTextColor(Color.ParseColor("#666666"));
                                        tvDay.TextSize = 16;
                                        tvTime.TextSize = 16;
                                    }
                                    break;
                                case 3:
                                    tvDay.Text = Helpers.Common.GetStringResource(activity, Resource.String.m94812_c52245); ;
                                    tvTime.Text = (storeDetails.Store.Timings.Open.Tuesday == null ? " " : (storeDetails.Store.Timings.Open.Tuesday.ToLower() != closestring ? storeDetails.Store.Timings.Open.Tuesday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245))) + " - " + (storeDetails.Store.Timings.Close.Tuesday == null ? " " : (storeDetails.Store.Timings.Close.Tuesday.ToLower() != closestring ? storeDetails.Store.Timings.Close.Tuesday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245)));
                                    if (DateTime.Today.DayOfWeek == DayOfWeek.Tuesday)
                                    {
                                        tvDay.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvTime.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvDay.TextSize = 20;
                                        tvTime.TextSize = 20;
                                    }
                                    else
                                    {
                                        tvDay.SetTextColor(Color.ParseColor("#666666"));
                                        tvTime.SetTextColor(Color.ParseColor("#666666"));
                                        tvDay.TextSize = 16;
                                        tvTime.TextSize = 16;
                                    }
                                    break;
                                case 4:
                                    tvDay.Text = Helpers.Common.GetStringResource(activity, Resource.String.m48921_c52245); ;
                                    tvTime.Text = (storeDetails.Store.Timings.Open.Wednesday == null ? " " : (storeDetails.Store.Timings.Open.Wednesday.ToLower() != closestring ? storeDetails.Store.Timings.Open.Wednesday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245))) + " - " + (storeDetails.Store.Timings.Close.Wednesday == null ? " " : (storeDetails.Store.Timings.Close.Wednesday.ToLower() != closestring ? storeDetails.Store.Timings.Close.Wednesday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245)));
                                    if (DateTime.Today.DayOfWeek == DayOfWeek.Wednesday)
                                    {
                                        tvDay.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvTime.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvDay.TextSize = 20;
                                        tvTime.TextSize = 20;
                                    }
                                    else
                                    {
                                        tvDay.SetTextColor(Color.ParseColor("#666666"));
                                        tvTime.SetTextColor(Color.ParseColor("#666666"));
                                        tvDay.TextSize = 16;
                                        tvTime.TextSize = 16;
                                    }
                                    break;
                                case 5:
                                    tvDay.Text = Helpers.Common.GetStringResource(activity, Resource.String.m49598_c52245); ;
                                    tvTime.Text = (storeDetails.Store.Timings.Open.Thursday == null ? " " : (storeDetails.Store.Timings.Open.Thursday.ToLower() != closestring ? storeDetails.Store.Timings.Open.Thursday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245))) + " - " + (storeDetails.Store.Timings.Close.Thursday == null ? " " : (storeDetails.Store.Timings.Close.Thursday.ToLower() != closestring ? storeDetails.Store.Timings.Close.Thursday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245)));
                                    if (DateTime.Today.DayOfWeek == DayOfWeek.Thursday)
                                    {
                                        tvDay.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvTime.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvDay.TextSize = 20;
                                        tvTime.TextSize = 20;
                                    }
                                    else
                                    {
                                        tvDay.SetTextColor(Color.ParseColor("#666666"));
                                        tvTime.SetTextColor(Color.ParseColor("#666666"));
                                        tvDay.TextSize = 16;
                                        tvTime.TextSize = 16;
                                    }
                                    break;
                                case 6:
                                    tvDay.Text = Helpers.Common.GetStringResource(activity, Resource.String.m59162_c52245); ;
                                    tvTime.Text = (storeDetails.Store.Timings.Open.Friday == null ? " " : (storeDetails.Store.Timings.Open.Friday.ToLower() != closestring ? storeDetails.Store.Timings.Open.Friday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245))) + " - " + (storeDetails.Store.Timings.Close.Friday == null ? " " : (storeDetails.Store.Timings.Close.Friday.ToLower() != closestring ? storeDetails.Store.Timings.Close.Friday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245)));
                                    if (DateTime.Today.DayOfWeek == DayOfWeek.Friday)
                                    {
                                        tvDay.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvTime.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvDay.TextSize = 20;
                                        tvTime.TextSize = 20;
                                    }
                                    else
                                    {
                                        tvDay.SetTextColor(Color.ParseColor("#666666"));
                                        tvTime.SetTextColor(Color.ParseColor("#666666"));
                                        tvDay.TextSize = 16;
                                        tvTime.TextSize = 16;
                                    }
                                    break;
                                // Repeats the Saturday case, since the loop only produces i values
                                // 0 to 6.
                                default:
                                    tvDay.Text = Helpers.Common.GetStringResource(activity, Resource.String.m78050_c52245); ;
                                    tvTime.Text = (storeDetails.Store.Timings.Open.Saturday == null ? " " : (storeDetails.Store.Timings.Open.Saturday.ToLower() != closestring ? storeDetails.Store.Timings.Open.Saturday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245))) + " - " + (storeDetails.Store.Timings.Close.Saturday == null ? " " : (storeDetails.Store.Timings.Close.Saturday.ToLower() != closestring ? storeDetails.Store.Timings.Close.Saturday : Helpers.Common.GetStringResource(activity, Resource.String.m58048_c52245)));
                                    if (DateTime.Today.DayOfWeek == DayOfWeek.Saturday)
                                    {
                                        tvDay.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvTime.SetTextColor(Color.Rgb(64, 176, 0));
                                        tvDay.TextSize = 20;
                                        tvTime.TextSize = 20;
                                    }
                                    else
                                    {
                                        tvDay.SetTextColor(Color.ParseColor("#666666"));
                                        tvTime.SetTextColor(Color.ParseColor("#666666"));
                                        tvDay.TextSize = 16;
                                        tvTime.TextSize = 16;
                                    }
                                    break;
                            }

                            // Each view gets its own wrapper so that entry i in the day column and
                            // entry i in the time column line up as one visual row.
                            Android.Widget.LinearLayout l_infoDetailView = new Android.Widget.LinearLayout(activity);
                            Android.Widget.LinearLayout l_infoSubDetailView = new Android.Widget.LinearLayout(activity);
                            l_infoDetailView.AddView(tvDay);
                            l_infoSubDetailView.AddView(tvTime);
                            storeViewHolder.DayTextLinearLayout.AddView(l_infoDetailView);
                            storeViewHolder.DayTimeLinearLayout.AddView(l_infoSubDetailView);                            
                        }
                    }
                }                

            }                
        }

        /// <summary>
        /// TYPE_HEADER inflates the item layout used for both section titles and product rows, and
        /// any other type inflates the footer layout. attachToRoot is false because RecyclerView
        /// attaches the view itself.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == TYPE_HEADER)
            {
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ClicknCollectBasketStoreDetailItem, parent, false);

                return new StoreDetailsViewHolder(itemView);
            }

            else
            {
                var footerItemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ClicknCollectBasketStoreDetailsFooter, parent, false);
                return new StoreDetailsFooterViewHolder (footerItemView);

            }
        }
    }
}
