/*
 * Makes tapped text open a support screen: the setting isFreshDeskSupportEnabled picks which of
 * two activities OnClick starts, using the activity given at construction.
 */
using System;
using Android.Runtime;
using Android.Text.Style;
using Android.Views;
using Microsoft.AppCenter.Crashes;

namespace IxtaLia.Activities.Checkout
{
    internal class AddVoucherClickableSpan : ClickableSpan
    {
        /// <summary>
        /// OnClick starts the support screen from this activity, while the intent itself is built
        /// from the application context.
        /// </summary>
        private Android.App.Activity activityInstance;

        public AddVoucherClickableSpan(Android.App.Activity activityInstance)
        {
            this.activityInstance = activityInstance;
        }

        public override void OnClick(View widget)
        {
            // Any exception from reading settings or starting an activity is caught here, so it
            // does not leave OnClick.
            try
            {
                // The setting is read on every tap, so a changed value takes effect on the next
                // click.
                if (IxtaLialication.Current.AppSettings.isFreshDeskSupportEnabled)
                {
                    Android.Content.Intent intent = new Android.Content.Intent(Android.App.Application.Context, typeof(Activities.Content.SupportFreshDeskActivity));
                    activityInstance.StartActivity(intent);
                }
                else
                {
                    Android.Content.Intent intent = new Android.Content.Intent(Android.App.Application.Context, typeof(SupportMainActivity));
                    activityInstance.StartActivity(intent);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
