/*
 * Recolors a search box's text and its vertical divider as the user types. One pair of colors
 * applies while the box is empty and another once it holds text. Only OnTextChanged does any work;
 * the other watcher callbacks are empty.
 */
using Android.Text;
using Android.Widget;
using Java.Lang;
using System;

namespace IxtaLia.ProductListing
{
    public class OnEditTextChangeListener : Java.Lang.Object, ITextWatcher
    {
        EditText searchEditView;
        ImageView myLocationImage;
        Android.Views.View searchEditViewVerticalDivider;

        public OnEditTextChangeListener(EditText searchEditView, ImageView myLocationImage, Android.Views.View searchEditViewVerticalDivider)
        {
            this.searchEditView = searchEditView;
            this.searchEditViewVerticalDivider = searchEditViewVerticalDivider;
        }

        public void AfterTextChanged(IEditable s)
        {
        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
        }

        public void Dispose()
        {
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            // Reads the EditText's current Text rather than the s argument, and treats null and
            // empty text alike.
            if (string.IsNullOrEmpty(searchEditView.Text))
            {
                searchEditView.SetTextColor(Android.Graphics.Color.Rgb(102, 102, 102));
                searchEditViewVerticalDivider.SetBackgroundColor(Android.Graphics.Color.Rgb(221, 221, 221));
            }
            else
            {
                searchEditView.SetTextColor(Android.Graphics.Color.Rgb(51, 51, 51));
                searchEditViewVerticalDivider.SetBackgroundColor(Android.Graphics.Color.Rgb(99, 160, 252));
            }
        }
    }
}
