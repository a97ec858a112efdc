/*
 * Hosts the account sign-in and sign-up tabs and also handles email-verification links. OnCreate
 * reads the intent, builds the pager and dialogs, then picks a path. A non-empty emailToken starts
 * verifyUserWorker, whose VerifyUser call validates the token. An empty emailToken restarts the
 * app. A stored login goes to MyAccountActivity. Otherwise the tabs are shown. Verification errors
 * are routed by text found in the exception message to snackbars, the shared sign-up alert, the
 * sign-in alert (which can resend the link through sendEmailConfirmationWorker using memberId), or
 * HomeActivity. Dialog click handlers are attached in OnResume and removed in OnPause.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using RalriLin.RepositoriesV1;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxtaLia.Activities.MyAccount
{
	/// <summary>
	/// Portrait only, with the soft keyboard hidden on entry; SingleTop reuses an instance that is
	/// already at the top of the stack.
	/// </summary>
	[Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "JalteNor",
		WindowSoftInputMode = SoftInput.StateHidden, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	public class UserSignInSignUpActivity : BaseActivity
	{
		#region Private Declarations

		/// <summary>
		/// Intent flags naming the calling screen; they are forwarded to the sign-in and sign-up
		/// fragments when the pager is built.
		/// </summary>
		public AndroidX.ViewPager.Widget.ViewPager viewPager;
		bool reqFromBasketActivity;
		bool reqFromProdInfoActivity;
		bool reqFromMemberShipActivity;
		/// <summary>
		/// Null means no verification link was opened. An empty string makes OnCreate restart the
		/// app. A value containing "&amp;id" carries a member id after the "&amp;".
		/// </summary>
		private string emailToken;
		private string deepLinkBoxId;
		BackgroundWorker verifyUserWorker;
		BackgroundWorker sendEmailConfirmationWorker;
		ProgressDialog progressDialog;
		AlertDialog signUpAlert;
		/// <summary>
		/// Stays null when reading the preference throws; every login check pairs isLoggedIn with
		/// this being non-empty.
		/// </summary>
		string serializedUserData;
		ImageView ivAlertImage, btnCancelAlert;
		/// <summary>
		/// When true, OnBackPressed opens HomeActivity as a fresh task instead of going back.
		/// </summary>
		bool handleOnBackClick;
		TabLayout tabLayout;
		Button btnPositive, btnNegative;
		private bool isMyAccountDisabledShown;
		TextView tvHeader, tvSignUpMessage;
		Toast toast;
		UserSignInFragment userSignInFragment;
		AlertDialog signInAlert;
		TextView tvSignInMessage;
		TextView tvSignInHeader;
		Button btnSignIn;
		ImageView btnClearsearch;
		/// <summary>
		/// Parsed from emailToken in the error paths of VerifyUser and required by OnSignInClicked
		/// and SenEmailConfirmation before a resend.
		/// </summary>
		private string memberId;
		/// <summary>
		/// Set by ShowSignInDialog and cleared once a resend starts, so the sign-in alert's button
		/// only resends when that dialog opened it.
		/// </summary>
		private bool resendVerification;
		private bool navigateToOrderTracking;
        private string orderTracking;
		#endregion

		#region Protected Declarations
		protected override int layoutResource => Resource.Layout.activity_user_signin_signup;
		protected override string screenName => "User SignIn-SignUp Screen";
		#endregion

		#region Public Methods

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// GetIntentData must run first because InitControls passes navigateToOrderTracking
			// into the sign-in fragments it creates.
			GetIntentData();
			InitControls();

			// emailToken is read inside InitControls, so it is only valid from this point on.
			if (emailToken != null)
			{
				if (!string.IsNullOrEmpty(emailToken))
				{
					Common.ShowToast(this, Common.GetStringResource(this, Resource.String.requestTokenWaitingMessage), ToastLength.Long);
					if (!verifyUserWorker.IsBusy)
					{
						verifyUserWorker.RunWorkerAsync();
					}
				}
				else
				{
					// A token extra that is present but empty is sent back to the launcher
					// activity through RestartApp.
					RestartApp();
				}
			}
			else
			{
				// Both the flag and the serialized user data are needed, because GoToMyAccount
				// forwards that data to MyAccountActivity.
				if (preferenceHelper.GetDecryptedBoolean("isLoggedIn") && !string.IsNullOrEmpty(serializedUserData))
				{
					GoToMyAccount();
				}
				else
				{
					if (!string.IsNullOrEmpty(emailToken))
					{
						toast = Toast.MakeText(this, Common.GetStringResource(this, Resource.String.requestTokenWaitingMessage), ToastLength.Long);
						toast.Show();
						if (!verifyUserWorker.IsBusy)
						{
							verifyUserWorker.RunWorkerAsync();
						}
					}
					tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
					tabLayout.SetupWithViewPager(viewPager);
				}
			}
		}

        private void GetIntentData()
        {
            orderTracking = Intent.GetStringExtra("MethodName");

            // Only the exact value "NavigateFromOrderTracking" sets the flag; a missing extra
            // leaves it false.
            if (orderTracking != null && orderTracking.Equals("NavigateFromOrderTracking"))
            {
                navigateToOrderTracking = true;
            }
            else
            {
                navigateToOrderTracking = false;
            }
        }

        protected override void OnResume()
		{
			base.OnResume();
			// Runs on every resume, so once a login has happened this screen closes itself unless
			// it is handling a verification link.
			ValidateLoginAndFinish();
			if (btnCancelAlert != null)
			{
				// Handlers are added here and removed in OnPause, keeping exactly one subscription
				// per resume; without the removal, one click would fire the handler once per
				// earlier resume.
				btnCancelAlert.Click += OnNegativeButtonClicked;
			}
			if (btnSignIn != null)
			{
				btnSignIn.Click += OnSignInClicked;
			}
			if (btnClearsearch != null)
			{
				btnClearsearch.Click += OnClearSearchClicked;
			}
		}

		protected void ValidateLoginAndFinish()
		{
			 if (PreferenceHelper.With(IxtaLialication.Current.CurrentContext).GetDecryptedBoolean("isLoggedIn") && emailToken == null)
			{
				this.Finish();
			}
		}
		protected override void OnPause()
		{
			base.OnPause();
			if (btnCancelAlert != null)
			{
				btnCancelAlert.Click -= OnNegativeButtonClicked;
			}
			if (btnSignIn != null)
			{
				btnSignIn.Click -= OnSignInClicked;
			}
			if (btnClearsearch != null)
			{
				btnClearsearch.Click -= OnClearSearchClicked;
			}
		}

		public void ShowSignUpDialog(string email)
		{
			tabLayout.GetTabAt(0).Select();
			tvSignInHeader.Text = Common.GetStringResource(this, Resource.String.connectYourAccountHeader);
			tvSignInHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.ic_info_orange), null, null, null);
			string loginMessage = Common.GetStringResource(this, Resource.String.loginToConnect);
			loginMessage = loginMessage.Replace("@X", email.ToString());

			tvSignInMessage.SetText(Html.FromHtml(loginMessage), TextView.BufferType.Normal);
			btnSignIn.Text = Common.GetStringResource(this, Resource.String.alertLoginText);
			signInAlert.Show();
		}

		public void ShowSignInDialog()
		{
			tabLayout.GetTabAt(0).Select();
			// Marks the alert as a resend prompt so that OnSignInClicked starts
			// sendEmailConfirmationWorker.
			resendVerification = true;
			tvSignInHeader.Text = Common.GetStringResource(this, Resource.String.signIntologinManually);
			tvSignInHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.ic_info_orange), null, null, null);
			string message = Common.GetStringResource(this, Resource.String.resendVerificationLink);
			tvSignInMessage.SetText(Html.FromHtml(message), TextView.BufferType.Normal);
			btnSignIn.Text = Common.GetStringResource(this, Resource.String.alertResendVerificationLinkText);
			if (!this.IsFinishing && signInAlert != null)
			{
				signInAlert.Show();
			}
		}

		#endregion

		#region Private Methods
		private void InitControls()
		{
			// Every extra defaults to false when the caller did not set it.
			handleOnBackClick = Intent.GetBooleanExtra("HandleOnBackClick", false);
			reqFromBasketActivity = Intent.GetBooleanExtra("reqFromBasketActivity", false);
			reqFromProdInfoActivity = Intent.GetBooleanExtra("reqFromProdInfoActivity", false);
			reqFromMemberShipActivity = Intent.GetBooleanExtra("reqFromMemberShipActivity", false);
            memberId = null;
			resendVerification = false;
            userSignInFragment = new UserSignInFragment(true, navigateToOrderTracking, reqFromMemberShipActivity, reqFromProdInfoActivity);
            userSignInFragment.objActvity = this;
			// Read before SetupViewPager, which checks it to put HandleOnBackClick into the
			// sign-in fragment's arguments.
			emailToken = Intent.GetStringExtra("emailToken");
			viewPager = FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.viewPager);
			if (viewPager != null)
			{
				SetupViewPager(viewPager);
			}
			// tabLayout is still null on a first create, so the tabs are bound to the newly built
			// pager here.
			if (tabLayout == null)
			{
				tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
				tabLayout.SetupWithViewPager(viewPager);
			}
			try
			{
				serializedUserData = preferenceHelper.GetDecryptedString("userDataSerialized");
			}
			catch (Exception ex)
			{
				Common.TrackError(ex);
			}
			// Indeterminate spinner that the user cannot dismiss; VerifyUser shows it and hides it
			// in its finally block.
			progressDialog = new ProgressDialog(this) {Indeterminate = true};
			progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
			progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.requestTokenWaitingMessage));
			progressDialog.SetCancelable(false);
			// Both workers share RunWorkerCompleted, which does nothing, so all results are
			// handled inside the DoWork handlers.
			verifyUserWorker = new BackgroundWorker() { WorkerSupportsCancellation = false };
			verifyUserWorker.DoWork += VerifyUser;
			verifyUserWorker.RunWorkerCompleted += RunWorkerCompleted;

			#region SignUp Alert Dialog

			// A single dialog view reused by the account-disabled and email-failure dialogs; each
			// of them rewrites the header, message and buttons before showing it. It cannot be
			// cancelled, so it closes only through its buttons.
			signUpAlert = new AlertDialog.Builder(this).Create();
			var userView = LayoutInflater.Inflate(Resource.Layout.AccountDisableAlertLayout, null);
			btnCancelAlert = userView.FindViewById<ImageView>(Resource.Id.btnCancel);
			ivAlertImage = userView.FindViewById<ImageView>(Resource.Id.alertImage);
			tvHeader = userView.FindViewById<TextView>(Resource.Id.tvHeader);
			tvSignUpMessage = userView.FindViewById<TextView>(Resource.Id.tvMessage);
			btnPositive = userView.FindViewById<Button>(Resource.Id.btnPositive);
			btnNegative = userView.FindViewById<Button>(Resource.Id.btnNegative);
			signUpAlert.SetView(userView);
			signUpAlert.SetCancelable(false);
			#endregion

			#region SignIn Alert Dialog
			// This alert can be cancelled. Its close icon and confirm button are wired in
			// OnResume.
			signInAlert = new AlertDialog.Builder(this).Create();
			var view = LayoutInflater.Inflate(Resource.Layout.SignInAlertLayout, null);
			btnClearsearch = view.FindViewById<ImageView>(Resource.Id.btnCancel);
			tvSignInHeader = view.FindViewById<TextView>(Resource.Id.tvHeader);
			tvSignInMessage = view.FindViewById<TextView>(Resource.Id.tvMessage);
			btnSignIn = view.FindViewById<Button>(Resource.Id.btnConfirm);
			signInAlert.SetView(view);
			signInAlert.SetCancelable(true);
			#endregion

			sendEmailConfirmationWorker = new BackgroundWorker() { WorkerSupportsCancellation = false };
			sendEmailConfirmationWorker.DoWork += SenEmailConfirmation;
			sendEmailConfirmationWorker.RunWorkerCompleted += RunWorkerCompleted;
		}

        /// <summary>
        /// click on ok button of alert popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void OnSignInClicked(object sender, EventArgs e)
		{
			tabLayout.GetTabAt(0).Select();
			// A resend starts only when ShowSignInDialog armed it, a member id was parsed and no
			// resend is running. The flag is cleared afterwards, so the next click just closes the
			// dialog.
			if (resendVerification == true && !string.IsNullOrEmpty(memberId) && !sendEmailConfirmationWorker.IsBusy)
			{
				sendEmailConfirmationWorker.RunWorkerAsync();
				resendVerification = false;
			}
			if (signInAlert != null)
			{
				// Hide keeps the dialog instance, so ShowSignUpDialog and ShowSignInDialog can
				// show it again.
				signInAlert.Hide();
			}
		}

		/// <summary>
		/// Because this handler is async void, the BackgroundWorker counts the work as finished
		/// when it reaches the first await, and the rest runs as a continuation.
		/// </summary>
		private async void SenEmailConfirmation(object sender, DoWorkEventArgs e)
		{
			if (!string.IsNullOrEmpty(memberId))
			{
				try
				{
					var resendVerificationTask = await UserRepository.SendEmailToken(memberId);
					if (resendVerificationTask)
					{
						// An indefinite snackbar anchored on the alert's message view; its action
						// calls Common.HideSnackBar.
						Snackbar sBar = Snackbar.Make(tvSignInMessage, Common.GetStringResource(this, Resource.String.verificationMailSent), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.gotIt), (v) =>
						{
							Common.HideSnackBar();
						});
						sBar.Show();
					}
				}
				catch (Exception ex)
				{
					// Only exceptions whose message names the email-token response type produce a
					// technical-issue snackbar; any other failure is ignored here.
					if (ex.Message.Contains("RalriLin.Messages.Members.EmailTokenRootRepsonse"))
					{
						this.RunOnUiThread(delegate
						{
							Common.showSnackBar(this, viewPager, Common.GetStringResource(this, Resource.String.technicalIssue));
						});
					}
				}
			}
		}

		private void OnClearSearchClicked(object sender, EventArgs e)
		{
			if (signInAlert != null)
			{
				signInAlert.Hide();
			}
		}

		/// <summary>
		/// Close icon of the sign-up alert. After going to MyAccountActivity or rebuilding the
		/// pager, it forces handleOnBackClick so that OnBackPressed sends the user to HomeActivity.
		/// </summary>
		private void OnNegativeButtonClicked(object sender, EventArgs e)
		{
			if (preferenceHelper.GetDecryptedBoolean("isLoggedIn") && !string.IsNullOrEmpty(serializedUserData))
			{
				GoToMyAccount();
			}
			else
			{
				SetupViewPager(viewPager);
			}
			if (signUpAlert != null)
			{
				signUpAlert.Hide();
			}
			handleOnBackClick = true;
			OnBackPressed();
		}

		private void GoToMyAccount()
		{
			var intent = new Intent(this, typeof(MyAccountActivity));
			intent.PutExtra("UserData", serializedUserData);
			// When the screen was reached from a verification link, MyAccountActivity gets
			// HandleOnBackClick too.
			if (emailToken != null)
			{
				intent.PutExtra("HandleOnBackClick", true);
			}
			StartActivity(intent);
			this.Finish();
		}

		private void OnTerminateSession(object sender, EventArgs e)
		{
			PreferenceHelper.With(this).Clear();
		}

		private void RestartApp()
		{
			if (emailToken != null)
			{
				deepLinkBoxId = emailToken;
				// The launcher intent carries the token under "token". NewTask together with
				// ClearTask removes every activity in the current task before it starts.
				var intent = (this.BaseContext.PackageManager.GetLaunchIntentForPackage(this.BaseContext.PackageName));
				intent.PutExtra("token", deepLinkBoxId);
				intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
				this.Finish();
				StartActivity(intent);
			}
		}

		/// <summary>
		/// The next three methods set the view text on the calling thread and only post the Show to
		/// the UI thread; each one hides the negative button.
		/// </summary>
		private void ShowMyAccountDisabledDialog()
		{
			tvHeader.Text = Common.GetStringResource(this, Resource.String.accountDisabled);
			tvSignUpMessage.SetText(Common.GetStringResource(this, Resource.String.emailAlreadyConfirmedMsg), TextView.BufferType.Normal);
			btnPositive.Text = Common.GetStringResource(this, Resource.String.signInTitle);
			btnNegative.Text = Common.GetStringResource(this, Resource.String.close);
			btnNegative.Visibility = ViewStates.Gone;
			RunOnUiThread(delegate
			{
				signUpAlert.Show();
			});
			isMyAccountDisabledShown = true;
		}

		private void ShowEmailSendingFailureDialog(string getMessageText)
		{
			tvHeader.Text = Common.GetStringResource(this, Resource.String.accountDisabled);
			tvSignUpMessage.SetText(Html.FromHtml(getMessageText), TextView.BufferType.Normal);
			btnPositive.Text = Common.GetStringResource(this, Resource.String.alertLoginText);
			btnNegative.Visibility = ViewStates.Gone;
			RunOnUiThread(delegate
			{
				signUpAlert.Show();
			});
			isMyAccountDisabledShown = true;
		}

		private void ShowEmailSendingFailureTecnicalIssueDialog()
		{
			tvHeader.Text = Common.GetStringResource(this, Resource.String.accountDisabled);
			tvSignUpMessage.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.emailErrorMsg)), TextView.BufferType.Normal);
			btnPositive.Text = Common.GetStringResource(this, Resource.String.alertLoginText);
			btnNegative.Visibility = ViewStates.Gone;
			RunOnUiThread(delegate
			{
				signUpAlert.Show();
			});
			isMyAccountDisabledShown = true;
		}

		private async void VerifyUser(object sender, DoWorkEventArgs e)
		{
			try
			{
                // Pre-login settings are loaded before validation; the progress dialog appears
                // only after that await finishes.
                await Helpers.Commons.Settings.LoadPreloginSettings(this);
                RunOnUiThread(() => { progressDialog.Show(); });

				var verifyUser = false;
				if (emailToken != null)
				{
					if(emailToken.Contains("&id"))
					{
						// For a token such as "abc&id=42", IndexOf("&") is 3, so "abc" is
						// validated with the extra argument 1; a token without "&id" is passed
						// whole.
						verifyUser = await UserRepository.ValidateEmail(emailToken.ToString().Substring(0, emailToken.ToString().IndexOf("&",StringComparison.InvariantCultureIgnoreCase))
                                                                                                            , 1);
                    }
					else
					{
						verifyUser = await UserRepository.ValidateEmail(emailToken);
					}
				}
				if (verifyUser)
				{
					if (!string.IsNullOrEmpty(emailToken) && emailToken.Contains("&id"))
					{
						RunOnUiThread(delegate
						{
							Toast.MakeText(this, Common.GetStringResource(this, Resource.String.successfullyVerified), ToastLength.Long).Show();
						});
					}
					else
					{
						RunOnUiThread(delegate
						{
							Toast.MakeText(this, Common.GetStringResource(this, Resource.String.emailVerifiedSuccess), ToastLength.Long).Show();
						});
					}
					// After a successful verification the user session, the cached checkout data
					// and the basket badge are all reset, so nothing from an earlier login
					// remains.
					UserSession.ClearUserDetails(this);
					IxtaLialication.Current.CheckoutData.LanraNiaData = null;
					IxtaLialication.Current.CheckoutData.WeSellData = null;
					Common.SetBasketCount(this, 0);
				}
			}
			catch (Exception ex)
			{
                RunOnUiThread(delegate
                {
                    Common.CancelToast();
                    if (toast != null) { toast.Cancel(); }
                });
                // Codes are matched as substrings of the exception message in this order, so a
                // message containing more than one takes the first branch that matches.
                if (ex.Message.Contains("1191"))
                {
						RunOnUiThread(delegate
						{
							Common.showSnackBar(this, viewPager, Common.GetStringResource(this, Resource.String.accAlreadyActive));
						});
				}
				else if (ex.Message.Contains("1190"))
				{
					this.RunOnUiThread(delegate
					{
						Common.showSnackBar(this, viewPager, Common.GetStringResource(this, Resource.String.resendToken));
					});
				}
				else if (ex.Message.Contains("1241"))
				{
					// Starts from the application context with NewTask and ClearTask, and tells
					// HomeActivity through the ShowMemberEmailAlert extra to show its member email
					// alert.
					Intent showMemberEmailAlertIntent = new Intent(Application.Context, typeof(HomeActivity));
					showMemberEmailAlertIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
					showMemberEmailAlertIntent.PutExtra("ShowMemberEmailAlert", true);
					StartActivity(showMemberEmailAlertIntent);
					this.Finish();
				}
				else if (ex.Message.Contains("1242"))
				{
					this.RunOnUiThread(delegate
					{
						if (!string.IsNullOrEmpty(emailToken) && emailToken.Contains("&id"))
						{
							// Skips the "&" and the next three characters: for "abc&id=42",
							// IndexOf is 3, 3+4 is 7, and memberId becomes "42".
							memberId = emailToken.ToString().Substring(emailToken.ToString().IndexOf("&", StringComparison.InvariantCultureIgnoreCase) + 4);
							ShowSignInDialog();
						}
						else
						{
							ShowEmailSendingFailureTecnicalIssueDialog();
						}
					});
					UserSession.ClearUserDetails(this);
					handleOnBackClick = true;
					IxtaLialication.Current.CheckoutData.LanraNiaData = null;
					IxtaLialication.Current.CheckoutData.WeSellData = null;
					Common.SetBasketCount(this, 0);
				}
				else
				{
					// Messages that match the localized technical-issue text are shown as they
					// are; those matching the already-activated text go into the sign-up alert as
					// HTML.
					if (ex.Message.Contains(Common.GetStringResource(this, Resource.String.technicalIssue)))
					{
						RunOnUiThread(delegate
						{
							Common.showSnackBar(this, viewPager, ex.Message);
						});
					}
					else if (ex.Message.Contains(Common.GetStringResource(this, Resource.String.wbtAlreadyActivatedMessage)))
					{
						ShowEmailSendingFailureDialog(ex.Message);
					}
					else
					{
						this.RunOnUiThread(delegate
						{
							if (!string.IsNullOrEmpty(emailToken) && emailToken.Contains("&id"))
							{
								memberId = emailToken.ToString().Substring(emailToken.ToString().IndexOf("&", StringComparison.InvariantCultureIgnoreCase) + 4);
								ShowSignInDialog();
							}
							else
							{
								ShowEmailSendingFailureTecnicalIssueDialog();
							}
						});
						// Same reset as the 1242 branch: clear the session and basket and make
						// back go to HomeActivity.
						UserSession.ClearUserDetails(this);
						handleOnBackClick = true;
						IxtaLialication.Current.CheckoutData.LanraNiaData = null;
						IxtaLialication.Current.CheckoutData.WeSellData = null;
						Common.SetBasketCount(this, 0);
					}
				}
			}
			finally
			{
				// Runs on success and on every error branch, so the spinner never stays on screen.
				RunOnUiThread(delegate
				{
					progressDialog.Hide();
				});
			}
		}

		void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{

		}

		/// <summary>
		/// Builds a new adapter each call, with sign-in at position 0 and sign-up at position 1;
		/// the GetTabAt(0) calls rely on this order. The adapter is filled before it is assigned to
		/// the pager.
		/// </summary>
		private void SetupViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
		{
			var adapter = new Adapter(SupportFragmentManager);
            var userSignInFragment = new UserSignInFragment(reqFromBasketActivity, navigateToOrderTracking, reqFromMemberShipActivity, reqFromProdInfoActivity);
            userSignInFragment.Arguments = bundle;
			if (emailToken != null)
			{
				userSignInFragment.Arguments.PutBoolean("HandleOnBackClick", true);
			}

			adapter.AddFragment(userSignInFragment, Common.GetStringResource(this, Resource.String.tabSigninText));
			var userSignUpFragment = new UserSignUpFragment(reqFromBasketActivity, reqFromMemberShipActivity);
			adapter.AddFragment(userSignUpFragment, Common.GetStringResource(this, Resource.String.tabSignUpText));
			userSignUpFragment.viewPager = viewPager;
			viewPager.Adapter = adapter;
		}

		/// <summary>
		/// The input is upper-cased before matching. For example, "es" gives "ES", "nl" gives
		/// "Netherlands", "pl" gives "Poland", and any unmatched value gives "UK". A null name
		/// throws.
		/// </summary>
		private string GetCountryCode(string countryName)
		{
			switch (countryName.ToUpper())
			{
				case "UK":
					return "UK";
				case "Spain":
				case "ES":
					return "ES";
				case "Canary Islands":
				case "IC":
					return "IC";
				case "Ireland":
				case "IE":
					return "IE";
				case "IN":
					return "IN";
				case "Portugal":
					return "PT";
				case "Netherlands":
					return "NL";
				case "NL":
					return "Netherlands";
				case "AU":
					return "AU";
				case "Poland":
					return "PL";
				case "PL":
					return "Poland";
				case "Mexico":
				case "MX":
					return "MX";
				case "IT":
					return "IT";
				default:
					return "UK";
			}
		}
		#endregion

		public override void OnBackPressed()
		{
			// A cleared task started with HomeActivity replaces the normal back behaviour whenever
			// the flag was set by the intent, a verification error or the negative button.
			if (handleOnBackClick)
			{
				var intent = new Intent(Application.Context, typeof(HomeActivity));
				intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
				StartActivity(intent);
			}
			else
			{
				base.OnBackPressed();
			}
		}
	}
	#region classes

	/// <summary>
	/// Pager adapter that keeps fragments and titles in two parallel lists; the index passed to
	/// AddFragment becomes the tab position.
	/// </summary>
	class Adapter : AndroidX.Fragment.App.FragmentPagerAdapter
	{
		List<AndroidX.Fragment.App.Fragment> fragments = new List<AndroidX.Fragment.App.Fragment>();
		private readonly List<string> fragmentTitles = new List<string>();

		public Adapter(AndroidX.Fragment.App.FragmentManager fm) : base(fm)
		{
		}

		public void AddFragment(AndroidX.Fragment.App.Fragment fragment, string title)
		{
			fragments.Add(fragment);
			fragmentTitles.Add(title);
		}

		/// <summary>
		/// Throws for any position not added through AddFragment.
		/// </summary>
		public override AndroidX.Fragment.App.Fragment GetItem(int position) => fragments[position];

		public override int Count => fragments.Count;

		public override Java.Lang.ICharSequence GetPageTitleFormatted(int position) => new Java.Lang.String(fragmentTitles[position]);
	}
	#endregion
}
