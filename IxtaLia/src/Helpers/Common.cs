/*
 * Shared static helpers for the Android app. They turn country codes into locales, regexes,
 * formats, time zones and lookup codes, keep the basket count in step with preferences, show
 * toasts, snackbars and dialogs, and wrap connectivity checks, crash tracking and push-topic
 * subscription. Much of the behaviour reads IxtaLialication.Current, mainly its CountryCode, so
 * that must be set before any country-dependent call. Static fields carry state across calls:
 * appContext must be assigned before either connectivity check, toast and customToast are reused
 * from one toast call to the next, and privateKey feeds the key derivation used by both Encrypt
 * and Decrypt. Encrypt writes the ciphertext and IV as Base64 joined by a semicolon, the exact
 * layout Decrypt splits apart.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Graphics;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Activities.OnBoarding;
using RalriLin.Common;
using RalriLin.Entities;
using Firebase.Messaging;
using Google.Android.Material.Snackbar;
using Java.Security;
using Java.Text;
using Javax.Crypto;
using Javax.Crypto.Spec;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Java.Util;

namespace IxtaLia.Helpers
{
    /// <summary>
    /// Holds the shared fields and every helper as static members; being a static non-generic class
    /// is also what lets it declare the Encrypt and Decrypt extension methods on string.
    /// </summary>
    public static class Common
    {
        public static string CurrencySymbol = "£";
        /// <summary>
        /// Must be assigned before IsConnectedToInternet or IsConnectedToInternetConnectiveManager
        /// runs; both call GetSystemService on it with no null check, so an unset field throws
        /// NullReferenceException.
        /// </summary>
        public static Context appContext;
        public static string token = "";
        /// <summary>
        /// Single text toast that ShowToast and ShowToastNew reuse below API level 30, and that
        /// CancelToast cancels; it keeps the context it was first created with.
        /// </summary>
        public static Toast toast;
        /// <summary>
        /// Toast reused by ShowCustomBoxFlagToast, created on first use from the application
        /// context; each call swaps in a freshly built view.
        /// </summary>
        public static Toast customToast;
        /// <summary>
        /// Passphrase that CreateKey turns into the AES key for both Encrypt and Decrypt; if it
        /// differs between the two calls, a different key is derived and decryption no longer gives
        /// back the original text.
        /// </summary>
        public static string privateKey = "";

        //Favourites limit for members
        public static int FavouriteLimit = 10;
        public static int FavouriteLoginLimit = 50;
        public static int FavouriteCount = 0;
        public static int BackinStockTotalCount = 0;
        public static int FavouriteSize = 0;
        public static int BackinStockBulkSize = 0;
        public static bool SyncBasket;
        //Accelerometer
        public static bool hasAccelerometer;
        public static int SellBtnVisible = 0;

        /// <summary>
        /// Status codes that the order calls send back as the whole error message.
        /// </summary>
        public enum FiveWObsessions
        {
            UnableToAuthoriseOrCaptureFund = 1250
        }

        /// <summary>
        /// Converts density-independent pixels to physical pixels by multiplying by the display
        /// density and adding 0.5 before the int cast, which rounds positive values to the nearest
        /// pixel: at density 2.75, 16 dp gives 44.0 + 0.5 = 44.5, truncated to 44.
        /// </summary>
        public static int GetPixelValueForDp(Activity activity, float dps)
        {
            var scale = activity.Resources.DisplayMetrics.Density;
            var pixelValue = (int)(dps * scale + 0.5f);
            return pixelValue;
        }

        /// <summary>
        /// Reloads the saved-for-later items from the local database into the application-wide
        /// list, then sets the basket screen's static flag from whether that list has any entries,
        /// so the flag matches the list after each refresh.
        /// </summary>
        public static void RefreshWishList()
        {
            IxtaLialication.Current.GlobalSaveForLaterItems = GarvaNo.App.Database.GetAllWishListItems();

            BasketActivity.isFavouriteAvailable = IxtaLialication.Current.GlobalSaveForLaterItems.Count > 0;
        }

        /// <summary>
        /// Resets the click-and-collect fallback delivery choice on the shared checkout data: the
        /// method id goes back to 0, the selection flag to false and the store details to null.
        /// </summary>
        public static void clearClicknCollectStoreData()
        {
            IxtaLialication.Current.CheckoutData.ClicknCollectDeliveryFallbackMethodId = 0;
            IxtaLialication.Current.CheckoutData.ClicknCollectDeliveryFallbackSelected = false;
            IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails = null;
        }

        /// <summary>
        /// Each basket-count helper keeps the same order: change the in-memory count, ask the
        /// activity to redraw its options menu so the shown count updates, then persist the value
        /// under basketItemCount. This overload adds exactly one item.
        /// </summary>
        public static void IncrementBasketCount(Activity activity)
        {
            IxtaLialication.Current.basketCount++;

            activity?.InvalidateOptionsMenu();
            SetBasketCountInPreferences(activity, IxtaLialication.Current.basketCount);
        }

        /// <summary>
        /// Applies a quantity edit to the total by removing the line's old quantity and adding the
        /// new one: a count of 5 with a line changed from 2 to 3 becomes 5 - 2 + 3 = 6. No lower
        /// bound is applied here.
        /// </summary>
        public static void ManageQuantityChangeForBasketCount(Activity activity, int prevQuantity, int newQuantity)
        {
            IxtaLialication.Current.basketCount = IxtaLialication.Current.basketCount - prevQuantity + newQuantity;

            activity?.InvalidateOptionsMenu();
            SetBasketCountInPreferences(activity, IxtaLialication.Current.basketCount);
        }

        /// <summary>
        /// Adds a whole quantity at once; a negative quantity lowers the count without the zero
        /// clamp that DecrementBasketCount and SetBasketCount apply.
        /// </summary>
        public static void IncrementBasketCount(Activity activity, int quantity)
        {
            IxtaLialication.Current.basketCount = IxtaLialication.Current.basketCount + quantity;

            activity?.InvalidateOptionsMenu();
            SetBasketCountInPreferences(activity, IxtaLialication.Current.basketCount);
        }

        /// <summary>
        /// Subtracts the quantity and clamps the result at zero, so removing 4 from a count of 3
        /// stores 0 rather than -1.
        /// </summary>
        public static void DecrementBasketCount(Activity activity, int quantity)
        {
            IxtaLialication.Current.basketCount = IxtaLialication.Current.basketCount - quantity;
            if (IxtaLialication.Current.basketCount <= 0)
            {
                IxtaLialication.Current.basketCount = 0;

                activity?.InvalidateOptionsMenu();
            }
            SetBasketCountInPreferences(activity, IxtaLialication.Current.basketCount);
        }

        /// <summary>
        /// Persists the count under the basketItemCount preference key through the application
        /// context, so the stored value outlives the activity; activity must not be null here,
        /// because ApplicationContext is read from it directly.
        /// </summary>
        public static void SetBasketCountInPreferences(Activity activity, int count)
        {
            PreferenceHelper.With(activity.ApplicationContext).PutInt("basketItemCount", count);
        }

        /// <summary>
        /// Overwrites the count outright, clamping any negative value to zero before redrawing the
        /// menu and persisting it.
        /// </summary>
        public static void SetBasketCount(Activity activity, int quantity)
        {
            IxtaLialication.Current.basketCount = quantity;
            if (IxtaLialication.Current.basketCount <= 0)
            {
                IxtaLialication.Current.basketCount = 0;
            }

            activity?.InvalidateOptionsMenu();
            SetBasketCountInPreferences(activity, IxtaLialication.Current.basketCount);
        }

        /// <summary>
        /// Returns false only when the boxes-flags setting is on and the item allows neither buying
        /// nor selling; with the setting off, or with either permission granted, favouriting is
        /// allowed.
        /// </summary>
        public static bool getFavAllowed(Activity context, bool BoxBuyAllowed, bool BoxSaleAllowed)
        {
            bool isBoxYouNowCanSellEnabled = IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled;

            if (isBoxYouNowCanSellEnabled)
            {
                if (!BoxBuyAllowed && !BoxSaleAllowed)
                {
                    context.RunOnUiThread(() =>
                    {
                    });
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }


        }


        /// <summary>
        /// Returns one fixed environment name, so every caller gets the same value.
        /// </summary>
        public static string GetAppEnvironment()
        {
            return "live";
        }

        /// <summary>
        /// Since this app is global, regex for validating first and last names need to vary based on countries
        /// </summary>
        /// <returns></returns>
        public static string GetValidNameRegex()
        {
            // decimal value of U+00A1 is 161 and for question mark add 247, total = 408
            if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC" || IxtaLialication.Current.CountryCode == "MX")
            {
                // Spain, the Canary Islands and Mexico accept ASCII letters and digits plus the
                // Spanish accented vowels, Ñ and ñ, Ü and ü and the inverted marks; the anchors
                // and * mean the whole name must match, and an empty name passes.
                return "^[a-zA-Z0-9.\\-' ÁÉÍÑÓÚÜ¡¿áéíñóúü]*$";
            }

            // spain above plus ÀÄÈÌÏÒÙÜÇàäèìïòùüç   
            // portugal adds after spain ÃÕãõ 
            // netherlands same as portugal 
            // italy same as portugal plus ÈÉèé
            if (IxtaLialication.Current.CountryCode == "PT" ||
                IxtaLialication.Current.CountryCode == "NL" ||
                IxtaLialication.Current.CountryCode == "IT")
            {
                // Portugal, the Netherlands and Italy get the wider accented set and, unlike the
                // Spanish and default patterns, accept any whitespace through \s, not only a
                // space.
                return "^[a-zA-Z0-9.\\-\\s' ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæççãèéêëìíîïðñòóôõö÷øùúûüýþÿıŒœŠšŸŽž]*$";
            }

            // Poland regex adds Ą ą Ć ć Ę ę Ł ł Ń ń Ó ó Ś ś Ź ź Ż ż
            // Uppercase 161 to 383 mean ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßÒÓəĎďĐđĒēĔĕĖėĘęĚěĜĝĞğĠġĢģĤĥĦħĨĩĪīĬĭĮįİıIJijĴĵĶķĸĹĺĻļĽľĿŀŁłŃńŅņŇňŉŌōŎŏŐőŒœŔŕŖŗŘřŚśŜŝŞşŠšŢţŤťŦŧŨũŪūŬŭŮůŰűŲųŴŵŶŷŸŹźŻżŽžſ
            // Lowercase 161 to 383 mean ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßÓºÑƏəÒÓəĎďĐđĒēĔĕĖėĘęĚěĜĝĞğĠġĢģĤĥĦħĨĩĪīĬĭĮįİıIJijĴĵĶķĸĹĺĻļĽľĿŀŁłŃńŅņŇňŉŌōŎŏŐőŒœŔŕŖŗŘřŚśŜŝŞşŠšŢţŤťŦŧŨũŪūŬŭŮůŰűŲųŴŵŶŷŸŹźŻżŽžſ
            if (IxtaLialication.Current.CountryCode == "PL")
            {
                // Poland takes the Portugal set and appends the Polish letters, so any name valid
                // for Portugal is also valid for Poland.
                return "^[a-zA-Z0-9.\\-\\s' ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæççãèéêëìíîïðñòóôõö÷øùúûüýþÿıŒœŠšŸŽžAaĄąBbCcĆćDdEeĘęFfGgHhIiJjKkLlŁłMmNnŃńOoÓóPpRrSsŚśTtUuWwYyZzŹźŻż]*$";
            }

            // Any other country code, including UK, allows only ASCII letters, digits, dot,
            // hyphen, apostrophe and space, so a name containing é fails here.
            return "^[a-zA-Z0-9.\\-' ]*$";
        }

        /// <summary>
        /// Chooses a locale-specific script address from the country code, using the en_GB address
        /// both for UK and for any unlisted code; matching is case-sensitive, so a lowercase code
        /// falls to the default.
        /// </summary>
        public static string GetBazaarVoiceUrl(string country)
        {
            switch (country)
            {
                case "AU":
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/en_AU/bvapi.js";
                case "UK":
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/en_GB/bvapi.js";
                case "IE":
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/en_IE/bvapi.js";
                case "IN":
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/en_IN/bvapi.js";
                case "ES":
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/es_ES/bvapi.js";
                case "IC":
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/es_IC/bvapi.js";
                case "MX":
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/es_MX/bvapi.js";
                case "NL":
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/nl_NL/bvapi.js";
                case "PL":
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/pl_PL/bvapi.js";
                case "PT":
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/pt_PT/bvapi.js";
                case "IT":
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/it_IT/bvapi.js";
                default:
                    return "https://display.ugc.bazaarvoice.com/static/lanrania/en_GB/bvapi.js";
            }
        }

        /// <summary>
        /// Returns an empty string rather than throwing when the activity is null or the id is 0,
        /// so an unset id yields empty text.
        /// </summary>
        public static string GetStringResource(Activity activity, int resourceId)
        {
            string stringResource = String.Empty;
            if (activity != null && resourceId != 0)
            {
                stringResource = activity.Resources.GetString(resourceId);
            }

            return stringResource;
        }

        /// <summary>
        /// Only a null context is guarded; unlike the Activity overload, an id of 0 reaches
        /// Resources.GetString, which throws Resources.NotFoundException for an id that does not
        /// exist.
        /// </summary>
        public static string GetStringResource(Context context, int resourceId)
        {
            string stringResource = String.Empty;

            if (context != null)
            {
                stringResource = context.Resources.GetString(resourceId);
            }

            return stringResource;
        }

        public static void SetActivityBackgroundColor(View view, Color color)
        {
            view.SetBackgroundColor(color);
        }

        /// <summary>
        /// Decodes the Base64 input to bytes and reads them as ASCII, so any byte above 127 becomes
        /// a question mark; input that is not valid Base64 throws FormatException.
        /// </summary>
        public static string GetValue(string objValue)
        {
            var data = System.Convert.FromBase64String(objValue);

            return Encoding.ASCII.GetString(data);
        }

        /// <summary>
        /// Returns a .NET numeric format string per country. "0.00" always prints two decimals, so
        /// 12.5m becomes "12.50"; "G29" for India drops trailing zeros, so 12.50m becomes "12.5"
        /// and 12m becomes "12".
        /// </summary>
        public static string GetPriceFormat(string country)
        {
            switch (country)
            {
                case "UK":
                    return "0.00";
                case "IN":
                    return "G29";
                case "ES":
                    return "0.00";
                default:
                    return "0.00";
            }
        }

        /// <summary>
        /// Two-stage check: the active Android network must first report connected, and only then
        /// is PingInternet.PingNet awaited; the method returns true only when both stages pass, and
        /// false when there is no connectivity service, no active network or a failed ping.
        /// </summary>
        public static async Task<bool> IsConnectedToInternet()
        {
            var connectivityManager = (ConnectivityManager)appContext.GetSystemService(Context.ConnectivityService);
            if (connectivityManager != null)
            {
                var activeNetworkInfo = connectivityManager.ActiveNetworkInfo;

                if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                {
                    var isReachable = await PingInternet.PingNet();
                    if (isReachable)
                    {
                        return true;
                    }

                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Synchronous variant that reads only the active network state and never pings, so it
        /// answers without waiting on any network call.
        /// </summary>
        public static bool IsConnectedToInternetConnectiveManager()
        {
            var connectivityManager = (ConnectivityManager)appContext.GetSystemService(Context.ConnectivityService);
            if (connectivityManager != null)
            {
                var activeNetworkInfo = connectivityManager.ActiveNetworkInfo;

                if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Shows a snackbar with indefinite length, so it stays until its OK action is tapped,
        /// which dismisses it as Material snackbar actions do. The message view is looked up by the
        /// Material snackbar_text id so longer messages can wrap to up to five lines.
        /// </summary>
        public static void showSnackBar(Activity context,View viewInstance, string errorSubtitle) {
            var sb = Snackbar.Make(viewInstance, errorSubtitle, Snackbar.LengthIndefinite);
            var rowTextView = (TextView)   sb.View.FindViewById(Resource.Id.snackbar_text);
            sb.SetAction(GetStringResource(context, Resource.String.OK), v => { HideSnackBar(); });
            rowTextView.SetMaxLines(5);
            sb.Show();
        }

        public static void HideSnackBar()
        {
         
        }

        /// <summary>
        /// Matches only the whole string, from \A to \Z, ignoring case: a local part made of
        /// dot-separated runs of letters, digits and the listed symbols, an @, then one or more
        /// labels each followed by a dot and a final label, with hyphens allowed inside labels but
        /// not at their ends. \Z also lets one trailing newline through, and a null argument makes
        /// Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        public static bool isValidEmail(string emailAddress)
        {
            return Regex.IsMatch(emailAddress,
               @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
               RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Resolves this device's host name and returns the text form of the last IPv4 address in
        /// the list, because each match overwrites the one before; IPv6 entries are skipped, and
        /// the initial string is returned when no IPv4 address is found.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            string localIP = "1.1.1.1";
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());
            if (host.AddressList.Length > 0)
            {
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        localIP = ip.ToString();
                    }
                }
            }

            return localIP;
        }

        /// <summary>
        /// Sets a ListView's height to the total of all its rows. Each row is measured at most the
        /// list's width, the heights are summed, and the dividers between rows are added: three
        /// rows of 100 px with a 2 px divider give 300 + 2 × 2 = 304. A list with no adapter is
        /// left unchanged.
        /// </summary>
        public static void SetListViewHeightBasedOnChildren(ListView listView)
        {
            var adapter = listView.Adapter;
            if (adapter == null) return;

            var desiredWidth = View.MeasureSpec.MakeMeasureSpec(listView.Width,
               MeasureSpecMode.AtMost);
            int totalHeight = 0;
            Android.Views.View view = null;
            for (int i = 0; i < adapter.Count; i++)
            {
                // The previous row view goes back to the adapter as the convert view, so the
                // adapter may reuse one view for measuring instead of inflating a new one per row.
                view = adapter.GetView(i, view, listView);
                if (i == 0)
                {
                    view.LayoutParameters = new ViewGroup.LayoutParams(listView.Width, ViewGroup.LayoutParams.WrapContent);
                }
                // A height spec of 0 is MeasureSpec UNSPECIFIED with size 0, so each row reports
                // the height it needs for its content.
                view.Measure(desiredWidth, 0);
                totalHeight += view.MeasuredHeight;
            }

            var layoutParameters = listView.LayoutParameters;
            layoutParameters.Height = totalHeight + (listView.DividerHeight * (adapter.Count - 1));
            listView.LayoutParameters = layoutParameters;
        }

        /// <summary>
        /// Copies the listing fields of a NewBox into a Product, serialises it to JSON and hands it
        /// to ProductInfoActivity as the BoxData extra, so that screen must deserialise the same
        /// Product shape. IsDiscontinued maps to CannotBuy, and only the two large image URLs are
        /// carried across.
        /// </summary>
        public static void LoadProductInfoPage(Context context, NewBox boxData)
        {
            var intent = new Intent(context, typeof(ProductInfoActivity));
            var serializedProduct = JsonConvert.SerializeObject(
                new Product
                {
                    CashPrice = (decimal)boxData.CashPrice,
                    CategoryFriendlyName = boxData.CategoryFriendlyName,
                    CategoryId = (int)boxData.CategoryId,
                    EcomQuantityOnHand = boxData.EcomQuantityOnHand.ToString(),
                    ExchangePrice = (decimal)boxData.ExchPrice,
                    BoxId = boxData.BoxId,
                    ImageUrls = new Models.ProductImageUrl
                    {
                        LargeImageURL = boxData.ImageURLs.LargeImageURL,
                        MasterBoxLarge = boxData.ImageURLs.MasterBoxLarge
                    },
                    CannotBuy = boxData.IsDiscontinued,
                    IsNewBox = boxData.IsNew,
                    BoxName = boxData.BoxName,
                    SellPrice = (decimal)boxData.SellPrice,
                    SuperCatFriendlyName = boxData.SuperCatName
                });
            intent.PutExtra("BoxData", serializedProduct);
            context.StartActivity(intent);
        }

        /// <summary>
        /// Tracks any exception occured in the app
        /// </summary>
        /// <param name="exception">the exceptions for tracking</param>
        public static void TrackError(Exception exception)
        {
            Crashes.TrackError(exception);
        }

        /// <summary>
        /// Returns true only when Google Play Services reports Success. A user-resolvable error is
        /// only logged before returning false; any other error also finishes the calling activity,
        /// so that activity is already closing when the false result comes back.
        /// </summary>
        public static bool IsPlayServicesAvailable(Activity activityInstance)
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(activityInstance);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Android.Util.Log.Debug("PlayServicesAvailability", GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    Android.Util.Log.Debug("PlayServicesAvailability", "Sorry, this device is not supported");
                    activityInstance.Finish();
                }
                return false;
            }
            else
            {
                Android.Util.Log.Debug("PlayServicesAvailability", "Google Play Services is available.");
                return true;
            }
        }

        /// <summary>
        /// Does nothing when CountryCode is null or empty. Otherwise it maps the app's country code
        /// to a language and region, with UK and any unlisted code becoming en-GB, then sets the
        /// Java default locale and rewrites the base context's resource configuration so later
        /// resource lookups use that locale.
        /// </summary>
        public static void UpdateAppLocale(Activity activityInstance)
        {
            if (!String.IsNullOrEmpty(IxtaLialication.Current.CountryCode))
            {
                Locale loc = new Locale("");
                switch (IxtaLialication.Current.CountryCode)
                {
                    case "AU":
                        loc = new Locale("en", "AU");
                        break;
                    case "IN":
                        loc = new Locale("en", "IN");
                        break;
                    case "IE":
                        loc = new Locale("en", "IE");
                        break;
                    case "MX":
                        loc = new Locale("es", "MX");
                        break;
                    case "NL":
                        loc = new Locale("nl", "NL");
                        break;
                    case "PL":
                        loc = new Locale("pl", "PL");
                        break;
                    case "PT":
                        loc = new Locale("pt", "PT");
                        break;
                    case "ES":
                        loc = new Locale("es", "ES");
                        break;
                    case "UK":
                        loc = new Locale("en", "GB");
                        break;
                    case "IC":
                        loc = new Locale("es", "IC");
                        break;
                    case "IT":
                        loc = new Locale("it", "IT");
                        break;
                    default:
                        loc = new Locale("en", "GB");
                        break;
                }
                Locale.Default = loc;
                Android.Content.Res.Configuration config = activityInstance.BaseContext.Resources.Configuration;
                config.Locale = loc;
                activityInstance.BaseContext.Resources.UpdateConfiguration(config, activityInstance.BaseContext.Resources.DisplayMetrics);
            }
        }

        /// <summary>
        /// Maps a country name or code, compared in upper case, to one of the app's codes, with UK
        /// returned for anything unrecognised; a null argument throws on ToUpper.
        /// </summary>
        public static string GetCountryCode(string countryName)
        {
            switch (countryName.ToUpper())
            {
                case "UK":
                    return "UK";
                case "SPAIN":
                    return "ES";
                case "IRELAND":
                    return "IE";
                case "IE":
                    return "IE";
                case "NL":
                    return "NL";
                case "INDIA":
                    return "IN";
                case "PORTUGAL":
                    return "PT";
                case "PT":
                    return "PORTUGAL";
                case "NETHERLANDS":
                    return "NL";
                case "AUSTRALIA":
                    return "AU";
                case "AU":
                    return "AU";
                case "POLAND":
                    return "PL";
                case "PL":
                    return "POLAND";
                case "MEXICO":
                    return "MX";
                case "CANARY ISLANDS":
                    return "IC";
                case "IC":
                    return "IC";
                case "ITALY":
                    return "IT";
                default:
                    return "UK";
            }
        }

        /// <summary>
        /// Accepts either the English country name or its two-letter code in any case and returns
        /// the two-letter code, with UK as the fallback; for example "spain" and "es" both give ES.
        /// </summary>
        public static string GetCountryCodeDeeplinking(string countryName)
        {
            switch (countryName.ToUpper())
            {
                case "UK":
                    return "UK";
                case "SPAIN":
                case "ES":
                    return "ES";
                case "IRELAND":
                case "IE":
                    return "IE";
                case "NETHERLANDS":
                case "NL":
                    return "NL";
                case "INDIA":
                case "IN":
                    return "IN";
                case "PORTUGAL":
                case "PT":
                    return "PT";
                case "AUSTRALIA":
                case "AU":
                    return "AU";
                case "POLAND":
                case "PL":
                    return "PL";
                case "MEXICO":
                case "MX":
                    return "MX";
                case "CANARY ISLANDS":
                case "IC":
                    return "IC";
                case "ITALY":
                case "IT":
                    return "IT";
                default:
                    return "UK";
            }
        }

        /// <summary>
        /// Translates a two-letter ISO region such as GB into the app's own codes, where GB becomes
        /// UK; matching is case-sensitive, and anything unlisted, including null, which C# routes
        /// to the default case, returns UK.
        /// </summary>
        public static string GetCountry(string countryName)
        {
            switch (countryName)
            {
                case "GB":
                    return "UK";
                case "ES":
                    return "ES";
                case "IE":
                    return "IE";
                case "IN":
                    return "IN";
                case "IC":
                    return "IC";
                case "PT":
                    return "PT";
                case "NL":
                    return "NL";
                case "AU":
                    return "AU";
                case "PL":
                    return "PL";
                case "MX":
                    return "MX";
                case "IT":
                    return "IT";
                default:
                    return "UK";
            }
        }

        /// <summary>
        /// Shows a text toast and sends any exception to TrackError instead of throwing. From API
        /// level 30 a new toast is made for each call; below that the one shared toast is cancelled
        /// if it is visible and its text is replaced, so quick repeated calls swap the message
        /// instead of queuing several toasts.
        /// </summary>
        public static void ShowToast(Android.Content.Context context, string text, ToastLength length = ToastLength.Short)
        {
            try
            {
                if ((int)Android.OS.Build.VERSION.SdkInt >= 30)
                {
                    Toast.MakeText(context, text, length).Show();
                }
                else
                {
                    if ((toast != null) && toast.View.IsShown)
                    {
                        toast.Cancel();
                    }
                    if (toast == null)
                    {
                        // The first call fixes the context the shared toast holds; later calls
                        // change only its text, so on these API levels the length argument of
                        // later calls has no effect.
                        toast = Toast.MakeText(context, text, length);
                    }
                    else
                    {
                        toast.SetText(text);
                    }
                    toast.Show();
                }
            }
            catch (Exception exception)
            {
                TrackError(exception);
            }
        }

        /// <summary>
        /// Same toast logic as ShowToast, but run through the activity's RunOnUiThread so it can be
        /// called from a background thread; activityInstance must not be null.
        /// </summary>
        public static void ShowToastNew(Activity activityInstance, string text, ToastLength length)
        {
            try
            {              
                activityInstance.RunOnUiThread(() =>
                {                    
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 30)
                    {
                        Toast.MakeText(activityInstance, text, length).Show();
                    }
                    else
                    {
                        if ((toast != null) && toast.View.IsShown)
                        {
                            toast.Cancel();
                        }
                        if (toast == null)
                        {
                            toast = Toast.MakeText(activityInstance, text, length);
                        }
                        else
                        {
                            toast.SetText(text);
                        }
                        toast.Show();
                    }
                });
            }
            catch (Exception exception)
            {
                TrackError(exception);
            }
        }

        /// <summary>
        /// Builds a custom toast view: a horizontal LinearLayout with the box-flag background,
        /// holding an error icon and then white 14 sp text. The padding is 10 dp converted to
        /// pixels, plus 5 extra pixels on the left and 1 on the right, and the text gets a further
        /// 25 px gap from the icon.
        /// </summary>
        public static void ShowCustomBoxFlagToast(Activity activityInstance, string text)
        {
            var llRoot = new LinearLayout(activityInstance);
            llRoot.SetBackgroundResource(Resource.Drawable.box_flag_background);
            var padding = 10;
            var paddingPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, padding,
                                                            activityInstance.Resources.DisplayMetrics);
            llRoot.SetPadding(paddingPx + 5, paddingPx, paddingPx + 1, paddingPx);
            llRoot.SetGravity(GravityFlags.Center);
            var llRootParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                              ViewGroup.LayoutParams.WrapContent);
            llRoot.LayoutParameters = llRootParams;
            var textView = new TextView(activityInstance);
            textView.SetTextColor(Color.ParseColor("#ffffff"));
            textView.Gravity = GravityFlags.Left;
            textView.SetPadding(25, 0, 0, 00);
            textView.Text = text;
            textView.TextSize = 14;
            // The toast object is created once from the application context and reused; each call
            // gives it a short duration and a new view.
            if (customToast == null)
                customToast = new Toast(activityInstance.ApplicationContext);
            customToast.Duration = ToastLength.Short;

            // Custom element:
            var customImage = new ImageView(activityInstance);
            customImage.SetImageResource(Resource.Drawable.error_icon);
            llRoot.AddView(customImage);

            // Text into Toast:
            llRoot.AddView(textView);
            customToast.View = llRoot;

            // If the earlier custom toast is still showing, this call cancels it and does not show
            // the new one; the next call shows it.
            if ((customToast != null) && customToast.View.IsShown)
            {
                customToast.Cancel();
            }
            else
            {
                customToast.Show();
            }
        }

        /// <summary>
        /// Cancels only the shared text toast; the custom box-flag toast and the per-call toasts
        /// made on API level 30 and above are not affected.
        /// </summary>
        public static void CancelToast()
        {
            if (toast != null)
            {
                toast.Cancel();
            }
        }

        /// <summary>
        /// Puts an error layout into its error state: hides the progress bar if the layout has one,
        /// fills in the title and subtitle, then makes the main error container visible. The title,
        /// subtitle and main layout views must exist.
        /// </summary>
        public static void HandlePostErrorState(ErrorLayout errorLayout, string title, string subTitle)
        {
            if (errorLayout.ProgressBar != null)
            {
                errorLayout.ProgressBar.Visibility = ViewStates.Gone;
            }
            errorLayout.ErrorTitle.Text = title;
            errorLayout.ErrorSubTitle.Text = subTitle;
            errorLayout.MainErrorLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Signs the UTF-8 bytes of data with the given key, using the Java Mac algorithm named by
        /// the third argument, and returns the raw MAC as Base64; a 32-byte HMAC-SHA256 result
        /// becomes a 44-character string. Any failure, such as an unknown algorithm name or an
        /// empty key, is rethrown as a SignatureException carrying the original message.
        /// </summary>
        public static string CalculateHMAC(string data, byte[] key, string HMAC_SHA256_ALGORITHM)
        {
            try
            {
                var signingKey = new SecretKeySpec(key, HMAC_SHA256_ALGORITHM);
                Mac mac = Mac.GetInstance(HMAC_SHA256_ALGORITHM);
                mac.Init(signingKey);
                var utf8EncodedBytes = System.Text.Encoding.UTF8.GetBytes(data);
                var rawHmac = mac.DoFinal(utf8EncodedBytes);
                string messageMac = Convert.ToBase64String(rawHmac);
                return messageMac;
            }
            catch (System.Exception e)
            {
                throw new SignatureException("Failed to generate HMAC : " + e.Message);
            }
        }

        /// <summary>
        /// Base64-encodes the UTF-8 bytes of the value, so non-ASCII text survives encoding;
        /// GetValue decodes as ASCII and so does not fully reverse this for such text.
        /// </summary>
        public static string ConvertToBase64String(string value)
        {
            var dataBytes = System.Text.Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(dataBytes);
        }

        /// <summary>
        /// Gives the English display name for an app country code, compared in upper case; unknown
        /// codes give United Kingdom, and null throws on ToUpper.
        /// </summary>
        public static string GetFullCountryName(string countryCode)
        {
            switch (countryCode.ToUpper())
            {
                case "UK":
                    return "United Kingdom";
                case "ES":
                    return "Spain";
                case "IE":
                    return "Ireland";
                case "IN":
                    return "India";
                case "IC":
                    return "Canary Islands";
                case "PT":
                    return "Portugal";
                case "NL":
                    return "Netherlands";
                case "AU":
                    return "Australia";
                case "MX":
                    return "Mexico";
                case "PL":
                    return "Poland";
                case "IT":
                    return "Italy";
                default:
                    return "United Kingdom";
            }
        }

        /// <summary>
        /// Gives a language code for each country for the PCA helpers; the Spanish-speaking codes
        /// ES, IC and MX all give es, and unknown codes give en.
        /// </summary>
        public static string PCALanguagePreference(string countryCode)
        {
            switch (countryCode.ToUpper())
            {
                case "UK":
                    return "en";
                case "ES":
                    return "es";
                case "IC":
                    return "es";
                case "IE":
                    return "en";
                case "IN":
                    return "en";
                case "PT":
                    return "pt";
                case "NL":
                    return "nl";
                case "AU":
                    return "";
                case "MX":
                    return "es";
                case "PL":
                    return "pl";
                case "IT":
                    return "it";
                default:
                    return "en";
            }
        }

        /// <summary>
        /// Gives the three-letter ISO 3166 country code for each app code; the Canary Islands share
        /// ESP with Spain, and unknown codes give GBR.
        /// </summary>
        public static string PCACountryCode(string countryCode)
        {
            switch (countryCode.ToUpper())
            {
                case "UK":
                    return "GBR";
                case "ES":
                    return "ESP";
                case "IE":
                    return "IRL";
                case "IN":
                    return "IND";
                case "PT":
                    return "PRT";
                case "NL":
                    return "NLD";
                case "AU":
                    return "AUS";
                case "MX":
                    return "MEX";
                case "PL":
                    return "POL";
                case "IC":
                    return "ESP";
                case "IT":
                    return "ITA";
                default:
                    return "GBR";
            }
        }

        /// <summary>
        /// Gives an IANA time-zone id for each app country code, falling back to Europe/London; all
        /// of Australia gets the single Sydney zone.
        /// </summary>
        public static string TimeZone(string countryCode)
        {
            switch (countryCode.ToUpper())
            {
                case "UK":
                    return "Europe/London";
                case "ES":
                    return "Europe/Paris";
                case "IC":
                    return "Europe/Paris";
                case "IE":
                    return "Europe/Dublin";
                case "IN":
                    return "Asia/Kolkata";
                case "PT":
                    return "Europe/Lisbon";
                case "NL":
                    return "Europe/Amsterdam";
                case "AU":
                    return "Australia/Sydney";
                case "MX":
                    return "Mexico/General";
                case "PL":
                    return "Europe/Warsaw";
                case "IT":
                    return "Europe/Rome";
                default:
                    return "Europe/London";
            }
        }

        /// <summary>
        /// Turns markup into plain text. It removes each &lt;...&gt; tag lazily, then any {...} run
        /// that contains no '&gt;', trims, collapses each run of whitespace to one space and cuts
        /// the result to 200 characters. For example "&lt;p&gt;Hi {x}\n there&lt;/p&gt;" becomes
        /// "Hi there". Because [^&gt;]+ is greedy, "{a} and {b}" is removed as one run.
        /// </summary>
        public static string StripTagsRegex(string source)
        {
            string value = Regex.Replace(Regex.Replace(Regex.Replace(source, "<.*?>", string.Empty), "{[^>]+}", string.Empty).Trim().Replace("  +", " "), "(\\s)+", " ");
            if (value.Length > 200)
            {
                return value.Substring(0, 200);
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Formats a date string as weekday, two-digit day, month name and four-digit year in
        /// Constants.Culture, or returns an empty string when the value lies in the future.
        /// Convert.ToDateTime runs before the try, so input it cannot parse throws. The future
        /// check happens only when the input also matches the ISO UTC pattern with milliseconds;
        /// input in any other format skips it and is always formatted.
        /// </summary>
        public static string StripTimeComponent(string inputValue)
        {
            DateTime objDate = Convert.ToDateTime(inputValue);
            CultureInfo cultureInfo = new CultureInfo(Constants.Culture);

            SimpleDateFormat isoUtcFormat = new SimpleDateFormat("yyyy-MM-dd'T'HH:mm:ss.SSS'Z'");
            try
            {
                var dateVal = isoUtcFormat.Parse(inputValue);
                // new Date() is the current instant, so Before is true exactly when the parsed
                // value lies ahead of now.
                return new Date().Before(dateVal) ? string.Empty : string.Format(cultureInfo, "{0:dddd, dd MMMM yyyy}", objDate);
            }
            catch (Exception)
            {
                return string.Format(cultureInfo, "{0:dddd, dd MMMM yyyy}", objDate);
            }
        }

        /// <summary>
        /// Subscribes to the push topic named after the current country code and records that code,
        /// so UnsubscribeToFirebaseTopic can later drop the same topic even after CountryCode has
        /// changed.
        /// </summary>
        public static void SubscribeToFirebaseTopics(Context context)
        {
            FirebaseMessaging.Instance.SubscribeToTopic(IxtaLialication.Current.CountryCode);
            PreferenceHelper.With(context)
                            .PutString("subscribedCountryCode", IxtaLialication.Current.CountryCode);
        }

        /// <summary>
        /// Advances a launch counter that cycles 1, 2, 3, 0: a stored 3 becomes 4, fails the &lt; 4
        /// test and is reset to 0, so the stored value always stays between 0 and 3.
        /// </summary>
        public static void GetGlobalNumberOfLaunch(Context context)
        {
            var updateTime = PreferenceHelper.With(context)
                                             .GetInt("launchTime", 0);
            updateTime = updateTime + 1;
            if (updateTime < 4)
            {
                PreferenceHelper.With(context)
                                .PutInt("launchTime", updateTime);
            }
            else
            {
                updateTime = 0;
                PreferenceHelper.With(context)
                                .PutInt("launchTime", updateTime);
            }
        }

        /// <summary>
        /// Leaves the topic for the current country code and also the one recorded at subscription,
        /// which covers a country change since then. The stored code is read before its key is
        /// removed; in the reverse order the read would get the empty default and the second
        /// unsubscribe would be skipped.
        /// </summary>
        public static void UnsubscribeToFirebaseTopic(Context context)
        {
            FirebaseMessaging.Instance.UnsubscribeFromTopic(IxtaLialication.Current.CountryCode);
            var previousSubscribedTopic = PreferenceHelper.With(context.ApplicationContext)
                                                          .GetString("subscribedCountryCode", "");
            PreferenceHelper.With(context).Remove("subscribedCountryCode");
            if (!string.IsNullOrEmpty(previousSubscribedTopic))
            {
                FirebaseMessaging.Instance.UnsubscribeFromTopic(previousSubscribedTopic);
            }
        }

        /// <summary>
        /// Stores the current local time under prefKey as DateTime.Ticks, which counts
        /// 100-nanosecond units from the start of the DateTime range.
        /// </summary>
        public static void addCommonSharedPreference(Activity mContext, string prefKey)
        {
            long installTimeInMilliSeconds;
            DateTime calendar = DateTime.Now;
            calendar = calendar.ToLocalTime();
            installTimeInMilliSeconds = calendar.Ticks;
            PreferenceHelper.With(mContext)
                            .Edit()
                            .PutLong(prefKey, installTimeInMilliSeconds)
                            .Commit();
        }

        /// <summary>
        /// Reads a long from the default shared preferences, returning 0 when the key is absent.
        /// </summary>
        public static long getCommonLongPreference(Activity mContext, string prefKey)
        {
            return Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(mContext)
                                                        .GetLong(prefKey, 0);
        }

        //Encryption and Decryption
        public static byte[] CreateKey(string key, int keyBytes = 32)
        {
            var saltBytes = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // placeholder salt
            // Chose what ever you think is best.
            var iterations = 300;
            // Derives a key of keyBytes bytes from the passphrase with PBKDF2 through
            // Rfc2898DeriveBytes, HMAC-SHA1 by default, over 300 iterations; the default 32 bytes
            // makes an AES-256 key. The same passphrase always yields the same key, which Decrypt
            // depends on to reverse Encrypt.
            var keyGenerator = new Rfc2898DeriveBytes(key, saltBytes, iterations);
            return keyGenerator.GetBytes(keyBytes);
        }

        /// <summary>
        /// Extension method that encrypts a string with AES under the key derived from privateKey
        /// and returns the ciphertext in Base64, a semicolon, then the IV in Base64. Aes.Create
        /// supplies a fresh random IV on each call, so the same text encrypts differently every
        /// time; null or empty input returns an empty string, which Decrypt maps back to empty.
        /// </summary>
        public static string Encrypt(this string clearValue)
        {
            if (string.IsNullOrEmpty(clearValue))
            {
                return "";
            }
            using (var aes = Aes.Create())
            {
                aes.Key = CreateKey(privateKey);
                // The IV travels with the ciphertext because Decrypt needs that same IV; Base64
                // never contains a semicolon, so the first semicolon always marks the split.
                return Convert.ToBase64String(AesEncryptStringToBytes(clearValue, aes.Key, aes.IV)) + ";" + Convert.ToBase64String(aes.IV);
            }
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of plainText with the given key and IV under the Aes defaults,
        /// CBC mode with PKCS7 padding, so the output fills whole 16-byte blocks: 5 bytes of text
        /// give 16, and exactly 16 give 32. Empty text, key or IV throws ArgumentNullException.
        /// </summary>
        static byte[] AesEncryptStringToBytes(string plainText, byte[] key, byte[] iv)
        {
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new ArgumentNullException("iv");
            byte[] encrypted;

            // Create an Aes object
            // with the specified key and IV.
            byte[] clearBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                // Create an encryptor to perform the stream transform.

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(clearBytes, 0, clearBytes.Length);
                        // FlushFinalBlock writes the padded last block before the bytes are read
                        // out; without it msEncrypt would lack the final block.
                        csEncrypt.FlushFinalBlock();
                    }
                    encrypted = msEncrypt.ToArray();
                }
            }
            return encrypted;
        }

        /// <summary>
        /// Everything after the first semicolon is taken as the IV and everything before it as the
        /// ciphertext; both are Base64-decoded and decrypted with the key derived from privateKey,
        /// so for "X;Y" the IV part is Y and the ciphertext part is X. Empty input returns empty,
        /// input with no semicolon makes Substring throw ArgumentOutOfRangeException, and bad
        /// Base64 throws FormatException.
        /// </summary>
        public static string Decrypt(this string encryptedValue)
        {
            if (string.IsNullOrEmpty(encryptedValue))
            {
                return "";
            }
            var ivValue = encryptedValue.Substring(encryptedValue.IndexOf(';') + 1, encryptedValue.Length - (encryptedValue.IndexOf(';') + 1));
            encryptedValue = encryptedValue.Substring(0, encryptedValue.IndexOf(';'));
            return AesDecryptStringFromBytes(System.Convert.FromBase64String(encryptedValue), CreateKey(privateKey), System.Convert.FromBase64String(ivValue));
        }

        /// <summary>
        /// Decrypts with the given key and IV and decodes the bytes as UTF-8; a wrong key or IV
        /// usually shows up as a CryptographicException when the padding is removed.
        /// </summary>
        static string AesDecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new ArgumentNullException("iv");

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;
            int length = int.MinValue;
            byte[] plainTextBytes = null;

            // Create an Aes object
            // with the specified key and IV.
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;

                // Open the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // The buffer is sized to the ciphertext, which is never shorter than the
                        // plaintext after padding is removed. The stream is read to its end, as
                        // one Read may hand back fewer bytes than are available.
                        plainTextBytes = new byte[cipherText.Length];
                        // With throwOnEndOfStream false, ReadAtLeast stops at the end of the
                        // stream and returns how many plaintext bytes it read: 16 bytes of
                        // ciphertext holding 5 bytes of text return 5.
                        length = csDecrypt.ReadAtLeast(plainTextBytes, plainTextBytes.Length, false);
                    }
                }
                // Only the first length bytes are decoded, so the unused zero bytes at the end of
                // the buffer never reach the string.
                plaintext = System.Text.Encoding.UTF8.GetString(plainTextBytes, 0, length);
            }

            return plaintext;
        }

        /// <summary>
        /// Shows a non-cancellable update dialog when the installed version code is non-zero and
        /// below the stored minVersion; for example, a stored 120 with an installed 118 shows it.
        /// With no minVersion stored the default of 0 never triggers it.
        /// </summary>
        public static void isForceUpdateRequired(Context context)
        {
            var minVersion = PreferenceHelper.With(context)
                                             .GetInt("minVersion", 0);
            var currentVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode;

            if (currentVersion != 0 && currentVersion < minVersion)
            {
                // A running onboarding screen is finished first, so it is not left open behind the
                // dialog.
                if(OnBoardingActivity.isRunning)
                    OnBoardingActivity.onBoardingActivity.Finish();

                var builder = new AlertDialog.Builder(context).Create();
                builder.SetTitle(GetStringResource(context, Resource.String.update_available));
                builder.SetMessage(GetStringResource(context, Resource.String.locked));
                builder.SetIcon(Resource.Drawable.appicon);
                builder.SetCancelable(false);
                builder.SetButton(GetStringResource(context, Resource.String.update), (c, ev) =>
                {
                    try
                    {
                        // Tries the Play Store app through the market scheme first; if starting
                        // that throws, for example because nothing handles the scheme, the same
                        // listing is opened as a web page, and a second failure goes to
                        // TrackError.
                        var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + Application.Context.PackageName));
                        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                        context.StartActivity(intent);
                    }
                    catch (System.Exception)
                    {
                        try
                        {
                            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + Application.Context.PackageName));
                            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                            context.StartActivity(intent);
                        }
                        catch (Exception exception)
                        {
                            TrackError(exception);
                        }
                    }
                });
                builder.Show();
                // Marks the three home-screen onboarding steps as completed; MemberEmailAlert sets
                // the same three flags.
                PreferenceHelper.With(context)
                                .PutBoolean("isHomeScreenBasketOnBoardingCompleted", true);
                PreferenceHelper.With(context)
                                .PutBoolean("isHomeScreenSaveForLaterOnBoardingCompleted", true);
                PreferenceHelper.With(context)
                                .PutBoolean("isHomeScreenMenuOnBoardingCompleted", true);
                return;
            }
        }

        /// <summary>
        /// Shows a non-cancellable dialog from the MemberEmailAlert layout. The second button's
        /// label depends on the login state when the dialog opens, but its click handler reads
        /// isLoggedIn again, opening My Account with the decrypted serialized user data when logged
        /// in and the sign-in screen otherwise.
        /// </summary>
        public static void MemberEmailAlert(Context context)
        {
            AlertDialog memberEmailAlert = new AlertDialog.Builder(context).Create();
            View view = (context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater).Inflate(Resource.Layout.MemberEmailAlert, null);
            ImageView imgBtnClose = view.FindViewById<ImageView>(Resource.Id.imgBtnclose);
            var imgBtnAlert = view.FindViewById<ImageView>(Resource.Id.imgBtnalert);
            TextView tvAlert = view.FindViewById<TextView>(Resource.Id.tvalert);
            TextView tvMessage = view.FindViewById<TextView>(Resource.Id.tvMessage);
            Button btnContinueAsGuest = view.FindViewById<Button>(Resource.Id.btnContinueAsGuest);
            Button btnMemberSignIn = view.FindViewById<Button>(Resource.Id.btnMemberSignIn);
            memberEmailAlert.SetView(view);
            memberEmailAlert.SetCancelable(false);
            tvAlert.Text = GetStringResource(context, Resource.String.are_you_sure);
            tvMessage.SetText(GetStringResource(context, Resource.String.MemberEmailAlertMessage), TextView.BufferType.Normal);
            var loggedIn = PreferenceHelper.With(context).GetDecryptedBoolean("isLoggedIn", false);
            if (loggedIn)
            {
                btnMemberSignIn.Text = GetStringResource(context, Resource.String.View);
            }
            else
            {
                btnMemberSignIn.Text = GetStringResource(context, Resource.String.MemberSignIn);
            }
            btnContinueAsGuest.Text = GetStringResource(context, Resource.String.OK);
            btnMemberSignIn.Click += delegate
            {
                if (PreferenceHelper.With(context).GetDecryptedBoolean("isLoggedIn", false))
                {
                    Intent myAccountIntent = new Intent(context, typeof(MyAccountActivity));
                    myAccountIntent.PutExtra("UserData", PreferenceHelper.With(context).GetDecryptedString("userDataSerialized", ""));
                    context.StartActivity(myAccountIntent);
                }
                else
                {

                    Intent intentSignInSignUpActivity = new Intent(context, typeof(UserSignInSignUpActivity));
                    context.StartActivity(intentSignInSignUpActivity);
                }
                memberEmailAlert.Dismiss();

            };
            btnContinueAsGuest.Click += delegate
            {
                memberEmailAlert.Dismiss();
            };
            // The close icon starts HomeActivity with NewTask and ClearTask, which clears the
            // activities already in the task, before dismissing the dialog; the OK button only
            // dismisses it.
            imgBtnClose.Click += delegate {
                Intent intent = new Intent(Application.Context, typeof(HomeActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                context.StartActivity(intent);
                memberEmailAlert.Dismiss();
            };

            memberEmailAlert.Show();
            PreferenceHelper.With(context)
                            .PutBoolean("isHomeScreenBasketOnBoardingCompleted", true);
            PreferenceHelper.With(context)
                            .PutBoolean("isHomeScreenSaveForLaterOnBoardingCompleted", true);
            PreferenceHelper.With(context)
                            .PutBoolean("isHomeScreenMenuOnBoardingCompleted", true);
        }

        /// <summary>
        /// Stores the last store-search keyword in the app-wide preferences;
        /// GetStoreSearchedKeywordInPreferences reads it back and returns an empty string until one
        /// has been saved.
        /// </summary>
        public static void SetStoreSearchedKeywordInPreferences(Activity activity, string keyword)
        {
            PreferenceHelper.With(activity.ApplicationContext)
                            .PutString("StoreSearchedKeyword", keyword);
        }

        public static string GetStoreSearchedKeywordInPreferences(Activity activity)
        {
            return PreferenceHelper.With(activity.ApplicationContext)
                            .GetString("StoreSearchedKeyword", "");
        }
    }
}
