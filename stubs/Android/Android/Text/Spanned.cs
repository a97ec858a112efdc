// Stand-in for android.text's character sequences with spans (Spanned, Spannable, SpannableString,
// Editable): the text is kept with its spans; the stand-in draws nothing, but clickable spans can be
// tapped by the host.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Java.Lang;

namespace Android.Text
{
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34
    }

    public interface ISpanned : ICharSequence
    {
    }

    public interface IEditable : ISpanned
    {
    }

    // Text with spans: the base of the stand-in's spanned sequences.
    public class SpannableString : Java.Lang.Object, ISpanned
    {
        internal sealed class Span
        {
            public Java.Lang.Object What;
            public int Start;
            public int End;
        }

        internal string Value;
        internal readonly List<Span> Spans = new List<Span>();

        public SpannableString(string source)
        {
            Value = source ?? "";
        }

        public SpannableString(ICharSequence source)
        {
            Value = source?.ToString() ?? "";
            if (source is SpannableString spanned)
            {
                Spans.AddRange(spanned.Spans.Select(s => new Span { What = s.What, Start = s.Start, End = s.End }));
            }
        }

        public char CharAt(int index)
        {
            return Value[index];
        }

        public int Length()
        {
            return Value.Length;
        }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > Value.Length || start > end)
            {
                throw new IndexOutOfBoundsException("setSpan (" + start + " ... " + end + ") ends beyond length " + Value.Length);
            }
            Spans.Add(new Span { What = what, Start = start, End = end });
        }

        // The clickable spans with the text they cover, in order.
        internal IEnumerable<(Style.ClickableSpan Span, string Text)> Links
        {
            get
            {
                return Spans.Where(s => s.What is Style.ClickableSpan).OrderBy(s => s.Start)
                    .Select(s => ((Style.ClickableSpan)s.What, Value.Substring(s.Start, s.End - s.Start)));
            }
        }

        public override string ToString()
        {
            return Value;
        }

        public IEnumerator<char> GetEnumerator()
        {
            return Value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Value.GetEnumerator();
        }
    }

    // The text an EditText holds.
    internal sealed class Editable : SpannableString, IEditable
    {
        public Editable(ICharSequence source) : base(source)
        {
        }
    }
}
