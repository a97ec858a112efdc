// The app's Android resources as the stand-in reads them: the files embedded in the app assembly
// (Resources/<dir>/<file>, AndroidManifest.xml) and the app's R class (IxtaLia.Resource: nested
// classes of int constants), mapped both ways between ids and (kind, name).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace AndroidStandIn
{
    internal sealed class AppResources
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        // Nested class of R -> resource folder / values kind.
        static readonly Dictionary<string, string> kinds = new Dictionary<string, string>
        {
            { "Layout", "layout" }, { "Id", "id" }, { "String", "string" }, { "Drawable", "drawable" },
            { "Animation", "anim" }, { "Raw", "raw" }, { "Menu", "menu" }, { "Array", "array" },
            { "Style", "style" }, { "Mipmap", "mipmap" }, { "Dimension", "dimen" }, { "Color", "color" },
            { "Attribute", "attr" }, { "Boolean", "bool" }, { "Integer", "integer" }, { "Xml", "xml" }
        };

        readonly Assembly app;
        readonly Dictionary<int, (string Kind, string Name)> names = new Dictionary<int, (string, string)>();
        readonly Dictionary<(string Kind, string Name), int> ids = new Dictionary<(string, string), int>();
        readonly Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.Ordinal);
        readonly Dictionary<(string Kind, string Name), XElement> values = new Dictionary<(string, string), XElement>();
        readonly Dictionary<int, XDocument> xmlCache = new Dictionary<int, XDocument>();

        public string PackageName { get; private set; } = "";
        public int VersionCode { get; private set; }
        public string VersionName { get; private set; } = "";
        // <meta-data> of <application>, typed as Android types them (int, bool, float, else string).
        public Dictionary<string, object> MetaData { get; } = new Dictionary<string, object>();

        // The authorities of the content providers the manifest declares.
        public HashSet<string> ProviderAuthorities { get; } = new HashSet<string>();

        public AppResources(Assembly app)
        {
            this.app = app;
            ReadR(FindR(app), "");
            ReadR(typeof(Android.Resource), "android:");
            foreach (var name in app.GetManifestResourceNames())
            {
                if (name.StartsWith("Resources/", StringComparison.Ordinal))
                {
                    files[name.Substring("Resources/".Length)] = name;
                }
            }
            // Only the unqualified values folder is read here, and Xml and Open look only in
            // unqualified folders. Qualified folders such as values-de or layout-land are never
            // chosen, while Android picks among them by the device configuration.
            foreach (var pair in files.Where(f => f.Key.StartsWith("values/", StringComparison.Ordinal) && f.Key.EndsWith(".xml", StringComparison.Ordinal)))
            {
                ReadValues(Load(pair.Value));
            }
            ReadManifest();
        }

        static Type FindR(Assembly app)
        {
            var types = app.GetTypes().Where(t => t.Name == "Resource" && !t.IsNested).ToList();
            var root = app.GetName().Name;
            return types.FirstOrDefault(t => t.Namespace == root) ?? (types.Count == 1 ? types[0] : null);
        }

        void ReadR(Type r, string prefix)
        {
            if (r == null)
            {
                return;
            }
            foreach (var nested in r.GetNestedTypes())
            {
                if (!kinds.TryGetValue(nested.Name, out string kind))
                {
                    continue;
                }
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.FieldType != typeof(int))
                    {
                        continue;
                    }
                    int id = (int)field.GetValue(null);
                    var key = (kind, prefix + field.Name);
                    ids[key] = id;
                    if (!names.ContainsKey(id))
                    {
                        names[id] = key;
                    }
                }
            }
        }

        XDocument Load(string manifestName)
        {
            using (var stream = app.GetManifestResourceStream(manifestName))
            {
                return XDocument.Load(stream);
            }
        }

        void ReadValues(XDocument doc)
        {
            foreach (var element in doc.Root.Elements())
            {
                string name = (string)element.Attribute("name");
                if (name == null)
                {
                    continue;
                }
                string kind = element.Name.LocalName;
                if (kind == "item")
                {
                    kind = (string)element.Attribute("type") ?? "item";
                }
                else if (kind == "string-array" || kind == "integer-array")
                {
                    kind = "array";
                }
                values[(kind, name)] = element;
            }
        }

        void ReadManifest()
        {
            if (!app.GetManifestResourceNames().Contains("AndroidManifest.xml"))
            {
                return;
            }
            var doc = Load("AndroidManifest.xml");
            PackageName = (string)doc.Root.Attribute("package") ?? "";
            int.TryParse((string)doc.Root.Attribute(AndroidNs + "versionCode"), out int code);
            VersionCode = code;
            VersionName = (string)doc.Root.Attribute(AndroidNs + "versionName") ?? "";
            var application = doc.Root.Element("application");
            if (application != null)
            {
                foreach (var meta in application.Elements("meta-data"))
                {
                    string value = (string)meta.Attribute(AndroidNs + "value");
                    object typed = value;
                    if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                    {
                        typed = number;
                    }
                    else if (value == "true" || value == "false")
                    {
                        typed = value == "true";
                    }
                    else if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float real))
                    {
                        typed = real;
                    }
                    MetaData[(string)meta.Attribute(AndroidNs + "name") ?? ""] = typed;
                }
                foreach (var provider in application.Elements("provider"))
                {
                    ProviderAuthorities.UnionWith(((string)provider.Attribute(AndroidNs + "authorities") ?? "").Split(';'));
                }
            }
        }

        public string NameOf(int id)
        {
            return names.TryGetValue(id, out var key) ? key.Name : "0x" + id.ToString("x8");
        }

        public string KindOf(int id)
        {
            return names.TryGetValue(id, out var key) ? key.Kind : null;
        }

        public int IdOf(string kind, string name)
        {
            return ids.TryGetValue((kind, name), out int id) ? id : 0;
        }

        // "@+id/x", "@id/x", "@android:id/x" -> the id (an app id missing from R gets none: 0).
        public int IdOfReference(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference[0] != '@')
            {
                return 0;
            }
            string text = reference.Substring(1).TrimStart('+');
            int slash = text.IndexOf('/');
            if (slash < 0)
            {
                return 0;
            }
            string kind = text.Substring(0, slash);
            string name = text.Substring(slash + 1);
            if (kind.StartsWith("android:", StringComparison.Ordinal))
            {
                return IdOf(kind.Substring(8), "android:" + ToPascal(name));
            }
            return IdOf(kind, name);
        }

        // Platform names are written in Java's snake case (@android:id/home); Android.Resource in
        // Pascal case (Id.Home).
        static string ToPascal(string name)
        {
            var sb = new StringBuilder();
            foreach (var part in name.Split('_'))
            {
                if (part.Length > 0)
                {
                    sb.Append(char.ToUpperInvariant(part[0])).Append(part.Substring(1));
                }
            }
            return sb.ToString();
        }

        // The platform layouts the app names: one text row (android:id/text1).
        static readonly Dictionary<string, string> platformLayouts = new Dictionary<string, string>
        {
            { "android:SimpleSpinnerDropDownItem", "<TextView xmlns:android=\"http://schemas.android.com/apk/res/android\" android:id=\"@android:id/text1\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\"/>" }
        };

        public XDocument Xml(int id, string kind)
        {
            if (xmlCache.TryGetValue(id, out var cached))
            {
                return cached;
            }
            if (KindOf(id) == kind && platformLayouts.TryGetValue(NameOf(id), out string builtIn))
            {
                return xmlCache[id] = XDocument.Parse(builtIn);
            }
            if (KindOf(id) != kind)
            {
                throw new Android.Content.Res.Resources.NotFoundException("No " + kind + " resource 0x" + id.ToString("x8"));
            }
            string name = NameOf(id);
            if (!files.TryGetValue(kind + "/" + name + ".xml", out string file))
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource file " + kind + "/" + name + ".xml is missing");
            }
            var doc = Load(file);
            xmlCache[id] = doc;
            return doc;
        }

        // The file of a raw/drawable resource, whatever its extension.
        public Stream Open(int id)
        {
            var kind = KindOf(id);
            string name = kind + "/" + NameOf(id);
            var file = files.FirstOrDefault(f => f.Key == name || f.Key.StartsWith(name + ".", StringComparison.Ordinal)).Value;
            if (kind == null || file == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("No file for resource 0x" + id.ToString("x8"));
            }
            return app.GetManifestResourceStream(file);
        }

        XElement Value(int id, string kind)
        {
            // Platform values are not loaded, so strings, arrays, dimensions and colors named
            // android: (except through GetColor's shortcut) throw NotFoundException here, while
            // Android returns the platform's values.
            if (KindOf(id) == kind && values.TryGetValue((kind, NameOf(id)), out var element))
            {
                return element;
            }
            throw new Android.Content.Res.Resources.NotFoundException("No " + kind + " value for resource 0x" + id.ToString("x8"));
        }

        public string GetString(int id)
        {
            return Resolve(Unescape(Value(id, "string").Value));
        }

        public string[] GetStringArray(int id)
        {
            return Value(id, "array").Elements("item").Select(i => Resolve(Unescape(i.Value))).ToArray();
        }

        public int GetColor(int id)
        {
            if (KindOf(id) == "color" && NameOf(id).StartsWith("android:", StringComparison.Ordinal))
            {
                // Every platform color other than Transparent gives opaque black here, while
                // Android gives each platform color its own value.
                return NameOf(id) == "android:Transparent" ? 0 : unchecked((int)0xff000000);
            }
            return ParseColor(Value(id, "color").Value.Trim());
        }

        public float GetDimension(int id)
        {
            string text = Value(id, "dimen").Value.Trim();
            int unit = text.Length;
            while (unit > 0 && !char.IsDigit(text[unit - 1]))
            {
                unit--;
            }
            float number = float.Parse(text.Substring(0, unit), CultureInfo.InvariantCulture);
            // Only dp, dip and sp are scaled, and sp uses the plain density. Android scales sp by
            // the font scale too, and converts pt, in and mm to pixels; here any suffix other than
            // dp, dip or sp, including px, leaves the number unconverted.
            switch (text.Substring(unit))
            {
                case "dp":
                case "dip":
                case "sp":
                    return number * Android.Util.DisplayMetrics.PhoneDensity;
                default:
                    return number;
            }
        }

        // A text attribute of a layout or menu: "@string/x" or the literal.
        public string Resolve(string text)
        {
            if (text != null && text.StartsWith("@string/", StringComparison.Ordinal))
            {
                int id = IdOf("string", text.Substring(8));
                return id != 0 ? GetString(id) : text;
            }
            return text;
        }

        public int ParseColor(string text)
        {
            if (text.StartsWith("@color/", StringComparison.Ordinal))
            {
                return GetColor(IdOf("color", text.Substring(7)));
            }
            return Android.Graphics.Color.ParseColor(text).ToArgb();
        }

        // aapt's escapes in string values: quotes kept whole, \n \t \' \" \\ and \@ \?.
        static string Unescape(string text)
        {
            text = text.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                text = text.Substring(1, text.Length - 2);
            }
            else
            {
                text = string.Join(" ", text.Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    sb.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
