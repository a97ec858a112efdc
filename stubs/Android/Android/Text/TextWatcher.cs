// Stand-in for android.text's TextWatcher and InputFilter and the Xamarin event args of a
// TextView's text changes.
using System;
using Java.Lang;

namespace Android.Text
{
    public interface ITextWatcher
    {
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);

        void OnTextChanged(ICharSequence s, int start, int before, int count);

        void AfterTextChanged(IEditable s);
    }

    public interface IInputFilter
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>
    /// This holds none of the details that Xamarin's event args carry, such as the text, the start
    /// and the counts.
    /// </summary>
    public class TextChangedEventArgs : EventArgs
    {
        internal TextChangedEventArgs()
        {
        }
    }

    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        TextVariationPassword = 0x80,
        TextVariationVisiblePassword = 0x90
    }

    public static class TextUtils
    {
        public enum TruncateAt
        {
            End = 2
        }
    }
}
