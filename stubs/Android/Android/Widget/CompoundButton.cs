// Stand-in for android.widget's two-state buttons (CompoundButton, CheckBox, RadioButton)
// and RadioGroup: a tap flips the state (a radio button only turns on, and turns its group's
// others off) and the checked-change listeners hear it, then the click listeners.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Widget
{
    public abstract class CompoundButton : Button
    {
        public interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            internal CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        bool isChecked;
        IOnCheckedChangeListener checkedListener;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public ColorStateList ButtonTintList { get; set; }

        public virtual bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                checkedListener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (ParentGroup as RadioGroup)?.OnChildChecked(this);
            }
        }

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener)
        {
            checkedListener = listener;
        }

        internal virtual void Toggle()
        {
            Checked = !Checked;
        }

        internal override bool OnTap()
        {
            Toggle();
            PerformClick();
            return true;
        }

        internal override void ApplyAttributes(LayoutAttributes attrs)
        {
            base.ApplyAttributes(attrs);
            isChecked = attrs.GetBool("checked", false);
        }

        internal override string DescribeState()
        {
            string text = base.DescribeState();
            return (string.IsNullOrEmpty(text) ? "" : text + " ") + (Checked ? "checked" : "unchecked");
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // A checked radio button stays checked when tapped again.
        internal override void Toggle()
        {
            if (!Checked)
            {
                Checked = true;
            }
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // The id of the checked radio button, -1 when none is.
        public int CheckedRadioButtonId { get; private set; } = -1;

        internal override void AddView(View child, int index)
        {
            base.AddView(child, index);
            if (child is RadioButton radio && radio.Checked)
            {
                OnChildChecked(radio);
            }
        }

        /// <summary>
        /// Any CompoundButton child reaches here, a CheckBox as well, so a checked CheckBox sets
        /// CheckedRadioButtonId and unchecks the radio buttons. Android's RadioGroup tracks only
        /// its RadioButton children.
        /// </summary>
        internal void OnChildChecked(CompoundButton button)
        {
            if (!button.Checked)
            {
                if (CheckedRadioButtonId == button.Id)
                {
                    CheckedRadioButtonId = -1;
                }
                return;
            }
            CheckedRadioButtonId = button.Id;
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton other && other != button)
                {
                    other.Checked = false;
                }
            }
        }
    }
}
