using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities;
using IxtaLia.Helpers;
using IxtaLia.Models;
using WeekDays = RalriLin.EntitiesV1.Stores.WeekDays;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// Stores near a place with their distance and, where the list has them, today's opening
    /// hours. When the list is the stock of one box (the stock locator's search) each row also
    /// shows the quantity in that store and, where the store takes reservations, a button to
    /// reserve it for collection. It fills the caller's own list, which the callers' map code
    /// reads too.
    /// </summary>
    public class NearestStoresAdapter : BaseAdapter<NearestStore>
    {
        readonly Activity activity;
        readonly List<NearestStore> nearestStores;
        readonly Context context;
        readonly string countryCode;
        readonly bool showStock;
        readonly string boxName;

        /// <param name="comingFromHomePage">True when the rows show the stock of boxName.</param>
        public NearestStoresAdapter(Activity activity, List<NearestStore> nearestStores, Context context, string countryCode, bool comingFromHomePage, string boxName = null)
        {
            this.activity = activity;
            this.nearestStores = nearestStores;
            this.context = context;
            this.countryCode = countryCode;
            this.showStock = comingFromHomePage;
            this.boxName = boxName;
        }

        public void FeedData(List<NearestStore> stores)
        {
            nearestStores.AddRange(stores);
        }

        public void ClearData()
        {
            nearestStores.Clear();
        }

        public override NearestStore this[int position] => nearestStores[position];

        public override int Count => nearestStores.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Rows are not recycled, so the reserve button's handler holds its own store.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var store = nearestStores[position];
            View view = activity.LayoutInflater.Inflate(Resource.Layout.nearest_store_row, parent, false);
            view.FindViewById<TextView>(Resource.Id.txtStoreName).Text = store.StoreName;

            // The distance comes in the country's unit: kilometres in these countries, miles
            // elsewhere, as the click and collect store list shows it.
            bool isKm = countryCode == "IN" || countryCode == "ES" || countryCode == "AU" || countryCode == "IC" || countryCode == "MX" || countryCode == "PT" || countryCode == "NL" || countryCode == "PL" || countryCode == "IT";
            view.FindViewById<TextView>(Resource.Id.txtStoreDistance).Text = Common.GetStringResource(context, Resource.String.clicknCollectBasket_Distance) + " " + ((double)store.Distance).AsDistance() + " " + Common.GetStringResource(context, isKm ? Resource.String.Unit_Km : Resource.String.Unit_Miles);

            // The stores near a place come with their opening hours (the stock list has none).
            TextView timingsTextView = view.FindViewById<TextView>(Resource.Id.txtStoreTimings);
            timingsTextView.Visibility = store.Timings != null ? ViewStates.Visible : ViewStates.Gone;
            if (store.Timings != null)
            {
                string open = Today(store.Timings.Open), close = Today(store.Timings.Close);
                bool closed = string.IsNullOrEmpty(open) || string.IsNullOrEmpty(close) || open.ToLower() == "closed" || close.ToLower() == "closed";
                timingsTextView.Text = closed ? Common.GetStringResource(context, Resource.String.text_closed)
                    : Common.GetStringResource(context, Resource.String.nearest_store_open_today) + " " + open + " - " + close;
            }

            TextView stockTextView = view.FindViewById<TextView>(Resource.Id.txtStoreStock);
            Button reserveButton = view.FindViewById<Button>(Resource.Id.btnReserve);
            stockTextView.Visibility = showStock ? ViewStates.Visible : ViewStates.Gone;
            reserveButton.Visibility = ViewStates.Gone;
            if (showStock)
            {
                stockTextView.Text = (string.IsNullOrEmpty(boxName) ? "" : boxName + ": ") + store.QuantityOnHand + " " + Common.GetStringResource(context, Resource.String.nearest_store_stock);
                if (store.IsAvailableForCollectionBeta && store.QuantityOnHand > 0 && activity is NearestStoresActivity nearestStoresActivity)
                {
                    reserveButton.Visibility = ViewStates.Visible;
                    reserveButton.Click += async (sender, e) => await nearestStoresActivity.ShowClicknCollectDialogAsync(store.StoreName, store.StoreId);
                }
            }
            return view;
        }

        static string Today(WeekDays days)
        {
            switch (DateTime.Today.DayOfWeek)
            {
                case DayOfWeek.Monday: return days?.Monday;
                case DayOfWeek.Tuesday: return days?.Tuesday;
                case DayOfWeek.Wednesday: return days?.Wednesday;
                case DayOfWeek.Thursday: return days?.Thursday;
                case DayOfWeek.Friday: return days?.Friday;
                case DayOfWeek.Saturday: return days?.Saturday;
                default: return days?.Sunday;
            }
        }
    }
}
