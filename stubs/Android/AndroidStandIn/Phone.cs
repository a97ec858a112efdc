// The stand-in phone as the host program and the tests drive it: start the app, let it settle,
// read the front screen, and give it input (taps, typing, keys, list rows, menu items, dialog
// buttons, back) and what its devices sense (a position, a barcode before the camera, a shake, a
// push message, a tap on a notification). Each input runs on the UI thread, as a person's touch
// would, and then the app is left to settle. Views are named by their id in the app's R (Resource.Id), or by their text in
// double quotes ("\"Sign in\"") for views made without an id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Gms.Maps;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Tabs;

namespace AndroidStandIn
{
    public static class Phone
    {
        // How long the UI thread must be quiet for the app to count as settled, and the longest
        // Wait lasts.
        const int IdleMillis = 300;
        const int BoundMillis = 10000;

        // Starts the app: HOME is dataDir, so the app's files (SpecialFolder.MyDocuments, its
        // database) go to dataDir/Documents, and its preferences under dataDir; then the Application
        // and the launcher activity. Starting it again is a restart (the app's process was killed;
        // its static fields, in this process, stay).
        public static void Start(Assembly app, string dataDir)
        {
            Directory.CreateDirectory(Path.Combine(dataDir, "Documents"));
            Environment.SetEnvironmentVariable("HOME", dataDir);
            var looper = UiLooper.Start();
            looper.Clear();
            looper.Send(() => Device.Boot(app, dataDir));
            Wait();
        }

        // Where the shop's mobile web site is stood in for (the host sets it with the API's address):
        // jsoup's fetches for {cc}.m.lanrania.com and {cc}.m.shop.example go to MobileSite + cc + the
        // path. Unset, they go to the address as it is.
        public static string MobileSite { get; set; }

        // The activity in front (null when none is).
        public static Activity Front
        {
            get { return Device.Front; }
        }

        // Lets the app settle; true if it did within the bound. An exception that escaped the app's
        // UI work is thrown here.
        public static bool Wait()
        {
            bool settled = Looper.WaitIdle(IdleMillis, BoundMillis);
            Looper.ThrowCrash();
            return settled;
        }

        public static string Screen()
        {
            string text = null;
            Looper.Send(() => text = ScreenDump.Write());
            return text;
        }

        static UiLooper Looper
        {
            get { return UiLooper.Instance ?? throw new AppException("The phone is not started (Phone.Start)"); }
        }

        public static void Tap(string view)
        {
            Input(() =>
            {
                var target = Find(view);
                if (target.Enabled)
                {
                    target.DispatchTap();
                }
            });
        }

        // Taps a link: a clickable span of a text view, or a link of a web view's page.
        public static void Tap(string view, string linkText)
        {
            Input(() =>
            {
                var target = Find(view);
                if (target is WebView web)
                {
                    if (!web.FollowLink(linkText))
                    {
                        throw new AppException("No link \"" + linkText + "\" in " + view);
                    }
                    return;
                }
                var link = (target as TextView)?.Links.FirstOrDefault(l => l.Text == linkText) ?? default;
                if (link.Span == null)
                {
                    throw new AppException("No link \"" + linkText + "\" in " + view);
                }
                link.Span.OnClick(target);
            });
        }

        // Types into a text field: what it held is replaced, as if selected and typed over. (A range
        // slider takes "LEFT RIGHT": its thumbs are moved there.)
        public static void Type(string view, string text)
        {
            Input(() =>
            {
                var target = Find(view);
                if (target is RangeSlider.RangeSliderView slider)
                {
                    slider.Slide(text);
                    return;
                }
                var field = target as TextView ?? throw new AppException(view + " is not a text view");
                field.RequestFocus();
                field.Type(text);
            });
        }

        // A key of the keyboard on a view; "enter" sends the field's editor action.
        public static void Key(string view, string key)
        {
            if (!string.Equals(key, "enter", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Unknown key: " + key);
            }
            Input(() => Find(view).DispatchKey(Keycode.Enter));
        }

        // Taps row n of a list (RecyclerView, ListView, GridView, ExpandableListView: the row's
        // position; Spinner: item n of its drop-down; TabLayout: tab n; a map: the info window of
        // marker n), or view inside that row.
        // The list scrolls to the row first if it is not shown. An empty list name means the only
        // list of the open dialog (or of the screen).
        public static void Row(string list, int n, string view = null)
        {
            Input(() =>
            {
                var target = string.IsNullOrEmpty(list) ? OnlyList() : Find(list);
                switch (target)
                {
                    case RecyclerView recycler:
                        recycler.ScrollToShow(n, false);
                        var holder = recycler.Holders.FirstOrDefault(h => h.LayoutPosition == n) ?? throw new AppException(list + " has no row " + n);
                        TapIn(holder.ItemView, view);
                        break;
                    case ExpandableListView expandable:
                        if (n < 0 || n >= expandable.Rows.Count)
                        {
                            throw new AppException(list + " has no row " + n);
                        }
                        if (view != null)
                        {
                            TapIn(expandable.Rows[n], view);
                        }
                        else
                        {
                            expandable.TapRow(n);
                        }
                        break;
                    case AdapterView adapterView:
                        if (n < 0 || n >= adapterView.Count)
                        {
                            throw new AppException(list + " has no row " + n);
                        }
                        if (!(adapterView is AbsSpinner))
                        {
                            adapterView.ScrollToShow(n, false);
                        }
                        if (view != null && !(adapterView is AbsSpinner))
                        {
                            TapIn(adapterView.Rows[n - adapterView.FirstVisiblePosition], view);
                        }
                        else
                        {
                            adapterView.TapRow(n);
                        }
                        break;
                    case TabLayout tabs:
                        (tabs.GetTabAt(n) ?? throw new AppException(list + " has no tab " + n)).Select();
                        break;
                    case MapView map:
                        map.Map.ClickInfoWindow(n);
                        break;
                    default:
                        throw new AppException(list + " is not a list");
                }
            });
        }

        // Scrolls a list to its end (its scroll listeners hear it: how a list asks for more).
        public static void Scroll(string list)
        {
            Input(() =>
            {
                switch (Find(list))
                {
                    case RecyclerView recycler:
                        recycler.ScrollToShow(Math.Max(0, (recycler.GetAdapter()?.ItemCount ?? 0) - 1), true);
                        break;
                    case AdapterView adapterView:
                        adapterView.ScrollToShow(Math.Max(0, adapterView.Count - 1), true);
                        break;
                    default:
                        throw new AppException(list + " is not a list");
                }
            });
        }

        // Presses an item of the front activity's options menu ("home": the toolbar's up/drawer
        // button).
        public static void Menu(string item)
        {
            Input(() =>
            {
                var front = FrontOrThrow();
                if (item == "home")
                {
                    Device.PressHome(front);
                    return;
                }
                int id = Device.Resources.IdOf("id", item);
                var menuItem = (MenuItem)front.OptionsMenu?.FindItem(id) ?? throw new AppException("No menu item " + item + " in " + front.GetType().Name);
                if (!menuItem.IsVisible)
                {
                    throw new AppException("Menu item " + item + " is hidden");
                }
                front.OnOptionsItemSelected(menuItem);
            });
        }

        // Taps the button of the open dialog that has this text (or the snackbar's action).
        public static void Dialog(string buttonText)
        {
            Input(() =>
            {
                var front = FrontOrThrow();
                var dialog = Device.TopDialog(front);
                if (dialog != null)
                {
                    var button = dialog.Buttons.Concat(Views.Shown(dialog.Window.Content).OfType<Button>()).FirstOrDefault(b => b.Text == buttonText)
                        ?? throw new AppException("The dialog has no button \"" + buttonText + "\"");
                    button.DispatchTap();
                    return;
                }
                var action = Device.FrontSnackbar?.IsShown == true ? Device.FrontSnackbar.ActionView : null;
                if (action != null && action.Text == buttonText)
                {
                    action.DispatchTap();
                    return;
                }
                throw new AppException("No dialog is open");
            });
        }

        public static void Back()
        {
            Input(Device.Back);
        }

        // A date is picked on the open dialog's date picker (then its OK button sets it).
        public static void Date(DateTime date)
        {
            Input(() =>
            {
                var root = TouchableRoot(out string where);
                var picker = Views.Shown(root).OfType<DatePicker>().FirstOrDefault() ?? throw new AppException(where + " shows no date picker");
                picker.UpdateDate(date.Year, date.Month - 1, date.Day);
            });
        }

        // The phone is at this position (degrees): the location clients report it from now on.
        public static void Location(double latitude, double longitude)
        {
            if (latitude < -90 || latitude > 90 || longitude < -180 || longitude > 180)
            {
                throw new ArgumentException("No such position: " + latitude + ", " + longitude);
            }
            Looper.ThrowCrash();
            PhoneLocation.Set(latitude, longitude);
            Wait();
        }

        // The person refuses the app the phone's location: it loses the permission, and its next
        // request for it is answered "Don't allow".
        public static void RefuseLocation()
        {
            Looper.ThrowCrash();
            Device.RefuseLocation();
        }

        // A barcode of text is held before the camera: the running preview sees it for a few frames.
        public static void Scan(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentException("No barcode text");
            }
            Looper.ThrowCrash();
            bool seen = false;
            Looper.Send(() => seen = Android.Hardware.Camera.Show(text));
            if (!seen)
            {
                throw new AppException("The camera is not previewing: nothing sees the barcode");
            }
            Wait();
        }

        // The phone is shaken: the accelerometer reports it if the app monitors it.
        public static void Shake()
        {
            Input(Xamarin.Essentials.Accelerometer.Shake);
        }

        // A push message with this data reaches the app's messaging service, which hears it off the
        // UI thread (the call waits for it). A title and body make it a notification message (they
        // go to its notification part); "from" names the sender ("/topics/NAME" for a topic, which
        // the app hears only while subscribed; else the sender is "host"); the rest is its data.
        public static void Push(IDictionary<string, string> data)
        {
            Looper.ThrowCrash();
            Firebase.Messaging.FirebaseMessagingService service = null;
            Looper.Send(() => service = Device.MessagingService());
            if (service == null)
            {
                throw new AppException("The app has no messaging service");
            }
            var payload = new Dictionary<string, string>(data);
            payload.Remove("from", out string from);
            from = from ?? "host";
            Firebase.Messaging.RemoteMessage.Notification notification = null;
            if (payload.ContainsKey("title") && payload.ContainsKey("body"))
            {
                notification = new Firebase.Messaging.RemoteMessage.Notification(payload["title"], payload["body"]);
                payload.Remove("title");
                payload.Remove("body");
            }
            if (from.StartsWith("/topics/", StringComparison.Ordinal) && !Firebase.Messaging.FirebaseMessaging.Instance.IsSubscribed(from.Substring(8)))
            {
                return;
            }
            var message = new Firebase.Messaging.RemoteMessage(from, payload, notification);
            try
            {
                System.Threading.Tasks.Task.Run(() => service.OnMessageReceived(message)).Wait();
            }
            catch (AggregateException e)
            {
                throw new AppException("The app crashed: " + e.InnerException.Message, e.InnerException);
            }
            Wait();
        }

        // A tap on posted notification n (as Screen lists them): its intent starts its screen.
        public static void Notification(int n)
        {
            Input(() => Device.TapNotification(n));
        }

        // What the app reported to analytics and crash reporting, in order (nothing is sent).
        public static IReadOnlyList<string> Reports
        {
            get
            {
                lock (Device.Reports)
                {
                    return Device.Reports.ToList();
                }
            }
        }

        static void Input(Action action)
        {
            Looper.ThrowCrash();
            Looper.Send(action);
            Wait();
        }

        static Activity FrontOrThrow()
        {
            return Device.Front ?? throw new AppException("No activity is in front");
        }

        // The window a person can touch: the open dialog's, else the front activity's.
        static View TouchableRoot(out string where)
        {
            var front = FrontOrThrow();
            var dialog = Device.TopDialog(front);
            where = dialog != null ? "the open dialog" : front.GetType().Name;
            return dialog != null ? dialog.Window.Content : front.Window.Content;
        }

        static View Find(string name)
        {
            var root = TouchableRoot(out string where);
            var found = Match(Views.Shown(root), name);
            if (found == null && Device.FrontSnackbar?.IsShown == true)
            {
                found = Match(Views.Shown(Device.FrontSnackbar.View), name);
            }
            return found ?? throw new AppException("No view " + name + " is shown in " + where);
        }

        static View Match(System.Collections.Generic.IEnumerable<View> views, string name)
        {
            if (name.Length >= 2 && name[0] == '"' && name[name.Length - 1] == '"')
            {
                string text = name.Substring(1, name.Length - 2);
                return views.FirstOrDefault(v => v is TextView t && t.Text == text);
            }
            int id = Device.Resources.IdOf("id", name);
            if (id == 0)
            {
                throw new AppException("The app has no id " + name);
            }
            return views.FirstOrDefault(v => v.Id == id);
        }

        static void TapIn(View row, string view)
        {
            var target = view == null ? row : Match(Views.Shown(row), view) ?? throw new AppException("No view " + view + " in the row");
            target.DispatchTap();
        }

        static View OnlyList()
        {
            var root = TouchableRoot(out string where);
            var lists = Views.Shown(root).Where(v => v is AdapterView || v is RecyclerView).ToList();
            if (lists.Count != 1)
            {
                throw new AppException(where + " shows " + lists.Count + " lists: name one");
            }
            return lists[0];
        }
    }
}
