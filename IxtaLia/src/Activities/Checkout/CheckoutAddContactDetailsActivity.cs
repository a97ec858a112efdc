/*
 * Edits the member's contact number during checkout. The screen is filled from intent extras, and
 * a tap on update validates the number, sends the change through UserSession, then on success
 * stores it locally and closes. Failures keep the screen open and show a snackbar that can be
 * dismissed.
 */
using System;
using System.Net;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;
using IxtaLia.Helpers;

namespace IxtaLia.Activities.Checkout
{
    /// <summary>
    /// Adds or changes the phone number a checkout needs. The new number is saved on the member
    /// and under the encrypted "userContactno" preference that PaymentDetailsActivity reads when
    /// it resumes. The in-store membership number comes from the server and is only shown.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden)]
    public class CheckoutAddContactDetailsActivity : BaseActivity
    {
        TextView subTitleTextView;
        EditText contactNumberEditText;
        TextView membershipNoTextView;
        Button updateBtn;
        ProgressDialog progressDialog;
        int userId;

        protected override int layoutResource => Resource.Layout.checkout_contact_details_screen;
        protected override string screenName => "Checkout Contact Details Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
            contactNumberEditText = FindViewById<EditText>(Resource.Id.contactNumberEditText);
            membershipNoTextView = FindViewById<TextView>(Resource.Id.membershipNoTextView);
            updateBtn = FindViewById<Button>(Resource.Id.updateBtn);

            progressDialog = new ProgressDialog(this);
            progressDialog.SetMessage(GetResource(Resource.String.please_wait_message));
            progressDialog.SetCancelable(false);

            // Missing extras fall back to 0 for the member id and to null text in the number
            // field.
            userId = Intent.GetIntExtra("userID", 0);
            subTitleTextView.Text = GetResource(Resource.String.contact_screen_subtitle);
            contactNumberEditText.Text = Intent.GetStringExtra("ContactNo");

            string memberShipNo = Intent.GetStringExtra("MemberShipNo");
            // The membership line is shown only when the extra has text; otherwise it is removed
            // from the layout.
            if (!string.IsNullOrEmpty(memberShipNo))
            {
                membershipNoTextView.Text = GetResource(Resource.String.storemembershipnumber) + memberShipNo;
                membershipNoTextView.Visibility = ViewStates.Visible;
            }
            else
            {
                membershipNoTextView.Visibility = ViewStates.Gone;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Attached on resume and detached on pause, so there is at most one handler and no
            // taps arrive while the screen is in the background.
            updateBtn.Click += OnUpdateButtonClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            updateBtn.Click -= OnUpdateButtonClick;
        }

        async void OnUpdateButtonClick(object sender, EventArgs e)
        {
            HideKeyboard(subTitleTextView);
            // Trimmed first, so a number made only of spaces counts as empty and is rejected
            // without a server call.
            string contactNumber = contactNumberEditText.Text.Trim();
            if (string.IsNullOrEmpty(contactNumber))
            {
                Common.ShowToast(this, GetResource(Resource.String.ContactNumberRequired), ToastLength.Short);
                return;
            }

            string errorText = "";
            progressDialog.Show();
            try
            {
                // Only the id and the new number are set on the member sent with the request.
                var parms = new UpdateMemberParms
                {
                    Member = new RalriLin.Member { MemberId = userId, ContactNumber = contactNumber }
                };
                bool updated = await UserSession.PerformTask("UpdateMemberDetails", parms, this);
                // When the task returns false, the screen stays open with no error text, so no
                // snackbar appears.
                if (updated)
                {
                    // Written only after the server reports success, so a failed update leaves the
                    // stored preference as it was.
                    PreferenceHelper.With(this).PutEncryptedString("userContactno", contactNumber);
                    Finish();
                }
            }
            catch (TimeoutException)
            {
                errorText = GetResource(Resource.String.information_retrieving_error_message);
            }
            catch (WebException)
            {
                // The connection message is set only when CheckNetworkConnection returns true.
                // Otherwise errorText stays empty and no snackbar is shown.
                if (await CheckNetworkConnection())
                {
                    errorText = GetResource(Resource.String.connection_error_message);
                }
            }
            catch (ApplicationException ex)
            {
                errorText = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorText = GetResource(Resource.String.opps_we_have_encountered_a_problem);
            }
            // Runs after success and after every handled failure, since each catch only sets text.
            progressDialog.Hide();

            if (!string.IsNullOrEmpty(errorText))
            {
                // The snackbar stays until it is dismissed through its action.
                Snackbar.Make(subTitleTextView, errorText, Snackbar.LengthIndefinite).SetAction(GetResource(Resource.String.dismiss_snackbar_message), (v) =>
                {
                    Common.HideSnackBar();
                }).Show();
            }
        }
    }
}
