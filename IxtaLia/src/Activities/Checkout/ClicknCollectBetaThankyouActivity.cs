/*
 * Builds a confirmation page from intent extras alone. Store name, store id and server collection
 * id are read once in OnCreate, and the info text is picked out of a JSON list of content entries.
 * The store details button reuses the saved id and name, and continue shopping returns home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using IxtaLia.Helpers;
using Newtonsoft.Json;

namespace IxtaLia.Activities.Checkout
{
    /// <summary>
    /// Confirms a click and collect reservation made from the stock locator or the nearest stores
    /// list: the store, the reference the server gave, and the "what happens next" lines of the
    /// CMS content the caller already fetched for its popup.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ClicknCollectBetaThankyouActivity : BaseActivity
    {
        const string InfoContentKey = "pdp/clickandcollectbeta/popup/info/";

        Button storeDetailsBtn;
        Button continueShoppingBtn;
        int storeId;
        string storeName;

        protected override int layoutResource => Resource.Layout.cnc_thank_you_screen;
        protected override string screenName => "Click And Collect Thank You Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            storeName = Intent.GetStringExtra("StoreName");
            storeId = Intent.GetIntExtra("StoreId", 0);
            // A missing id reads 0, so the reference line then shows 0.
            int collectionId = Intent.GetIntExtra("ServerCollectionId", 0);

            FindViewById<TextView>(Resource.Id.thankYouStoreTextView).Text = GetResource(Resource.String.cnc_thank_you_store) + " " + storeName;
            FindViewById<TextView>(Resource.Id.thankYouReferenceTextView).Text = GetResource(Resource.String.cnc_thank_you_reference) + " " + collectionId;

            // Only the info lines are for this page; the rest of the content was the popup's.
            var contentData = JsonConvert.DeserializeObject<List<RalriLin.EntitiesV1.Content.Content>>(Intent.GetStringExtra("PassContent") ?? "null");
            // A missing extra is replaced by the text null, which deserializes to a null list, so
            // the info text is left as the layout has it.
            if (contentData != null)
            {
                // Entries need a key with the info prefix and non-empty content. Keys are sorted
                // as strings, so info/10 comes before info/2. Each line gets a bullet and passes
                // through Common.StripTagsRegex, then the lines are joined by newlines.
                var infoLines = contentData.Where(c => c.contentKey != null && c.contentKey.StartsWith(InfoContentKey) && !string.IsNullOrEmpty(c.content))
                                           .OrderBy(c => c.contentKey)
                                           .Select(c => " • " + Common.StripTagsRegex(c.content));
                FindViewById<TextView>(Resource.Id.thankYouInfoTextView).Text = string.Join("\n", infoLines);
            }

            storeDetailsBtn = FindViewById<Button>(Resource.Id.storeDetailsBtn);
            continueShoppingBtn = FindViewById<Button>(Resource.Id.continueShoppingBtn);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Attached on resume and removed on pause, so each button has one handler while the
            // screen is visible.
            storeDetailsBtn.Click += OnStoreDetailsClick;
            continueShoppingBtn.Click += OnContinueShoppingClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            storeDetailsBtn.Click -= OnStoreDetailsClick;
            continueShoppingBtn.Click -= OnContinueShoppingClick;
        }

        void OnStoreDetailsClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(StoreDetailsActivity));
            // Only the id and the name are set; every other field of the store passed on keeps its
            // default.
            intent.PutExtra("StoreData", JsonConvert.SerializeObject(new RalriLin.EntitiesV1.Store { StoreId = storeId, StoreName = storeName }));
            StartActivity(intent);
        }

        void OnContinueShoppingClick(object sender, EventArgs e)
        {
            NavigateToHomeScreen();
        }
    }
}
