// Stand-in for Play services' fused location (com.google.android.gms.location): the phone's
// position as the host sets it (Phone.Location). The phone's location setting is on, so the
// settings check succeeds; until the host sets a position no fix comes (the app's own time-out
// tells the person it can't locate them). Each update request hears the position: at once if it
// is known, and whenever the host sets it, up to the request's number of updates.
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;
using Android.OS;
using AndroidStandIn;

namespace Android.Gms.Location
{
    public static class LocationServices
    {
        public static FusedLocationProviderClient GetFusedLocationProviderClient(Context context)
        {
            return new FusedLocationProviderClient(context);
        }

        public static SettingsClient GetSettingsClient(Context context)
        {
            return new SettingsClient();
        }
    }

    public static class LocationSettingsStatusCodes
    {
        public const int Success = CommonStatusCodes.Success;
        public const int ResolutionRequired = CommonStatusCodes.ResolutionRequired;
        public const int SettingsChangeUnavailable = 8502;
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;

        // How many updates are wanted (no limit unless set).
        internal int NumUpdates { get; private set; } = int.MaxValue;

        public LocationRequest SetInterval(long millis)
        {
            return this;
        }

        public LocationRequest SetFastestInterval(long millis)
        {
            return this;
        }

        public LocationRequest SetNumUpdates(int numUpdates)
        {
            if (numUpdates <= 0)
            {
                throw new Java.Lang.IllegalArgumentException("invalid numUpdates: " + numUpdates);
            }
            NumUpdates = numUpdates;
            return this;
        }

        public LocationRequest SetPriority(int priority)
        {
            return this;
        }
    }

    public class LocationSettingsRequest : Java.Lang.Object
    {
        LocationSettingsRequest()
        {
        }

        public class Builder : Java.Lang.Object
        {
            public Builder AddLocationRequest(LocationRequest request)
            {
                return this;
            }

            public LocationSettingsRequest Build()
            {
                return new LocationSettingsRequest();
            }
        }
    }

    // What a successful settings check hands its listeners.
    internal sealed class LocationSettingsResponse : Java.Lang.Object
    {
    }

    // The result of the older settings API, which no call of the stand-in makes.
    public sealed class LocationSettingsResult : Java.Lang.Object
    {
        LocationSettingsResult()
        {
        }

        public Statuses Status { get; }
    }

    public class SettingsClient : Java.Lang.Object
    {
        internal SettingsClient()
        {
        }

        public Task CheckLocationSettings(LocationSettingsRequest request)
        {
            return Task.FromResult(new LocationSettingsResponse());
        }
    }

    public class FusedLocationProviderClient : Java.Lang.Object
    {
        readonly Context context;

        internal FusedLocationProviderClient(Context context)
        {
            this.context = context;
        }

        // Needs a location permission, as on Android.
        public Task RequestLocationUpdates(LocationRequest request, LocationCallback callback, Looper looper)
        {
            if (context.CheckSelfPermission(Manifest.Permission.AccessFineLocation) != Permission.Granted
                && context.CheckSelfPermission(Manifest.Permission.AccessCoarseLocation) != Permission.Granted)
            {
                throw new Java.Lang.SecurityException("Client must have ACCESS_FINE_LOCATION or ACCESS_COARSE_LOCATION permission to request location updates");
            }
            PhoneLocation.Request(callback, request.NumUpdates);
            return Task.FromResult(null);
        }

        public Task RemoveLocationUpdates(LocationCallback callback)
        {
            PhoneLocation.Remove(callback);
            return Task.FromResult(null);
        }
    }

    public class LocationCallback : Java.Lang.Object
    {
        public virtual void OnLocationResult(LocationResult result)
        {
        }
    }

    public class LocationResult : Java.Lang.Object
    {
        internal LocationResult(Android.Locations.Location location)
        {
            LastLocation = location;
        }

        public Android.Locations.Location LastLocation { get; }
    }
}
