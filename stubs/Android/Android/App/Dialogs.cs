// Stand-in for android.app's dialogs (Dialog, AlertDialog and its Builder, ProgressDialog,
// DatePickerDialog) and the legacy DialogFragment/FragmentManager that shows one: a dialog shown
// over its activity stays on the stand-in phone's screen (Phone.Screen shows it with its buttons,
// Phone.Dialog taps one) until it is dismissed, cancelled or hidden.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        Window window;
        bool created;

        public Dialog(Context context)
        {
            Context = context;
        }

        internal Context Context { get; }

        public Window Window
        {
            get { return window ?? (window = new Window()); }
        }

        public bool IsShowing { get; private set; }

        internal bool Cancelable { get; private set; } = true;

        internal string Title { get; private set; }

        public void SetTitle(string title)
        {
            Title = title;
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        /// <summary>
        /// Ignored here; in Android this sets whether a touch outside the dialog cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public void SetContentView(int layoutResID)
        {
            Window.SetContent(LayoutInflater.From(Context).Inflate(layoutResID, null));
        }

        public View FindViewById(int id)
        {
            return Window.Content?.FindViewById(id);
        }

        public void Show()
        {
            UiLooper.CheckLooperThread();
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
            if (!IsShowing)
            {
                IsShowing = true;
                Device.ShowDialog(this);
            }
        }

        // Off the screen, but kept to be shown again.
        public void Hide()
        {
            IsShowing = false;
        }

        // From another thread the dismissal is posted to the UI thread, as Android's dialog does.
        public void Dismiss()
        {
            if (!UiLooper.Instance.IsCurrentThread)
            {
                UiLooper.Instance.Post(Dismiss, 0, null);
                return;
            }
            if (Device.RemoveDialog(this))
            {
                DismissEvent?.Invoke(this, EventArgs.Empty);
            }
            IsShowing = false;
        }

        public event EventHandler DismissEvent;

        // Builds the dialog's own views (AlertDialog's title, message and buttons).
        internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        // The buttons of the dialog by their text, for the host's Phone.Dialog.
        internal virtual IEnumerable<Button> Buttons
        {
            get { return new Button[0]; }
        }
    }

    public class AlertDialog : Dialog
    {
        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                dialog.SetTitle(title);
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.SetMessage(message);
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.SetButton((int)DialogButtonType.Positive, text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.SetButton((int)DialogButtonType.Negative, text, handler);
                return this;
            }

            /// <summary>
            /// Returns the one dialog made in the constructor on every call, while Android's
            /// Builder.create builds a new dialog each time.
            /// </summary>
            public AlertDialog Create()
            {
                return dialog;
            }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }

        readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        readonly Dictionary<int, Button> buttonViews = new Dictionary<int, Button>();
        string message;
        TextView messageView;
        View customTitle, customView;

        protected AlertDialog(Context context) : base(context)
        {
        }

        internal string Message
        {
            get { return message; }
        }

        public void SetMessage(string message)
        {
            this.message = message;
            if (messageView != null)
            {
                messageView.Text = message;
                messageView.Visibility = string.IsNullOrEmpty(message) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public void SetView(View view)
        {
            customView = view;
        }

        public void SetCustomTitle(View customTitleView)
        {
            customTitle = customTitleView;
        }

        /// <summary>
        /// No icon is kept or shown here; Android's AlertDialog shows it beside the title.
        /// </summary>
        public void SetIcon(int resId)
        {
        }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            buttons[whichButton] = (text, handler);
        }

        // The old single-button forms: SetButton is the positive button, SetButton3 the neutral.
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            SetButton((int)DialogButtonType.Positive, text, handler);
        }

        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler)
        {
            SetButton((int)DialogButtonType.Neutral, text, handler);
        }

        public Button GetButton(int whichButton)
        {
            return buttonViews.TryGetValue(whichButton, out var button) ? button : null;
        }

        internal override void OnCreate(Bundle savedInstanceState)
        {
            var root = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            if (customTitle != null)
            {
                root.AddView(customTitle);
            }
            messageView = new TextView(Context) { Id = Android.Resource.Id.Message };
            root.AddView(messageView);
            SetMessage(message);
            if (customView != null)
            {
                root.AddView(customView);
            }
            var bar = new LinearLayout(Context);
            root.AddView(bar);
            foreach (var which in new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral })
            {
                if (!buttons.TryGetValue((int)which, out var spec))
                {
                    continue;
                }
                var button = new Button(Context) { Text = spec.Text };
                var handler = spec.Handler;
                button.Click += (sender, e) =>
                {
                    handler?.Invoke(this, new DialogClickEventArgs());
                    Dismiss();
                };
                buttonViews[(int)which] = button;
                bar.AddView(button);
            }
            Window.SetContent(root);
        }

        internal override IEnumerable<Button> Buttons
        {
            get { return buttonViews.Values; }
        }
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        public bool Indeterminate { get; set; }

        /// <summary>
        /// The style is ignored here; Android's ProgressDialog switches between a spinner and a bar
        /// with it.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style)
        {
        }

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var dialog = new ProgressDialog(context) { Indeterminate = indeterminate };
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.SetCancelable(cancelable);
            dialog.Show();
            return dialog;
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            var picker = new DatePicker(context);
            picker.UpdateDate(year, month, dayOfMonth);
            SetView(picker);
            // Uses fixed English labels, where Android's DatePickerDialog takes its OK and Cancel
            // texts from the platform's localized strings.
            SetButton((int)DialogButtonType.Positive, "OK", (sender, e) => listener?.OnDateSet(picker, picker.Year, picker.Month, picker.DayOfMonth));
            SetButton((int)DialogButtonType.Negative, "Cancel", null);
        }
    }

    // The legacy (android.app) fragment manager of an activity: it only shows dialog fragments.
    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(Activity activity)
        {
            Activity = activity;
        }

        internal Activity Activity { get; }
    }

    public class DialogFragment : Java.Lang.Object
    {
        public Activity Activity { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(Activity);
        }

        // Shown on the UI thread after the current work, as a committed fragment is.
        public void Show(FragmentManager manager, string tag)
        {
            // The tag is ignored and no fragment is added to the manager, whereas Android commits
            // the fragment under the tag so the manager can find it later.
            Activity = manager.Activity;
            UiLooper.Instance.Post(() => OnCreateDialog(null).Show(), 0, null);
        }
    }
}

namespace Android.Content
{
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs()
        {
        }
    }
}
