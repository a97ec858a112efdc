/*
 * Binds NearestStore entries to click-and-collect rows. Each row shows the store name, its
 * distance in km or miles chosen by country code, how many of the basket's collection boxes the
 * store can supply, and a coloured opening or closing notice for today.
 * setCollectionAvailblityText compares each store's CollectionStock with the basket box list held
 * in the app's checkout data. getStoreTiming picks today's and the next day's hours, and
 * GetClicknCollectCompareTime formats the notice. Tapping a row opens
 * ClicknCollectBasketStoreDetails with the store's stock as JSON plus its id and name.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities.Checkout;
using IxtaLia.Helpers;
using RalriLin.EntitiesV1.Stores;
using Java.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace IxtaLia.Adapters.Checkout
{
    internal class ClicknCollectBasketStoreAdapter : RecyclerView.Adapter
    {
        #region Content
        /// <summary>
        /// Caller's list, kept by reference; ItemCount follows its current length.
        /// </summary>
        List<NearestStore> storeItems;
        public event EventHandler<int> ItemClick;
        Activity activity;
        public bool onBind;
        public int userID;
        public string countryCode;
        /// <summary>
        /// Java Hashtable keyed by BoxId that lives as long as the adapter; an id already present
        /// keeps its first quantity, so later stores or rebinds with the same box do not overwrite
        /// it.
        /// </summary>
        Hashtable collectionHash;
        #endregion Content

        #region Constructor

        public ClicknCollectBasketStoreAdapter(Activity activity, List<NearestStore> storeItems)
        {
            this.storeItems = storeItems;
            this.activity = activity;
            collectionHash = new Hashtable();
            // Read once here, so the distance units stay fixed for this adapter's lifetime.
            countryCode = IxtaLialication.Current.CountryCode;
        }

        #endregion Constructor

        #region Functions
        public override int ItemCount => storeItems.Count();

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as StoreViewHolder;
            vh.tvStoreName.Text = storeItems[position].StoreName;

            // The listed country codes show kilometres; any other code, including null, falls
            // through to miles.
            if (countryCode == "IN" || countryCode == "ES" || countryCode == "AU" || countryCode == "IC" || countryCode == "MX" || countryCode == "PT" || countryCode == "NL" || countryCode == "PL" || countryCode == "IT" )
            {
                vh.tvStoreDistance.Text = Common.GetStringResource(activity, Resource.String.clicknCollectBasket_Distance) + " " +  storeItems[position].Distance.AsDistance() + " "  + Common.GetStringResource(activity, Resource.String.Unit_Km);

            }

            else
            {
                vh.tvStoreDistance.Text = Common.GetStringResource(activity, Resource.String.clicknCollectBasket_Distance) + " " + storeItems[position].Distance.AsDistance() + " " + Common.GetStringResource(activity, Resource.String.Unit_Miles);
            }
            vh.storeId = storeItems[position].StoreId;
            vh.storeName = storeItems[position].StoreName;
            // Replaces the plain text set above with the HTML-rendered store name, so any tags or
            // entities in StoreName are rendered.
            vh.tvStoreName.SetText(Android.Text.Html.FromHtml(storeItems[position].StoreName), TextView.BufferType.Normal);
            vh.CollectionStock = storeItems[position].CollectionStock;
            vh.tvCollectionAvailable.Text = setCollectionAvailblityText(storeItems[position].CollectionStock) ?? "";
            getStoreTiming(storeItems[position].Timings, vh.tvCollectiontiming);

           

            // Attached once per recycled holder. The handler reads vh.CollectionStock, storeId and
            // storeName at tap time, so it sends the store currently bound to the row.
            if (!vh.rlParentLayout.HasOnClickListeners)
            {
                vh.rlParentLayout.Click += (sender, e) =>
                {
                    Intent intent = new Intent(activity, typeof(ClicknCollectBasketStoreDetails));
                    // The stock array travels as JSON in the PassHAsgCollectionList extra,
                    // alongside the id and name extras.
                    var CollectionobjAsJsonString = JsonConvert.SerializeObject(vh.CollectionStock);
                    intent.PutExtra("PassHAsgCollectionList", CollectionobjAsJsonString);
                    intent.PutExtra("PassStoreId", vh.storeId);
                    intent.PutExtra("PassStoreName", vh.storeName);
                    activity.StartActivity(intent);
                };
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var vh = new StoreViewHolder(LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.clicknCollect_basket_store, parent, false));
            return vh;
        }
        /// <summary>
        /// Counts the basket boxes this store holds. The basket list is turned into a string and
        /// parsed back as a dynamic array. For each store entry, every basket element equal to its
        /// BoxId counts once when CollectionQuantity is above 0. Basket [A,B,C] with store A=2,
        /// B=0, C=1 gives 2: the AvailableItems text with X=2 and Y=3. All three in stock gives the
        /// plain Available text. Any exception, such as a null array, returns an empty string.
        /// </summary>
        public string setCollectionAvailblityText(CollectionStock[] collectionStock)
        {
            int totalQuantity = 0;

            try
            {
                dynamic DeserilizeJalteNorSearchBoxResult = JsonConvert.DeserializeObject(IxtaLialication.Current.CheckoutData.WeSellData.ClicknCollectCollectionboxList.ToString());

                for (int i = 0; i < collectionStock.Length; i++)
                {
                    // Recorded before counting; only the first quantity seen for a BoxId is kept.
                    if (!collectionHash.ContainsKey(collectionStock[i].BoxId))
                    {
                        collectionHash.Put(collectionStock[i].BoxId, collectionStock[i].CollectionQuantity);
                    }



                    for (int j = 0; j < IxtaLialication.Current.CheckoutData.WeSellData.ClicknCollectCollectionboxList.Length(); j++)
                    {


                        // Basket elements are compared as strings. A BoxId repeated in the store's
                        // array is counted once per repeat.
                        if (DeserilizeJalteNorSearchBoxResult[j].ToString() == collectionStock[i].BoxId && collectionStock[i].CollectionQuantity > 0)
                        {
                            totalQuantity = totalQuantity + 1;

                        }
                    }

                }

                string result = "";
                // Only an exact match with the basket length picks the full-availability text; any
                // other count uses the X-of-Y text.
                if (totalQuantity == IxtaLialication.Current.CheckoutData.WeSellData.ClicknCollectCollectionboxList.Length())
                {
                    result = Common.GetStringResource(activity, Resource.String.clicknCollectStoreSelection_Available) ?? "";
                    
                   
                }
                else
                {
                    result = Common.GetStringResource(activity, Resource.String.clicknCollectStoreSelection_AvailableItems).Replace("X", totalQuantity.ToString()  ?? "");
                    result = result.Replace("Y", IxtaLialication.Current.CheckoutData.WeSellData.ClicknCollectCollectionboxList.Length().ToString() ?? "");
                }
                

                return result;
            }
            catch (Exception)
            {
                
                return "";
            }
      
        }
        
        /// <summary>
        /// Chooses today's open and close times and the next day's open time from the device's
        /// current day; Saturday wraps to Sunday's opening. The notice is written straight to
        /// showTimingText. Exceptions here, such as a null Timings, go to Common.TrackError.
        /// </summary>
        public void getStoreTiming(Timings timings,TextView showTimingText)
        {
            try
            {
                switch (DateTime.Today.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        GetClicknCollectCompareTime(timings.Open.Sunday, timings.Close.Sunday,timings.Open.Monday, showTimingText);
                        break;
                    case DayOfWeek.Monday:
                        GetClicknCollectCompareTime(timings.Open.Monday, timings.Close.Monday, timings.Open.Tuesday, showTimingText);
                     
                        break;
                    case DayOfWeek.Tuesday:
                        GetClicknCollectCompareTime(timings.Open.Tuesday, timings.Close.Tuesday, timings.Open.Wednesday, showTimingText);

                        break;
                    case DayOfWeek.Wednesday:
                        GetClicknCollectCompareTime(timings.Open.Wednesday, timings.Close.Wednesday, timings.Open.Thursday, showTimingText);
                      
                        break;
                    case DayOfWeek.Thursday:
                        GetClicknCollectCompareTime(timings.Open.Thursday, timings.Close.Thursday, timings.Open.Friday, showTimingText);
                      
                        break;
                    case DayOfWeek.Friday:
                        GetClicknCollectCompareTime(timings.Open.Friday, timings.Close.Friday, timings.Open.Saturday, showTimingText);

                        break;
                    case DayOfWeek.Saturday:
                        GetClicknCollectCompareTime(timings.Open.Saturday, timings.Close.Saturday, timings.Open.Sunday, showTimingText);

                        break;
                }
               
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }

        }
        /// <summary>
        /// Picks one of four notices by comparing now with today's hours; TimeSpan.Compare yields
        /// -1, 0 or 1. Open before now and close after now means the store is open: today's closing
        /// time is shown in green. Both before now shows the next day's opening in orange. Both
        /// after now means not yet open: today's opening is shown in green. Every notice fills the
        /// X of the clicknCollectStore_Closing text.
        /// </summary>
        public string GetClicknCollectCompareTime(string getTodaysOpenTime, string getTodaysCloseTime,string getTomorrowOpenTime, TextView showTimingText)

        {
            try
            {
                string response = "";
                // TimeSpan.Parse turns "09:00" into 9 hours, compared with the device clock's time
                // of day; an unparsable value lands in the catch and leaves the TextView
                // unchanged.
                int resultOpen = TimeSpan.Compare(TimeSpan.Parse(getTodaysOpenTime), DateTime.Now.TimeOfDay);
                int resultClose = TimeSpan.Compare(TimeSpan.Parse(getTodaysCloseTime), DateTime.Now.TimeOfDay);
                string timeConvert = "";
                if (resultOpen == -1 && resultClose == 1)
                {

                    // Outside PL the HH:mm value is shown in en-US 12-hour form, so "21:00"
                    // becomes "09:00 PM"; PL shows the raw string.
                    timeConvert = DateTime.ParseExact(getTodaysCloseTime, "HH:mm", null).ToString("hh:mm tt", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                    if (IxtaLialication.Current.CountryCode == "PL")
                    {
                        response = Common.GetStringResource(activity, Resource.String.clicknCollectStore_Closing).Replace("X", getTodaysCloseTime  ?? "");
                    }
                    else
                    {
                        response = Common.GetStringResource(activity, Resource.String.clicknCollectStore_Closing).Replace("X", timeConvert ?? "");
                    }

                    // The colour span covers only the text before the first space, i.e. the
                    // notice's first word.
                    var splitString = response.IndexOf(" ");

                    SpannableString ss = new SpannableString(response);
                    // Green marks the open and not-yet-open cases, orange the two cases that show
                    // the next day's opening.
                    ss.SetSpan(new ForegroundColorSpan(Color.ParseColor("#3bb300")), 0, splitString, SpanTypes.ExclusiveExclusive);
                    showTimingText.SetText(ss, TextView.BufferType.Normal);

                }
                else if (resultOpen == -1 && resultClose == -1)
                {
                    
                    // Both of today's times have passed, so the next day's opening is shown.
                    timeConvert = DateTime.ParseExact(getTomorrowOpenTime, "HH:mm", null).ToString("hh:mm tt", System.Globalization.CultureInfo.GetCultureInfo("en-US"));

                    if (IxtaLialication.Current.CountryCode == "PL")
                    {
                        response = Common.GetStringResource(activity, Resource.String.clicknCollectStore_Closing).Replace("X", getTomorrowOpenTime ?? "");
                    }
                    else
                    {
                        response = Common.GetStringResource(activity, Resource.String.clicknCollectStore_Closing).Replace("X",  timeConvert ?? "");
                    }
                    var splitString = response.IndexOf(" ");

                    SpannableString ss = new SpannableString(response);
                    ss.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff7b00")), 0, splitString, SpanTypes.ExclusiveExclusive);
                    showTimingText.SetText(ss, TextView.BufferType.Normal);
                }
                else if (resultOpen == 1 && resultClose == 1)
                {
                    // Before today's opening, today's opening time is shown.
                    timeConvert = DateTime.ParseExact(getTodaysOpenTime, "HH:mm", null).ToString("hh:mm tt", System.Globalization.CultureInfo.GetCultureInfo("en-US"));

                    if (IxtaLialication.Current.CountryCode == "PL")
                    {
                        response = Common.GetStringResource(activity, Resource.String.clicknCollectStore_Closing).Replace("X",getTodaysOpenTime ?? "");
                    }
                    else
                    {
                        response = Common.GetStringResource(activity, Resource.String.clicknCollectStore_Closing).Replace("X",timeConvert ?? "");
                    }
                        var splitString = response.IndexOf(" ");
                    
                    SpannableString ss = new SpannableString(response);
                    ss.SetSpan(new ForegroundColorSpan(Color.ParseColor("#3bb300")), 0, splitString, SpanTypes.ExclusiveExclusive);
                    showTimingText.SetText(ss, TextView.BufferType.Normal);
                }
                else
                {
                    // Reached when either comparison is 0 or when now lies after close but before
                    // open, e.g. open 22:00, close 06:00 at 10:00.
                    timeConvert = DateTime.ParseExact(getTomorrowOpenTime, "HH:mm", null).ToString("hh:mm tt", System.Globalization.CultureInfo.GetCultureInfo("en-US"));

                    if (IxtaLialication.Current.CountryCode == "PL")
                    {
                        response = Common.GetStringResource(activity, Resource.String.clicknCollectStore_Closing).Replace("X",getTomorrowOpenTime ?? "");
                    }
                    else
                    {
                        response = Common.GetStringResource(activity, Resource.String.clicknCollectStore_Closing).Replace("X",timeConvert ?? "");
                    }

                   
                    var splitString = response.IndexOf(" ");

                    SpannableString ss = new SpannableString(response);
                    ss.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff7b00")), 0, splitString, SpanTypes.ExclusiveExclusive);
                    showTimingText.SetText(ss, TextView.BufferType.Normal);
                }
                

                // Same text as written to the TextView; empty when any step throws.
                return response;

               
            }

            catch (Exception)
            {
                return "";
            }
        }
       
        #endregion Function
    }
}
