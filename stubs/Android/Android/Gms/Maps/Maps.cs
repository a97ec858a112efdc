// Stand-in for Play services' maps (com.google.android.gms.maps): a MapView and its GoogleMap keep
// their markers and camera, drawn nowhere; the screen dump lists them. A tap on the map clicks it
// where the camera looks; the host taps a marker's info window as a row of the map (Phone.Row).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidStandIn;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapView : FrameLayout
    {
        GoogleMap map;

        public MapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // The map's lifecycle, which its screen forwards: nothing to do on the stand-in.
        public void OnCreate(Bundle savedInstanceState)
        {
        }

        public void OnResume()
        {
        }

        public void OnPause()
        {
        }

        public void OnDestroy()
        {
        }

        public void OnLowMemory()
        {
        }

        public void OnSaveInstanceState(Bundle outState)
        {
        }

        internal GoogleMap Map
        {
            get { return map ?? (map = new GoogleMap(this)); }
        }

        // The map is handed over on the UI thread, after the current work.
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            UiLooper.Instance.Post(() => callback.OnMapReady(Map), 0, null);
        }

        internal override bool OnTap()
        {
            if (map?.Camera != null)
            {
                map.Click(map.Camera.Target);
                return true;
            }
            return base.OnTap();
        }

        internal override string DescribeState()
        {
            if (map == null)
            {
                return null;
            }
            var text = "map";
            if (map.Camera != null)
            {
                text += " camera " + map.Camera.Target + " zoom " + map.Camera.Zoom.ToString("0.#", CultureInfo.InvariantCulture);
            }
            if (map.Markers.Count > 0)
            {
                text += " markers: " + string.Join("; ", map.Markers.Select((m, i) => "[" + i + "] " + TextView.Quote(m.Title ?? "") + " " + m.Position));
            }
            return text;
        }
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        internal UiSettings()
        {
        }

        public bool CompassEnabled { get; set; } = true;

        public bool MyLocationButtonEnabled { get; set; } = true;

        public bool MapToolbarEnabled { get; set; } = true;

        public bool ZoomGesturesEnabled { get; set; } = true;
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        public interface IOnInfoWindowClickListener
        {
            void OnInfoWindowClick(Marker marker);
        }

        public sealed class MapClickEventArgs : EventArgs
        {
            internal MapClickEventArgs(LatLng point)
            {
                Point = point;
            }

            internal LatLng Point { get; }
        }

        public sealed class MarkerClickEventArgs : EventArgs
        {
            internal MarkerClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }

        readonly MapView view;
        IOnInfoWindowClickListener infoWindowClickListener;

        internal GoogleMap(MapView view)
        {
            this.view = view;
        }

        public UiSettings UiSettings { get; } = new UiSettings();

        internal List<Marker> Markers { get; } = new List<Marker>();

        // Where the camera looks; null until it is moved.
        internal CameraPosition Camera { get; private set; }

        public event EventHandler<MapClickEventArgs> MapClick;

        public Marker AddMarker(MarkerOptions options)
        {
            view.CheckThread();
            var marker = new Marker(options);
            Markers.Add(marker);
            return marker;
        }

        // Takes every marker off the map.
        public void Clear()
        {
            view.CheckThread();
            Markers.Clear();
        }

        public void MoveCamera(CameraUpdate update)
        {
            view.CheckThread();
            Camera = update.Apply(view);
        }

        // No animation on the stand-in: the camera is at once where it ends.
        public void AnimateCamera(CameraUpdate update)
        {
            MoveCamera(update);
        }

        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener)
        {
            infoWindowClickListener = listener;
        }

        internal void Click(LatLng point)
        {
            MapClick?.Invoke(this, new MapClickEventArgs(point));
        }

        // The info window of marker n is tapped.
        internal void ClickInfoWindow(int n)
        {
            if (n < 0 || n >= Markers.Count)
            {
                throw new AppException("The map has no marker " + n);
            }
            infoWindowClickListener?.OnInfoWindowClick(Markers[n]);
        }
    }

    // A move of a map's camera, worked out against the map's size when applied.
    public sealed class CameraUpdate : Java.Lang.Object
    {
        readonly Func<MapView, CameraPosition> position;

        internal CameraUpdate(Func<MapView, CameraPosition> position)
        {
            this.position = position;
        }

        internal CameraPosition Apply(MapView view)
        {
            return position(view);
        }
    }

    public static class CameraUpdateFactory
    {
        const float MaxZoom = 21;

        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition)
        {
            return new CameraUpdate(view => cameraPosition);
        }

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            return new CameraUpdate(view => new CameraPosition(latLng, zoom));
        }

        // The bounds fill the map, less padding px on each side. A map not sized by its layout
        // counts as square, as wide as the screen.
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding)
        {
            return new CameraUpdate(view => Fit(bounds, view.Width, view.Height > 0 ? view.Height : view.Width, padding));
        }

        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int width, int height, int padding)
        {
            return new CameraUpdate(view => Fit(bounds, width, height, padding));
        }

        // The largest zoom at which the bounds fit (the world is 256 px wide at zoom 0, in Web
        // Mercator), looking at their middle.
        static CameraPosition Fit(LatLngBounds bounds, int width, int height, int padding)
        {
            double west = bounds.Southwest.Longitude, east = bounds.Northeast.Longitude;
            double south = Mercator(bounds.Southwest.Latitude), north = Mercator(bounds.Northeast.Latitude);
            double xFraction = (east - west) / 360;
            double yFraction = (north - south) / (2 * Math.PI);
            double zoom = MaxZoom;
            if (xFraction > 0)
            {
                zoom = Math.Min(zoom, Math.Log(Math.Max(1, width - 2 * padding) / 256.0 / xFraction, 2));
            }
            if (yFraction > 0)
            {
                zoom = Math.Min(zoom, Math.Log(Math.Max(1, height - 2 * padding) / 256.0 / yFraction, 2));
            }
            double middle = Math.Atan(Math.Sinh((north + south) / 2)) * 180 / Math.PI;
            return new CameraPosition(new LatLng(middle, (west + east) / 2), (float)Math.Max(0, zoom));
        }

        static double Mercator(double latitude)
        {
            double radians = latitude * Math.PI / 180;
            return Math.Log(Math.Tan(Math.PI / 4 + radians / 2));
        }
    }
}
