// Stand-in for android.view.Menu, MenuItem and MenuInflater: an activity's options menu, built from
// the app's menu XML (<menu><item android:id android:title android:icon android:visible/></menu>).
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using AndroidStandIn;

namespace Android.Views
{
    public interface IMenuItem
    {
        int ItemId { get; }

        IMenuItem SetVisible(bool visible);

        IMenuItem SetIcon(int iconRes);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; set; }

        public string Title { get; set; }

        public bool IsVisible { get; set; } = true;

        public int Icon { get; set; }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetIcon(int iconRes)
        {
            Icon = iconRes;
            return this;
        }
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();

        public IMenuItem FindItem(int id)
        {
            return Items.FirstOrDefault(i => i.ItemId == id);
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        internal MenuInflater(Context context)
        {
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            var target = (Menu)menu;
            // Only direct item children are read, with their id, title, visible and icon. Items
            // inside a group or a submenu, which Android also inflates, are skipped.
            foreach (var element in Device.Resources.Xml(menuRes, "menu").Root.Elements("item"))
            {
                var attrs = new LayoutAttributes(element);
                target.Items.Add(new MenuItem
                {
                    ItemId = attrs.Id,
                    Title = attrs.GetText("title"),
                    IsVisible = attrs.GetBool("visible", true),
                    Icon = Device.Resources.IdOfReference(attrs.Get("icon"))
                });
            }
        }
    }
}
