// The text of the stand-in phone's front screen: the front activity and each view a person sees
// (its id, class and state: text, hint, checked...), lists with their rows, the options menu (an
// item with its icon), the open dialog with its buttons, the last toast and snackbar, what was
// asked of other apps, and the posted notifications.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;

namespace AndroidStandIn
{
    internal static class ScreenDump
    {
        public static string Write()
        {
            var text = new StringBuilder();
            var front = Device.Front;
            if (front == null)
            {
                text.AppendLine("(no activity)");
            }
            else
            {
                text.AppendLine(front.GetType().Name);
                WriteView(text, front.Window.Content, 1);
                var menu = front.OptionsMenu as Menu;
                var items = menu?.Items.Where(i => i.IsVisible).ToList();
                if (items != null && items.Count > 0)
                {
                    text.AppendLine("menu: " + string.Join(", ", items.Select(i => Name(i.ItemId) + (i.Title != null ? " " + TextView.Quote(i.Title) : "") + (i.Icon != 0 ? " @drawable/" + Device.Resources.NameOf(i.Icon) : ""))));
                }
                foreach (var dialog in Device.ShownDialogs(front))
                {
                    WriteDialog(text, dialog);
                }
            }
            var toast = Device.Toast;
            if (toast?.View != null)
            {
                text.AppendLine((toast.View.IsShown ? "toast: " : "last toast: ") + string.Join(" ", Views.Shown(toast.View).Select(v => v.DescribeState()).Where(s => !string.IsNullOrEmpty(s))));
            }
            var snackbar = Device.FrontSnackbar;
            if (snackbar != null)
            {
                text.AppendLine((snackbar.IsShown ? "snackbar: " : "last snackbar: ") + TextView.Quote(snackbar.Text) + (snackbar.ActionView != null ? " [" + snackbar.ActionView.Text + "]" : ""));
            }
            lock (Device.External)
            {
                if (Device.External.Count > 0)
                {
                    text.AppendLine("opened outside: " + Device.External[Device.External.Count - 1]);
                }
            }
            lock (Device.Notifications)
            {
                foreach (var pair in Device.Notifications)
                {
                    text.AppendLine("notification " + pair.Key + ": " + TextView.Quote(pair.Value.Title ?? "") + " " + TextView.Quote(pair.Value.Text ?? "")
                        + string.Concat(pair.Value.Actions.Select(a => " [" + a.Title + "]")));
                }
            }
            return text.ToString();
        }

        static void WriteDialog(StringBuilder text, Dialog dialog)
        {
            var head = new StringBuilder("dialog: " + dialog.GetType().Name);
            if (!string.IsNullOrEmpty(dialog.Title))
            {
                head.Append(" title=" + TextView.Quote(dialog.Title));
            }
            var buttons = dialog.Buttons.Where(b => b.Visibility == ViewStates.Visible).Select(b => "[" + b.Text + "]").ToList();
            if (buttons.Count > 0)
            {
                head.Append(" buttons: " + string.Join(" ", buttons));
            }
            text.AppendLine(head.ToString());
            var shownButtons = new HashSet<View>(dialog.Buttons);
            WriteView(text, dialog.Window.Content, 1, shownButtons);
        }

        static string Name(int id)
        {
            if (id == View.NoId)
            {
                return "-";
            }
            string kind = Device.Resources.KindOf(id);
            return kind == "id" ? Device.Resources.NameOf(id) : "#" + id;
        }

        // A view is written when it has an id, a state or rows; the views under an unwritten one
        // are written at its level.
        static void WriteView(StringBuilder text, View view, int depth, HashSet<View> skip = null)
        {
            if (!Views.Seen(view) || (skip != null && skip.Contains(view)))
            {
                return;
            }
            string state = view.DescribeState();
            bool isList = view is AdapterView || view is RecyclerView || view is ViewPager || view is TabLayout;
            bool written = view.Id != View.NoId || !string.IsNullOrEmpty(state) || isList;
            if (written)
            {
                var line = new StringBuilder(new string(' ', depth * 2));
                line.Append(Name(view.Id)).Append(' ').Append(view.GetType().Name);
                if (!string.IsNullOrEmpty(state))
                {
                    line.Append(' ').Append(state);
                }
                if (!view.Enabled)
                {
                    line.Append(" disabled");
                }
                if (view.IsFocused)
                {
                    line.Append(" focused");
                }
                text.AppendLine(line.ToString());
                depth++;
            }
            switch (view)
            {
                case TabLayout tabs:
                    text.AppendLine(new string(' ', depth * 2) + "tabs: " + string.Join(" ", tabs.Tabs.Select(t => "[" + t.Text + "]" + (t.IsSelected ? "*" : ""))));
                    return;
                case RecyclerView recycler:
                    foreach (var holder in recycler.Holders)
                    {
                        text.AppendLine(new string(' ', depth * 2) + "[" + holder.LayoutPosition + "]");
                        WriteView(text, holder.ItemView, depth + 1, skip);
                    }
                    WriteMore(text, depth, recycler.GetAdapter()?.ItemCount ?? 0, recycler.LastPosition);
                    return;
                case ExpandableListView expandable:
                    for (int i = 0; i < expandable.Rows.Count; i++)
                    {
                        text.AppendLine(new string(' ', depth * 2) + "[" + i + "] " + expandable.RowKind(i));
                        WriteView(text, expandable.Rows[i], depth + 1, skip);
                    }
                    return;
                case AbsSpinner spinner:
                    text.AppendLine(new string(' ', depth * 2) + "selected [" + spinner.SelectedItemPosition + "] of " + spinner.Count);
                    foreach (var child in spinner.Children)
                    {
                        WriteView(text, child, depth, skip);
                    }
                    return;
                case AdapterView list:
                    var rows = list.Rows;
                    foreach (var child in list.Children)
                    {
                        int index = rows.IndexOf(child);
                        if (index >= 0)
                        {
                            text.AppendLine(new string(' ', depth * 2) + "[" + (list.FirstVisiblePosition + index) + "]");
                            WriteView(text, child, depth + 1, skip);
                        }
                        else
                        {
                            WriteView(text, child, depth, skip);
                        }
                    }
                    WriteMore(text, depth, list.Count, list.LastVisiblePosition);
                    return;
                case ViewPager pager:
                    text.AppendLine(new string(' ', depth * 2) + "page " + pager.CurrentItem + " of " + pager.PageCount);
                    break;
            }
            if (view is ViewGroup group)
            {
                foreach (var child in group.ShownChildren.ToList())
                {
                    WriteView(text, child, depth, skip);
                }
            }
        }

        static void WriteMore(StringBuilder text, int depth, int count, int last)
        {
            if (last < count - 1)
            {
                text.AppendLine(new string(' ', depth * 2) + "... " + (count - 1 - last) + " more rows");
            }
        }
    }
}
