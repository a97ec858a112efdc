// The stand-in phone's position: none until the host sets one (Phone.Location). Location update
// requests (the fused location client's) hear it on the UI thread: at once when it is known, then
// each time the host moves the phone, until removed or their number of updates is reached.
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Location;

namespace AndroidStandIn
{
    internal static class PhoneLocation
    {
        sealed class Updates
        {
            public LocationCallback Callback;
            public int Left;
        }

        static readonly object gate = new object();
        static readonly List<Updates> requests = new List<Updates>();
        static double? latitude, longitude;

        // The position now; null when the phone has none.
        public static Android.Locations.Location Current
        {
            get
            {
                lock (gate)
                {
                    return latitude == null ? null : new Android.Locations.Location("fused") { Latitude = latitude.Value, Longitude = longitude.Value };
                }
            }
        }

        public static void Set(double lat, double lng)
        {
            List<Updates> all;
            lock (gate)
            {
                latitude = lat;
                longitude = lng;
                all = requests.ToList();
            }
            foreach (var updates in all)
            {
                Deliver(updates);
            }
        }

        // A callback asked again replaces its earlier request.
        public static void Request(LocationCallback callback, int count)
        {
            var updates = new Updates { Callback = callback, Left = count };
            bool known;
            lock (gate)
            {
                requests.RemoveAll(u => u.Callback == callback);
                requests.Add(updates);
                known = latitude != null;
            }
            if (known)
            {
                Deliver(updates);
            }
        }

        public static void Remove(LocationCallback callback)
        {
            lock (gate)
            {
                requests.RemoveAll(u => u.Callback == callback);
            }
        }

        // The app's process is gone: so are its requests (the position stays).
        public static void Reset()
        {
            lock (gate)
            {
                requests.Clear();
            }
        }

        static void Deliver(Updates updates)
        {
            UiLooper.Instance.Post(() =>
            {
                var location = Current;
                lock (gate)
                {
                    if (location == null || !requests.Contains(updates))
                    {
                        return;
                    }
                    if (--updates.Left <= 0)
                    {
                        requests.Remove(updates);
                    }
                }
                updates.Callback.OnLocationResult(new LocationResult(location));
            }, 0, null);
        }
    }
}
