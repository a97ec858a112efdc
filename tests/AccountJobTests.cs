using System;
using System.Linq;
using System.Net.Http;
using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Helpers;
using RalriLin.Common;
using RalriLin.EntitiesV1.Checkout.Basket;
using RalriLin.OAuth;
using RalriLin.RepositoriesV1;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The account jobs from the program's start on the shop's stand-in data: sign up, sign in
    /// (the guest's basket and saved boxes go to the server), My account, the profile screens,
    /// the back-in-stock alerts and the membership card.
    /// </summary>
    public class AccountJobTests
    {
        [Fact]
        public void SigningUpCreatesTheAccountAndSignsTheMemberIn()
        {
            TestShop.StartAppToHome();
            try
            {
                string email = Account.NewEmail();
                Phone.Menu("action_user");
                Phone.Row("tabLayout", 1);
                Account.FillSignUp("Jane", "Doe", email);
                Phone.Tap("btnSignUp");

                Assert.IsType<MyAccountActivity>(Phone.Front);
                Assert.Contains("\"Mrs Jane Doe\"", Phone.Screen());
                Assert.Equal("Jane", (string)Account.Server(email, "GetMemberDetails", 0).FirstName);
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void TheSignUpFormRefusesWhatItChecksAndAnAddressAlreadyRegistered()
        {
            TestShop.StartAppToHome();
            Phone.Menu("action_user");
            Phone.Row("tabLayout", 1);
            string email = Account.NewEmail();
            Account.FillSignUp("José", "Doe", email);
            Phone.Tap("btnSignUp");
            Assert.Contains("toast: \"Please enter a valid first name\"", Phone.Screen());

            Phone.Type("etFirstName", "Jose");
            Phone.Type("etConfirmEmail", "other@mail.example");
            Phone.Tap("btnSignUp");
            Assert.Contains("toast: \"The e-mail addresses do not match\"", Phone.Screen());

            Phone.Type("etConfirmEmail", email);
            Phone.Type("etPassword", "abc");
            Phone.Tap("btnSignUp");
            Assert.Contains("toast: \"The password needs at least 6 characters and no space at either end\"", Phone.Screen());

            Phone.Type("etPassword", "secret9");
            Phone.Tap("termsandcondition");
            Phone.Tap("btnSignUp");
            Assert.Contains("toast: \"Please confirm your age and accept the terms and the privacy policy\"", Phone.Screen());

            Phone.Tap("termsandcondition");
            Phone.Type("etEmail", "alice@mail.example");
            Phone.Type("etConfirmEmail", "alice@mail.example");
            Phone.Tap("btnSignUp");
            string duplicate = Phone.Screen();
            Assert.Contains("\"Already registered\"", duplicate);
            Assert.Contains("The address alice@mail.example is already registered", duplicate);
            Assert.IsType<UserSignInSignUpActivity>(Phone.Front);
        }

        [Fact]
        public void SignUpFollowsTheCountryItsNamesItsTimeZonesAndItsEmailVerification()
        {
            TestShop.StartAppToHome();
            try
            {
                // Spain takes accented names; Australia offers its time zones from the server, and
                // the chosen one is the member's.
                Account.ToCountry("Spain");
                Phone.Menu("action_user");
                Phone.Row("tabLayout", 1);
                Account.FillSignUp("José", "Núñez", Account.NewEmail());
                Phone.Tap("btnSignUp");
                Assert.Contains("\"Mrs José Núñez\"", Phone.Screen());

                Phone.Back();
                Account.ToCountry("Australia");
                Phone.Menu("action_user");
                Phone.Row("tabLayout", 1);
                Assert.Contains("\"Australia/Sydney\"", Phone.Screen());
                Phone.Row("SplTimezones", 1);
                string australian = Account.NewEmail();
                Account.FillSignUp("Zoe", "Walker", australian);
                Phone.Tap("btnSignUp");
                Assert.IsType<MyAccountActivity>(Phone.Front);
                Assert.Equal("Australia/Perth", (string)Account.Server(australian, "GetMemberDetails", 0).Timezone);

                // Ireland verifies the e-mail first: no session, a link sent, and sign-in refused
                // until the link is opened (the link can be sent again).
                Phone.Back();
                Account.ToCountry("Ireland");
                Phone.Menu("action_user");
                Phone.Row("tabLayout", 1);
                string irish = Account.NewEmail();
                Account.FillSignUp("Siobhan", "Murphy", irish);
                Phone.Tap("btnSignUp");
                Assert.Contains("We have sent a link to " + irish, Phone.Screen());
                Assert.False(PreferenceHelper.With(Phone.Front).GetDecryptedBoolean("isLoggedIn"));
                Assert.Matches("\"[0-9a-f]{32}\"", Account.EmailLink(irish));

                Phone.Tap("btnConfirm");
                Phone.Type("text_email_id", irish);
                Phone.Type("text_password", Account.Password);
                Phone.Tap("sign_in_button");
                // The sign-in alert says why under its own header.
                string alert = Phone.Screen();
                Assert.Contains("signin_alert_header TextView \"E-mail address not verified\"", alert);
                Assert.Contains("\"Send the link again\"", alert);
                Phone.Tap("sign_in_button");
                Assert.Contains("snackbar: \"We have sent you a new verification link.\"", Phone.Screen());
                Assert.IsType<UserSignInSignUpActivity>(Phone.Front);
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void SigningInKeepsTheMemberAndSendsTheGuestsBasketAndSavedBoxesToTheServer()
        {
            TestShop.StartAppToHome();
            try
            {
                string email = Account.NewMember();
                Phone.Row("rv_detail_hot_product", 0, "imgHeart");
                string saved = GarvaNo.App.Database.GetWishListItems().Single().BoxId;
                // A box in the guest's basket, as the product list puts it there.
                GarvaNo.App.Database.InsertBasketObject(new BasketItem { BoxId = "SNSWOLEDW", BoxName = "Nintendo Switch OLED Console, White", Quantity = 1, mode = 2, DeliveryMethodId = 1 });

                Account.SignIn(email);
                Assert.IsType<MyAccountActivity>(Phone.Front);
                Assert.Contains("\"Mrs Test Member\"", Phone.Screen());
                var preferences = PreferenceHelper.With(Phone.Front);
                Assert.True(preferences.GetDecryptedBoolean("isLoggedIn"));
                Assert.DoesNotContain(email, preferences.GetString("userDataSerialized"));
                Assert.Contains(email, preferences.GetDecryptedString("userDataSerialized"));

                Phone.Wait();
                FavouriteBoxesPage favourites = Account.Server(email, "GetFavouriteBoxes", new { FirstRecord = 1, BoxCount = 10 });
                Assert.Equal(new[] { saved }, favourites.FavouriteBoxesData.Select(b => b.BoxId.ToLower()));
                var basket = Account.Server(email, "GetAllBasketItems", new { });
                Assert.Equal("SNSWOLEDW", (string)basket.WeSellItems.BasketItems[0].BoxId);
                Assert.Empty(GarvaNo.App.Database.GetBasketObjects(2));
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void SignInRefusesWhatTheFormOrTheServerRefusesAndAForgottenPasswordSendsALink()
        {
            TestShop.StartAppToHome();
            Phone.Menu("action_user");
            Phone.Type("text_email_id", "alice@mail");
            Phone.Type("text_password", "secret1");
            Phone.Tap("sign_in_button");
            Assert.Contains("toast: \"Please enter a valid e-mail address\"", Phone.Screen());

            Phone.Type("text_email_id", "alice@mail.example");
            Phone.Type("text_password", "abc");
            Phone.Tap("sign_in_button");
            Assert.Contains("toast: \"The password needs at least 6 characters and no space at either end\"", Phone.Screen());

            Phone.Type("text_password", "secret2");
            Phone.Tap("sign_in_button");
            Assert.Contains("snackbar: \"The e-mail address or password is wrong.\"", Phone.Screen());
            Assert.IsType<UserSignInSignUpActivity>(Phone.Front);

            Phone.Tap("tvw_forgot_password");
            Phone.Type("emailEditText", "nobody@mail.example");
            Phone.Tap("sendBtn");
            Assert.Contains("There is no member with the e-mail address nobody@mail.example.", Phone.Screen());
            Phone.Type("emailEditText", "alice@mail.example");
            Phone.Tap("sendBtn");
            Assert.Contains("\"We have sent you an e-mail with a link to reset your password.\"", Phone.Screen());
            Assert.Matches("\"[0-9a-f]{32}\"", Account.EmailLink("alice@mail.example"));
        }

        [Fact]
        public void MyAccountShowsTheMemberAndSigningOutForgetsThem()
        {
            TestShop.StartAppToHome();
            try
            {
                string email = Account.NewMember();
                Account.SignIn(email);
                int memberId = (int)Account.Server(email, "GetMemberDetails", 0).MemberId;
                string account = Phone.Screen();
                Assert.Contains("\"Mrs Test Member\"", account);
                Assert.Contains("\"Account number " + memberId + "\"", account);
                Phone.Back();
                Phone.Menu("action_user");
                Assert.IsType<MyAccountActivity>(Phone.Front);

                Phone.Tap("myAccount_logoutButton");
                Assert.IsType<HomeActivity>(Phone.Front);
                Assert.False(PreferenceHelper.With(Phone.Front).GetDecryptedBoolean("isLoggedIn"));
                Assert.Equal("", PreferenceHelper.With(Phone.Front).GetDecryptedString("userDataSerialized"));
                Phone.Menu("action_user");
                Assert.IsType<UserSignInSignUpActivity>(Phone.Front);
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void CancellingTheAccountAsksFirstThenClosesIt()
        {
            TestShop.StartAppToHome();
            try
            {
                string email = Account.NewMember();
                Account.SignIn(email);
                Phone.Tap("myAccount_cancelAccTextView");
                Assert.Contains("dialog: AlertDialog title=\"Cancel your account\"", Phone.Screen());
                Phone.Dialog("Keep it");
                Assert.IsType<MyAccountActivity>(Phone.Front);

                Phone.Tap("myAccount_cancelAccTextView");
                Phone.Dialog("Cancel my account");
                Assert.IsType<HomeActivity>(Phone.Front);
                Assert.False(PreferenceHelper.With(Phone.Front).GetDecryptedBoolean("isLoggedIn"));
                Account.SignIn(email);
                Assert.Contains("snackbar: \"The e-mail address or password is wrong.\"", Phone.Screen());
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void TheProfileScreensSaveToTheServerAndShowTheChangeWhenOpenedAgain()
        {
            TestShop.StartAppToHome();
            try
            {
                string email = Account.NewMember();
                Account.SignIn(email);

                Phone.Tap("manageNameTextview");
                Phone.Type("firstNameEditText", "Janet");
                Phone.Tap("updateBtn");
                Assert.Contains("\"Mrs Janet Member\"", Phone.Screen());

                Phone.Tap("manageContactTextView");
                Phone.Type("contactNumberEditText", "07700 900123");
                Phone.Tap("subscribeSmsCheckBox");
                Phone.Tap("updateBtn");
                Phone.Tap("manageContactTextView");
                Assert.Contains("contactNumberEditText EditText \"07700 900123\"", Phone.Screen());
                Assert.Contains("\"Send me news by SMS\" checked", Phone.Screen());
                Phone.Back();

                Phone.Tap("manageAddTextview");
                Phone.Type("useraddress_nameEdit", "Janet Member");
                Phone.Type("useraddress_pcaEdit", "M3");
                Phone.Row("useraddress_suggestList", 0);
                Phone.Tap("useraddress_updateBtn");
                Phone.Tap("manageAddTextview");
                Assert.Contains("useraddress_street1Edit EditText \"10 Deansgate\"", Phone.Screen());
                Assert.Contains("useraddress_postcodeEdit EditText \"M3 2BW\"", Phone.Screen());
                Phone.Back();

                Phone.Tap("managePaypalAddTextView");
                Phone.Type("txtNewWalletAddress", "janet@paypal.example");
                Phone.Tap("btnUpdateWalletAddress");
                Phone.Tap("manageBitcoinAddTextView");
                Phone.Type("txtNewWalletAddress", "bc1qjanet0001");
                Phone.Tap("btnUpdateWalletAddress");
                Phone.Tap("managePaypalAddTextView");
                Assert.Contains("txtCurrentWalletAddress TextView \"janet@paypal.example\"", Phone.Screen());
                Phone.Back();
                Phone.Tap("manageBitcoinAddTextView");
                Assert.Contains("txtCurrentWalletAddress TextView \"bc1qjanet0001\"", Phone.Screen());
                Phone.Back();

                Phone.Tap("manageBankDetailsTextView");
                Phone.Type("accountNameEditText", "J Member");
                Phone.Type("sortCodeEditText", "40-11-62");
                Phone.Type("accountNumberEditText", "31926819");
                Phone.Tap("updateBtn");
                Phone.Tap("manageBankDetailsTextView");
                Assert.Contains("accountNumberEditText EditText \"31926819\"", Phone.Screen());

                var member = Account.Server(email, "GetMemberDetails", 0);
                Assert.Equal("Janet", (string)member.FirstName);
                Assert.Equal("07700 900123", (string)member.ContactNumber);
                Assert.Equal("M3 2BW", (string)member.Address.Postcode);
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void ANewEmailWaitsForVerificationAndANewPasswordAsksForSignInAgain()
        {
            string phone = TestShop.StartAppToHome();
            try
            {
                string email = Account.NewMember();
                string newEmail = Account.NewEmail();
                Account.SignIn(email);
                // Started again, the member's app keeps the post-login settings: the new e-mail
                // needs the password.
                TestShop.StartApp(phone);
                Phone.Menu("action_user");
                Phone.Tap("manageEmailTextView");
                Phone.Type("newEmailIdEditText", newEmail);
                Phone.Type("confirmEmailIdEditText", newEmail);
                Phone.Tap("UpdateBtn");
                Phone.Type("edittxtPassword", "secret9");
                Phone.Tap("btnUpdatePassword");
                Assert.Contains("\"Your new e-mail address " + newEmail + " waits for verification: open the link we sent to it.\"", Phone.Screen());
                Assert.Equal(newEmail, (string)Account.Server(email, "GetMemberDetails", 0).NewEmail);
                Phone.Back();

                Phone.Tap("managePasswordTextView");
                Phone.Type("currentPasswordEditText", "secret9");
                Phone.Type("newPasswordEditText", "secret10");
                Phone.Type("confirmNewPasswordEditText", "secret10");
                Phone.Tap("updateBtn");
                Assert.IsType<UserSignInSignUpActivity>(Phone.Front);
                Assert.Contains("toast: \"Your password is changed: sign in with the new one\"", Phone.Screen());
                Assert.Contains("text_email_id EditText \"" + email + "\"", Phone.Screen());
                Phone.Type("text_password", "secret10");
                Phone.Tap("sign_in_button");
                Assert.IsType<MyAccountActivity>(Phone.Front);
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void AnEmailAlreadyRegisteredOpensTheVerificationPendingDialog()
        {
            TestShop.StartAppToHome();
            try
            {
                Account.SignIn(Account.NewMember());
                Phone.Tap("manageEmailTextView");
                Phone.Type("newEmailIdEditText", "ben@mail.example");
                Phone.Type("confirmEmailIdEditText", "ben@mail.example");
                Phone.Tap("UpdateBtn");
                Phone.Type("edittxtPassword", Account.Password);
                Phone.Tap("btnUpdatePassword");
                Assert.Contains("tvHeader TextView \"" + Phone.Front.GetString(Resource.String.signUpPendingDialogTitle) + "\"", Phone.Screen());
                // Its close button closes it, though the member's details were still loading at the resume.
                Phone.Tap("btnCancelAlert");
                Assert.DoesNotContain("tvHeader", Phone.Screen());
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void TheCountrysProfileScreensSaveTheTaxNumberTheTimeZoneAndTheProofOfIdentity()
        {
            TestShop.StartAppToHome();
            try
            {
                string email = Account.NewMember();
                Account.ToCountry("Portugal");
                Account.SignIn(email);
                Phone.Tap("ManageNifTextview");
                Phone.Type("nifEditText", "123456789");
                Phone.Tap("updateBtn");
                Phone.Tap("ManageNifTextview");
                Assert.Contains("nifEditText EditText \"123456789\"", Phone.Screen());
                Phone.Back();
                Phone.Back();

                Account.ToCountry("Australia");
                Account.SignIn(email);
                Phone.Tap("manageTimezonesTextView");
                Phone.Row("spTimezone", 1);
                Phone.Tap("btnUpdate");
                Phone.Tap("manageTimezonesTextView");
                Assert.Contains("\"Australia/Perth\"", Phone.Screen());
                Phone.Back();
                Phone.Back();

                Account.ToCountry("Netherlands");
                Account.SignIn(email);
                Phone.Tap("MyAccountManageIdText");
                Phone.Row("id_types", 1);
                Phone.Row("id_types_values", 1);
                Phone.Type("id_data", "P1234567");
                Phone.Type("issue_by", "Gemeente Amsterdam");
                Account.PickDate("dob", new DateTime(1990, 4, 17));
                Account.PickDate("expirydate", DateTime.Today.AddYears(5));
                Phone.Type("telephone", "0612345678");
                Phone.Tap("tnc");
                Phone.Tap("UpdateBtn");
                Phone.Tap("MyAccountManageIdText");
                Assert.Contains("dob EditText \"17-04-1990\"", Phone.Screen());
                Assert.Contains("id_data EditText \"P1234567\"", Phone.Screen());

                var member = Account.Server(email, "GetMemberDetails", 0);
                Assert.Equal("123456789", (string)member.MemberTaxId);
                Assert.Equal("1990-04-17", (string)member.IdentityData.DateOfBirth);
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void TheProfileScreensRefuseWhatTheyCheck()
        {
            TestShop.StartAppToHome();
            try
            {
                string email = Account.NewMember();
                Account.ToCountry("Netherlands");
                Account.SignIn(email);
                Phone.Tap("manageNameTextview");
                Phone.Type("firstNameEditText", "J@net");
                Phone.Tap("updateBtn");
                Assert.Contains("toast: \"Please enter a valid first name and surname\"", Phone.Screen());
                Phone.Back();

                Phone.Tap("manageContactTextView");
                Phone.Type("contactNumberEditText", "");
                Phone.Tap("updateBtn");
                Assert.Contains("toast: \"Please enter a contact number\"", Phone.Screen());
                Phone.Back();

                Phone.Tap("managePaypalAddTextView");
                Phone.Tap("btnUpdateWalletAddress");
                Assert.Contains("toast: \"Please enter your PayPal e-mail address\"", Phone.Screen());
                Phone.Back();

                Phone.Tap("manageBankDetailsTextView");
                Phone.Type("accountNameEditText", "J Member");
                Phone.Tap("updateBtn");
                Assert.Contains("toast: \"Please enter the account holder name, sort code and account number\"", Phone.Screen());
                // Another member's account is refused by the server.
                Phone.Type("sortCodeEditText", "01-02-03");
                Phone.Type("accountNumberEditText", "12345678");
                Phone.Tap("updateBtn");
                Assert.Contains("snackbar: \"This bank account is already another member's. (", Phone.Screen());
                Phone.Back();

                Phone.Tap("manageEmailTextView");
                Phone.Type("newEmailIdEditText", "one@mail.example");
                Phone.Type("confirmEmailIdEditText", "two@mail.example");
                Phone.Tap("UpdateBtn");
                Assert.Contains("toast: \"The e-mail addresses do not match\"", Phone.Screen());
                Phone.Back();

                Phone.Tap("managePasswordTextView");
                Phone.Type("currentPasswordEditText", "wrong99");
                Phone.Type("newPasswordEditText", "secret10");
                Phone.Type("confirmNewPasswordEditText", "secret11");
                Phone.Tap("updateBtn");
                Assert.Contains("toast: \"The new passwords do not match\"", Phone.Screen());
                Phone.Type("confirmNewPasswordEditText", "secret10");
                Phone.Tap("updateBtn");
                Assert.Contains("snackbar: \"The current password is wrong. (", Phone.Screen());
                Phone.Back();

                // Proof of identity needs the age the settings name (18).
                Phone.Tap("MyAccountManageIdText");
                Phone.Row("id_types", 2);
                Phone.Row("id_types_values", 1);
                Phone.Type("id_data", "D7654321");
                Phone.Type("issue_by", "RDW");
                Account.PickDate("dob", DateTime.Today.AddYears(-17));
                Account.PickDate("expirydate", DateTime.Today.AddYears(5));
                Phone.Tap("tnc");
                Phone.Tap("UpdateBtn");
                Assert.Contains("toast: \"You are under the age that proof of identity needs\"", Phone.Screen());
                Assert.Null(Account.Server(email, "GetMemberDetails", 0).IdentityData);
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void BackInStockAlertsAreListedDeletedAndRestored()
        {
            TestShop.StartAppToHome();
            try
            {
                Account.SignIn("alice@mail.example", "secret1");
                Phone.Tap("rlManageStockAlertLayout");
                string alerts = Phone.Screen();
                Assert.Contains("\"Sony PlayStation 5 Console, 825GB, Disc\"", alerts);
                Assert.Contains("\"The Legend of Zelda: Breath of the Wild (Switch)\"", alerts);

                Phone.Row("recyclerview", 0, "img_heart");
                Assert.DoesNotContain("PlayStation", Phone.Screen());
                Assert.Contains("snackbar: \"The alert is deleted.\" [Undo]", Phone.Screen());
                Assert.Equal(1, (int)Account.Server("alice@mail.example", "GetBackInStockData", new { FirstRecord = 1, Count = 10 }, "secret1").totalRecords);
                Phone.Dialog("Undo");
                Assert.Contains("PlayStation", Phone.Screen());

                Phone.Tap("deleteAll");
                Phone.Dialog("Yes");
                Assert.DoesNotContain("Zelda", Phone.Screen());
                Assert.Equal(0, (int)Account.Server("alice@mail.example", "GetBackInStockData", new { FirstRecord = 1, Count = 10 }, "secret1").totalRecords);
                Phone.Dialog("Undo");
                Assert.Contains("Zelda", Phone.Screen());
                Assert.Equal(2, (int)Account.Server("alice@mail.example", "GetBackInStockData", new { FirstRecord = 1, Count = 10 }, "secret1").totalRecords);
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void TheMembershipCardIsAddedByScanShownAsABarcodeAndRemoved()
        {
            TestShop.StartAppToHome();
            try
            {
                Account.SignIn(Account.NewMember());
                Phone.Tap("textviewMembershipCard");
                Phone.Type("et_cardnumber", "12345");
                Phone.Tap("button_addcard");
                Assert.Contains("toast: \"A card number has 6 to 9 characters\"", Phone.Screen());

                Phone.Tap("button_scan");
                Phone.Scan("100200300");
                Assert.IsType<UserMembershipCardActivity>(Phone.Front);
                string card = Phone.Screen();
                Assert.Contains("tv_membership_number TextView \"100200300\"", card);
                Assert.Matches("iv_membershipcard_barcode ImageView picture \\d+x\\d+", card);
                Phone.Back();
                Phone.Tap("textviewMembershipCard");
                Assert.Contains("\"100200300\"", Phone.Screen());

                Phone.Tap("tv_remove_card");
                Phone.Dialog("Yes");
                Assert.Contains("toast: \"Your card is removed\"", Phone.Screen());
                Assert.DoesNotContain("100200300", Phone.Screen());
            }
            finally
            {
                Account.Leave();
            }
        }

        [Fact]
        public void AShakeOpensTheCardFromAnyScreenWhereTheSettingsHaveIt()
        {
            TestShop.StartAppToHome();
            try
            {
                // Where the settings have no card (the UK), a shake does nothing. (Both members sign
                // up in the UK: Ireland would have them verify their e-mail first.)
                string irish = Account.NewMember();
                Account.SignIn(Account.NewMember());
                Phone.Tap("textviewMembershipCard");
                Phone.Tap("button_scan");
                Phone.Scan("100200300");
                Phone.Back();
                Phone.Shake();
                Assert.IsType<MyAccountActivity>(Phone.Front);
                Phone.Back();

                Account.ToCountry("Ireland");
                Account.SignIn(irish);
                Phone.Tap("textviewMembershipCard");
                Phone.Tap("button_scan");
                Phone.Scan("400500600");
                Phone.Back();
                Phone.Back();
                Phone.Menu("action_search");
                Phone.Shake();
                Assert.IsType<UserMembershipCardActivity>(Phone.Front);
                Assert.Contains("\"400500600\"", Phone.Screen());
            }
            finally
            {
                Account.Leave();
            }
        }
    }

    /// <summary>
    /// A member's part in the account tests: members of the test's own, registered through the
    /// data layer as the sign-up screen does; signing in and choosing the region through the
    /// screens; the member's data on the server; and the phone's preferences cleared at the end
    /// (the app keeps them in a singleton that outlives the test's phone).
    /// </summary>
    static class Account
    {
        public const string Password = "secret9";

        public static string NewEmail()
        {
            return "m" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@mail.example";
        }

        public static string NewMember()
        {
            string email = NewEmail();
            UserRepository.RegisterNewUser(new RalriLin.Member { FirstName = "Test", Surname = "Member", Email = email, TitleId = 2, AcceptAgreement = 1 }, Password).GetAwaiter().GetResult();
            return email;
        }

        public static void FillSignUp(string firstName, string surname, string email)
        {
            Phone.Row("spnTitle", 2);
            Phone.Type("etFirstName", firstName);
            Phone.Type("etSurname", surname);
            Phone.Type("etPassword", Password);
            Phone.Type("etEmail", email);
            Phone.Type("etConfirmEmail", email);
            Phone.Tap("termsandcondition");
        }

        public static void SignIn(string email, string password = Password)
        {
            Phone.Menu("action_user");
            Phone.Type("text_email_id", email);
            Phone.Type("text_password", password);
            Phone.Tap("sign_in_button");
        }

        // The region chosen in the settings, from the home screen's side menu (the regions are
        // listed by name).
        public static void ToCountry(string name)
        {
            string[] regions = { "Australia", "Canary Islands", "India", "Ireland", "Italy", "Mexico", "Netherlands", "Poland", "Portugal", "Spain", "UK" };
            Phone.Menu("home");
            Phone.Tap("\"Settings\"");
            Phone.Tap("txtvwSelectCountry");
            Phone.Row("countryListView", Array.IndexOf(regions, name));
            Assert.IsType<HomeActivity>(Phone.Front);
        }

        public static void PickDate(string field, DateTime date)
        {
            Phone.Tap(field);
            Phone.Date(date);
            Phone.Dialog("OK");
        }

        public static dynamic Server(string email, string task, object param, string password = Password)
        {
            var token = OAuthRepository.GetNewAccessToken(email, password, "", "", "password").GetAwaiter().GetResult();
            return MemberTasks.Perform(task, param, new Token(token.AccessToken)).GetAwaiter().GetResult();
        }

        // The link the shop's e-mail to this address would carry.
        public static string EmailLink(string email)
        {
            using (var http = new HttpClient())
            {
                return http.GetStringAsync(TestShop.Url + "uk/test/emailtoken?email=" + Uri.EscapeDataString(email)).GetAwaiter().GetResult();
            }
        }

        public static void Leave()
        {
            PreferenceHelper.With(Phone.Front).Clear();
        }

        sealed class Token : IAccessTokenSource
        {
            readonly string accessToken;

            public Token(string accessToken)
            {
                this.accessToken = accessToken;
            }

            public System.Threading.Tasks.Task<string> GetAccessToken() => System.Threading.Tasks.Task.FromResult(accessToken);

            public System.Threading.Tasks.Task<string> RefreshAccessToken() => System.Threading.Tasks.Task.FromResult(accessToken);
        }
    }
}
