// Stand-in for android.text.Html (and AndroidX's HtmlCompat): HTML turned into the text a TextView
// shows, with its links as clickable spans. The HTML is parsed by HtmlAgilityPack.
using System.Net;
using System.Text;
using Android.Text.Style;
using HtmlAgilityPack;

namespace Android.Text
{
    public static class Html
    {
        public static ISpanned FromHtml(string source)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(source ?? "");
            var text = new StringBuilder();
            var links = new System.Collections.Generic.List<(string Href, int Start, int End)>();
            Append(doc.DocumentNode, text, links);
            var result = new SpannableString(text.ToString().Trim('\n'));
            foreach (var link in links)
            {
                if (link.End <= result.Length())
                {
                    result.SetSpan(new URLSpan(link.Href), link.Start, link.End, SpanTypes.ExclusiveExclusive);
                }
            }
            return result;
        }

        // Text of the node as Android lays it out: whitespace collapsed, <br> a line break,
        // paragraphs and headings apart.
        static void Append(HtmlNode node, StringBuilder text, System.Collections.Generic.List<(string, int, int)> links)
        {
            switch (node.NodeType)
            {
                case HtmlNodeType.Text:
                    string value = WebUtility.HtmlDecode(node.InnerText);
                    foreach (char c in value)
                    {
                        bool space = char.IsWhiteSpace(c);
                        if (!space || (text.Length > 0 && text[text.Length - 1] != ' ' && text[text.Length - 1] != '\n'))
                        {
                            text.Append(space ? ' ' : c);
                        }
                    }
                    return;
                case HtmlNodeType.Comment:
                    return;
            }
            string name = node.Name.ToLowerInvariant();
            if (name == "script" || name == "style" || name == "head")
            {
                return;
            }
            if (name == "br")
            {
                text.Append('\n');
                return;
            }
            // Block elements are set apart by one line break here, and the outer line breaks are
            // trimmed. Android's legacy mode puts a blank line between paragraphs and keeps the
            // trailing ones.
            bool block = name == "p" || name == "div" || name == "li" || name == "ul" || name == "ol" || (name.Length == 2 && name[0] == 'h' && char.IsDigit(name[1]));
            if (block && text.Length > 0 && text[text.Length - 1] != '\n')
            {
                text.Append('\n');
            }
            int start = text.Length;
            foreach (var child in node.ChildNodes)
            {
                Append(child, text, links);
            }
            if (name == "a" && node.GetAttributeValue("href", null) is string href && text.Length > start)
            {
                links.Add((href, start, text.Length));
            }
            if (block && text.Length > 0 && text[text.Length - 1] != '\n')
            {
                text.Append('\n');
            }
        }
    }
}
