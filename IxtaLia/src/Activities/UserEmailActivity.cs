/*
 * Lets a signed-in member change the account email address. OnCreate finds the views, builds the
 * progress dialog, reads the current address and member id from the intent, builds a reusable
 * alert and a BackgroundWorker, and loads the member's details when email verification is enabled.
 * The Update button validates both fields and, if the settings require it, asks for the password
 * in a dialog; then updateNewEmail revokes the token, stores the request in memberDetails and
 * starts the worker, which runs UpdateEmailID on the UI thread. On success, the member is either
 * signed out and sent to the sign-in screen (verification off) or the details are reloaded to show
 * the pending new address with Resend and Cancel actions. The fields memberDetails,
 * newMemberDetails, verificationPassword and userId carry state between these handlers, so their
 * order of assignment matters.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using RalriLin;
using RalriLin.Helpers;
using RalriLin.Helpers.Models;
using Google.Android.Material.Snackbar;
using ZXing;
using XmlNodeList = System.Xml.XmlNodeList;

namespace IxtaLia.Activities
{
    /// <summary>
    /// AdjustResize shrinks the window above the soft keyboard so the email fields stay reachable;
    /// the screen is locked to portrait.
    /// </summary>
    [Activity(Label = "UserEmailActivity", WindowSoftInputMode = SoftInput.AdjustResize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class UserEmailActivity : BaseActivity
    {
        private TextView subTitleTextView;
        private TextView currentEmailAddressTextView;        
        private TextView textNewEmailVerification;
        private TextView CancelVerificationButton;
        private TextView ResendVerificationButton;
        private TextView textNewEmailVerificationNote;
        private EditText newEmailIdEditText,confirmEmailIdEditText,edittxtPassword;        
        private ProgressDialog progressDialog;
        private ProgressBar progressBar;
        private ErrorLayout errorLayout;
        /// <summary>
        /// Request payload for UpdateEmailID. It is written by updateNewEmail and
        /// ResendVerificationButton_ClickAsync and read by SenEmailConfirmation when the worker
        /// runs, so the last writer decides what gets submitted.
        /// </summary>
        private RalriLin.Member memberDetails;
        private Button UpdateBtn,errorRefreshBtn;
        private TextView tvSignUpMessage, tvHeader;
        private Button btnSignIn;
        /// <summary>
        /// Set to true, together with isDuplicateSignUpAttempted, when UpdateEmailID gets an
        /// ApplicationException whose message contains "1202".
        /// </summary>
        bool reSendConfirmationLink;
        bool isDuplicateSignUpAttempted;
        /// <summary>
        /// Built once in SetupActivityAsync from the sign_up_router layout and reused; ShowDialog
        /// fills and shows it, and UpdateEmailID and the close icon hide it.
        /// </summary>
        Android.App.AlertDialog signUpAlert;
        ImageView btnCancelAlert;       
        /// <summary>
        /// Current address, taken from the "email" extra or, when that is null or empty, from the
        /// loggedInUsername string resource, so it is never null when compared in
        /// OnUpdateButtonClick.
        /// </summary>
        private string emailId;
        
        /// <summary>
        /// Member id from the "userID" extra, defaulting to 0 when absent; it is sent with every
        /// member lookup, update and verification delete.
        /// </summary>
        private int userId;
        /// <summary>
        /// Runs SenEmailConfirmation. Both updateNewEmail and OnSignInClicked start it only when
        /// IsBusy is false.
        /// </summary>
        private System.ComponentModel.BackgroundWorker sendEmailConfirmationWorker;
        private LinearLayout temporaryEmailLinearLayout, errorLinearLayout, mainLayout;       
        private TextView errorTitleTextView, errorSubTitleTextView;
        /// <summary>
        /// Password typed in the password dialog and kept for later resends. It stays empty when
        /// the settings do not require a password, and in that case Resend submits an empty
        /// password.
        /// </summary>
        private string verificationPassword = "";
        /// <summary>
        /// Server snapshot filled by GetMemberDetails. A non-null NewEmail means a change is
        /// awaiting verification. Resend reads NewEmail from here, so details must have loaded
        /// first.
        /// </summary>
        private RalriLin.Helpers.Models.Member newMemberDetails;
        /// <summary>
        /// Created anew on each Update click that needs a password; closeDialouge and
        /// OnUpdatePasswordClicked both dismiss it.
        /// </summary>
        private Dialog passwordDialog;
        /// <summary>
        /// Gets the resource identifier of layout that will be set on creation of this activity
        /// </summary>
        /// <value>layout resource identifier</value>
        protected override int layoutResource
        {
            get { return Resource.Layout.activity_update_email; }
        }

        protected override string screenName
        {
            get
            {
                return "User Email Screen";
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            FindControls();
            InitVariables();
            // SetupActivityAsync is async void, so OnCreate returns before it finishes. The alert
            // views and the worker are created before its await on GetMemberDetails, so OnResume
            // and the Update button find them.
            SetupActivityAsync();

        }

        /// <summary>
        /// Each += here has a matching -= in OnPause, so a pause/resume cycle leaves exactly one
        /// subscription per button. The null checks cover views that a layout does not contain.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (UpdateBtn != null)
            {
                UpdateBtn.Click += OnUpdateButtonClick;
            }
            if (btnSignIn != null)
            {
                btnSignIn.Click += OnSignInClicked;
            }
            if (btnCancelAlert != null)
            {
                btnCancelAlert.Click += OnCancelAlertClicked;
            }
            if (CancelVerificationButton != null)
            {
                CancelVerificationButton.Click += CancelVerificationButton_ClickAsync; ;
            }
            if (ResendVerificationButton != null)
            {
                ResendVerificationButton.Click += ResendVerificationButton_ClickAsync;
            }
            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click += OnRefreshButtonClick;
            }
            if (newEmailIdEditText != null)
            {

                // SetOnTouchListener replaces any earlier listener rather than adding one, so
                // repeated resumes do not stack listeners and OnPause needs no counterpart.
                newEmailIdEditText.SetOnTouchListener(new MyOnTouchListner(newEmailIdEditText, textNewEmailVerificationNote, this));
            }          
        }

        /// <summary>
        /// Shows the verification note only when verification is enabled in the app settings;
        /// otherwise the note keeps its current visibility.
        /// </summary>
        private void newEmailIdEditText_Click(object sender, EventArgs e)
        {
            if (IxtaLialication.Current.AppSettings.isMyAccountEmailVerificationEnabled)
            {
                textNewEmailVerificationNote.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Rebuilds the request from the pending address in newMemberDetails and the stored
        /// verificationPassword. It then calls UpdateEmailID with resend=true, so a successful call
        /// shows the newVerificationEmailSent toast before the details are reloaded.
        /// </summary>
        private async void ResendVerificationButton_ClickAsync(object sender, EventArgs e)
        {
            memberDetails = new RalriLin.Member
            {
                MemberId = userId,
                Email= newMemberDetails.NewEmail,
                Password = verificationPassword
            };
            await UpdateEmailID(memberDetails,true);
        }

        /// <summary>
        /// Asks the server to drop the pending address for userId; on a true result the pending
        /// block is hidden, and failures go to the error panel.
        /// </summary>
        private async void CancelVerificationButton_ClickAsync(object sender, EventArgs e)
        {
            await DeleteNewEmailVerification(this);
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (UpdateBtn != null)
            {
                UpdateBtn.Click -= OnUpdateButtonClick;
            }
            if (btnSignIn != null)
            {
                btnSignIn.Click -= OnSignInClicked;
            }
            if (btnCancelAlert != null)
            {
                btnCancelAlert.Click -= OnCancelAlertClicked;
            }
            if (CancelVerificationButton != null)
            {
                CancelVerificationButton.Click -= CancelVerificationButton_ClickAsync; ;
            }
            if (ResendVerificationButton != null)
            {
                ResendVerificationButton.Click -= ResendVerificationButton_ClickAsync;
            }
            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click -= OnRefreshButtonClick;
            }
        }


        /// <summary>
        /// Finds the UI elements
        /// </summary>
        private void FindControls()
        {
            // FindControls must run before InitVariables, which tints errorRefreshBtn and would
            // fail on an unassigned field.
            subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
            UpdateBtn = FindViewById<Button>(Resource.Id.UpdateBtn);
            currentEmailAddressTextView = FindViewById<TextView>(Resource.Id.currentEmailAddressTextView);
            newEmailIdEditText = FindViewById<EditText>(Resource.Id.newEmailIdEditText);
            confirmEmailIdEditText = FindViewById<EditText>(Resource.Id.confirmEmailIdEditText);                 
            textNewEmailVerification = FindViewById<TextView>(Resource.Id.textNewEmailVerification);
            ResendVerificationButton = FindViewById<TextView>(Resource.Id.ResendVerificationButton);
            CancelVerificationButton = FindViewById<TextView>(Resource.Id.CancelVerificationButton);
            textNewEmailVerificationNote = FindViewById<TextView>(Resource.Id.textNewEmailVerificationNote);
            temporaryEmailLinearLayout = FindViewById<LinearLayout>(Resource.Id.temporaryEmailLinearLayout);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.errorConstraintLayout);
            // The error panel starts hidden; only the finally blocks of GetMemberDetails and
            // DeleteNewEmailVerification show it.
            errorLinearLayout.Visibility = ViewStates.Gone;
            mainLayout = FindViewById<LinearLayout>(Resource.Id.mainLayout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.errroTitleLabel);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.errroSubTitleLabel);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.errorRefreshBtn);          
        }

        /// <summary>
        /// Initializes the local ui variables
        /// </summary>
        private void InitVariables()
        {
            //Progress
            progressDialog = new ProgressDialog(this)
            {
                Indeterminate = false,
            };
            // This dialog carries the updatingAccountLabel message until ShowProgressDialog
            // replaces the field with a new "requesting" dialog.
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.updatingAccountLabel));
            progressDialog.SetCancelable(false);

            //ErrorLayout
            errorLayout = new ErrorLayout();

            //Set button color
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                // Only on API 21 and later. SrcIn paints the colour over the button background's
                // own shape, replacing its original colour but keeping its outline and
                // transparency.
                errorRefreshBtn.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.SrcIn);
            }

        }

        /// <summary>
        /// Setups the activity UI elements with correct data
        /// </summary>
        protected async void SetupActivityAsync()
        {
            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.UpdateEmailLbl);
            // The intent must be read before the current address is shown, since emailId is empty
            // until GetIntentData runs.
            GetIntentData();
            currentEmailAddressTextView.Text = emailId;
            signUpAlert = new Android.App.AlertDialog.Builder(this).Create();
            View view = this.LayoutInflater.Inflate(Resource.Layout.sign_up_router, null);
            tvHeader = view.FindViewById<TextView>(Resource.Id.tvHeader);
            btnCancelAlert = view.FindViewById<ImageView>(Resource.Id.btnCancelAlert);
            tvSignUpMessage = view.FindViewById<TextView>(Resource.Id.tvSignUpMessage);
            btnSignIn = view.FindViewById<Button>(Resource.Id.btnSignIn);
            signUpAlert.SetView(view);
            // Not cancelable, so back or an outside tap cannot close it; only the close icon or
            // the next UpdateEmailID call hides it.
            signUpAlert.SetCancelable(false);
            sendEmailConfirmationWorker = new System.ComponentModel.BackgroundWorker
            {
                WorkerSupportsCancellation = false
            };
            sendEmailConfirmationWorker.DoWork += SenEmailConfirmation;
            sendEmailConfirmationWorker.RunWorkerCompleted += RunWorkerCompleted;
            // With verification disabled the details are never fetched, newMemberDetails stays
            // null and the pending block keeps its layout default.
            if (IxtaLialication.Current.AppSettings.isMyAccountEmailVerificationEnabled)
            {
                await GetMemberDetails(this);
            }
        }

        /// <summary>
        /// On Refresh button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            // Hides the error panel before retrying; if the retry fails, GetMemberDetails shows
            // the panel again with the new message.
            errorLinearLayout.Visibility = ViewStates.Gone;
            await GetMemberDetails(this);
        }

        /// <summary>
        /// Gets the account details created earlier
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        private async Task GetMemberDetails(Activity activity)
        {
            string errorTitle = "", errorSubtitle = "";
            try
            {
                RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Visible;
                });
                // Undoes the hidden state left by an earlier failure; the finally block hides
                // these views again if this attempt also fails.
                mainLayout.Visibility = ViewStates.Visible;
                UpdateBtn.Visibility = ViewStates.Visible;
                dynamic result = await UserSession.PerformTask("GetMemberDetails", userId, this);
                if (result != null)
                {
                    newMemberDetails = new RalriLin.Helpers.Models.Member
                    {
                        MemberId = result.MemberId,
                        NewEmail = result.NewEmail,
                        FirstName = result.FirstName,
                        Surname = result.Surname,
                        Email = result.Email,
                        ContactNumber = result.ContactNumber,
                        SubscribeEmail = result.SubscribeEmail,
                        SubscribeMobile = result.SubscribeMobile,
                        Suspended = result.Suspended,
                        Cancelled = result.Cancelled,
                        Banned = result.Banned,
                        Address = result.Address,
                        MemberTitleId = result.TitleId,
                        MemberTitle = result.Title,
                        MemberTaxId = result.MemberTaxId,                        
                        BranchKey = result.BranchKey,
                        IdentityData = result.IdentityData
                    };
                    if (newMemberDetails.NewEmail != null)
                    {
                        string newEmailMsg = Common.GetStringResource(this, Resource.String.newEmailVerificationmsg);
                        newEmailMsg = newEmailMsg.Replace("@X",newMemberDetails.NewEmail);
                        RunOnUiThread(() =>
                        {
                            textNewEmailVerification.Text = newEmailMsg;
                            // The input fields are cleared in both branches, so a reload after an
                            // update never leaves the submitted address in the form.
                            newEmailIdEditText.Text = "";
                            confirmEmailIdEditText.Text = "";
                            newEmailIdEditText.SetSelection(0);
                            textNewEmailVerification.Visibility = ViewStates.Visible;
                            temporaryEmailLinearLayout.Visibility = ViewStates.Visible;
                            // The note about verification is hidden while a change is pending,
                            // because the pending message already covers it.
                            textNewEmailVerificationNote.Visibility= ViewStates.Gone;
                        });
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            newEmailIdEditText.Text = "";
                            confirmEmailIdEditText.Text = "";
                            newEmailIdEditText.SetSelection(0);
                            textNewEmailVerification.Visibility = ViewStates.Gone;
                            temporaryEmailLinearLayout.Visibility = ViewStates.Gone;
                        });
                    }
                }
            }
            catch (TimeoutException)
            {
                //When network is very slow and the time out exception reaches, this is triggered                    
                errorTitle = Common.GetStringResource(this, Resource.String.ErrorDefaultTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.ErrorTimeoutString);
            }
            catch (WebException ex)
            {

                //When there is no network connection
                errorTitle = Common.GetStringResource(this, Resource.String.errorTitleNoInternet);
                //Checking for network connection
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.NoInternetConnection);
                }
                //The network is connected but still the exception has reached. this is probably due to low internet speed
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.ErrorDefaultTitle);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.ErrorPoorConnection);
                }
            }
            //When there is an application exception. The localised message will be thrown by the app
            catch (ApplicationException ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.ErrorDefaultTitle);
                // The exception's own message is shown as given.
                errorSubtitle = ex.Message;

            }
            //When the code reaches this exception, it is a developer fault. Proper exception handling needs to be done
            catch (Exception ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.ErrorDefaultTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.ErrorMessage);
            }
            finally
            {
                // An empty errorSubtitle marks success. An ApplicationException with an empty
                // message therefore leaves the panel hidden even though the call failed.
                RunOnUiThread(() =>
                {
                    if (!string.IsNullOrEmpty(errorSubtitle))
                    {
                        errorTitleTextView.Text = errorTitle;
                        errorSubTitleTextView.Text = errorSubtitle;                       
                        // These assignments hand the error views and progress bar to errorLayout
                        // each time the panel is shown.
                        errorLayout.MainErrorLayout = errorLinearLayout;
                        errorLayout.ProgressBar = progressBar;
                        errorLayout.ErrorTitle = errorTitleTextView;
                        errorLayout.ErrorSubTitle = errorSubTitleTextView;
                        errorLayout.MainErrorLayout.Visibility = ViewStates.Visible;
                        mainLayout.Visibility = ViewStates.Gone;
                        UpdateBtn.Visibility = ViewStates.Gone;
                    }
                    // The spinner is hidden on every outcome, including a null result.
                    progressBar.Visibility = ViewStates.Gone;
                });
            }
        }

        /// <summary>
        /// Deletes the new email verification.
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        private async Task DeleteNewEmailVerification(Activity activity)
        {
            string errorTitle = "", errorSubtitle = "";
            try
            {
                RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Visible;
                });
                mainLayout.Visibility = ViewStates.Visible;
                UpdateBtn.Visibility = ViewStates.Visible;
                dynamic result = await UserSession.PerformTask("DeleteEmailVerification", userId, this);
                // A false result leaves the pending views as they were and shows no error, because
                // errorSubtitle stays empty.
                if (result)
                {
                    textNewEmailVerification.Visibility = ViewStates.Gone;
                    temporaryEmailLinearLayout.Visibility = ViewStates.Gone;                    
                }
            }
            catch (TimeoutException)
            {
                //When network is very slow and the time out exception reaches, this is triggered                    
                errorTitle = Common.GetStringResource(this, Resource.String.ErrorDefaultTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.ErrorTimeoutString);
            }
            catch (WebException ex)
            {

                //When there is no network connection
                errorTitle = Common.GetStringResource(this, Resource.String.errorTitleNoInternet);
                //Checking for network connection
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.NoInternetConnection);
                }
                //The network is connected but still the exception has reached. this is probably due to low internet speed
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.ErrorDefaultTitle);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.ErrorPoorConnection);
                }
            }
            //When there is an application exception. The localised message will be thrown by the app
            catch (ApplicationException ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.ErrorDefaultTitle);
                errorSubtitle = ex.Message;

            }
            //When the code reaches this exception, it is a developer fault. Proper exception handling needs to be done
            catch (Exception ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.ErrorDefaultTitle);
                errorSubtitle = Common.GetStringResource(this, Resource.String.ErrorMessage);
            }
            finally
            {
                RunOnUiThread(() =>
                {
                    if (!string.IsNullOrEmpty(errorSubtitle))
                    {
                        errorTitleTextView.Text = errorTitle;
                        errorSubTitleTextView.Text = errorSubtitle;
                        errorLayout.MainErrorLayout = errorLinearLayout;
                        errorLayout.ProgressBar = progressBar;
                        errorLayout.ErrorTitle = errorTitleTextView;
                        errorLayout.ErrorSubTitle = errorSubTitleTextView;
                        errorLayout.MainErrorLayout.Visibility = ViewStates.Visible;
                        mainLayout.Visibility = ViewStates.Gone;
                        UpdateBtn.Visibility = ViewStates.Gone;
                    }
                    progressBar.Visibility = ViewStates.Gone;
                });
            }
        }

        /// <summary>
        /// Gets the intent data
        /// </summary>
        private void GetIntentData()
        {
            // An empty-string extra counts as missing, just like null.
            emailId = !string.IsNullOrEmpty(Intent.GetStringExtra("email")) ? Intent.GetStringExtra("email") : Common.GetStringResource(this, Resource.String.loggedInUsername);
            userId = Intent.GetIntExtra("userID", 0);
        }

        /// <summary>
        /// On Update button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnUpdateButtonClick(object sender, EventArgs e)
        {
            // Hides the keyboard before validation so the toast is not covered.
            HideKeyboard(subTitleTextView);
            // The checks run in order and the first failure shows its toast and stops: empty new
            // address, invalid format, empty confirmation, mismatch, then same as current.
            if (string.IsNullOrEmpty(newEmailIdEditText.Text.Trim()))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.EmptyEmailMsg), ToastLength.Short);
            }
            else if (!Common.isValidEmail(newEmailIdEditText.Text.Trim()))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.invalidEmailError), ToastLength.Short);
            }
            else if (string.IsNullOrEmpty(confirmEmailIdEditText.Text.Trim()))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.EmptyConfirmEmailMsg), ToastLength.Short);
            }
            else if (newEmailIdEditText.Text.Trim() != confirmEmailIdEditText.Text.Trim())
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.toastEmailAddressesInvalid), ToastLength.Short);
            }
            else if (newEmailIdEditText.Text.Trim().ToLower().Equals(emailId.ToLower()))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.EmailAddressMatchWarning), ToastLength.Short);
            }
            else
            {
                // Writes both settings flags to the log at error level under this tag on each
                // accepted submission.
                Android.Util.Log.Error("isPasswordRequiredForEmailChange", "****"+ IxtaLialication.Current.AppSettings.isPasswordRequiredForEmailChange.ToString()
                    +"\n isMyAccountEmailVerificationEnabled:"
                    + IxtaLialication.Current.AppSettings.isMyAccountEmailVerificationEnabled.ToString());
                if (!IxtaLialication.Current.AppSettings.isPasswordRequiredForEmailChange)
                {
                        // No password is needed, so an empty password goes into the request.
                        updateNewEmail(
                            "",
                            newEmailIdEditText.Text.Trim()
                        );
                }
                else
                {
                    // The address is captured now, so edits made to the field while the password
                    // dialog is open do not change what gets submitted.
                    string memberNewEmail = newEmailIdEditText.Text.Trim();
                    // A fresh dialog is made per click. Its handlers are attached to that dialog's
                    // own buttons, so they do not pile up across clicks.
                    passwordDialog = new Dialog(this);
                    passwordDialog.SetContentView(Resource.Layout.acc_update_pwd_popup_view);
                    passwordDialog.SetCancelable(true);
                    edittxtPassword = (EditText)passwordDialog.FindViewById(Resource.Id.edittxtPassword);
                    Button btnUpdatePassword = (Button)passwordDialog.FindViewById(Resource.Id.btnUpdatePassword);
                    ImageView btnCloseDialouge = (ImageView)passwordDialog.FindViewById(Resource.Id.close);
                    if (btnUpdatePassword != null)
                    {
                        btnUpdatePassword.Click += delegate (object dialogSender, EventArgs dialogArgs) {
                            OnUpdatePasswordClicked(dialogSender, dialogArgs, memberNewEmail);
                        };
                    }
                    if (btnCloseDialouge != null)
                    {
                        btnCloseDialouge.Click += closeDialouge;
                    }
                    // Stretches the dialog to full width while its height follows its content.
                    passwordDialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    passwordDialog.Show();
                }
            }
        }
        private void closeDialouge(object sender, EventArgs e)
        {
            passwordDialog.Dismiss();
        }

        /// <summary>
        /// For validating the Old Password Entered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnUpdatePasswordClicked(object sender, EventArgs e, string memberNewEmail)
        {
            HideKeyboard(edittxtPassword);
            passwordDialog.Dismiss();
            if (edittxtPassword != null)
            {
                verificationPassword = edittxtPassword.Text;
            }
            if (!string.IsNullOrEmpty(verificationPassword))
            {
                updateNewEmail(verificationPassword,memberNewEmail);
            }
            else
            {

                // The empty-password toast uses a literal English string, not a string resource.
                Toast.MakeText(this, "Password cannot be empty", ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Call Api to update email and call email verification service
        /// </summary>
        /// <param name="userPassword"></param>
        private async void updateNewEmail(string userPassword,string newEmail) {
            // Order of steps: show the spinner, revoke the token and wait for it, hide the note,
            // build memberDetails, then start the worker. The worker reads the memberDetails
            // field, so that field must be set before RunWorkerAsync is called.
            ShowProgressDialog();
            await revokeToken();
            textNewEmailVerificationNote.Visibility = ViewStates.Gone;
            memberDetails = new RalriLin.Member
            {
                MemberId = userId,
                Email=newEmail,
                Password = userPassword
            };
            // When the worker reports busy, nothing is submitted, even though memberDetails has
            // already been overwritten.
            if (this.sendEmailConfirmationWorker.IsBusy != true)
            {
                this.sendEmailConfirmationWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Revokes the token.
        /// </summary>
        /// <returns></returns>
        private async Task revokeToken()
        {
            string errorMsg = "";
            try
            {
                dynamic result = await UserSession.PerformTask("RevokeToken", null, this);
            }
            catch (TimeoutException)
            {
                //When network is very slow and the time out exception reaches, this is triggered                    
                errorMsg = Common.GetStringResource(this, Resource.String.ErrorTimeoutString);
                Snackbar.Make(subTitleTextView, errorMsg, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.buttonOK), delegate { Common.HideSnackBar(); }).Show();
            }
            catch (WebException ex)
            {
                //Checking for network connection
                if (await CheckNetworkConnection())
                {
                    errorMsg = Common.GetStringResource(this, Resource.String.ErrorPoorConnection);
                    Snackbar.Make(subTitleTextView, errorMsg, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.buttonOK), delegate { Common.HideSnackBar(); }).Show();
                }
            }
            //When there is an application exception. The localised message will be thrown by the app
            catch (ApplicationException ex)
            {
                errorMsg = ex.Message;
                Snackbar.Make(subTitleTextView, errorMsg, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.buttonOK), delegate { Common.HideSnackBar(); }).Show();
            }
            //When the code reaches this exception, it is a developer fault. Proper exception handling needs to be done
            catch (Exception ex)
            {
                errorMsg = Common.GetStringResource(this, Resource.String.ErrorMessage);
                Snackbar.Make(subTitleTextView, errorMsg, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.buttonOK), delegate { Common.HideSnackBar(); }).Show();
            }
            // Hides the spinner that updateNewEmail showed, on every path, before UpdateEmailID
            // shows progressDialog again.
            DismissProgressDialog();
        }
        /// <summary>
        /// Shows the progress dialog.
        /// </summary>
        public void ShowProgressDialog()
        {
            // Each call builds a new indeterminate "requesting" dialog and stores it in
            // progressDialog, so later Show/Hide calls in UpdateEmailID act on this instance.
            // Exceptions are swallowed.
            try
            {
                RunOnUiThread(() =>
                {
                    //Progress
                    progressDialog = new ProgressDialog(this)
                    {
                        Indeterminate = true,
                    };
                    progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                    progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.requesting));
                    progressDialog.SetCancelable(false);
                    if (progressDialog != null && !progressDialog.IsShowing)
                    {
                        progressDialog.Show();
                    }
                });
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Dismisses the progress dialog.
        /// </summary>
        public void DismissProgressDialog()
        {
            // Dismisses only a dialog that is currently showing, and swallows any exception from
            // Dismiss.
            RunOnUiThread(() =>
            {
                try
                {
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Dismiss();
                    }

                }
                catch (Exception)
                {

                }
            });
        }
        /// <summary>
        /// For handling Sign In Click for Router Dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSignInClicked(object sender, EventArgs e)
        {
            // This is the alert's main button, relabelled by ShowDialog. It reruns the worker with
            // the memberDetails already stored, i.e. the same request that led to the alert, and
            // shows the pending block.
            HideKeyboard(subTitleTextView);
            if (this.sendEmailConfirmationWorker.IsBusy != true)
            {
                this.sendEmailConfirmationWorker.RunWorkerAsync();
            }            
            temporaryEmailLinearLayout.Visibility = ViewStates.Visible;

        }
        
        /// <summary>
        /// For handling Canel Alert for Router Dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelAlertClicked(object sender, EventArgs e)
        {
            // Hide rather than Dismiss keeps the alert instance reusable for the next ShowDialog.
            if (signUpAlert != null)
            {
                signUpAlert.Hide();
            }
        }
        /// <summary>
        /// update New EmailID
        /// </summary>
        /// <param name="memberDetails"></param>
        /// <returns></returns>
        public async Task UpdateEmailID(RalriLin.Member memberDetails, bool resend = false)
        {
            HideKeyboard(subTitleTextView);
            string errorMsg = "";
            WebException Httpexception = null;
            int flag = 0;
            try
            {
                RunOnUiThread(() =>
                {
                    progressDialog.Show();
                    signUpAlert.Hide();
                });
                UpdateMemberParms parms = new UpdateMemberParms { Member = memberDetails };
                dynamic result = await UserSession.PerformTask("UpdateMemberDetails", parms, this);
                if (result)
                {
                    if (!IxtaLialication.Current.AppSettings.isMyAccountEmailVerificationEnabled)
                    {
                        // With verification off, the new address takes effect at once, so the
                        // session is cleared and the member must sign in again with it.
                        ClearSharedPreferences(memberDetails.Email);
                    }
                    else
                    {
                        if (resend)
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.newVerificationEmailSent), ToastLength.Short);
                        }
                        // Reloading puts the screen into the pending state with the newly
                        // requested address.
                        await GetMemberDetails(this);                        
                    }
                }
            }
            catch (TimeoutException)
            {
                //When network is very slow and the time out exception reaches, this is triggered                    
                errorMsg = Common.GetStringResource(this, Resource.String.ErrorTimeoutString);
                Snackbar.Make(subTitleTextView, errorMsg, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.buttonOK), delegate { Common.HideSnackBar(); }).Show();
            }
            catch (WebException ex)
            {
                Httpexception = ex;
                // flag marks the WebException case for the connectivity check below.
                flag = 1;
            }
            //When there is an application exception. The localised message will be thrown by the app
            catch (ApplicationException ex)
            {
                // Only this message text routes to the alert; every other ApplicationException
                // message is shown in a snackbar.
                if (ex.Message.Contains("1202"))
                {
                    reSendConfirmationLink = true;
                    isDuplicateSignUpAttempted = true;
                    // The alert views are touched on the UI thread.
                    RunOnUiThread(() => ShowDialog(true, false));
                }
                else
                {
                    errorMsg = ex.Message;
                    Snackbar.Make(subTitleTextView, errorMsg, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.buttonOK), delegate { Common.HideSnackBar(); }).Show();
                }
            }
            //When the code reaches this exception, it is a developer fault. Proper exception handling needs to be done
            catch (Exception ex)
            {
                errorMsg = Common.GetStringResource(this, Resource.String.ErrorMessage);
                Snackbar.Make(subTitleTextView, errorMsg, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.buttonOK), delegate { Common.HideSnackBar(); }).Show();
            }
            if (flag == 1)
            {
                // Poor connection is reported only when the device is online; offline,
                // CheckNetworkConnection has already shown its own message.
                if (await CheckNetworkConnection())
                {
                    errorMsg = Common.GetStringResource(this, Resource.String.ErrorPoorConnection);
                    Snackbar.Make(subTitleTextView, errorMsg, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.buttonOK), delegate { Common.HideSnackBar(); }).Show();
                }
            }
            RunOnUiThread(() =>
            {
                // Hide keeps the dialog object, so the next Show call can reuse it.
                progressDialog.Hide();
            });
        }
        /// <summary>
        /// Send Email Confirmation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SenEmailConfirmation(object sender, System.ComponentModel.DoWorkEventArgs e)
        {            
            // The update touches views, so it runs on the UI thread. The worker is finished as
            // soon as it is posted, and IsBusy does not reflect the update.
            RunOnUiThread(async () => await UpdateEmailID(memberDetails));
        }
        private void RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// To Show Dialog when Duplicate user or member is not Confirmed
        /// </summary>
        private void ShowDialog(bool isduplicateSignUp = false, bool reSendConfirmationLinkClicked = false)
        {
            tvHeader.Text = Common.GetStringResource(this, Resource.String.signUpPendingDialogTitle);
            tvHeader.SetCompoundDrawablesWithIntrinsicBounds(AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.OrangeInformation), null, null, null);
            string signUpmessage = Common.GetStringResource(this, Resource.String.signUpPendingDialogmsg);
            signUpmessage = signUpmessage.Replace("@X", (currentEmailAddressTextView.Text.Trim()));
            signUpmessage = signUpmessage.Replace("@Y", (newEmailIdEditText.Text.Trim()));
            tvSignUpMessage.SetText(Android.Text.Html.FromHtml(signUpmessage), TextView.BufferType.Normal);
            btnSignIn.Text = Common.GetStringResource(this, Resource.String.resendVerificationEmailLbl);
            signUpAlert.Show();

        }

        /// <summary>
        /// Check for internet connection
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CheckNetworkConnection()
        {
            //Checking for network connection
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            Snackbar.Make(confirmEmailIdEditText, Common.GetStringResource(this, Resource.String.NoInternetConnection), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.buttonOK), delegate { Common.HideSnackBar(); }).Show();
            return false;
        }

        /// <summary>
        /// Clear Preferences
        /// </summary>
        public void ClearSharedPreferences(string emailAdd)
        {
            // Clears the stored session, both checkout data sets and the basket count before
            // leaving, so the sign-in screen starts with no member state.
            UserSession.ClearUserDetails(this);
            IxtaLialication.Current.CheckoutData.LanraNiaData = null;
            IxtaLialication.Current.CheckoutData.WeSellData = null;
            Common.SetBasketCount(this, 0);
            Finish();
            // Relies on MyAccountActivity.myAccountActivityInstance being set, which holds when
            // this screen was opened from My Account.
            MyAccountActivity.myAccountActivityInstance.Finish();           
            Intent intent = new Intent(this, typeof(Activities.MyAccount.UserSignInSignUpActivity));
            intent.PutExtra("passwordUpdated", false);           
            // The new address is passed as "emailAddress", with passwordUpdated set to false.
            intent.PutExtra("emailAddress", emailAdd);
            StartActivity(intent);
        }
    }

}
