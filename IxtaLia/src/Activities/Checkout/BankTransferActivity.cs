using Android.App;
using Android.Content.PM;
using Android.Views;

namespace IxtaLia.Activities.Checkout
{
    /// <summary>
    /// The bank details step of a sale paid by bank transfer. It is the account screen for the
    /// member of the checkout; PaymentDetailsActivity reloads the details when it resumes.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden)]
    public class BankTransferActivity : UserBankDetailsActivity
    {
        protected override string screenName => "Bank Transfer Screen";

        protected override int UserId => IxtaLialication.Current.CheckoutData.UserId;
    }
}
