/*
 * Shows the e-mail from the "email" extra and, when created, loads the phone number and the two
 * subscription choices with GetMemberDetails. The update button needs a non-empty trimmed phone
 * number. It then sends an UpdateMemberDetails task with the member id, that number and both
 * checkbox states while a non-cancelable dialog is up. Success closes the screen with a toast, and
 * failures in either call become a message for ShowSnackBar, which ignores empty text. The click
 * handler is attached only while the screen is resumed.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;
using IxtaLia.Helpers;

namespace IxtaLia.Activities
{
    /// <summary>
    /// The member's contact details as the sign-up form takes them: a phone number and whether
    /// news may come by e-mail or by SMS. The e-mail address is only shown; it changes on its own
    /// screen.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden)]
    public class UserContactActivity : BaseActivity
    {
        TextView subTitleTextView;
        TextView emailTextView;
        EditText contactNumberEditText;
        CheckBox subscribeEmailCheckBox;
        CheckBox subscribeSmsCheckBox;
        Button updateBtn;
        ProgressBar progressBar;
        ProgressDialog progressDialog;
        /// <summary>
        /// From the "userID" extra, 0 when absent; both the load and the update use it.
        /// </summary>
        int userId;

        protected override int layoutResource => Resource.Layout.user_contact_screen;
        protected override string screenName => "User Contact Screen";

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
            emailTextView = FindViewById<TextView>(Resource.Id.emailTextView);
            contactNumberEditText = FindViewById<EditText>(Resource.Id.contactNumberEditText);
            subscribeEmailCheckBox = FindViewById<CheckBox>(Resource.Id.subscribeEmailCheckBox);
            subscribeSmsCheckBox = FindViewById<CheckBox>(Resource.Id.subscribeSmsCheckBox);
            updateBtn = FindViewById<Button>(Resource.Id.updateBtn);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressbar);

            progressDialog = new ProgressDialog(this);
            progressDialog.SetMessage(GetResource(Resource.String.please_wait_message));
            progressDialog.SetCancelable(false);

            userId = Intent.GetIntExtra("userID", 0);
            subTitleTextView.Text = GetResource(Resource.String.contact_screen_subtitle);
            // Display only: the e-mail is not part of the update that is sent.
            emailTextView.Text = Intent.GetStringExtra("email");

            // LoadContactDetails handles its own exceptions, so nothing escapes this async void
            // method through the await.
            await LoadContactDetails();
        }

        protected override void OnResume()
        {
            base.OnResume();
            updateBtn.Click += OnUpdateButtonClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            updateBtn.Click -= OnUpdateButtonClick;
        }

        async Task LoadContactDetails()
        {
            string errorText = "";
            progressBar.Visibility = ViewStates.Visible;
            try
            {
                // The result is used dynamically; the casts below turn its members into the types
                // the views take.
                var member = await UserSession.PerformTask("GetMemberDetails", userId, this);
                // A null result leaves the field empty and the boxes unchecked, with no error
                // shown.
                if (member != null)
                {
                    contactNumberEditText.Text = (string)member.ContactNumber;
                    subscribeEmailCheckBox.Checked = (bool)member.SubscribeEmail;
                    subscribeSmsCheckBox.Checked = (bool)member.SubscribeMobile;
                }
            }
            catch (TimeoutException)
            {
                errorText = GetResource(Resource.String.information_retrieving_error_message);
            }
            catch (WebException)
            {
                // IsConnectedToInternet decides between a retrieval error and a no-internet
                // message.
                errorText = await Common.IsConnectedToInternet() ? GetResource(Resource.String.information_retrieving_error_message2) : GetResource(Resource.String.no_internet_connection);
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
            progressBar.Visibility = ViewStates.Gone;
            ShowSnackBar(errorText);
        }

        async void OnUpdateButtonClick(object sender, EventArgs e)
        {
            HideKeyboard(subTitleTextView);
            string contactNumber = contactNumberEditText.Text.Trim();
            // Only the number is required; both subscription boxes may be left unchecked.
            if (string.IsNullOrEmpty(contactNumber))
            {
                Common.ShowToast(this, GetResource(Resource.String.ContactNumberRequired), ToastLength.Short);
                return;
            }

            string errorText = "";
            progressDialog.Show();
            try
            {
                // The member carries just the id, the number and the two flags; no names are set
                // here.
                var parms = new UpdateMemberParms
                {
                    Member = new RalriLin.Member
                    {
                        MemberId = userId,
                        ContactNumber = contactNumber,
                        SubscribeEmail = subscribeEmailCheckBox.Checked,
                        SubscribeMobile = subscribeSmsCheckBox.Checked
                    }
                };
                bool updated = await UserSession.PerformTask("UpdateMemberDetails", parms, this);
                if (updated)
                {
                    Common.ShowToast(this, GetResource(Resource.String.update_acc_success_message), ToastLength.Short);
                    Finish();
                }
            }
            catch (TimeoutException)
            {
                errorText = GetResource(Resource.String.information_retrieving_error_message);
            }
            catch (WebException)
            {
                // If CheckNetworkConnection returns false the text stays empty and no snackbar
                // appears.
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
            // Hidden on every path, including after Finish on success.
            progressDialog.Hide();
            ShowSnackBar(errorText);
        }

        void ShowSnackBar(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            // Anchored to the subtitle view and kept until the member taps the dismiss action.
            Snackbar.Make(subTitleTextView, text, Snackbar.LengthIndefinite).SetAction(GetResource(Resource.String.dismiss_snackbar_message), (v) =>
            {
                Common.HideSnackBar();
            }).Show();
        }
    }
}
