/*
 * Backs a list view of region names. The list and the current choice are fixed at construction,
 * each row shows one name, and the row for the current choice gets a green tick.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace IxtaLia.Activities
{
    /// <summary>
    /// The regions to pick from, with the current one ticked. GetItem hands back the name, which
    /// SelectCountryActivity reads through GetItemAtPosition.
    /// </summary>
    public class CountryListAdapter : BaseAdapter<string>
    {
        readonly Activity context;
        readonly List<string> countries;
        readonly string selectedCountry;

        public CountryListAdapter(Activity context, List<string> countries, string selectedCountry)
        {
            this.context = context;
            this.countries = countries;
            this.selectedCountry = selectedCountry;
        }

        public override string this[int position] => countries[position];

        public override int Count => countries.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            // Wrapped in a Java string because the Java-facing list API takes Java objects; the
            // indexer above returns the plain C# string.
            return new Java.Lang.String(countries[position]);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as it is, so every row-specific part is set again below.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.listitem_countrycode, parent, false);
            TextView countryTextView = view.FindViewById<TextView>(Resource.Id.text1);
            countryTextView.Text = countries[position];
            // The tick needs an exact, case-sensitive match. Passing 0 for a non-match clears a
            // tick that a recycled row may still carry.
            countryTextView.SetCompoundDrawablesWithIntrinsicBounds(0, 0, countries[position] == selectedCountry ? Resource.Drawable.ic_tick_circle_green_24dp : 0, 0);
            return view;
        }
    }
}
