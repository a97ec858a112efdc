// Stand-in for android.widget.TextView, EditText and Button: text (with its spans), hint and the
// text-change and editor-action listeners. The host's typing (Phone.Type) goes through the view's
// input filters and raises the change events as a keyboard would; a tap on text with clickable
// spans (links) runs the span.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using AndroidStandIn;
using Java.Lang;

namespace Android.Widget
{
    public class TextView : View
    {
        public enum BufferType
        {
            Normal = 0
        }

        public class EditorActionEventArgs : EventArgs
        {
            internal EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }

        ICharSequence text = new Java.Lang.String("");
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        IInputFilter[] filters = new IInputFilter[0];

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public string Text
        {
            get { return text.ToString(); }
            set { SetText(value); }
        }

        public string Hint { get; set; }


        public float TextSize { get; set; } = 14;

        public GravityFlags Gravity { get; set; }

        public PaintFlags PaintFlags { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public bool LinksClickable { get; set; }

        public TextUtils.TruncateAt Ellipsize { get; set; }


        public IEditable EditableText
        {
            // Android's getEditableText returns null when the text is not Editable; this stub
            // instead wraps such text in a new Editable.
            get { return text as IEditable ?? new Editable(text); }
        }

        public void SetText(string value)
        {
            SetText(new Java.Lang.String(value ?? ""));
        }

        public void SetText(string value, BufferType type)
        {
            SetText(value);
        }

        public void SetText(ICharSequence value, BufferType type)
        {
            SetText(value);
        }

        public void SetText(int resid)
        {
            SetText(Context.Resources.GetString(resid));
        }

        public void SetText(int resid, BufferType type)
        {
            SetText(resid);
        }

        // New text replaces the old: watchers hear before, on and after the change.
        public virtual void SetText(ICharSequence value)
        {
            CheckThread();
            var old = text;
            var next = value ?? new Java.Lang.String("");
            if (this is EditText && !(next is Editable))
            {
                next = new Editable(next);
            }
            foreach (var watcher in watchers.ToArray())
            {
                watcher.BeforeTextChanged(old, 0, old.Length(), next.Length());
            }
            text = next;
            foreach (var watcher in watchers.ToArray())
            {
                watcher.OnTextChanged(next, 0, old.Length(), next.Length());
            }
            TextChanged?.Invoke(this, new TextChangedEventArgs());
            foreach (var watcher in watchers.ToArray())
            {
                watcher.AfterTextChanged(EditableText);
            }
        }

        public void AddTextChangedListener(ITextWatcher watcher)
        {
            watchers.Add(watcher);
        }

        public void SetFilters(IInputFilter[] filters)
        {
            this.filters = filters ?? new IInputFilter[0];
        }

        /// <summary>
        /// This setter and the ones down to SetCompoundDrawablesRelativeWithIntrinsicBounds drop
        /// their arguments, while Android's TextView stores them and draws with them.
        /// </summary>
        public void SetTextColor(Color color)
        {
        }

        public void SetHighlightColor(Color color)
        {
        }

        public void SetLinkTextColor(Color color)
        {
        }

        /// <summary>
        /// The unit is ignored and the size is kept as given, while Android converts it to pixels,
        /// so its TextSize reads back in pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = size;
        }

        public void SetMaxLines(int maxLines)
        {
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
        }

        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom)
        {
        }

        // The host types: the text replaces what the box held, through the input filters.
        internal void Type(string typed)
        {
            ICharSequence source = new Java.Lang.String(typed);
            var dest = new SpannableString(text);
            foreach (var filter in filters)
            {
                var filtered = filter.FilterFormatted(source, 0, source.Length(), dest, 0, dest.Length());
                if (filtered != null)
                {
                    source = filtered;
                }
            }
            SetText(source);
        }

        // The host presses Enter on the keyboard: the key listeners first, then the editor action.
        internal override bool DispatchKey(Keycode code)
        {
            if (base.DispatchKey(code))
            {
                return true;
            }
            if (code != Keycode.Enter)
            {
                return false;
            }
            if (EditorAction == null)
            {
                return false;
            }
            // This always passes ImeAction.Done. On Android, an Enter key press reaches the
            // editor-action listener with IME_NULL as the action id, together with the key event.
            var args = new EditorActionEventArgs(true, ImeAction.Done, new KeyEvent(Keycode.Enter));
            EditorAction(this, args);
            return args.Handled;
        }

        // A tap on text with links runs the first link when nothing else takes the tap.
        internal override bool OnTap()
        {
            if (base.OnTap())
            {
                return true;
            }
            // The first link runs even when no MovementMethod is set. Android's TextView runs a
            // ClickableSpan only through a movement method such as LinkMovementMethod, and only
            // for the span under the touch.
            var link = Links.FirstOrDefault();
            if (link.Span != null)
            {
                link.Span.OnClick(this);
                return true;
            }
            return false;
        }

        internal IEnumerable<(Text.Style.ClickableSpan Span, string Text)> Links
        {
            get { return (text as SpannableString)?.Links ?? Enumerable.Empty<(Text.Style.ClickableSpan, string)>(); }
        }

        internal override void ApplyAttributes(LayoutAttributes attrs)
        {
            base.ApplyAttributes(attrs);
            if (attrs.Get("text") != null)
            {
                SetText(attrs.GetText("text"));
            }
            Hint = attrs.GetText("hint");
        }

        internal override string DescribeState()
        {
            var words = new List<string>();
            if (Text.Length > 0 || this is EditText)
            {
                words.Add(Quote(Text));
            }
            if (!string.IsNullOrEmpty(Hint) && Text.Length == 0)
            {
                words.Add("hint=" + Quote(Hint));
            }
            foreach (var link in Links)
            {
                words.Add("link=" + Quote(link.Text));
            }
            return string.Join(" ", words);
        }

        internal static string Quote(string value)
        {
            return "\"" + (value ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Focusable = true;
            Background = new Drawable();
        }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        /// <summary>
        /// Only the bounds check is kept and no cursor position is stored. Android's EditText moves
        /// its selection to the index.
        /// </summary>
        public void SetSelection(int index)
        {
            if (index < 0 || index > Text.Length)
            {
                throw new IndexOutOfBoundsException("setSpan (" + index + " ... " + index + ") ends beyond length " + Text.Length);
            }
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Background = new Drawable();
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Background = new Drawable();
        }
    }
}
