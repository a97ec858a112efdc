// How the stand-in's LayoutInflater turns layout XML into views: an element names a platform widget
// by its short name (TextView, LinearLayout, WebView...), or any view class by its dotted Java name
// (androidx.recyclerview.widget.RecyclerView, com.google.android.material.tabs.TabLayout, the app's
// ixtalia.helpers.ExpandableHeightGridView), matched case-insensitively against the loaded types
// after dropping a leading "com." or "com.google."; <view class="...">, <include layout="..."/> and
// <merge> as Android reads them. The android: attributes that the stand-in keeps are read by each
// view (View.ApplyAttributes) through LayoutAttributes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidStandIn
{
    internal sealed class LayoutBuilder
    {
        static readonly string[] platformNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();
        static Dictionary<string, Type> viewTypes;

        readonly Context context;

        public LayoutBuilder(Context context)
        {
            this.context = context;
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var element = Device.Resources.Xml(resource, "layout").Root;
            try
            {
                if (element.Name.LocalName == "merge")
                {
                    if (root == null || !attachToRoot)
                    {
                        throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                    }
                    AddChildren(element, root);
                    return root;
                }
                var view = Build(element, root);
                if (root != null && attachToRoot)
                {
                    root.AddView(view);
                    return root;
                }
                return view;
            }
            catch (Exception e) when (!(e is InflateException))
            {
                throw new InflateException("Binary XML file layout/" + Device.Resources.NameOf(resource) + ": " + e.Message, e);
            }
        }

        // One element and its children; parent (when there is one) gives the layout params' kind.
        View Build(XElement element, ViewGroup parent)
        {
            var attrs = new LayoutAttributes(element);
            var view = Create(ClassName(element), attrs);
            view.ApplyAttributes(attrs);
            if (parent != null)
            {
                view.LayoutParameters = parent.GenerateLayoutParams(attrs);
            }
            if (view is ViewGroup group)
            {
                AddChildren(element, group);
            }
            else if (element.Elements().Any(e => e.Name.LocalName != "requestFocus" && e.Name.LocalName != "tag"))
            {
                throw new InvalidOperationException(element.Name.LocalName + " is not a ViewGroup but has children");
            }
            return view;
        }

        void AddChildren(XElement element, ViewGroup group)
        {
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "requestFocus":
                    case "tag":
                        break;
                    case "include":
                        Include(child, group);
                        break;
                    default:
                        group.AddView(Build(child, group));
                        break;
                }
            }
        }

        // <include layout="@layout/x"/>: x's views, with the include's id and visibility if given.
        void Include(XElement include, ViewGroup group)
        {
            string layout = (string)include.Attribute("layout");
            int id = layout != null && layout.StartsWith("@layout/", StringComparison.Ordinal) ? Device.Resources.IdOf("layout", layout.Substring(8)) : 0;
            if (id == 0)
            {
                throw new InvalidOperationException("<include> names no known layout: " + layout);
            }
            int count = group.ChildCount;
            Inflate(id, group, true);
            // Only the include's id and visibility are copied onto the included view, and its
            // layout_width, layout_height and margins are ignored; Android instead uses the
            // include's layout_* attributes when both width and height are given.
            if (group.ChildCount == count + 1)
            {
                var view = group.GetChildAt(count);
                var attrs = new LayoutAttributes(include);
                if (attrs.Id != View.NoId)
                {
                    view.Id = attrs.Id;
                }
                if (include.Attribute(AppResources.AndroidNs + "visibility") != null)
                {
                    view.Visibility = attrs.Visibility;
                }
            }
        }

        static string ClassName(XElement element)
        {
            string name = element.Name.LocalName;
            return name == "view" ? (string)element.Attribute("class") : name;
        }

        View Create(string name, LayoutAttributes attrs)
        {
            var type = Resolve(name);
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            try
            {
                if (withAttrs != null)
                {
                    return (View)withAttrs.Invoke(new object[] { context, attrs });
                }
                var plain = type.GetConstructor(new[] { typeof(Context) });
                if (plain == null)
                {
                    throw new InvalidOperationException(type.FullName + " has no (Context[, IAttributeSet]) constructor");
                }
                return (View)plain.Invoke(new object[] { context });
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException("Error inflating class " + name + ": " + e.InnerException.Message, e.InnerException);
            }
        }

        internal static Type Resolve(string name)
        {
            return types.GetOrAdd(name, n =>
            {
                Type found = null;
                if (n.IndexOf('.') < 0)
                {
                    var stand = typeof(View).Assembly;
                    found = platformNamespaces.Select(ns => stand.GetType(ns + n)).FirstOrDefault(t => t != null);
                }
                else
                {
                    var all = ViewTypes();
                    // Dotted names are looked up lower-cased, so a wrong letter case still finds a
                    // class, and a "com." or "com.google." prefix may be dropped; Android loads
                    // only the exact, case-sensitive class name.
                    foreach (var candidate in new[] { n, Drop(n, "com."), Drop(n, "com.google.") })
                    {
                        if (candidate != null && all.TryGetValue(candidate.ToLowerInvariant(), out found))
                        {
                            break;
                        }
                    }
                }
                if (found == null || !typeof(View).IsAssignableFrom(found))
                {
                    throw new InvalidOperationException("No view class for <" + n + ">");
                }
                return found;
            });
        }

        static string Drop(string name, string prefix)
        {
            return name.StartsWith(prefix, StringComparison.Ordinal) ? name.Substring(prefix.Length) : null;
        }

        // Every loaded view class, by its lower-cased full name.
        static Dictionary<string, Type> ViewTypes()
        {
            lock (types)
            {
                if (viewTypes == null || viewTypes.Count == 0)
                {
                    viewTypes = new Dictionary<string, Type>();
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                    {
                        Type[] all;
                        try
                        {
                            all = assembly.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            all = e.Types.Where(t => t != null).ToArray();
                        }
                        foreach (var t in all.Where(t => typeof(View).IsAssignableFrom(t) && t.FullName != null))
                        {
                            viewTypes[t.FullName.Replace('+', '.').ToLowerInvariant()] = t;
                        }
                    }
                }
                return viewTypes;
            }
        }
    }

    // The android: attributes of one layout element, as the views read them.
    internal sealed class LayoutAttributes : Java.Lang.Object, IAttributeSet
    {
        readonly XElement element;

        public LayoutAttributes(XElement element)
        {
            this.element = element;
        }

        public string Get(string name)
        {
            return (string)element.Attribute(AppResources.AndroidNs + name);
        }

        // The view's id; View.NoId (-1) when it has none.
        public int Id
        {
            get
            {
                int id = Device.Resources.IdOfReference(Get("id"));
                return id == 0 ? View.NoId : id;
            }
        }

        public ViewStates Visibility
        {
            get
            {
                switch (Get("visibility"))
                {
                    case "invisible":
                        return ViewStates.Invisible;
                    case "gone":
                        return ViewStates.Gone;
                    default:
                        return ViewStates.Visible;
                }
            }
        }

        // android:text / android:hint: a string resource or the literal.
        public string GetText(string name)
        {
            return Device.Resources.Resolve(Get(name));
        }

        public bool GetBool(string name, bool defaultValue)
        {
            string value = Get(name);
            return value == null ? defaultValue : value == "true";
        }

        public float GetFloat(string name, float defaultValue)
        {
            return float.TryParse(Get(name), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
        }

        // A size attribute in pixels: match_parent, wrap_content, or a number of px/dp/sp.
        public int GetSize(string name, int defaultValue)
        {
            string value = Get(name);
            switch (value)
            {
                case null:
                    return defaultValue;
                case "match_parent":
                case "fill_parent":
                    return ViewGroup.LayoutParams.MatchParent;
                case "wrap_content":
                    return ViewGroup.LayoutParams.WrapContent;
            }
            if (value.StartsWith("@dimen/", StringComparison.Ordinal))
            {
                return (int)Device.Resources.GetDimension(Device.Resources.IdOf("dimen", value.Substring(7)));
            }
            int unit = value.Length;
            while (unit > 0 && !char.IsDigit(value[unit - 1]))
            {
                unit--;
            }
            if (!float.TryParse(value.Substring(0, unit), NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
            {
                return defaultValue;
            }
            string suffix = value.Substring(unit);
            // Here sp uses the same factor as dp, pt/in/mm are taken as plain pixels, and the cast
            // truncates; Android scales sp by the font scale, converts pt/in/mm, and rounds to the
            // nearest pixel. For example, "1.6dp" at density 2 gives 3 here, where Android gives 3
            // from 3.2 but 4 from 3.5.
            return (int)(suffix == "dp" || suffix == "dip" || suffix == "sp" ? number * DisplayMetrics.PhoneDensity : number);
        }

        // android:layout_gravity / android:gravity as GravityFlags.
        public GravityFlags GetGravity(string name)
        {
            GravityFlags flags = GravityFlags.NoGravity;
            // Only start, left, end, right and center are understood, so values such as top,
            // bottom, center_vertical or fill add nothing; Android accepts those too.
            foreach (var part in (Get(name) ?? "").Split('|'))
            {
                switch (part.Trim())
                {
                    case "start":
                        flags |= GravityFlags.Start;
                        break;
                    case "left":
                        flags |= GravityFlags.Left;
                        break;
                    case "end":
                        flags |= GravityFlags.End;
                        break;
                    case "right":
                        flags |= GravityFlags.Right;
                        break;
                    case "center":
                        flags |= GravityFlags.Center;
                        break;
                }
            }
            return flags;
        }

        // Fills the layout params' sizes and margins from layout_width, layout_height, layout_margin*.
        public T LayoutParams<T>(T lp) where T : ViewGroup.LayoutParams
        {
            // A missing layout_width or layout_height falls back to wrap_content here, while
            // Android throws when a layout element lacks either.
            lp.Width = GetSize("layout_width", ViewGroup.LayoutParams.WrapContent);
            lp.Height = GetSize("layout_height", ViewGroup.LayoutParams.WrapContent);
            if (lp is ViewGroup.MarginLayoutParams margins)
            {
                int all = GetSize("layout_margin", 0);
                margins.SetMargins(GetSize("layout_marginLeft", GetSize("layout_marginStart", all)), GetSize("layout_marginTop", all),
                    GetSize("layout_marginRight", GetSize("layout_marginEnd", all)), GetSize("layout_marginBottom", all));
            }
            return lp;
        }
    }
}
