using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.Content;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The franchise enquiry, the contact form with the help topics, and the help centre, in the
    /// regions where the app offers them.
    /// </summary>
    public class SupportJobTests
    {
        [Fact]
        public void AFranchiseEnquiryIsCheckedAndSent()
        {
            TestShop.StartAppToHome();
            // The UK's franchise page is on the web; the Netherlands has the app's own form.
            Steps.Region(6);
            Steps.MenuEntry("Franchise");
            Assert.IsType<FranchiseFormActivity>(Phone.Front);
            string form = Phone.Screen();
            Assert.Contains("Open a store of your own with us.", form);
            Assert.Contains("selected [0] of 4", form);

            Phone.Type("txtFirstName", "Anna");
            Phone.Type("txtSurname", "de Vries");
            Phone.Row("spnAgeGroup", 2);
            Phone.Type("txtEmail", "anna@mail.example");
            Phone.Type("txtConfirmEmail", "anna@mail.exampel");
            Phone.Type("txtPhoneMobile", "0612345678");
            Phone.Type("txtCity", "Utrecht");
            Phone.Row("spnHearFrom", 2);
            Phone.Type("txtPriority1", "Amsterdam");
            Phone.Type("txtAvailableBudget", "40000");
            Phone.Type("txtCurrentEmployment", "Shop manager");
            Phone.Type("txtSkills", "Retail");
            Phone.Type("txtAttractions", "Second-hand trade");
            Phone.Tap("cbTermsCondition");
            Phone.Tap("btnSubmit");
            Assert.Equal("\"The e-mail addresses do not match\"", Steps.Toast());

            Phone.Type("txtConfirmEmail", "Anna@mail.example");
            Phone.Tap("btnSubmit");
            Assert.Equal("\"Thank you. Your franchise enquiry has been sent.\"", Steps.Toast());
            Assert.Contains("txtFirstName EditText \"\"", Phone.Screen());
        }

        [Fact]
        public void TheFranchiseFormsChecks()
        {
            string phone = TestShop.StartAppToHome();
            Steps.Region(6);
            // Opened again, the app has the Dutch settings it stored (which ask for the terms).
            TestShop.StartApp(phone);
            Steps.MenuEntry("Franchise");
            Phone.Type("txtFirstName", "Anna");
            Phone.Type("txtSurname", "de Vries");
            Phone.Row("spnAgeGroup", 1);
            Phone.Type("txtEmail", "anna@mail.example");
            Phone.Type("txtConfirmEmail", "anna@mail.example");
            Phone.Type("txtCity", "Utrecht");
            Phone.Type("txtPriority1", "Amsterdam");
            Phone.Type("txtCurrentEmployment", "Shop manager");
            Phone.Type("txtSkills", "Retail");
            Phone.Type("txtAttractions", "Second-hand trade");

            string Submit()
            {
                Phone.Tap("btnSubmit");
                return Steps.Toast();
            }

            // A phone number is digits only, 8 to 25 of them; one of the three is needed.
            Assert.Equal("\"Please enter at least one phone number\"", Submit());
            Phone.Type("txtPhoneWork", "0612 3456");
            Assert.Equal("\"Please enter a valid phone number\"", Submit());
            Phone.Type("txtPhoneWork", "0612345");
            Assert.Equal("\"Please enter a valid phone number\"", Submit());
            Phone.Type("txtPhoneWork", "06123456");
            Assert.Equal("\"Please select where you heard about us\"", Submit());
            // The last way of hearing of us (the server's list) asks for its own words.
            Phone.Row("spnHearFrom", 3);
            Assert.Equal("\"Please tell us where you heard about us\"", Submit());
            Phone.Type("txtHearFromOther", "A poster");
            Assert.Equal("\"Please enter your available budget\"", Submit());
            Phone.Type("txtAvailableBudget", "0");
            Assert.Equal("\"Please enter a valid amount\"", Submit());
            Phone.Type("txtAvailableBudget", "25000");
            // Outside the UK, Ireland and Spain only the privacy terms are asked for.
            Assert.Equal("\"Please accept the privacy policy\"", Submit());
        }

        [Fact]
        public void TheContactFormChecksAndSendsAMessageThenTheHelpTopicsShowTheirPages()
        {
            TestShop.StartAppToHome();
            // Spain has the app's own contact form, reached from the rating's "not happy".
            Steps.Region(9);
            Steps.MenuEntry("Rate JalteNor");
            Phone.Tap("link_happy_about_app");
            Phone.Tap("ratingActionBtn");
            Assert.IsType<SupportMainActivity>(Phone.Front);
            Assert.Contains("tvSupportAddress TextView \"JalteNor Spain\"", Phone.Screen());

            Phone.Type("etxtCustyName", "Lucía García");
            Phone.Type("etxtCustyEmailAddress", "lucia@mail.example");
            Phone.Tap("btnSendMessage");
            Assert.Equal("\"Please choose what your message is about\"", Steps.Toast());
            // An online order asks for its number (digits only) and whether it is a buy or a sale.
            Phone.Row("spSupportScreen", 1);
            Phone.Type("etxtOrderNumber", "10A02");
            Phone.Tap("btnSendMessage");
            Assert.Equal("\"Please enter a valid order number\"", Steps.Toast());
            Phone.Type("etxtOrderNumber", "100002");
            Phone.Tap("radiobtnSellToJaltenor");
            Phone.Type("edtSubject", "Mi pedido");
            Phone.Tap("btnSendMessage");
            Assert.Equal("\"Please enter your message\"", Steps.Toast());
            Phone.Type("edtMessage", "¿Cuándo llega mi pedido?");
            Phone.Tap("btnSendMessage");
            Assert.IsType<SupportHelpSellingQuestionsActivity>(Phone.Front);
            Assert.Contains("page=\"Thank you, your message has been sent.\"", Phone.Screen());
            Assert.Equal("\"Thank you. Your message has been sent.\"", Steps.Toast());

            // Spain's help pages come with the app: the selling ones as raw pages, the buying ones
            // as strings.
            Phone.Back();
            Phone.Tap("txtHelp");
            Phone.Tap("txtSelling");
            Phone.Tap("\"Preguntas Generales\"");
            Assert.Contains("page=\"Preguntas generales\\nRespuestas a las preguntas", Phone.Screen());
            Phone.Back();
            Phone.Back();
            Phone.Tap("txtBuying");
            Phone.Tap("\"Productos\"");
            Assert.Contains("page=\"For questions about an item, please send us a message from the Support page.\"", Phone.Screen());
        }

        [Fact]
        public void ItalyHasTheAppsOwnContactFormWithItsAddress()
        {
            TestShop.StartAppToHome();
            // Italy's contact form, reached from the rating's "not happy", is the app's own (not the
            // UK's embedded one) with Italy's address.
            Steps.Region(4);
            Steps.MenuEntry("Rate JalteNor");
            Phone.Tap("link_happy_about_app");
            Phone.Tap("ratingActionBtn");
            Assert.IsType<SupportMainActivity>(Phone.Front);
            string support = Phone.Screen();
            Assert.Contains("tvSupportAddress TextView \"JalteNor Italy\"", support);
            Assert.Contains("etxtCustyName EditText", support);
        }

        [Fact]
        public void AUKHelpTopicShowsItsPageFromTheShopsMobileSite()
        {
            TestShop.StartAppToHome();
            // The UK's help topics are pages of the shop's mobile web site.
            Steps.MenuEntry("Contact us");
            Phone.Tap("txtHelp");
            Phone.Tap("txtSelling");
            Phone.Tap("\"Donations\"");
            Assert.IsType<SupportHelpSellingQuestionsActivity>(Phone.Front);
            Assert.Contains("page=\"You can give the money for the items you sell to one of our charities", Phone.Screen());
        }

        [Fact]
        public void WhereTheSettingsHaveItOnTheHelpCentreOpensAndRoutesItsLinks()
        {
            TestShop.StartAppToHome();
            // Italy's settings have the help centre on.
            Steps.Region(4);
            Steps.MenuEntry("Contact us");
            Assert.IsType<SupportFreshDeskActivity>(Phone.Front);
            Assert.Contains("page=\"Help centre\\n", Phone.Screen());
            Phone.Tap("wvFreshDeskView", "Returning an item");
            Assert.Contains("page=\"Returning an item\\nBring it to any store within 21 days", Phone.Screen());
            Phone.Back();
            // Links to the terms and to a blog post open the app's own screens.
            Phone.Tap("wvFreshDeskView", "Terms and conditions");
            Assert.IsType<TermsAndConditionsActivity>(Phone.Front);
            Phone.Back();
            Phone.Tap("wvFreshDeskView", "Selling your old console");
            Assert.IsType<BlogDetailActivity>(Phone.Front);
            Assert.Contains("page=\"Selling your old console", Phone.Screen());
        }
    }
}
