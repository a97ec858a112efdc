/*
 * A transparent activity that leaves no history and catches taps on push notifications. It routes
 * by the "notification_group" extra to the Play Store, a product list, a product detail page or a
 * blog post. It then cancels the notification by its id and closes itself. Unknown groups just
 * close.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using IxtaLia.Activities;
using IxtaLia.Activities.Content;
using Newtonsoft.Json;
using Org.Json;

namespace IxtaLia
{
    //This activity must be invoked for every notifications as you need to catch when user click and user intended action accordingly
    [Activity(Label = "NotificationHandlingActivity", ScreenOrientation = ScreenOrientation.Portrait, NoHistory =true, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/Theme.Transparent")]
  
  

    public class NotificationHandlingActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            NotificationManager notificationManager = this.GetSystemService(Context.NotificationService) as NotificationManager;
            // Defaults to 0 when the extra is missing, so the cancel below then targets id 0.
            int notificationId = Intent.GetIntExtra("notification_id", 0);
           
            // The group is lowercased before matching, so "App_Update" and "app_update" take the
            // same branch.
            switch (Intent.GetStringExtra("notification_group").ToLower())
            {
                //Action code for App update notification
                case "app_update":
                    
                    openPlayStore(this);
                    break;

                //Action code for product listing notification
                case "product_listing":

                    //open product listing
                    openProductList();
                    break;
                case "product_detail":
                    openProductDetails();            
                    break;
                //Action code for blog notification
                case "blog_detail":                   

                    var intent = new Intent(this, typeof(BlogDetailActivity));
                    intent.PutExtra("blogId", Intent.GetStringExtra("blog_id"));                    
                    StartActivity(intent);
                    break;

                default:
                    Finish();
                    break;
            }


            // Runs after every branch, so the tapped notification is removed from the tray
            // whichever screen was opened.
            notificationManager.Cancel(notificationId);
            Finish();
        }

        public void openProductList()
        {
            var intent = new Intent(this, typeof(ProductListActivity));
            intent.PutExtra("SearchQuery", Intent.GetStringExtra("search"));
            intent.PutExtra("BannerClick", true);
            // The static previous result is cleared before starting, so ProductListActivity starts
            // with no stored earlier search.
            ProductListActivity.previousSearchResultData = null;
            StartActivity(intent);
            Finish();
        }
        public void openProductDetails()
        {
            // The "box_id" extra fills both BoxId and BoxName, with all prices set to zero, so the
            // detail screen starts from this minimal Product; when the id is empty nothing is
            // started and OnCreate just closes.
            var superCatId = Intent.GetStringExtra("box_id");
            if (!string.IsNullOrEmpty(superCatId))
            {
                var data = JsonConvert.SerializeObject(new Product { BoxId = superCatId, BoxName = superCatId ,SellPrice= 0m,CashPrice=0m,ExchangePrice=0m});
                var Intent = new Intent(ApplicationContext, typeof(ProductInfoActivity));
                Intent.PutExtra("BoxData", data);
                Intent.PutExtra("HandleOnBackClick", true);
                StartActivity(Intent);
                Finish();
            }
        }
        public void openPlayStore(Context context)
        {
            // Opens the store listing for this app's own package through a market URI; NewTask is
            // set because the given context need not be an activity.
            Intent intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse("market://details?id=" + Application.Context.PackageName));
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            context.StartActivity(intent);

            Finish();

        }
   

        /// <summary>
        /// Finishing on pause as well stops this activity from staying alive under the screen it
        /// just started.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            Finish();
        }
    }
}
