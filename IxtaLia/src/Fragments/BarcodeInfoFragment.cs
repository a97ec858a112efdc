/*
 * Hosts the barcode result screen: OnCreateView inflates the container_barcode_result layout, runs
 * FindControls and InitVariables against that freshly inflated view, and returns it as the
 * fragment's content.
 */
using Android.App;
using Android.OS;
using Android.Views;

namespace IxtaLia.Fragments
{
    public class BarcodeInfoFragment : AndroidX.Fragment.App.Fragment
    {
        View fragmentView;
        Bundle bundle;
        bool isFragmentVisible;
        bool identifyLocationCalled;
        bool isMapVisible;
        ProgressDialog progressDialog;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Arguments is adopted only when no bundle is held yet, so a bundle already set on
            // this instance is kept.
            if (bundle == null)
            {
                bundle = Arguments;
            }
        }

        public override bool UserVisibleHint
        {
            get
            {
                // Each read also stores the hint in isFragmentVisible, so that field holds the
                // value as of the last read rather than the last set.
                isFragmentVisible = base.UserVisibleHint;
                return base.UserVisibleHint;
            }
            set
            {
                base.UserVisibleHint = value;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            fragmentView = inflater.Inflate(Resource.Layout.container_barcode_result, null);
            FindControls();
            InitVariables();
            return fragmentView;
        }

        private void FindControls()
        {
        }

        private void InitVariables()
        {
        }
    }
}
