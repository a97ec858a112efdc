/*
 * Toggles an overlay on focus changes of whatever view it is registered on: gaining focus empties
 * the stored EditText and shows the overlay, losing focus hides it.
 */
using System;
using Android.Views;

namespace IxtaLia.Activities
{
    class OnEditViewFocusChangeListener : Java.Lang.Object, View.IOnFocusChangeListener
    {
        private readonly View overlayView;
        private readonly Android.Widget.EditText pcaEditText;

        public OnEditViewFocusChangeListener(View overlayView, Android.Widget.EditText pcaEditText)
        {
            this.overlayView = overlayView;
            this.pcaEditText = pcaEditText;
        }

        public void OnFocusChange(View v, bool hasFocus)
        {
            if (hasFocus)
            {
                // The text is cleared on every focus gain, so earlier input is discarded.
                pcaEditText.Text = "";
                overlayView.Visibility = ViewStates.Visible;
            }
            else
            {
                // Gone also removes the overlay from layout, unlike Invisible.
                overlayView.Visibility = ViewStates.Gone;
            }
        }
    }
}
