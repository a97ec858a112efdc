// Stand-in for the Android part of Xamarin.Forms (Xamarin.Forms.Platform.Android's Forms.Init and
// Forms.Context): the served Xamarin.Forms package gives DependencyService; Init hands it the
// platform services it needs (the loaded assemblies to find [assembly: Dependency] registrations,
// the UI thread, timers).
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using AndroidStandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The bundle is ignored and only Device.PlatformServices is set up, whereas the
        /// Xamarin.Forms Init also registers its Android renderers and other handlers.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (!IsInitialized)
            {
                Device.PlatformServices = new PlatformServices();
                IsInitialized = true;
            }
        }

        sealed class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired
            {
                get { return !UiLooper.Instance.IsCurrentThread; }
            }

            public string RuntimePlatform
            {
                get { return Device.Android; }
            }

            public OSAppTheme RequestedTheme
            {
                // This is always Light here, whereas Xamarin.Forms on Android reports Dark when
                // the device is in night mode.
                get { return OSAppTheme.Light; }
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public void BeginInvokeOnMainThread(Action action)
            {
                UiLooper.Instance.Post(action, 0, null);
            }

            // The callback runs on the UI thread every interval for as long as it returns true.
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                long millis = (long)interval.TotalMilliseconds;
                Action tick = null;
                tick = () =>
                {
                    if (callback())
                    {
                        UiLooper.Instance.Post(tick, millis, null);
                    }
                };
                UiLooper.Instance.Post(tick, millis, null);
            }

            // What Forms pages would need; the app shows no Forms page.
            public string GetHash(string input)
            {
                throw new NotSupportedException();
            }

            public string GetMD5Hash(string input)
            {
                throw new NotSupportedException();
            }

            public Ticker CreateTicker()
            {
                throw new NotSupportedException();
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                throw new NotSupportedException();
            }

            public Color GetNamedColor(string name)
            {
                throw new NotSupportedException();
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                throw new NotSupportedException();
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                throw new NotSupportedException();
            }

            public void OpenUriAction(Uri uri)
            {
                throw new NotSupportedException();
            }

            public void QuitApplication()
            {
                throw new NotSupportedException();
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                throw new NotSupportedException();
            }
        }
    }
}
