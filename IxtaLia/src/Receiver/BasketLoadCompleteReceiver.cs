/*
 * Asks the activity it was built with to refresh its options menu when the basket-load-complete
 * broadcast arrives.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System;

namespace IxtaLia.Receiver
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "IxtaLia.Receiver.BasketLoadCompleteReceiver" })]
    class BasketLoadCompleteReceiver : BroadcastReceiver
    {
        private Activity activity = null;

        // The parameterless form leaves activity null, so OnReceive then does nothing.
        public BasketLoadCompleteReceiver()
        {

        }
        public BasketLoadCompleteReceiver(Activity activity)
        {
            this.activity = activity;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                // If the activity is not a BaseActivity, the as-cast gives null, and the resulting
                // exception goes to TrackError.
                if (activity != null)
                    (activity as Activities.BaseActivity).InvalidateOptionsMenuEvent(activity);
            }
            catch (Exception e)
            {
                Helpers.Common.TrackError(e);
            }
        }
    }
}
