/*
 * Shows a title-less activity that passes itself to Common.isForceUpdateRequired and then
 * finishes, so the activity exists only for that single call.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using IxtaLia.Helpers;

namespace IxtaLia.Activities
{
    [Activity(Label = "AppUpdateDialogActivity")]
    public class AppUpdateDialogActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

                Common.isForceUpdateRequired(this);

                // Finish runs as soon as the check returns, so nothing from this activity stays on
                // screen afterwards.
                Finish();

            }
            catch (Exception)
            {

            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }
    }
}
