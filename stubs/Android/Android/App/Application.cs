// Stand-in for android.app.Application and android.app.Service: the app's process-wide object
// (created once by the stand-in phone, which calls its OnCreate) and its background services
// (created on the first StartService, then OnStartCommand for each start).
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidStandIn;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        internal Application()
        {
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        // Xamarin's Application.Context: the running app's context.
        public static Context Context
        {
            get { return Device.Application; }
        }

        public virtual void OnCreate()
        {
        }
    }

    public enum StartCommandResult
    {
        NotSticky = 2
    }

    [Flags]
    public enum StartCommandFlags
    {
    }

    public abstract class Service : ContextWrapper
    {
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.NotSticky;
        }

        public void StopSelf()
        {
            Device.StopService(this);
        }

        public abstract IBinder OnBind(Intent intent);
    }
}

namespace Android.OS
{
    // A bound service's interface to its clients (Service.OnBind); the stand-in binds none.
    public interface IBinder
    {
    }
}
