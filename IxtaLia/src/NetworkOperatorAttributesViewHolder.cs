/*
 * Row view holders for network-operator and phone-condition lists. Each caches a single name
 * TextView and derives from Java.Lang.Object so it can be stored as a view's Tag.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using IxtaLia.Helpers;
using RalriLin;
using Android.Content;
using Android.Graphics;
using Square.Picasso;
using Android.Webkit;
using Android.Preferences;
using Java.Security;

namespace IxtaLia
{
    public class NetworkOperatorAttributesViewHolder : Java.Lang.Object
    {
        public TextView Name { get; set; }

    }

    public class PhoneConditionAttributesViewHolder : Java.Lang.Object
    {
        public TextView Name { get; set; }

    }
}
