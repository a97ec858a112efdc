// Stand-in for android.content.BroadcastReceiver: gets the broadcasts whose action its filter
// matches, on the UI thread (see AndroidStandIn.Device.SendBroadcast).
namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}
