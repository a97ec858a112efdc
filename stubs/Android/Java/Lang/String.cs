// Stand-in for java.lang.String and the CharSequence interface (Mono.Android's Java.Lang.String and
// Java.Lang.ICharSequence): text handed to and from the widgets.
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    public interface ICharSequence : IEnumerable<char>
    {
        char CharAt(int index);

        int Length();

        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value ?? "";
        }

        public char CharAt(int index)
        {
            return value[index];
        }

        public int Length()
        {
            return value.Length;
        }

        public override string ToString()
        {
            return value;
        }

        // Like java.lang.String.equals: equal text; a .NET string counts as the same text.
        public override bool Equals(object obj)
        {
            if (obj is string s)
            {
                return s == value;
            }
            return obj is ICharSequence c && c.ToString() == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public IEnumerator<char> GetEnumerator()
        {
            return value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return value.GetEnumerator();
        }
    }
}
