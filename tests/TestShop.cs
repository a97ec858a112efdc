using System;
using System.IO;
using AndroidStandIn;
using IxtaLia.Activities.OnBoarding;
using IxtaLia.Api;
using RalriLin.Common;
using Xunit;

// The phone and the data layer's country are one per process, as on a device: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxtaLia.Tests
{
    /// <summary>
    /// The shop's web API stand-in, started once for all tests, with the data layer pointed at it
    /// through its one setting, and the phone's fetches of the shop's mobile web site through
    /// Phone.MobileSite, as the host program does.
    /// </summary>
    static class TestShop
    {
        static readonly Lazy<string> url = new Lazy<string>(() =>
        {
            string address = ApiServer.Start(0).GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable(Constants.ServiceAddressVariable, address);
            Phone.MobileSite = address.TrimEnd('/') + "/m/";
            return address;
        });

        public static string Url => url.Value;

        /// <summary>
        /// Starts the app as the host does, on a phone with nothing stored yet (or on the phone of
        /// dataDir, to start it again), and returns its data folder.
        /// </summary>
        public static string StartApp(string dataDir = null)
        {
            _ = Url;
            dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "ixtalia-phone-" + Guid.NewGuid());
            Phone.Start(typeof(IxtaLialication).Assembly, dataDir);
            return dataDir;
        }

        /// <summary>
        /// Starts the app and goes past the first run's onboarding to the home screen.
        /// </summary>
        public static string StartAppToHome()
        {
            string dataDir = StartApp();
            while (Phone.Front is OnBoardingActivity)
            {
                Phone.Tap("onBoardingNextBtn");
            }
            return dataDir;
        }
    }
}
