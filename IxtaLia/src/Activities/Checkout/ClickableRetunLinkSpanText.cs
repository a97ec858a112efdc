/*
 * Makes a span of text act as a link: a tap opens a fixed external returns web page through a view
 * intent started from the given activity. The span is drawn in a fixed blue with no underline.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;

namespace IxtaLia.Activities.Checkout
{
    class ClickableRetunLinkSpanText : ClickableSpan
    {

        private Activity activityInstance;

        public ClickableRetunLinkSpanText(Activity activityInstance)
        {
            this.activityInstance = activityInstance;
        }

        public override void OnClick(View widget)
        {
            Intent intent = new Intent(Intent.ActionView);
            // The system chooses which installed app handles this view intent for the web address.
            intent.SetData(Android.Net.Uri.Parse("https://return.auspost.com.au/JALTENOR_AU"));
            activityInstance.StartActivity(intent);
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            base.UpdateDrawState(ds);
            ds.Color = Color.ParseColor("#2F54FF");
            ds.UnderlineText = false;
        }
    }
}
