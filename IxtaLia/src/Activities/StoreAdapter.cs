using System.Collections.Generic;

namespace IxtaLia.Activities
{
    /// <summary>
    /// The tab pages of the store finder and of the barcode help: fragments and their titles, in
    /// the order AddFragment received them.
    /// </summary>
    public class StoreAdapter : AndroidX.Fragment.App.FragmentPagerAdapter
    {
        readonly List<AndroidX.Fragment.App.Fragment> fragments = new List<AndroidX.Fragment.App.Fragment>();
        readonly List<string> fragmentTitles = new List<string>();

        public StoreAdapter(AndroidX.Fragment.App.FragmentManager fm) : base(fm)
        {
        }

        public void AddFragment(AndroidX.Fragment.App.Fragment fragment, string title)
        {
            fragments.Add(fragment);
            fragmentTitles.Add(title);
        }

        public override AndroidX.Fragment.App.Fragment GetItem(int position) => fragments[position];

        public override int Count => fragments.Count;

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position) => new Java.Lang.String(fragmentTitles[position]);
    }
}
