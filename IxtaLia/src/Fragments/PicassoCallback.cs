/*
 * Reacts to a Picasso image load finishing: on success the image is stretched to fill the view and
 * shown, and on error it is fitted centered.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace IxtaLia.Fragments
{
    class PicassoCallback : Java.Lang.Object, Square.Picasso.ICallback
    {
        /// <summary>
        /// Must be assigned before the load completes, because every callback uses it without a
        /// null check.
        /// </summary>
        public ImageView imageView;

        public void OnSuccess()
        {
            imageView.SetScaleType(ImageView.ScaleType.FitXy);
            // Only success makes the view visible, so the error paths leave its visibility as it
            // was.
            imageView.Visibility = ViewStates.Visible;
        }

        public void OnError()
        {
            imageView.SetScaleType(ImageView.ScaleType.FitCenter);
        }
        public void OnError(Java.Lang.Exception p0)
        {
            imageView.SetScaleType(ImageView.ScaleType.FitCenter);
        }
    }
}
