/*
 * Opens the app-update dialog activity whenever a broadcast with this receiver's action arrives.
 */
using Android.App;
using Android.Content;
using System;

namespace IxtaLia.Receiver
{
    [BroadcastReceiver()]
    [IntentFilter(new[] { "IxtaLia.Receiver.AppUpdateReceiver" })]
    public class AppUpdateReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                var newActivity = new Intent(context, typeof(Activities.AppUpdateDialogActivity));
                // NewTask is required because a receiver's context is not an activity; any failure
                // to start the activity is dropped without notice.
                newActivity.SetFlags(ActivityFlags.NewTask);
                context.StartActivity(newActivity);
            }
            catch (Exception)
            {
                return;
            }
        }
    }

}
