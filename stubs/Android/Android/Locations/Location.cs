// Stand-in for android.location.Location: a position on the earth, with the distance to another
// (on a sphere of the earth's mean radius, within a few metres in a thousand of Android's figure).
using System;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        const double EarthRadiusMetres = 6371008.8;

        public Location(string provider)
        {
            Provider = provider;
        }

        internal string Provider { get; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        // Metres to dest along the great circle.
        public float DistanceTo(Location dest)
        {
            double lat1 = Radians(Latitude), lat2 = Radians(dest.Latitude);
            double dLat = lat2 - lat1, dLng = Radians(dest.Longitude - Longitude);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return (float)(2 * EarthRadiusMetres * Math.Asin(Math.Min(1, Math.Sqrt(a))));
        }

        static double Radians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
