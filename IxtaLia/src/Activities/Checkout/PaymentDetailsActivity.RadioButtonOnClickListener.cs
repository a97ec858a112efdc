/*
 * Declares PaymentDetailsActivity as a partial class and adds a click listener for its radio
 * buttons. On each click, the listener has the activity update its address visibility, then
 * validates the form and enables or disables the continue button.
 */
using Android.App;
using Android.Content.PM;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;
using IxtaLia.Helpers;

using RalriLin;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Members;

namespace IxtaLia.Activities.Checkout
{
    public partial class PaymentDetailsActivity : BaseActivity
    {
    }

    internal class RadioButtonOnClickListener : Activity, View.IOnClickListener
    {
        private readonly PaymentDetailsActivity paymentDetailsActivity;

        public RadioButtonOnClickListener(PaymentDetailsActivity paymentDetailsActivity)
        {
            this.paymentDetailsActivity = paymentDetailsActivity;
        }

        /// <summary>
        /// Validation runs again on every click, so the continue button follows the current
        /// selection.
        /// </summary>
        public void OnClick(View v)
        {
            paymentDetailsActivity.ToogleUserAddressVisiblityOnRadioBtnSelect();

            if (paymentDetailsActivity.ValidateData(false))
            {
                paymentDetailsActivity.EnableContinueButton();
            }
            else
            {
                paymentDetailsActivity.DisableContinueButton();
            }
        }
    }
}
