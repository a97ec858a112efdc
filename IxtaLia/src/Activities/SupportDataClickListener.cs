/*
 * Turns a tap on a support row into navigation. The row's SupportData is serialized to JSON, and a
 * target screen is chosen from its URL marker or from the list title the caller passed in. The
 * JSON is attached under the "SupportData" extra, and the chosen activity is started from the
 * stored activity context.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Newtonsoft.Json;

namespace IxtaLia.Activities
{
    public class SupportDataClickListener : Activity, View.IOnClickListener
    {
        private readonly Activity activityContext;

        private readonly SupportData supportData;

        private readonly string title;

        public SupportDataClickListener(string title, Activity context, SupportData supportData)
        {
            activityContext = context;
            this.supportData = supportData;
            this.title = title;
        }

        public void OnClick(View view)
        {
            Intent intent = new Intent();
            // Serializing before the branch means every target gets the same JSON, including
            // AboutUsActivity.
            string SendSupportData = JsonConvert.SerializeObject(supportData);
            // The "AboutJalteNor" URL marker takes priority over the title, so that topic opens
            // the company information screen from either list.
            if (supportData.URL == "AboutJalteNor")
            {
                intent = new Intent(activityContext, typeof(AboutUsActivity));
            }
            else if (title == "Selling")
            {
                intent = new Intent(activityContext, typeof(SupportHelpSellingQuestionsActivity));
            }
            else if (title == "Buying")
            {
                intent = new Intent(activityContext, typeof(SupportHelpBuyingQuestionsActivity));
            }
            else
            {
                // Any title other than "Selling" or "Buying" ends up here, including the "Stores"
                // title that SupportHelpRegardsStoresActivity passes.
                intent = new Intent(activityContext, typeof(SupportHelpStoresQuestionsActivity));
            }

            // This key must match the one the question screens read back with GetStringExtra.
            intent.PutExtra("SupportData", SendSupportData);
            activityContext.StartActivity(intent);
        }
    }
}
