// The stand-in phone itself: the running app's state (its resources, Application, activity stack,
// services, receivers, dialogs, toasts, permissions, preferences, notifications) and the work the
// system does for the app: starting and finishing activities with their lifecycle, delivering
// results, broadcasts and permission answers. All of it runs on the UI thread (UiLooper).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Google.Android.Material.Snackbar;

namespace AndroidStandIn
{
    internal static class Device
    {
        static readonly List<Activity> stack = new List<Activity>();
        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly HashSet<string> granted = new HashSet<string>();
        static bool refuseLocation;
        static readonly Dictionary<string, PreferencesFile> preferences = new Dictionary<string, PreferencesFile>();
        static int startId;

        public static AppResources Resources { get; private set; }

        public static Application Application { get; private set; }

        public static string DataDir { get; private set; }

        public static Type LauncherActivity { get; private set; }

        // The app's classes.
        static Type[] appTypes = new Type[0];

        public static Toast Toast { get; private set; }

        public static Snackbar Snackbar { get; private set; }

        // The snackbar of the front screen: a snackbar shows on the screen of its view's activity
        // only, and goes with it when another screen comes in front.
        public static Snackbar FrontSnackbar
        {
            get { return Snackbar != null && Snackbar.Owner == Front?.Window ? Snackbar : null; }
        }

        // What the app asked of other apps of the phone (a browser, the dialer...): recorded only.
        public static List<string> External { get; } = new List<string>();

        // What the app reported to analytics and crash reporting: recorded only.
        public static List<string> Reports { get; } = new List<string>();

        public static SortedDictionary<int, Notification> Notifications { get; } = new SortedDictionary<int, Notification>();

        // The activity in front (the top of the stack that is not finishing).
        public static Activity Front
        {
            get { return stack.LastOrDefault(a => !a.IsFinishing); }
        }

        // The app's process starts: its resources, its Application (OnCreate), then its launcher.
        // Started again, the old process is gone first, as when Android kills it: its activities,
        // dialogs, receivers and services go without a word (granted permissions and the
        // preference files stay). Another data folder is another phone: nothing is granted there.
        public static void Boot(Assembly app, string dataDir)
        {
            stack.Clear();
            dialogs.Clear();
            services.Clear();
            lock (receivers)
            {
                receivers.Clear();
            }
            lock (preferences)
            {
                // The old process's preference stores (which its static fields, still here, may
                // hold) read this start's files, as the new process's would.
                foreach (var pair in preferences)
                {
                    pair.Value.Load(Path.Combine(dataDir, "shared_prefs", pair.Key + ".json"));
                }
            }
            Toast = null;
            Snackbar = null;
            lock (External)
            {
                External.Clear();
            }
            lock (Notifications)
            {
                Notifications.Clear();
            }
            lock (Reports)
            {
                Reports.Clear();
            }
            PhoneLocation.Reset();
            Android.Hardware.Camera.Reset();
            Xamarin.Essentials.Accelerometer.Reset();
            if (DataDir != dataDir)
            {
                lock (granted)
                {
                    granted.Clear();
                }
            }
            DataDir = dataDir;
            Resources = new AppResources(app);
            var types = app.GetTypes();
            appTypes = types;
            var applicationType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t));
            LauncherActivity = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Application = applicationType == null ? new Application() : Create<Application>(applicationType);
            Application.OnCreate();
            if (LauncherActivity != null)
            {
                var intent = new Intent(Application, LauncherActivity) { Action = "android.intent.action.MAIN" };
                intent.AddFlags(ActivityFlags.NewTask);
                StartActivity(Application, intent, null, -1);
            }
        }

        // A component the system makes: by its (IntPtr, JniHandleOwnership) constructor, else ().
        static T Create<T>(Type type)
        {
            var jni = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
            if (jni != null)
            {
                return (T)jni.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
            }
            return (T)Activator.CreateInstance(type, true);
        }

        static Activity AsActivity(Context context)
        {
            return context as Activity;
        }

        // ---- activities ----

        public static void StartActivity(Context from, Intent intent, Activity caller, int requestCode)
        {
            if (intent.ComponentType == null)
            {
                OpenExternal(Describe(intent));
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                throw new ActivityNotFoundException("Unable to find explicit activity class {" + intent.ComponentType.FullName + "}");
            }
            if (!(from is Activity) && (intent.Flags & ActivityFlags.NewTask) == 0)
            {
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag. Is this really what you want?");
            }
            UiLooper.Instance.Post(() => Launch(intent, caller, requestCode), 0, null);
        }

        // The system starts an activity for the app (a notification's pending intent): in the
        // app's task, as a new task would be.
        public static void StartFromSystem(Intent intent)
        {
            if (intent.ComponentType == null)
            {
                OpenExternal(Describe(intent));
                return;
            }
            UiLooper.Instance.Post(() => Launch(intent, null, -1), 0, null);
        }

        static string Describe(Intent intent)
        {
            if (intent.Action == Intent.ActionChooser && intent.GetExtra(Intent.ExtraIntent) is Intent target)
            {
                return "CHOOSER " + Describe(target);
            }
            string text = intent.Action ?? "(no action)";
            if (intent.Data != null)
            {
                text += " " + intent.Data;
            }
            if (intent.Type != null)
            {
                text += " type=" + intent.Type;
            }
            if (intent.Categories.Count > 0)
            {
                text += " category=" + string.Join(",", intent.Categories);
            }
            var extras = intent.Extras;
            if (extras != null)
            {
                text += " " + string.Join(" ", extras.KeySet().OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + extras.Get(k)));
            }
            return text;
        }

        static void Launch(Intent intent, Activity caller, int requestCode)
        {
            var type = intent.ComponentType;
            var attr = type.GetCustomAttribute<ActivityAttribute>();
            var mode = attr?.LaunchMode ?? LaunchMode.Multiple;
            var flags = intent.Flags;
            var top = Front;

            if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
            {
                foreach (var old in stack.ToList())
                {
                    old.IsFinishing = true;
                }
                Create(intent, caller, requestCode, attr);
                return;
            }
            var existing = stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            if (existing != null && ((flags & ActivityFlags.ClearTop) != 0 || mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance))
            {
                foreach (var above in stack.Skip(stack.IndexOf(existing) + 1).ToList())
                {
                    above.IsFinishing = true;
                }
                if (mode == LaunchMode.Multiple)
                {
                    // A standard activity under ClearTop is finished and made anew.
                    existing.IsFinishing = true;
                    Create(intent, caller, requestCode, attr);
                    return;
                }
                BringBack(existing, intent, top);
                return;
            }
            if (existing != null && (flags & ActivityFlags.ReorderToFront) != 0)
            {
                stack.Remove(existing);
                stack.Add(existing);
                BringBack(existing, intent, top);
                return;
            }
            if (top != null && top.GetType() == type && mode == LaunchMode.SingleTop)
            {
                Pause(top);
                top.Intent = intent;
                top.PerformNewIntent(intent);
                Resume(top);
                return;
            }
            Create(intent, caller, requestCode, attr);
        }

        // A new instance on top: created, started, resumed; the one below pauses first and stops
        // after (and goes if it was finishing or kept no history).
        static void Create(Intent intent, Activity caller, int requestCode, ActivityAttribute attr)
        {
            var below = stack.LastOrDefault(a => a.LifeState == Activity.State.Resumed);
            if (below != null)
            {
                Pause(below);
            }
            var activity = Create<Activity>(intent.ComponentType);
            activity.Intent = intent;
            activity.NoHistory = attr?.NoHistory == true || (intent.Flags & ActivityFlags.NoHistory) != 0;
            if (requestCode >= 0 && caller != null)
            {
                activity.ResultTo = caller;
                activity.RequestCode = requestCode;
            }
            stack.Add(activity);
            activity.LifeState = Activity.State.Created;
            activity.PerformCreate(null);
            Fragments(activity)?.DispatchState();
            if (!activity.IsFinishing)
            {
                activity.LifeState = Activity.State.Started;
                activity.PerformStart();
                Fragments(activity)?.DispatchState();
                activity.PerformPostCreate(null);
                Resume(activity);
                RebuildOptionsMenu(activity);
            }
            SettleBelow(activity);
        }

        // An existing instance comes back to the front with a new intent.
        static void BringBack(Activity activity, Intent intent, Activity top)
        {
            if (top != null && top != activity && top.LifeState == Activity.State.Resumed)
            {
                Pause(top);
            }
            if (activity.LifeState == Activity.State.Resumed)
            {
                Pause(activity);
            }
            activity.Intent = intent;
            Restart(activity);
            activity.PerformNewIntent(intent);
            Resume(activity);
            SettleBelow(activity);
        }

        // After a launch: everything under the front activity is stopped, and finishing ones (and
        // ones that keep no history, once covered) are destroyed. (A launched activity that
        // finished at once goes when its finish comes round, and the one below comes back then.)
        static void SettleBelow(Activity launched)
        {
            var front = Front;
            foreach (var activity in stack.ToList())
            {
                if (activity == front || activity == launched)
                {
                    continue;
                }
                if (activity.NoHistory)
                {
                    activity.IsFinishing = true;
                }
                if (activity.LifeState == Activity.State.Resumed)
                {
                    Pause(activity);
                }
                if (activity.LifeState == Activity.State.Paused || activity.LifeState == Activity.State.Started)
                {
                    Stop(activity);
                }
                if (activity.IsFinishing)
                {
                    Destroy(activity);
                }
            }
        }

        static AndroidX.Fragment.App.FragmentManager Fragments(Activity activity)
        {
            return (activity as FragmentActivity)?.FragmentsOrNull;
        }

        static void Pause(Activity activity)
        {
            activity.LifeState = Activity.State.Paused;
            Fragments(activity)?.DispatchState();
            activity.PerformPause();
        }

        static void Stop(Activity activity)
        {
            activity.LifeState = Activity.State.Stopped;
            Fragments(activity)?.DispatchState();
            activity.PerformStop();
        }

        static void Restart(Activity activity)
        {
            if (activity.LifeState == Activity.State.Stopped)
            {
                activity.PerformRestart();
                activity.LifeState = Activity.State.Started;
                activity.PerformStart();
                Fragments(activity)?.DispatchState();
            }
        }

        static void Resume(Activity activity)
        {
            activity.LifeState = Activity.State.Resumed;
            activity.PerformResume();
            Fragments(activity)?.DispatchState();
        }

        static void Destroy(Activity activity)
        {
            if (activity.LifeState == Activity.State.Destroyed)
            {
                return;
            }
            Fragments(activity)?.DispatchDestroy();
            activity.LifeState = Activity.State.Destroyed;
            activity.PerformDestroy();
            stack.Remove(activity);
            dialogs.RemoveAll(d => d.Context == activity);
        }

        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
            {
                return;
            }
            activity.IsFinishing = true;
            UiLooper.Instance.Post(() => CompleteFinish(activity), 0, null);
        }

        static void CompleteFinish(Activity activity)
        {
            if (!stack.Contains(activity))
            {
                return;
            }
            if (activity.LifeState == Activity.State.Resumed)
            {
                Pause(activity);
            }
            ResumeAfterFinish(activity);
            if (activity.LifeState != Activity.State.Stopped && activity.LifeState != Activity.State.Created)
            {
                Stop(activity);
            }
            Destroy(activity);
        }

        // The activity below a finished one comes back, with the finished one's result if it asked.
        static void ResumeAfterFinish(Activity finished)
        {
            var next = stack.LastOrDefault(a => !a.IsFinishing);
            if (finished.ResultTo != null && stack.Contains(finished.ResultTo))
            {
                var to = finished.ResultTo;
                finished.ResultTo = null;
                to.PerformActivityResult(finished.RequestCode, finished.ResultCode, finished.ResultData);
            }
            if (next != null && next.LifeState != Activity.State.Resumed)
            {
                Restart(next);
                Resume(next);
            }
        }

        public static void InvalidateOptionsMenu(Activity activity)
        {
            UiLooper.Instance.Post(() => RebuildOptionsMenu(activity), 0, activity);
        }

        static void RebuildOptionsMenu(Activity activity)
        {
            if (activity.LifeState == Activity.State.Destroyed)
            {
                return;
            }
            var menu = new Menu();
            activity.OptionsMenu = activity.OnCreateOptionsMenu(menu) ? menu : null;
        }

        // The back key: an open dialog is cancelled (if it may be), an open drawer closes, else the
        // front activity hears it.
        public static void Back()
        {
            var front = Front ?? throw new AppException("No activity is in front");
            var dialog = TopDialog(front);
            if (dialog != null)
            {
                if (dialog.Cancelable)
                {
                    dialog.Dismiss();
                }
                return;
            }
            var drawer = Views.All(front.Window.Content).OfType<AndroidX.DrawerLayout.Widget.DrawerLayout>().FirstOrDefault(d => d.Drawer != null && d.IsDrawerOpen(d.Drawer));
            if (drawer != null)
            {
                drawer.CloseDrawer(drawer.Drawer);
                return;
            }
            front.OnBackPressed();
        }

        public static bool PopFragmentBackStack(Activity activity)
        {
            return Fragments(activity)?.PopNow() == true;
        }

        // The toolbar's navigation button, or the options menu's home item.
        public static void PressHome(Activity activity)
        {
            var toolbar = (activity as AppCompatActivity)?.SupportActionBar?.Toolbar;
            if (toolbar?.NavigationHandler != null)
            {
                toolbar.NavigationHandler();
                return;
            }
            activity.OnOptionsItemSelected(new MenuItem { ItemId = Android.Resource.Id.Home });
        }

        // ---- permissions ----

        // The permission dialog covers the activity: it pauses, hears the answer (all granted, but
        // location when the person refuses it: RefuseLocation), and resumes.
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode, AndroidX.Fragment.App.Fragment fragment = null)
        {
            UiLooper.Instance.Post(() =>
            {
                bool wasResumed = activity.LifeState == Activity.State.Resumed;
                if (wasResumed)
                {
                    Pause(activity);
                }
                bool refused;
                lock (granted)
                {
                    refused = refuseLocation && permissions.Any(IsLocation);
                    refuseLocation &= !refused;
                    granted.UnionWith(permissions.Where(p => !refused || !IsLocation(p)));
                }
                var results = permissions.Select(p => refused && IsLocation(p) ? Permission.Denied : Permission.Granted).ToArray();
                if (fragment != null)
                {
                    fragment.OnRequestPermissionsResult(requestCode, permissions, results);
                }
                else
                {
                    activity.OnRequestPermissionsResult(requestCode, permissions, results);
                }
                if (wasResumed && activity.LifeState == Activity.State.Paused && !activity.IsFinishing)
                {
                    Resume(activity);
                }
            }, 0, null);
        }

        // The person refuses the app the phone's location: a location permission it holds is taken
        // back, and its next request for one hears "Don't allow".
        public static void RefuseLocation()
        {
            lock (granted)
            {
                granted.RemoveWhere(IsLocation);
                refuseLocation = true;
            }
        }

        static bool IsLocation(string permission)
        {
            return permission == Android.Manifest.Permission.AccessFineLocation || permission == Android.Manifest.Permission.AccessCoarseLocation;
        }

        public static bool IsGranted(string permission)
        {
            lock (granted)
            {
                return granted.Contains(permission);
            }
        }

        // ---- system services, preferences ----

        public static Java.Lang.Object SystemService(Context context, string name)
        {
            switch (name)
            {
                case Context.InputMethodService:
                    return InputMethodManager.Instance;
                case Context.LayoutInflaterService:
                    return LayoutInflater.From(context);
                case Context.WindowService:
                    return Android.Views.WindowManager.Instance;
                case Context.NotificationService:
                    return NotificationManager.Instance;
                case Context.ConnectivityService:
                    return Android.Net.ConnectivityManager.Instance;
                case Context.PrintService:
                    return Android.Print.PrintManager.Instance;
                default:
                    return null;
            }
        }

        public static ISharedPreferences Preferences(string name)
        {
            lock (preferences)
            {
                if (!preferences.TryGetValue(name, out var file))
                {
                    file = new PreferencesFile(Path.Combine(DataDir, "shared_prefs", name + ".json"));
                    preferences[name] = file;
                }
                return file;
            }
        }

        // ---- broadcasts and services ----

        public static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, Context context)
        {
            lock (receivers)
            {
                receivers.Add((receiver, filter, context));
            }
        }

        public static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                if (receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                {
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        // Registered receivers whose filter has the action hear it; an intent naming a receiver
        // class goes to a new instance of it. Delivery is on the UI thread, after the current work.
        public static void SendBroadcast(Intent intent)
        {
            UiLooper.Instance.Post(() =>
            {
                if (intent.ComponentType != null && typeof(BroadcastReceiver).IsAssignableFrom(intent.ComponentType))
                {
                    Create<BroadcastReceiver>(intent.ComponentType).OnReceive(Application, intent);
                    return;
                }
                List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> matching;
                lock (receivers)
                {
                    matching = receivers.Where(r => intent.Action != null && r.Filter.HasAction(intent.Action)).ToList();
                }
                foreach (var (receiver, _, context) in matching)
                {
                    receiver.OnReceive(context, intent);
                }
            }, 0, null);
        }

        public static ComponentName StartService(Context context, Intent intent)
        {
            var type = intent.ComponentType;
            if (type == null || !typeof(Service).IsAssignableFrom(type))
            {
                return null;
            }
            UiLooper.Instance.Post(() =>
            {
                RunningService(type).OnStartCommand(intent, 0, ++startId);
            }, 0, null);
            return new ComponentName();
        }

        // The running instance of a service class, made if it is not running (without a start).
        static Service RunningService(Type type)
        {
            if (!services.TryGetValue(type, out var service))
            {
                service = Create<Service>(type);
                services[type] = service;
            }
            return service;
        }

        // The app's messaging service: the [Service] class whose intent filter has the messaging
        // event (null if the app has none).
        public static Firebase.Messaging.FirebaseMessagingService MessagingService()
        {
            var type = appTypes.FirstOrDefault(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttribute<ServiceAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions != null && f.Actions.Contains(Firebase.Messaging.FirebaseMessagingService.MessagingEvent)));
            return type == null ? null : (Firebase.Messaging.FirebaseMessagingService)RunningService(type);
        }

        public static void StopService(Service service)
        {
            UiLooper.Instance.Post(() =>
            {
                if (services.TryGetValue(service.GetType(), out var running) && running == service)
                {
                    services.Remove(service.GetType());
                }
            }, 0, null);
        }

        // ---- what shows over the screen ----

        public static void ShowDialog(Dialog dialog)
        {
            var owner = AsActivity(dialog.Context);
            if (owner == null || owner.LifeState == Activity.State.Destroyed)
            {
                throw new WindowManagerBadTokenException("Unable to add window -- token null is not valid; is your activity running?");
            }
            dialogs.Remove(dialog);
            dialogs.Add(dialog);
        }

        public static bool RemoveDialog(Dialog dialog)
        {
            return dialogs.Remove(dialog);
        }

        // The dialog on top of an activity's screen.
        public static Dialog TopDialog(Activity activity)
        {
            return dialogs.LastOrDefault(d => d.Context == activity && d.IsShowing);
        }

        public static IEnumerable<Dialog> ShownDialogs(Activity activity)
        {
            return dialogs.Where(d => d.Context == activity && d.IsShowing);
        }

        public static void ShowToast(Toast toast)
        {
            Toast = toast;
        }

        public static void ShowSnackbar(Snackbar snackbar)
        {
            if (Snackbar != null && Snackbar != snackbar && Snackbar.IsShown)
            {
                Snackbar.Dismiss();
            }
            Snackbar = snackbar;
        }

        public static void HideSnackbar(Snackbar snackbar)
        {
        }

        public static void OpenExternal(string what)
        {
            lock (External)
            {
                External.Add(what);
            }
        }

        public static void PostNotification(int id, Notification notification)
        {
            lock (Notifications)
            {
                Notifications[id] = notification;
            }
        }

        public static void CancelNotification(int id)
        {
            lock (Notifications)
            {
                Notifications.Remove(id);
            }
        }

        // A person taps posted notification id: its content intent is sent, and an auto-cancel
        // notification goes.
        public static void TapNotification(int id)
        {
            Notification notification;
            lock (Notifications)
            {
                if (!Notifications.TryGetValue(id, out notification))
                {
                    throw new AppException("No notification " + id + " is posted");
                }
                if (notification.AutoCancel)
                {
                    Notifications.Remove(id);
                }
            }
            notification.ContentIntent?.Send();
        }

        public static void Report(string what)
        {
            lock (Reports)
            {
                Reports.Add(what);
            }
        }

        // A list scrolled: the scroll-changed listeners of the views of its window hear it.
        public static void DispatchScrolled(View list)
        {
            var window = list.AttachedWindow;
            if (window?.Content == null)
            {
                return;
            }
            foreach (var view in Views.All(window.Content))
            {
                view.TreeObserverOrNull?.DispatchScrollChanged();
            }
        }
    }

    // Walks of a view tree.
    internal static class Views
    {
        // Every view under root, root first.
        public static IEnumerable<View> All(View root)
        {
            if (root == null)
            {
                yield break;
            }
            yield return root;
            if (root is ViewGroup group)
            {
                foreach (var child in group.Children.ToList())
                {
                    foreach (var view in All(child))
                    {
                        yield return view;
                    }
                }
            }
        }

        // A view a person can see: visible, and not sized to nothing (a list row the app collapses
        // to zero width and height stays in the list but takes no room).
        public static bool Seen(View view)
        {
            return view != null && view.Visibility == ViewStates.Visible
                && !(view.LayoutParameters is ViewGroup.LayoutParams size && size.Width == 0 && size.Height == 0);
        }

        // The views a person sees under root: seen, and shown by their parents.
        public static IEnumerable<View> Shown(View root)
        {
            if (!Seen(root))
            {
                yield break;
            }
            yield return root;
            if (root is ViewGroup group)
            {
                foreach (var child in group.ShownChildren.ToList())
                {
                    foreach (var view in Shown(child))
                    {
                        yield return view;
                    }
                }
            }
        }
    }
}
