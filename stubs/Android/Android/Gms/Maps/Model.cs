// Stand-in for Play services' map model (com.google.android.gms.maps.model): positions, bounds,
// markers and their options, camera positions and marker icons.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            // As Google's: latitude kept within the poles, longitude brought into [-180, 180).
            Latitude = Math.Max(-90, Math.Min(90, latitude));
            Longitude = -180 <= longitude && longitude < 180 ? longitude : ((longitude - 180) % 360 + 360) % 360 - 180;
        }

        internal double Latitude { get; }

        internal double Longitude { get; }

        public override string ToString()
        {
            return "(" + Latitude.ToString("0.######", CultureInfo.InvariantCulture) + "," + Longitude.ToString("0.######", CultureInfo.InvariantCulture) + ")";
        }
    }

    public sealed class LatLngBounds : Java.Lang.Object
    {
        LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        internal LatLng Southwest { get; }

        internal LatLng Northeast { get; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly List<LatLng> points = new List<LatLng>();

            public Builder Include(LatLng point)
            {
                points.Add(point);
                return this;
            }

            public LatLngBounds Build()
            {
                if (points.Count == 0)
                {
                    throw new Java.Lang.RuntimeException("no included points");
                }
                // Longitudes are taken as a plain minimum and maximum here, so points either side
                // of the 180° meridian give a box round most of the globe; Google's builder picks
                // the narrower span across that meridian.
                return new LatLngBounds(new LatLng(points.Min(p => p.Latitude), points.Min(p => p.Longitude)), new LatLng(points.Max(p => p.Latitude), points.Max(p => p.Longitude)));
            }
        }
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        internal CameraPosition(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        internal LatLng Target { get; }

        internal float Zoom { get; }

        public sealed class Builder : Java.Lang.Object
        {
            LatLng target;
            float zoom;

            public Builder Target(LatLng location)
            {
                target = location;
                return this;
            }

            public Builder Zoom(float level)
            {
                zoom = level;
                return this;
            }

            public CameraPosition Build()
            {
                return new CameraPosition(target, zoom);
            }
        }
    }

    // A marker's picture: a drawable of the app.
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(int resourceId)
        {
            ResourceId = resourceId;
        }

        internal int ResourceId { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId)
        {
            return new BitmapDescriptor(resourceId);
        }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position { get; private set; }

        internal string Title { get; private set; }

        internal BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        internal Marker(MarkerOptions options)
        {
            if (options.Position == null)
            {
                throw new Java.Lang.IllegalArgumentException("Marker position must be set");
            }
            Position = options.Position;
            Title = options.Title;
        }

        internal LatLng Position { get; }

        public string Title { get; }
    }
}
