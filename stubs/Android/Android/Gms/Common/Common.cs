// Stand-in for Play services' common parts: GoogleApiAvailability (the stand-in phone has Play
// services: the stand-ins of location and maps), ConnectionResult, and the API exceptions and
// status codes a Play services call fails with.
using Android.App;
using Android.Content;
using AndroidStandIn;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        GoogleApiAvailability()
        {
        }

        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.Success;
        }

        // No error of Play services can be mended by the person on the stand-in phone.
        public bool IsUserResolvableError(int errorCode)
        {
            return false;
        }

        public string GetErrorString(int errorCode)
        {
            return errorCode == ConnectionResult.Success ? "SUCCESS" : "UNKNOWN_ERROR_CODE(" + errorCode + ")";
        }
    }
}

namespace Android.Gms.Common.Apis
{
    public static class CommonStatusCodes
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
    }

    // A Play services call that failed, with its status code. (The stand-in's calls don't fail:
    // the app only casts a failure to these.)
    public class ApiException : Java.Lang.Exception
    {
        internal ApiException()
        {
        }

        public int StatusCode { get; }
    }

    // A failure the person could mend in a system dialog (turning location on); the dialog would
    // be cancelled, as the phone's position is the host's to set.
    public class ResolvableApiException : ApiException
    {
        internal ResolvableApiException()
        {
        }

        public void StartResolutionForResult(Activity activity, int requestCode)
        {
            Statuses.Resolve(activity, requestCode);
        }
    }

    public sealed class Statuses : Java.Lang.Object
    {
        Statuses()
        {
        }

        public int StatusCode { get; }

        public void StartResolutionForResult(Activity activity, int requestCode)
        {
            Resolve(activity, requestCode);
        }

        internal static void Resolve(Activity activity, int requestCode)
        {
            Device.OpenExternal("location settings dialog");
            UiLooper.Instance.Post(() => activity.PerformActivityResult(requestCode, Result.Canceled, null), 0, null);
        }
    }

    // The older client of Play services' APIs: held by the app, never made.
    public abstract class GoogleApiClient : Java.Lang.Object
    {
        GoogleApiClient()
        {
        }
    }
}
