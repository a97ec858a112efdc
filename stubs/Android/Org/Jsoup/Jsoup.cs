// Stand-in for jsoup (Org.Jsoup): fetching a page (Connect ... Execute().Body(), through HttpClient;
// the shop's mobile web site from its stand-in, Phone.MobileSite) and parsing HTML into a document
// to select from (through HtmlAgilityPack). A parsed fragment is normalised into html/head/body as
// jsoup does: leading link, meta, style, title, base and script elements go into the head, the
// rest into the body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using HtmlAgilityPack;
using Org.Jsoup.Nodes;

namespace Org.Jsoup
{
    public enum ConnectionMethod
    {
        Get
    }

    public static class Jsoup
    {
        public static IConnection Connect(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                throw new Java.Lang.IllegalArgumentException("Malformed URL: " + url);
            }
            // The shop's mobile web site is reached at its stand-in, keeping the country (the host's first label).
            if (AndroidStandIn.Phone.MobileSite != null && (uri.Host.EndsWith(".m.lanrania.com") || uri.Host.EndsWith(".m.shop.example")))
            {
                uri = new Uri(AndroidStandIn.Phone.MobileSite + uri.Host.Split('.')[0] + uri.PathAndQuery);
            }
            return new Connection(uri);
        }

        public static Document Parse(string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html ?? "");
            return new Document(Normalise(doc.DocumentNode));
        }

        static readonly string[] headTags = { "link", "meta", "style", "title", "base", "script" };

        static HtmlNode Normalise(HtmlNode parsed)
        {
            var root = parsed.SelectSingleNode("//html");
            if (root != null)
            {
                return root;
            }
            var doc = new HtmlDocument();
            doc.LoadHtml("<html><head></head><body></body></html>");
            var head = doc.DocumentNode.SelectSingleNode("//head");
            var body = doc.DocumentNode.SelectSingleNode("//body");
            bool inBody = false;
            foreach (var node in parsed.ChildNodes.ToList())
            {
                if (!inBody && node.NodeType == HtmlNodeType.Text && string.IsNullOrWhiteSpace(node.InnerText))
                {
                    continue;
                }
                inBody |= !(node.NodeType == HtmlNodeType.Element && headTags.Contains(node.Name)) && node.NodeType != HtmlNodeType.Comment;
                (inBody ? body : head).AppendChild(node.CloneNode(true));
            }
            return doc.DocumentNode.SelectSingleNode("//html");
        }
    }

    public interface IConnection
    {
        IConnection Timeout(int millis);

        IConnection Method(ConnectionMethod method);

        IConnection FollowRedirects(bool followRedirects);

        IConnection Cookie(string name, string value);

        IConnectionResponse Execute();
    }

    public interface IConnectionResponse
    {
        string Body();
    }

    sealed class Connection : IConnection
    {
        readonly Uri url;
        readonly Dictionary<string, string> cookies = new Dictionary<string, string>();
        int timeout = 30000;
        bool followRedirects = true;

        public Connection(Uri url)
        {
            this.url = url;
        }

        public IConnection Timeout(int millis)
        {
            // A negative value is kept here and later sent as no time limit, whereas jsoup rejects
            // a negative timeout with IllegalArgumentException.
            timeout = millis;
            return this;
        }

        public IConnection Method(ConnectionMethod method)
        {
            // The method is ignored and Execute always sends GET, whereas jsoup sends the method
            // set here.
            return this;
        }

        public IConnection FollowRedirects(bool followRedirects)
        {
            this.followRedirects = followRedirects;
            return this;
        }

        public IConnection Cookie(string name, string value)
        {
            cookies[name] = value;
            return this;
        }

        // A status other than 2xx (or a redirect not followed) fails, as jsoup's HttpStatusException.
        public IConnectionResponse Execute()
        {
            using (var handler = new HttpClientHandler { AllowAutoRedirect = followRedirects, UseCookies = false })
            using (var client = new HttpClient(handler) { Timeout = timeout > 0 ? TimeSpan.FromMilliseconds(timeout) : System.Threading.Timeout.InfiniteTimeSpan })
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                if (cookies.Count > 0)
                {
                    request.Headers.Add("Cookie", string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)));
                }
                using (var response = client.SendAsync(request).GetAwaiter().GetResult())
                {
                    // Any status outside 200 to 299 throws here, including a 3xx when redirects
                    // are not followed, whereas jsoup throws only below 200 or from 400 up and
                    // returns a 3xx response. What is thrown is a plain Java.Lang.Exception, not
                    // jsoup's HttpStatusException, so code catching that type does not see it.
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Java.Lang.Exception("HTTP error fetching URL. Status=" + (int)response.StatusCode + ", URL=" + url);
                    }
                    // The body is read whatever its content type, whereas jsoup by default rejects
                    // a body that is not text, HTML or XML with UnsupportedMimeTypeException.
                    return new Response(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                }
            }
        }
    }

    sealed class Response : IConnectionResponse
    {
        readonly string body;

        public Response(string body)
        {
            this.body = body;
        }

        public string Body()
        {
            return body;
        }
    }
}

namespace Org.Jsoup.Nodes
{
    public class Element : Java.Lang.Object
    {
        internal Element(HtmlNode node)
        {
            Node = node;
        }

        internal HtmlNode Node { get; }

        // The attribute's value; "" when there is none.
        public string Attr(string attributeKey)
        {
            return Node.GetAttributeValue(attributeKey, "");
        }

        public Org.Jsoup.Select.Elements Select(string cssQuery)
        {
            return new Org.Jsoup.Select.Elements(Org.Jsoup.Select.Selector.Select(cssQuery, Node));
        }

        public Org.Jsoup.Select.Elements GetElementsByClass(string className)
        {
            return new Org.Jsoup.Select.Elements(Node.DescendantsAndSelf().Where(n => n.NodeType == HtmlNodeType.Element && Org.Jsoup.Select.Selector.HasClass(n, className)));
        }

        public override string ToString()
        {
            // The markup comes back as it was parsed, whereas jsoup's toString pretty-prints the
            // outer HTML by default.
            return Node.OuterHtml;
        }
    }

    public class Document : Element
    {
        internal Document(HtmlNode html) : base(html)
        {
        }
    }
}

namespace Org.Jsoup.Select
{
    public class Elements : Java.Lang.Object
    {
        readonly List<Org.Jsoup.Nodes.Element> elements;

        public Elements()
        {
            elements = new List<Org.Jsoup.Nodes.Element>();
        }

        internal Elements(IEnumerable<HtmlNode> nodes)
        {
            elements = nodes.Select(n => new Org.Jsoup.Nodes.Element(n)).ToList();
        }

        public bool IsEmpty
        {
            get { return elements.Count == 0; }
        }

        // The first element; null when there is none.
        public Org.Jsoup.Nodes.Element First()
        {
            return elements.FirstOrDefault();
        }

        // The elements' outer HTML, one a line.
        public override string ToString()
        {
            return string.Join("\n", elements.Select(e => e.ToString()));
        }
    }

    // CSS selectors as far as the app writes them: comma-separated compound selectors of a tag
    // name, #id and .class parts (no combinators).
    internal static class Selector
    {
        public static IEnumerable<HtmlNode> Select(string query, HtmlNode root)
        {
            var groups = query.Split(',').Select(g => g.Trim()).Where(g => g.Length > 0).ToList();
            if (groups.Count == 0)
            {
                throw new Java.Lang.IllegalArgumentException("String must not be empty");
            }
            return root.DescendantsAndSelf().Where(n => n.NodeType == HtmlNodeType.Element && groups.Any(g => MatchesCompound(n, g))).ToList();
        }

        public static bool HasClass(HtmlNode node, string className)
        {
            return node.GetAttributeValue("class", "").Split(new[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries).Contains(className, StringComparer.OrdinalIgnoreCase);
        }

        static bool MatchesCompound(HtmlNode node, string compound)
        {
            int i = 0;
            string tag = ReadName(compound, ref i);
            if (tag.Length > 0 && tag != "*" && !string.Equals(node.Name, tag, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            while (i < compound.Length)
            {
                char kind = compound[i++];
                if (kind == '#' || kind == '.')
                {
                    string name = ReadName(compound, ref i);
                    if (kind == '#' ? node.Id != name : !HasClass(node, name))
                    {
                        return false;
                    }
                }
                else
                {
                    // An unparsable query throws IllegalArgumentException here, whereas jsoup
                    // throws Selector.SelectorParseException.
                    throw new Java.Lang.IllegalArgumentException("Could not parse query '" + compound + "'");
                }
            }
            return true;
        }

        static string ReadName(string text, ref int i)
        {
            int start = i;
            while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '-' || text[i] == '_' || text[i] == '*'))
            {
                i++;
            }
            return text.Substring(start, i - start);
        }
    }
}
