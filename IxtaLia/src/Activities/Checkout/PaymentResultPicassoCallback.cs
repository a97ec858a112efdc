/*
 * Picasso callback that hides its ImageView when an image load fails and leaves it unchanged on
 * success. The imageView field must be set before the load starts.
 */
using Android.Runtime;
using Square.Picasso;
using Android.Widget;
using Android.Views;
using Java.Lang;

namespace IxtaLia.Activities.Checkout
{
    class PaymentResultPicassoCallback : Java.Lang.Object, ICallback
    {
        public ImageView imageView;

        public void OnSuccess()
        {

        }

        public void OnError()
        {
            imageView.Visibility = ViewStates.Gone;
        }

        public void OnError(Exception e)
        {
            imageView.Visibility = ViewStates.Gone;
        }
    }
}
