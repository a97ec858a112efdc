/*
 * Forwards a pre-login settings broadcast to the activity it was built with by calling that
 * activity's ReceivedEvent.
 */
using Android.App;
using Android.Content;
using System;

namespace IxtaLia.Receiver
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "IxtaLia.Receiver.PreLoginSettingsReceiver" })]

    public class PreLoginSettingsReceiver : BroadcastReceiver
    {
        private Activity activity = null;

        // Built this way, the receiver has no activity and OnReceive does nothing.
        public PreLoginSettingsReceiver()
        {
        }

        public PreLoginSettingsReceiver(Activity activity)
        {
            this.activity = activity;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                if (activity != null)
                {
                    // GetType matches the exact runtime type, so only an instance of BaseActivity
                    // itself or of HomeActivity is handled; any other type is ignored.
                    if (activity.GetType() == typeof(Activities.BaseActivity))
                    {
                        (activity as Activities.BaseActivity).ReceivedEvent(activity);
                    }
                    else if (activity.GetType() == typeof(Activities.HomeActivity))
                    {
                        (activity as Activities.HomeActivity).ReceivedEvent(activity);
                    }
                }

            }
            catch (Exception e)
            {
                Helpers.Common.TrackError(e);
            }
        }
    }
}
