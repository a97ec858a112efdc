/*
 * Pairs a service type with an image URL, a navigation URL and the ImageView that shows it.
 */
using Android.Widget;
using System;

namespace IxtaLia.Wrappers
{
    public class LanraniaCheckoutImage
    {
        public String ServiceType { get; set; }
        public string ImageUrl { get; set; }
        public string NavigationUrl { get; set; }
        public ImageView ImageView { get; set; }
    }
}
