/*
 * Displays a hosted web form inside a WebView, with a toolbar back arrow that acts like the system
 * back button. OnCreate finds the toolbar views, then configures the WebView and starts loading
 * it. The back arrow's click handler is attached on resume and detached on pause, and the WebView
 * is destroyed along with the activity.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;

namespace IxtaLia.Activities
{
    [Activity(Label = "OnlineFormActivity")]
    public class OnlineFormActivity : BaseActivity
    {
        WebView onlineForm;

        ImageView subTitleBackImage;
        TextView subTitleText;

        protected override int layoutResource => Resource.Layout.activity_online_form;

        protected override string screenName => "Online Form Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();
            BazaarVoiceInitAsync();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Attaching here and removing in OnPause keeps exactly one subscription while the
            // activity is in the foreground.
            if (subTitleBackImage != null)
            {
                subTitleBackImage.Click += SubTitleBackImage_Click;
            }
        }

        private void SubTitleBackImage_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (subTitleBackImage != null)
            {
                subTitleBackImage.Click -= SubTitleBackImage_Click;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (onlineForm != null)
            {
                // Destroy releases the WebView's internal resources once the activity is torn
                // down.
                onlineForm.Destroy();
            }
        }

        private void FindControls()
        {
            subTitleBackImage = FindViewById<ImageView>(Resource.Id.toolbar_image_sub_title_back);
            subTitleText = FindViewById<TextView>(Resource.Id.toolbar_text_sub_title);
        }

        private void InitVariables()
        {

        }

        /// <summary>
        /// The method contains no await, so it runs to completion synchronously when OnCreate calls
        /// it without awaiting.
        /// </summary>
        private async Task BazaarVoiceInitAsync()
        {
            onlineForm = FindViewById<WebView>(Resource.Id.online_form);
            // JavaScript, DOM storage and multiple-window support let the embedded form's scripts
            // run and open new windows.
            onlineForm.Settings.JavaScriptEnabled = true;
            onlineForm.Settings.JavaScriptCanOpenWindowsAutomatically = true;

            onlineForm.Settings.DomStorageEnabled = true;
            onlineForm.Settings.SetSupportMultipleWindows(true);
            onlineForm.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            onlineForm.Settings.SetEnableSmoothTransition(true);

            // LoadUrl returns at once, and the page fills the WebView when loading finishes.
            onlineForm.LoadUrl("https://docs.google.com/forms/d/e/1FAIpQLSfV9qwH07cgudGbO2rTp3iUeGAiKVk4G840hha2xHXrtw7HLw/viewform?embedded=true");
        }
    }
}
