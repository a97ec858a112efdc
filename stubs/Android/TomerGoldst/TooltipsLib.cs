// Stand-in for Tomer Goldstein's tooltips library (TomerGoldst.TooltipsLib): a tooltip is a text
// view the manager adds to the root view given, next to its anchor (so the screen shows its text),
// and removes when dismissed.
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace TomerGoldst.TooltipsLib
{
    public enum ToolTipPosition
    {
        Above = 0
    }

    public enum ToolTipAlign
    {
        ArrowCenter = 0
    }

    public enum ToolTipGravity
    {
        Center = 0
    }

    public sealed class ToolTip : Java.Lang.Object
    {
        ToolTip(Builder builder)
        {
            Context = builder.Context;
            Root = builder.Root;
            Message = builder.Message;
        }

        internal Context Context { get; }

        internal ViewGroup Root { get; }

        internal string Message { get; }

        public sealed class Builder : Java.Lang.Object
        {
            /// <summary>
            /// The anchor view and the position are dropped, so Show adds the text to the root
            /// without placing it by its anchor, unlike the library, which positions the tooltip
            /// against its anchor.
            /// </summary>
            public Builder(Context context, View anchorView, ViewGroup root, Java.Lang.ICharSequence message, ToolTipPosition position)
            {
                Context = context;
                Root = root;
                Message = message?.ToString();
            }

            internal Context Context { get; }

            internal ViewGroup Root { get; }

            internal string Message { get; }

            /// <summary>
            /// This setter and the others below ignore their value, unlike the library, which
            /// applies the arrow, typeface, colour, position, align and gravity to the tooltip it
            /// draws.
            /// </summary>
            public Builder WithArrow(bool value)
            {
                return this;
            }

            public Builder SetTypeface(Typeface typeface)
            {
                return this;
            }

            public Builder SetBackgroundColor(Color color)
            {
                return this;
            }

            public Builder SetPosition(ToolTipPosition position)
            {
                return this;
            }

            public Builder SetAlign(ToolTipAlign align)
            {
                return this;
            }

            public Builder SetGravity(ToolTipGravity gravity)
            {
                return this;
            }

            public ToolTip Build()
            {
                return new ToolTip(this);
            }
        }
    }

    public class ToolTipsManager : Java.Lang.Object
    {
        readonly List<TextView> shown = new List<TextView>();

        public void Show(ToolTip tip)
        {
            var view = new TextView(tip.Context) { Text = tip.Message };
            tip.Root.AddView(view);
            shown.Add(view);
        }

        public void DismissAll()
        {
            foreach (var view in shown)
            {
                (view.Parent as ViewGroup)?.RemoveView(view);
            }
            shown.Clear();
        }
    }
}
