using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.OnBoarding;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The program starts: the Application and the launcher, then the home screen with the shop's
    /// data; a second start keeps what the first stored.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void TheAppStartsToTheHomeScreenWithTheShopsData()
        {
            string phone = TestShop.StartApp();
            Assert.IsType<OnBoardingActivity>(Phone.Front);
            while (Phone.Front is OnBoardingActivity)
            {
                Phone.Tap("onBoardingNextBtn");
            }

            Assert.IsType<HomeActivity>(Phone.Front);
            string home = Phone.Screen();
            Assert.Contains("banners/phones.jpg", home);
            Assert.Contains("Gran Turismo 7 (PS5)", home);
            Assert.Contains("How we test phones", home);

            // Started again on the same phone, the onboarding that was seen is not shown again.
            TestShop.StartApp(phone);
            Assert.IsType<HomeActivity>(Phone.Front);
        }
    }
}
